/*
 * Keeps one shared set of on-screen warning messages, each keyed by warning type and stamped with
 * the time it was added, and publishes the live set whenever a message arrives. AddNewMessage
 * replaces any older message of the same type, drops entries older than five seconds, then raises
 * PropertyChanged with a text-to-position map as the sender.
 */
using PritaRen.Core.Models;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

namespace PritaRen.UI.AudioEvents
{
    public class ShowWarningOnScreen
    {
        private static ShowWarningOnScreen _instance;

        private static object syncLock = new object();
        /// <summary>
        /// Guards AddNewMessage only; syncLock guards creation of the single instance.
        /// </summary>
        private static object obj = new object();
        public Dictionary<String, Tuple<DateTime, String, int>> _WarningMsgList;
        public event PropertyChangedEventHandler PropertyChanged;

        private ShowWarningOnScreen()
        {
            _WarningMsgList = new Dictionary<String, Tuple<DateTime, String, int>>();
        }

        public static ShowWarningOnScreen GetInstance()
        {
            if (_instance == null)
            {
                lock (syncLock)
                {
                    if (_instance == null)
                    {
                        _instance = new ShowWarningOnScreen();
                    }
                }
            }
            return _instance;
        }

        public void AddNewMessage(String warningType, String Text, int position)
        {
            lock (obj)
            {
                try
                {
                    Boolean bNewText = GetInstance().IsPopupEnabled();
                    if (_WarningMsgList.ContainsKey(warningType))
                    {
                            _WarningMsgList.Remove(warningType);
                    }

                    DateTime dtNow = DateTime.Now;

                    // Rebuilds the dictionary, keeping entries younger than five seconds. For
                    // example, if types are added at 0 s and 3 s and a new one arrives at 6 s, the
                    // 0 s entry (6 s old) is dropped and the 3 s entry stays.
                    _WarningMsgList = _WarningMsgList.Where(x => dtNow.Subtract(x.Value.Item1).TotalSeconds < 5)
                                    .ToDictionary(t => t.Key, t => t.Value);

                    if (bNewText)
                    {
                        _WarningMsgList.Add(warningType, Tuple.Create(dtNow, Text, position));
                    }
                    else
                    {
                        _WarningMsgList.Clear();
                    }
                    // Keys on message text, so two live warnings with identical text make
                    // ToDictionary throw; the catch swallows it and no event fires for that call.
                    Dictionary<String, int> _MsgList = _WarningMsgList.Select(x => x.Value).ToDictionary(t => t.Item2, t => t.Item3);
                    OnPropertyChanged(_MsgList);
                }
                catch(Exception )
                {
                }
            }
        }

        public void OnPropertyChanged(Dictionary<String, int> MessageList)
        {
            PropertyChanged?.Invoke(MessageList, new PropertyChangedEventArgs(""));
        }

        /// <summary>
        /// Returns true in every case.
        /// </summary>
        public Boolean IsPopupEnabled()
        {
            return true;
        }
    }
}
