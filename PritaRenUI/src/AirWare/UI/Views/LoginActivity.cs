/*
 * Signs a user in against the remote XML service and, once the login succeeds, registers this
 * device's serial number for that user. The login button handler checks both fields, shows a busy
 * indicator and awaits LoginService. LoginService posts the credentials, parses the reply and, on
 * a status of 1, goes straight on into RegisterDevice with the returned UserGUID. Both service
 * methods post to the URL read in OnCreate, and RegisterDevice sends the serial text cleaned
 * there. The registration outcome comes back through the isDeviceRegistered field and the
 * RadioIsRegistered setting. The busy indicator is dismissed by whichever service method ends the
 * chain, never by the click handler itself.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using PritaRen.UI.Common;
using PritaRen.Core;
using System.Xml.Serialization;
using System.Net.Http;

using PritaRen.Core.ViewModels;
using PritaRen.UI;
using PritaRen.UI.Views;
using LorsaVel;
using Resource = PritaRen.UI.Resource;
using Android.Graphics;
using System.Xml;
using Xamarin.Android.Net;
using Newtonsoft.Json;
using String = System.String;
using PritaRen;

namespace AirWare.UI.Views
{
    /// <summary>
    /// Locked to portrait; with Exported set to false, only this app can start the activity.
    /// </summary>
    [Activity( ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Exported = false)]
    public class LoginActivity : PritaRenActivity<LoginViewModel>
    {
        private Button _login;
        private Button _signUp;
        private Button _backButton;        
        private EditTextExt _userId;        
        private EditTextExt _password;        
        private TextView _serialTextView;
        private LinearLayout _mainLayout;
        /// <summary>
        /// Serial number with NUL characters removed; it is both shown on screen and sent inside
        /// the device registration request.
        /// </summary>
        private string _serialText;
        /// <summary>
        /// Endpoint used by both the login post and the device registration post.
        /// </summary>
        private string _url;
        /// <summary>
        /// Written only after a login reply with status 1, from RegisterDevice's result, and read
        /// by the click handler once LoginService returns.
        /// </summary>
        private bool isDeviceRegistered;

        /// <summary>
        /// The theme is applied before SetContentView so that the inflated layout picks up its
        /// attributes.
        /// </summary>
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            LoadAndSetTheme();
            SetContentView(Resource.Layout.LoginActivity);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            UIVisibilityChangeHelper.SetDecorViewVisibility(this, true);

            _serialText = ViewModel.Settings.SerialNumber;
            // NUL characters are not allowed in XML 1.0 text, so they are stripped before the
            // serial goes into the CDATA section; for example "SN12\0\0" becomes "SN12".
            _serialText = _serialText.Replace("\0", "");

            _url = Resources.GetString(Resource.String.production_url);
            // The click handlers below are attached to fields this call fills, so it must run
            // first or the subscriptions hit null.
            FindControls();

            _backButton.Click += _back_Click;
            _login.Click += _login_Click;
            _signUp.Click += _signUp_Click;

            // Loads a font from the app assets and applies it only to the serial number view.
            var noughtyTypeface = Typeface.CreateFromAsset(Assets, "Fonts/AndaleMono.ttf");
            _serialTextView.SetTypeface(noughtyTypeface, TypefaceStyle.Normal);
            _serialTextView.Text = _serialText;

        }
        private void _back_Click(object sender, EventArgs e)
        {
            // Closes the login screen without opening another one.
            Finish();
        }

        private void _signUp_Click(object sender, EventArgs e)
        {
            // Login is finished after the registration screen starts, which is why that screen's
            // back button starts a new LoginActivity instead of just finishing.
            Intent intent = new Intent(this, typeof(RegistrationActivity));
            StartActivity(intent);
            Finish();
        }

        /// <summary>
        /// Declared async void because it is an event handler; LoginService catches its own
        /// failures, so nothing is expected to escape the await.
        /// </summary>
        private async void _login_Click(object sender, EventArgs e)
        {

            HideKeyboard();
            if (!string.IsNullOrEmpty(_userId.Text) && !string.IsNullOrEmpty(_password.Text))
            {

                RunOnUiThread(() => BusyIndicator.showBusyIndicator(this, global::Android.App.Application.Context.Resources.GetString(Resource.String.AirWare_30776_82327)));


                // LoginService also awaits the device registration, so isDeviceRegistered is
                // already up to date when the check below reads it.
                var loggedIn = await LoginService(_userId.Text, _password.Text);

                // After a successful login the fields are cleared whatever the registration
                // result; after a failed login they keep their text for another try.
                if (loggedIn && isDeviceRegistered == true)
                {
                    _userId.Text = String.Empty;
                    _password.Text = String.Empty;
                }
                else if (loggedIn && isDeviceRegistered == false)
                {
                    _userId.Text = String.Empty;
                    _password.Text = String.Empty;
                }
            }

            else
            {

                // Only one toast is shown, and the user id check wins: with both fields empty the
                // user id message appears.
                if (string.IsNullOrEmpty(_userId.Text))
                    Toast.MakeText(this, GetString(Resource.String.Toast_UserIdNull), ToastLength.Short).Show();
                else
                    Toast.MakeText(this, GetString(Resource.String.Toast_PasswordIsNull), ToastLength.Short).Show();
            }
        }

        void HideKeyboard()
        {
            // HideSoftInputFromWindow needs the token of a view attached to the window; the root
            // layout supplies it.
            var inputMethodManager = GetSystemService("input_method") as Android.Views.InputMethods.InputMethodManager;
            inputMethodManager.HideSoftInputFromWindow(_mainLayout.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
        }

        /// <summary>
        /// Resolves the views of the layout set in OnViewModelSet; an id missing from that layout
        /// leaves its field null.
        /// </summary>
        void FindControls()
        {
            _login = FindViewById<Button>(Resource.Id.LoginBtn);
            _signUp = FindViewById<Button>(Resource.Id.SignUpBtn);
            _userId = FindViewById<EditTextExt>(Resource.Id.UserNameText);
            _password = FindViewById<EditTextExt>(Resource.Id.PasswordText);
            _mainLayout = FindViewById<LinearLayout>(Resource.Id.RootLayout);
            _backButton = FindViewById<Button>(Resource.Id.FooterBackButton);
            _serialTextView = FindViewById<TextView>(Resource.Id.settings_serial_number);
        }

        /// <summary>
        /// Returns true only when the reply's first ResponseStatusCode is exactly "1". It shows the
        /// matching toasts and, on success, awaits RegisterDevice before returning.
        /// </summary>
        private async Task<bool>LoginService(string _userId, string _password)
        {

            string reply = "";
            bool isLoggedIn = false;
            try
            {

                    // SecurityElement.Escape turns <, >, &, " and ' into entities, so a password
                    // such as a<b is sent as a&lt;b and cannot break the element structure.
                    string xml = "<Request xmlns = 'http://www.smartclient.example/Services/Schemas/SmartClientService_XPCIDocument_1_0_1.xsd'><TransactionReference><AccessRequest><AccessLicenseNumber>YOUR_ACCESS_LICENSE_NUMBER</AccessLicenseNumber><UserId>YOUR_ACCESS_USER_ID</UserId><Password>YOUR_ACCESS_PASSWORD</Password></AccessRequest><XpciVersion>1.0.1</XpciVersion></TransactionReference><LoginUserRequest><UserID>" + System.Security.SecurityElement.Escape(_userId) + "</UserID><Password>" + System.Security.SecurityElement.Escape(_password) + "</Password></LoginUserRequest></Request>";

                var handler = new AndroidClientHandler();

                var client = new HttpClient(handler);

                

                using (var client2 = new HttpClient(new Xamarin.Android.Net.AndroidClientHandler()))
                {
                    
                    var request = new HttpRequestMessage(HttpMethod.Post, _url);
                    request.Content = new StringContent(xml,System.Text.Encoding.UTF8,"application/xml");

                    // The HTTP status is not inspected: the body is read and parsed whatever it
                    // is, and a body that is not XML makes LoadXml throw into the catch.
                    var result = await client2.SendAsync(request);
                    
                    reply = await result.Content.ReadAsStringAsync();
        
                }


                XmlDocument loginReplyXml = new XmlDocument();
                loginReplyXml.LoadXml(reply);

                // GetElementsByTagName matches on the element name and only the first hit is used.
                // If the element is absent, Item(0) is null and the access throws into the catch.
                XmlNodeList _xml = loginReplyXml.GetElementsByTagName("ResponseStatusCode");

                var statusCode = _xml.Item(0).InnerXml;

                if (_xml.Item(0).InnerXml == "1")
                {
                    isLoggedIn = true;

                    Toast.MakeText(this, Resource.String.Toast_LoggedIn, ToastLength.Long).Show();

                    ////////
                    ///Begin registering device
                    //////////////////

                    string UserGUID = loginReplyXml.GetElementsByTagName("UserGUID").Item(0).InnerXml;

                    // RegisterDevice dismisses the busy indicator in every path, so the success
                    // path leaves that to it.
                    isDeviceRegistered = await RegisterDevice(UserGUID);

                    if (isDeviceRegistered == true)
                        ViewModel.Settings.RadioIsRegistered = true;

                }
                else
                {
                    // Codes 7003, 7001 and 7002 get their own toast first; any other code gets
                    // only the generic failure toast that always follows.
                    XmlNodeList _xmlError = loginReplyXml.GetElementsByTagName("ErrorCode");

                    if (_xmlError.Item(0).InnerXml == "7003")
                        Toast.MakeText(this, "Invalid userid or password", Android.Widget.ToastLength.Short).Show();
                    else if (_xmlError.Item(0).InnerXml == "7001")
                        Toast.MakeText(this, "Userid cannot be empty", Android.Widget.ToastLength.Short).Show();
                    else if (_xmlError.Item(0).InnerXml == "7002")
                        Toast.MakeText(this, "Password cannot be empty", Android.Widget.ToastLength.Short).Show();

                    isLoggedIn = false;

                    Toast.MakeText(this, GetString(Resource.String.Toast_LoggedInFail), Android.Widget.ToastLength.Short).Show();

                    // On this path RegisterDevice is never reached, so the indicator has to be
                    // dismissed here.
                    RunOnUiThread(() => BusyIndicator.DismissBusyIndicator());
                }

            }
            catch (Exception ex)
            {
                ex.ToString();

                // This covers network errors, bad XML and missing elements alike. An exception
                // after isLoggedIn was set, such as a reply without UserGUID, still returns true.
                RunOnUiThread(() => BusyIndicator.DismissBusyIndicator());

                Toast.MakeText(this, GetString(Resource.String.Toast_ServerDisconnected), Android.Widget.ToastLength.Short).Show();
            }

            return isLoggedIn;
        }

        

        /// <summary>
        /// Returns true only when the registration reply's first ResponseStatusCode is "1". The
        /// busy indicator is dismissed in every path.
        /// </summary>
        private async Task<bool> RegisterDevice(string UserGUID)
        {

            string reply= "";
            // DeviceSerialNumber is left empty here and filled through the DOM below, so the
            // serial text is not concatenated into the markup.
            var xml = "<Request xmlns = 'http://www.smartclient.example/Services/Schemas/SmartClientService_XPCIDocument_1_0_1.xsd'><TransactionReference> <AccessRequest><AccessLicenseNumber>YOUR_ACCESS_LICENSE_NUMBER</AccessLicenseNumber><UserId>YOUR_ACCESS_USER_ID</UserId><Password>YOUR_ACCESS_PASSWORD</Password></AccessRequest><XpciVersion>1.0.1</XpciVersion></TransactionReference><RegisterDeviceRequest><UserGUID>" + UserGUID + "</UserGUID><DeviceSerialNumber></DeviceSerialNumber><NotifyUpdatesAndNewReleases>true</NotifyUpdatesAndNewReleases></RegisterDeviceRequest></Request>";

            bool hasRegistered = false;

            try
            {

                var serialData = _serialText;


                XmlDocument xmlDoc = new XmlDocument();
                // Parsing the template gives a DOM into which the serial can be inserted as a
                // CDATA node, keeping its characters unescaped.
                xmlDoc.LoadXml(xml);

                // create cdata section
                XmlCDataSection data = xmlDoc.CreateCDataSection(serialData);

               // Register secondary xmlns manager for use by SelectSingleNode
               XmlNamespaceManager xmlnsManager = new XmlNamespaceManager(xmlDoc.NameTable);
               // XPath 1.0 cannot match elements in a default namespace without a prefix, so the
               // request namespace is bound to the prefix used by the queries below.
               xmlnsManager.AddNamespace("request", "http://www.smartclient.example/Services/Schemas/SmartClientService_XPCIDocument_1_0_1.xsd");

                // Put the serial number into the DeviceSerialNumber element found by an XPath query
                xmlDoc.SelectSingleNode("//request:DeviceSerialNumber", xmlnsManager).AppendChild(data);

                // The document is serialized again so that the posted body carries the inserted
                // CDATA section.
                xml = xmlDoc.InnerXml;
                // Only the RegisterDeviceRequest element is logged, not the whole request.
                SollazaLogger.WriteLine("\r\n***XML\r\n" + xmlDoc.SelectSingleNode("//request:RegisterDeviceRequest", xmlnsManager).OuterXml + "\r\n\r\n");


                var handler = new AndroidClientHandler();

                var client = new HttpClient(handler);
                
                
                using (var client2 = new HttpClient(new Xamarin.Android.Net.AndroidClientHandler()))
                {
                    
                    var request = new HttpRequestMessage(HttpMethod.Post, _url);
                    request.Content = new StringContent(xml,System.Text.Encoding.UTF8,"application/xml");

                    var result = await client2.SendAsync(request);

                    reply = await result.Content.ReadAsStringAsync();
                    
                }


                SollazaLogger.WriteLine("\r\n***REPLY\r\n" + reply + "\r\n\r\n");

                XmlDocument loginReplyXml = new XmlDocument();
                loginReplyXml.LoadXml(reply);

                XmlNodeList _xml = loginReplyXml.GetElementsByTagName("ResponseStatusCode");

                var statusCode = _xml.Item(0).InnerXml;

                if (_xml.Item(0).InnerXml == "1")
                {
                    hasRegistered= true;
                    Toast.MakeText(this, GetString(Resource.String.Toast_DeviceRegistered), Android.Widget.ToastLength.Short).Show();
                }
                else
                {

                // Code 3007 gets the already-registered toast but still returns false, so
                // RadioIsRegistered is not set for that case.
                var message = loginReplyXml.GetElementsByTagName("ErrorCode").Item(0).InnerXml;

                if (message.Equals("3007"))
                    Toast.MakeText(this, GetString(Resource.String.Toast_DeviceAlreadyRegistered), Android.Widget.ToastLength.Short).Show();
                else
                    Toast.MakeText(this, GetString(Resource.String.Toast_DeviceUNRegistered), Android.Widget.ToastLength.Short).Show();
                    hasRegistered= false;
                }
                // This single dismissal closes the indicator that the login click opened.
                RunOnUiThread(() => BusyIndicator.DismissBusyIndicator());

            }
            catch (Exception ex)
            {
                ex.ToString();
                RunOnUiThread(() => BusyIndicator.DismissBusyIndicator());

                Toast.MakeText(this, GetString(Resource.String.Toast_ServerDisconnected), Android.Widget.ToastLength.Short).Show();
            }
                        
            return hasRegistered;

        }
    }
}
