// Stand-in for the maker's account server (sign-in service, not served): answers the XML requests
// that the AirWare login and registration screens and the settings screen post, from accounts and
// device registrations kept in memory while it runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace AccountServer
{
    /// <summary>
    /// Listens on http://127.0.0.1:{port}/ and answers POSTed &lt;Request&gt; documents holding a
    /// LoginUserRequest, RegisterUserRequest, RegisterDeviceRequest or CheckSerialNumberRequest
    /// (read by local names, whatever their namespace). Each reply holds ResponseStatusCode ("1"
    /// success, "0" failure) and, as the request needs, ErrorCode, UserGUID or Status.
    /// </summary>
    public sealed class AccountServer : IDisposable
    {
        public const int DefaultPort = 8735;

        // Codes the app's screens check.
        private const string EmptyUserId = "7001";
        private const string EmptyPassword = "7002";
        private const string InvalidUserIdOrPassword = "7003";
        private const string DuplicateEmail = "8001";
        private const string DuplicateUserName = "8003";
        private const string InvalidPassword = "8006";
        private const string InvalidUserName = "8009";
        private const string SerialNumberAlreadyRegistered = "3007";
        // Codes of this stand-in's own (the app shows its general failure message for them).
        private const string UnknownUserGuid = "3001";
        private const string EmptySerialNumber = "3002";
        private const string RequestNotUnderstood = "9001";

        private const string Registered = "In Database and Registered";
        private const string NotRegistered = "Not Registered";

        private static readonly object _startLock = new object();
        private static AccountServer _running;

        private readonly HttpListener _listener = new HttpListener();
        private readonly Thread _thread;
        private bool _disposed;

        // Used only by the one request thread.
        private readonly Dictionary<string, Account> _accountsByUserId = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Account> _accountsByEmail = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<Guid, Account> _accountsByGuid = new Dictionary<Guid, Account>();
        private readonly Dictionary<string, Guid> _deviceOwners = new Dictionary<string, Guid>(StringComparer.Ordinal);

        private AccountServer(int port)
        {
            Port = port;
            Url = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = "AccountServer" };
            _thread.Start();
        }

        public int Port { get; }

        /// <summary>The address the app's production_url names when the port is the default.</summary>
        public string Url { get; }

        /// <summary>
        /// Starts the server once per process and returns it; later calls return the running one
        /// (whatever port they name) until it is disposed.
        /// </summary>
        public static AccountServer Start(int port = DefaultPort)
        {
            lock (_startLock)
            {
                _running ??= new AccountServer(port);
                return _running;
            }
        }

        /// <summary>Stops listening; the accounts it kept are dropped.</summary>
        public void Dispose()
        {
            lock (_startLock)
            {
                if (_disposed)
                    return;
                _disposed = true;
                if (_running == this)
                    _running = null;
            }
            _listener.Close();
            if (Thread.CurrentThread != _thread)
                _thread.Join();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                Handle(context);
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                string reply;
                if (context.Request.HttpMethod != "POST")
                {
                    response.StatusCode = (int)HttpStatusCode.MethodNotAllowed;
                    reply = Failed("Response", RequestNotUnderstood);
                }
                else
                {
                    using var reader = new StreamReader(context.Request.InputStream, context.Request.ContentEncoding ?? Encoding.UTF8);
                    reply = Answer(reader.ReadToEnd());
                }
                var bytes = Encoding.UTF8.GetBytes(reply);
                response.ContentType = "application/xml; charset=utf-8";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception e) when (e is IOException || e is HttpListenerException || e is ObjectDisposedException)
            {
                // The client went away, or the server is stopping.
            }
            finally
            {
                try
                {
                    response.Close();
                }
                catch (Exception e) when (e is IOException || e is HttpListenerException || e is ObjectDisposedException)
                {
                }
            }
        }

        private string Answer(string body)
        {
            var document = new XmlDocument { XmlResolver = null };
            try
            {
                document.LoadXml(body);
            }
            catch (XmlException)
            {
                return Failed("Response", RequestNotUnderstood);
            }
            if (document.DocumentElement.LocalName == "Request")
            {
                foreach (XmlNode request in document.DocumentElement.ChildNodes)
                {
                    switch (request.LocalName)
                    {
                        case "LoginUserRequest":
                            return LoginUser(request);
                        case "RegisterUserRequest":
                            return RegisterUser(request);
                        case "RegisterDeviceRequest":
                            return RegisterDevice(request);
                        case "CheckSerialNumberRequest":
                            return CheckSerialNumber(request);
                    }
                }
            }
            return Failed("Response", RequestNotUnderstood);
        }

        private string LoginUser(XmlNode request)
        {
            const string reply = "LoginUserResponse";
            var userId = Field(request, "UserID");
            var password = Field(request, "Password");
            if (string.IsNullOrEmpty(userId))
                return Failed(reply, EmptyUserId);
            if (string.IsNullOrEmpty(password))
                return Failed(reply, EmptyPassword);
            if (!_accountsByUserId.TryGetValue(userId, out var account) || account.Password != password)
                return Failed(reply, InvalidUserIdOrPassword);
            return Succeeded(reply, ("UserGUID", account.Guid.ToString()));
        }

        /// <summary>Keeps the user name, password and e-mail; the other fields sent are not needed.</summary>
        private string RegisterUser(XmlNode request)
        {
            const string reply = "RegisterUserResponse";
            var userId = Field(request, "UserID");
            var password = Field(request, "Password");
            var email = Field(request, "Email");
            if (string.IsNullOrEmpty(userId))
                return Failed(reply, InvalidUserName);
            if (string.IsNullOrEmpty(password))
                return Failed(reply, InvalidPassword);
            if (_accountsByUserId.ContainsKey(userId))
                return Failed(reply, DuplicateUserName);
            if (!string.IsNullOrEmpty(email) && _accountsByEmail.ContainsKey(email))
                return Failed(reply, DuplicateEmail);
            var account = new Account(userId, password, Guid.NewGuid());
            _accountsByUserId.Add(userId, account);
            _accountsByGuid.Add(account.Guid, account);
            if (!string.IsNullOrEmpty(email))
                _accountsByEmail.Add(email, account);
            return Succeeded(reply);
        }

        private string RegisterDevice(XmlNode request)
        {
            const string reply = "RegisterDeviceResponse";
            var serialNumber = Field(request, "DeviceSerialNumber");
            if (!Guid.TryParse(Field(request, "UserGUID"), out var userGuid) || !_accountsByGuid.ContainsKey(userGuid))
                return Failed(reply, UnknownUserGuid);
            if (string.IsNullOrEmpty(serialNumber))
                return Failed(reply, EmptySerialNumber);
            if (_deviceOwners.ContainsKey(serialNumber))
                return Failed(reply, SerialNumberAlreadyRegistered);
            _deviceOwners.Add(serialNumber, userGuid);
            return Succeeded(reply);
        }

        /// <summary>Any serial number that is not empty counts as one of the maker's.</summary>
        private string CheckSerialNumber(XmlNode request)
        {
            const string reply = "CheckSerialNumberResponse";
            var serialNumber = Field(request, "DeviceSerialNumber");
            if (string.IsNullOrEmpty(serialNumber))
                return Failed(reply, EmptySerialNumber);
            return Succeeded(reply, ("Status", _deviceOwners.ContainsKey(serialNumber) ? Registered : NotRegistered));
        }

        private static string Field(XmlNode request, string name)
        {
            foreach (XmlNode child in request.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element && child.LocalName == name)
                    return child.InnerText;
            }
            return null;
        }

        private static string Succeeded(string name, params (string Name, string Value)[] elements)
        {
            var all = new List<(string, string)> { ("ResponseStatusCode", "1") };
            all.AddRange(elements);
            return Reply(name, all);
        }

        private static string Failed(string name, string errorCode)
        {
            return Reply(name, new List<(string, string)> { ("ResponseStatusCode", "0"), ("ErrorCode", errorCode) });
        }

        private static string Reply(string name, List<(string Name, string Value)> elements)
        {
            var document = new XmlDocument();
            var root = document.AppendChild(document.CreateElement(name));
            foreach (var (element, value) in elements)
                root.AppendChild(document.CreateElement(element)).InnerText = value;
            return document.OuterXml;
        }

        private sealed record Account(string UserId, string Password, Guid Guid);
    }
}
