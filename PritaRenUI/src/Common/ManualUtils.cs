/*
 * Finds the PDF manual for the device language, downloads it into Globals.ManualPath as
 * manual_<key>.pdf, and hands it to a PDF viewer. currentManualInfo picks the language key and
 * URL, downloadFile fetches and stores the bytes, and OpenFile builds the view intent.
 * HandleMenuClick reuses a file already on disk, while HandleDownloadRequestAsync always downloads
 * again and overwrites it. Both show the busy indicator during the download and dismiss it
 * afterwards; on a failed download, downloadFile itself dismisses it and shows the error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Widget;
using Android.OS;
using PritaRen.Core;
using AndroidX.Core.Content;
using Java.Util;

namespace PritaRen.UI.Common
{
    public class ManualUtils
    {
        /// <summary>
        /// Built-in fallback, used only when Globals.ManualUrls has neither the device language nor
        /// English.
        /// </summary>
        protected static Dictionary<string, string> _files = new Dictionary<string, string>()
        {
            { "en", "https://manuals.example/en/manual_en.pdf" }
        };

        public static void HandleMenuClick(Activity context)
        {

            string language = Java.Util.Locale.Default.Language;
      
            // The returned key, not the device language, names the file, so a language without its
            // own manual maps to manual_en.pdf.
            KeyValuePair<string, string> info = currentManualInfo(language);
            string downloadDir = Globals.ManualPath;
            string filename = "manual_" + info.Key + ".pdf";
            string filepath = System.IO.Path.Combine(downloadDir, filename);

            // A stored copy is opened directly, with no network request.
            if (File.Exists(filepath))
            {
                Toast.MakeText(context, context.Resources.GetString(Resource.String.Message_LongClickForDownload), ToastLength.Long).Show();
                OpenFile(context, filepath);
            }
            else
            {
                // The download runs on the thread pool, so UI calls inside it go through
                // RunOnUiThread; the continuation is scheduled on the synchronization context
                // current when this method is called.
                Task.Run(async () =>
                {
                    context.RunOnUiThread(() => BusyIndicator.showBusyIndicator(context, Application.Context.Resources.GetString(Resource.String.Label_FileDownloading)));
                    SollazaLogger.WriteLine($"Downloading File: {info.Value}");
                    return await (downloadFile(new Uri(info.Value), context, info.Key));
                }).ContinueWith((Task<string> filepath) => {
                    context.RunOnUiThread(() => BusyIndicator.DismissBusyIndicator());
                    // Result is null when downloadFile failed, and OpenFile then returns without
                    // doing anything.
                    OpenFile(context, filepath.Result);

                }, TaskScheduler.FromCurrentSynchronizationContext());

          
            }
        }

        public async static Task HandleDownloadRequestAsync(Activity context)
        {
            context.RunOnUiThread(() => BusyIndicator.showBusyIndicator(context, Application.Context.Resources.GetString(Resource.String.Label_FileDownloading)));


            string language = Java.Util.Locale.Default.Language;
           
            KeyValuePair<string, string> info = currentManualInfo(language);

            // As in HandleMenuClick, the file is saved under the resolved key.
            string filepath = await(downloadFile(new Uri(info.Value), context, info.Key));
            // downloadFile returns null on failure, otherwise the path of the file it has just
            // written.
            if ( filepath != null && filepath != "")
            {
                context.RunOnUiThread(() => BusyIndicator.DismissBusyIndicator());
                OpenFile(context, filepath);
            } else
            {
                // By this point downloadFile has already posted the dismissal of the indicator and
                // its own error toast.
                Toast.MakeText(context, "Server is not Responding", ToastLength.Short).Show();
            }
        }



        public static void OpenFile(Context context, string filepath)
        {
            if (filepath == null )
            {
                return;
            }
            Intent intent = new Intent(Intent.ActionView);

            // API 23 and later share the file through the app's FileProvider as a content URI,
            // with read and write grants for the viewer; older versions get a plain file URI.
            if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.M)
            {
                Java.IO.File fileObject = new Java.IO.File(filepath);
                var fileProvider = FileProvider.GetUriForFile(context, "com.talmetor.pritaren.fileprovider", fileObject);

                intent.SetFlags(ActivityFlags.ClearTop);
                intent.SetDataAndType(fileProvider, "application/pdf");
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                intent.AddFlags(ActivityFlags.GrantWriteUriPermission);
                intent.AddFlags(ActivityFlags.NoHistory);
                intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.NewDocument);
            }
            else
            {
                Android.Net.Uri fileProvider = Android.Net.Uri.Parse("file:///" + filepath);
                intent.SetFlags(ActivityFlags.ClearTop);

                intent.SetDataAndType(fileProvider, "application/pdf");
            }
            try
            {
                // If no installed app handles application/pdf, StartActivity throws
                // ActivityNotFoundException and a toast is shown instead.
                context.StartActivity(intent);

            }
            catch (ActivityNotFoundException)
            {
                Toast.MakeText(Android.App.Application.Context, "Install a pdf viewer to view manual.", ToastLength.Long).Show();
            }

        }

        protected async static Task<string> downloadFile(Uri url, Context context, string langcode)
        {

            string filepath = "";

            try
            {
                // The whole response body is read into memory before anything is written; the
                // timeout is 1000 seconds.
                var httpClient = new HttpClient(new Xamarin.Android.Net.AndroidClientHandler()) { Timeout = TimeSpan.FromSeconds(1000) };

                var content = await httpClient.GetByteArrayAsync(url);
                string downloadDir = Globals.ManualPath;
                string filename = "manual_" + langcode + ".pdf";
                filepath = System.IO.Path.Combine(downloadDir, filename);
                // WriteAllBytes replaces any earlier copy with the same language key.
                File.WriteAllBytes(filepath, content);

            }
            catch (Exception ex)
            {
                // Any failure, network or file, ends here; the UI work is posted to the
                // application's synchronization context because this method can run on a
                // thread-pool thread, as it does from HandleMenuClick.
                Application.SynchronizationContext.Post(_ =>
                {
                    BusyIndicator.DismissBusyIndicator();
                    Toast.MakeText(context, ex.Message, ToastLength.Short).Show();
                }, null);
                return null;
            }

            return filepath;


        }

        /// <summary>
        /// Resolves the device language to a key and URL: first the Globals.ManualUrls entry for
        /// that language, then its English entry, then the built-in English entry in _files. For
        /// example, "fr" with only "en" configured returns the configured English pair.
        /// </summary>
        protected static KeyValuePair<string, string> currentManualInfo(string language)
        {
            if (Globals.ManualUrls.ContainsKey(language))
            {
                return Globals.ManualUrls.First(pair => pair.Key == language);
            }
            else if (Globals.ManualUrls.ContainsKey("en"))
            {
                return Globals.ManualUrls.First( pair => pair.Key == "en");
            }
            return _files.First(pair => pair.Key == "en");
        }
       

    }
}
