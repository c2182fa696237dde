// Stand-in for Microsoft.AppCenter and Microsoft.AppCenter.Crashes (crash reporting, not served):
// nothing is sent; reports are kept in a local list and written to the crash folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static bool Configured { get; private set; }

        /// <summary>
        /// The secret and the services are ignored here; the real Start configures the SDK with
        /// them and starts those services.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            Configured = true;
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorReport
    {
        public ErrorReport(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }

    public class ErrorAttachmentLog
    {
        public string FileName { get; private set; }
        public string Text { get; private set; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName)
        {
            return new ErrorAttachmentLog { Text = text, FileName = fileName };
        }
    }

    public static class Crashes
    {
        public static Func<bool> ShouldAwaitUserConfirmation { get; set; }
        public static Func<ErrorReport, IEnumerable<ErrorAttachmentLog>> GetErrorAttachments { get; set; }

        /// <summary>Reports kept on this machine, newest last.</summary>
        public static List<(Exception Error, IDictionary<string, string> Properties, ErrorAttachmentLog[] Attachments)> Reports { get; } =
            new List<(Exception, IDictionary<string, string>, ErrorAttachmentLog[])>();

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            lock (Reports)
            {
                Reports.Add((exception, properties, attachments ?? new ErrorAttachmentLog[0]));
            }
            var folder = Path.Combine(AppContext.BaseDirectory, "crashes");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, $"{DateTime.Now:yyyyMMdd-HHmmss-fff}.txt"),
                exception + Environment.NewLine + string.Join(Environment.NewLine, (attachments ?? new ErrorAttachmentLog[0]).Select(a => a.Text)));
        }
    }
}
