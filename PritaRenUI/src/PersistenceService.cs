using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Android.App;
using Android.Content;
using Newtonsoft.Json;
using static PritaRen.Core.Globals;
using PritaRen.Core;
using PritaRen.Core.Services;

namespace PritaRen.UI
{
  /// <summary>
  /// A wrapper around the Android Preferences classes to allow settings
  /// to be stored and retrieved from the device regardless of the platform used.
  /// </summary>
  public class PersistenceService : IPersistenceService
  {
    private static readonly string PREFS_FILENAME = "settings";

    private readonly Activity _activity;
    private readonly ISharedPreferences _prefs;

    // Saves pending changes after this many ms after the last
    // call to SavePublic...
    private const int SAVING_INTERVAL = 5000;

    // Only saving one time per buffered window, and only when flushing
    // remaining settings
    private ISharedPreferencesEditor _prefsEditor;
    private readonly IMessageService _messageSvc;
    private readonly Timer _timer = new Timer (SAVING_INTERVAL);
    private readonly object _lockObj = new object ();

    private readonly Queue<KeyValuePair<string, object>> _queue = new Queue<KeyValuePair<string, object>> ();


    public PersistenceService (Activity activity)
    {
      _activity = activity;
      _prefs = activity.GetSharedPreferences (PREFS_FILENAME, FileCreationMode.Private);
      _messageSvc = IoC.Resolve<IMessageService> ();
      _timer.Elapsed += HandleTimerElapsed;
    }

    #region IPersistenceService Interface

    /// <summary>
    /// Returns false when the key is missing, blank, or fails to deserialize. On failure the raw
    /// JSON is appended to settings.json in the data folder for inspection.
    /// </summary>
    public bool PopulateInto (string key, object target)
    {
      lock (_lockObj)
      {
        var val = _prefs?.GetString (key, null);
        var found = !string.IsNullOrWhiteSpace (val);

        if (found)
        {
          try
          {
            JsonConvert.PopulateObject (val, target);
          }
          catch (Exception e)
          {
            SollazaLogger.WriteLine ("Unable to restore " + key + " from storage: " + e.Message);
            SollazaLogger.WriteLine ($@"{e.ToString ()}");

            string folder = Globals.PritaRenDataPath;
            string file = "settings.json";
            System.IO.StreamWriter fstream = new System.IO.StreamWriter(System.IO.Path.Combine(folder, file), true);
            fstream.Write (val);
            fstream.Flush ();
            fstream.Close ();
            found = false;
          }
        }

        return found;
      }
    }

    /******************************************************
     * SaveChanges will take at most SAVING_INTERVAL (5 secs)
     * to persist a saved setting.  We assume that taking
     * a little extra time will be ok and is more efficient
     * for the preferences service.
     *
     * If the user backgrounds the app or kills it the service
     * will automatically try to flush any unsaved settings to
     * the preferences service.
     *****************************************************/
    public void SavePublicValues (string key, object source, bool flushData)
    {
      lock (_lockObj)
      {
        // Every call is queued, including repeats for the same key. The dedup happens when the
        // queue is saved.
        _queue.Enqueue (new KeyValuePair<string, object> (key, source));

        if (flushData)
        {
          SaveAllPendingChanges ();
        }
        else
        {
          // Restarting the timer gives a debounce: the save runs 5000 ms after the last call, so
          // steady edits keep postponing it.
          _timer.Stop ();
          _timer.Start ();
        }
      }
    }

    #endregion

    #region Private

    private void HandleTimerElapsed (object sender, ElapsedEventArgs e)
    {
      lock (_lockObj)
      {
        SaveAllPendingChanges ();
      }
    }

    private void SaveAllPendingChanges ()
    {
      while (_queue.Count > 0)
      {
        var kv = _queue.Dequeue ();

        // Only the last queued entry for each key is written. Earlier duplicates are discarded.
        // The value is serialized at save time, not at enqueue time.
        var isLatest = !_queue.Any (x => x.Key == kv.Key);
        if (isLatest)
        {
          var val = JsonConvert.SerializeObject (kv.Value);
          SetString (kv.Key, val);
        }
      }

      // Commit runs, and the persisted message is published, even when the queue was empty.
      SaveChanges ();

      _messageSvc.Publish (new SettingsPersistedMessage ());

      // The timer is stopped so an immediate flush cancels the pending delayed save.
      _timer.Stop ();
    }

    // Must lock to avoid competing with SetString in separate threads
    // ReSharper disable once InconsistentlySynchronizedField
    private void SaveChanges ()
    {
      _prefsEditor?.Commit ();
      _prefsEditor = null;
    }

    // Use ISharedPreferencesEditor b\c of api level issues with apply().
    // It's pretty complicated.
    private void SetString (string key, string value)
    {
      // One editor collects every write in a batch, so each save makes a single commit.
      _prefsEditor = _prefsEditor ?? _prefs?.Edit ();
      _prefsEditor?.PutString (key, value);
    }

    #endregion
  }
}
