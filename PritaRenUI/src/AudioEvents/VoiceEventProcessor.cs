using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnitType = PritaRen.Core.Services.UnitType;

namespace PritaRen.UI.AudioEvents
{
    public static class VoiceEventProcessor
    {
        static Dictionary<string, Trimmer> _macroMapping = new Dictionary<string, Trimmer>()
        {
            { "$POS_E" , Trimmer.Engine},
            { "$POS_H" , Trimmer.Hull},
            { "$POS_I" , Trimmer.Interceptor},
            { "$POS_L" , Trimmer.Lift},
            { "$POS_R" , Trimmer.Rudder},
        };

        private static SystemSettings _settings = null;
        private static MonitorStatus _monitor = null;

        private static INotificationService _soundService = null;

        /// <summary>
        /// Services are resolved lazily. If no notification service is registered, nothing is
        /// spoken.
        /// </summary>
        public static void ProcessVoiceEvent(string Data, double updatedVolume)
        {
            if (_settings == null)
                _settings = Globals.IoC.Resolve<SystemSettings>();
            if (_monitor == null)
                _monitor = Globals.IoC.Resolve<MonitorStatus>();
            if (_soundService == null && Globals.IoC.IsRegistered(typeof(INotificationService)))
                _soundService = (Globals.IoC.Resolve<INotificationService>());
            if (_soundService != null)
            {
                if (!string.IsNullOrEmpty(Data))
                {
                    string processStr = MacroProcessor(Data);
                    _soundService.SpeakText(processStr, updatedVolume);
                }
            }
        }

        static string MacroProcessor(string Data)
        {
            int val = 0;
            string directionStr = "";
            if (string.IsNullOrEmpty(Data))
                return string.Empty;

            string processedString = Data;

            //find all macros
            //Example - Hello there $WTEMP Data check
            string[] elements = Data.Split(' ');
            if (elements == null)
                return processedString;

            List<string> macros = new List<string>();

            foreach (string str in elements)
            {
                if (str.StartsWith("$"))
                    macros.Add(str);
            }

            // Longer macros are replaced first, so a macro that is a prefix of another (such as
            // $POS inside $POS_E) cannot corrupt the longer one.
            foreach (string macro in macros.OrderByDescending(x => x.Length).ToList())
            {
                bool isProcessed = true;
                directionStr = "";
                // Names are matched case-insensitively, but Replace uses the original token, so it
                // matches the exact case as written.
                string macroaux = macro.ToUpper();
                switch (macroaux)
                {
                    case "$THROTTLETRIM":
                        val = _monitor.ThrottleCurrentTrim;
                        // A trim of -5 is spoken as "5Down", and 0 has no direction word.
                        if (val < 0)
                        {
                            directionStr = "Down";
                        }
                        else if (val > 0)
                        {
                            directionStr = "Up";
                        }
                        val = Math.Abs(val);
                        processedString = processedString.Replace(macro, val.ToString() + directionStr);
                        break;
                    case "$STEERINGTRIM":
                        val = _monitor.SteeringCurrentTrim;
                        if (val < 0)
                        {
                            directionStr = "Left";
                        }
                        else if (val > 0)
                        {
                            directionStr = "Right";
                        }
                        val = Math.Abs(val);
                        processedString = processedString.Replace(macro, val.ToString() + directionStr);
                        break;
                    case "$DMODE":
                        processedString = processedString.Replace(macro, _settings.CurrentModel.CurrentDriveMode.Name);
                        break;
                    default:
                        isProcessed = false;
                        break;

                }
                //Trim positions
                if (!isProcessed)
                {
                     if (_macroMapping.ContainsKey(macroaux))
                    {
                        Trimmer trim = _macroMapping[macroaux];
                        int pos = _monitor.GetTrimmerPosition(trim);

                        processedString = processedString.Replace(macro, pos.ToString());
                        isProcessed = true;
                    }
                }

                if (!isProcessed)
                {
                    TelemetryAttributeKeyValue propValue = TelemetryAttributes.GetInstance().GetValue(macro);

                    if (propValue.ErrFlag == 0)
                    {
                        if (propValue.DataType == TeleAttributesDataType.Numeric)
                        {
                            double value = 0;
                            // A Number value that fails to parse leaves the macro text in place.
                            if (double.TryParse(propValue.Value.ToString(), out value))
                            {
                                // Receiver-side readings count only while telemetry is active.
                                // Numbers are rounded to 3 decimals before being spoken.
                                bool isTelemRxDataValid = propValue.IsRxTelemetry ? _monitor.TelemetryIsActive : true;                                

                                if (propValue.IsValid && isTelemRxDataValid)
                                {                                  
                                    value = Math.Round((double)value, 3);
                                    processedString = processedString.Replace(macro, value.ToString() + " " + propValue.UnitLabel);
                                }
                                else
                                {
                                    //invalid data - reset the data string
                                    processedString = processedString.Replace(macro, " NO DATA ");
                                }
                            }
                        }
                        else if (propValue.DataType == TeleAttributesDataType.Time)
                        {
                            string str = propValue.Value.ToString();
                            if (propValue.IsValid)
                            {
                                processedString = processedString.Replace(macro, ProcessTimer(str));
                            }
                            else
                            {
                                //invalid data - reset the data string
                                processedString = processedString.Replace(macro, " NO DATA ");
                            }
                        }
                        else if (propValue.DataType == TeleAttributesDataType.Text)
                        {
                            string str = propValue.Value.ToString();
                            if (propValue.IsValid)
                            {
                                processedString = processedString.Replace(macro, str + " " + propValue.UnitLabel);
                            }
                            else
                            {
                                //invalid data - reset the data string
                                processedString = processedString.Replace(macro, " NO DATA ");
                            }
                        }
                        else if (propValue.DataType == TeleAttributesDataType.LongDate)
                        {
                            if (propValue.IsValid)
                            {
                                string str = Convert.ToDateTime(propValue.Value).ToLongTimeString();
                                processedString = processedString.Replace(macro, str + " " + propValue.UnitLabel);
                            }
                            else
                            {
                                //invalid data - reset the data string
                                processedString = processedString.Replace(macro, " NO DATA ");
                            }
                        }
                        else if (propValue.DataType == TeleAttributesDataType.ShortDate)
                        {
                            if (propValue.IsValid)
                            {
                                string str = Convert.ToDateTime(propValue.Value).ToShortDateString();
                                processedString = processedString.Replace(macro, str + " " + propValue.UnitLabel);
                            }
                            else
                            {
                                //invalid data - reset the data string
                                processedString = processedString.Replace(macro, " NO DATA ");
                            }
                        }

                    }
                    else if (propValue.ErrFlag == 1)
                    {
                        //Analog/Digital
                        if (propValue.Value != null)
                        {
                            processedString = processedString.Replace(macro, " "+ propValue.Value.ToString() + " ");
                        }
                        else
                        {
                            processedString = processedString.Replace(macro, " ERROR DATA ");
                        }
                    }
                    else
                    {
                        processedString = processedString.Replace(macro, " "+ propValue.ErrMsg + " ");
                    }
                }
            }
            return processedString;
        }

        static string ProcessPosition(ECPSIDS id, ref string processedString, string macro)
        {
            Trimmer trim = TrimmerMap.TrimmerFromDevID(id);
            int pos = _monitor.GetTrimmerPosition(trim);

            return processedString.Replace(macro, pos.ToString());
        }

        /// <summary>
        /// Turns "m:s" into speakable text, with seconds rounded to the nearest 5 to decide minute
        /// rounding. For example, "2:58" rounds 58 to 60 and becomes "3 Minutes"; "2:20" becomes "2
        /// Minutes 20 Seconds"; "0:7" becomes "7". If there are fewer than 2 parts, an empty string
        /// is returned.
        /// </summary>
        static string ProcessTimer(string time)
        {
            if (string.IsNullOrWhiteSpace(time))
            {
                return "";
            }
            string[] parts = time.Split(':');
            if (parts.Length < 2)
            {
                return "";
            }
            string finalStr = string.Empty;
            bool isMin = int.TryParse(parts[0], out int timeveValue);
            bool isSec = int.TryParse(parts[1], out int timerSec);

            if (!isMin)
                timeveValue = 0;

            if (!isSec)
                timerSec = 0;

            int roundMin = (int)(Math.Round((double)timerSec / 5, 0) * 5);
            bool isNegative = false;
            // The sign comes from the text, because "-0" parses as 0 and would otherwise lose the
            // sign.
            if (parts[0].StartsWith("-"))
            {
                isNegative = true;
            }
            if (timeveValue == 0)
            {
                if (isNegative)
                {
                    finalStr = "Minus " + timerSec;
                    if (roundMin >= 60)
                        finalStr = "Minus One Minute";
                }
                else
                {                    
                    finalStr = timerSec.ToString();
                    if (timerSec > 10)
                        finalStr += " Seconds";
                    if (roundMin >= 60)
                        finalStr = "One Minute";
                }
            }
            else
            {
                if (roundMin < 5)
                {
                    if (timeveValue == -1 || timeveValue == 1)
                        finalStr = timeveValue + " Minute";
                    else
                    finalStr = timeveValue + " Minutes";
                }
                else if (roundMin > 55)
                {
                    if (!isNegative)
                        timeveValue++;
                    else
                        timeveValue--;

                    if (timeveValue == -1 || timeveValue == 1)
                        finalStr = timeveValue + " Minute";
                    else
                        finalStr = timeveValue + " Minutes";
                }
                else
                {
                    if (timeveValue == -1 || timeveValue == 1)
                        finalStr = timeveValue + " Minute";
                    else
                        finalStr = timeveValue + " Minutes";
                    if(timerSec > 0)
                        finalStr = finalStr + " " + timerSec + " Seconds";
                }
            }
            return finalStr;
        }
    }
}
