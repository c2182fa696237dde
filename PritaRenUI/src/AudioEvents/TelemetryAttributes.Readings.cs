using System;
using PritaRen.Core.Models.Smart;
using PritaRen.Core.Services;
using PritaRen.Core.Telemetry;

namespace PritaRen.UI.AudioEvents
{
    /// <summary>
    /// Where each attribute's reading comes from: the smart batteries and the telemetry that the
    /// monitor keeps, the transmitter's battery, and the timers.
    /// </summary>
    public sealed partial class TelemetryAttributes
    {
        private void GetTelemetryValueByEnum(TeleAttributes oAttrib, ref TelemetryAttributeKeyValue obj)
        {
            if (_teleDefaults.TryGetValue(oAttrib, out TelemAttributeInfo info))
            {
                obj.Units = info.Units;
                obj.DataType = info.DataType;
            }
            obj.ValueUS = 0;
            obj.ValueMetric = 0;

            var rpm = _monitor.RpmData;
            var esc = _monitor.EscData;
            var qos = _monitor.QosData;
            var gps = _monitor.GpsData;
            switch (oAttrib)
            {
                case TeleAttributes.BatCurrent:
                case TeleAttributes.BatImbalance:
                case TeleAttributes.BatTemp:
                case TeleAttributes.BatVoltage:
                case TeleAttributes.BatCapacity:
                case TeleAttributes.BatCellVoltage:
                    GetIndividualBatteryValueByEnum(ref obj, _monitor.SmartBatteries[0], oAttrib);
                    break;
                case TeleAttributes.Bat2Current:
                case TeleAttributes.Bat2Imbalance:
                case TeleAttributes.Bat2Temp:
                case TeleAttributes.Bat2Voltage:
                case TeleAttributes.Bat2Capacity:
                case TeleAttributes.Bat2CellVoltage:
                    GetIndividualBatteryValueByEnum(ref obj, _monitor.SmartBatteries[1], oAttrib);
                    break;
                case TeleAttributes.BatAverageImbalance:
                case TeleAttributes.BatAverageCellVoltage:
                    GetBatteryValueByEnum(ref obj, _monitor.SmartBatteries[0], _monitor.SmartBatteries[1], oAttrib);
                    break;
                case TeleAttributes.Tx_voltage:
                    SetReading(ref obj, _monitor.TxVoltage);
                    break;
                case TeleAttributes.Tx_voltage_percent:
                    SetReading(ref obj, _batterySvc?.CurrentPercent);
                    break;
                case TeleAttributes.Timer1:
                case TeleAttributes.Timer2:
                case TeleAttributes.Timer3:
                    var time = _timerSvc.GetTimer(oAttrib - TeleAttributes.Timer1 + 1).Value;
                    obj.ValueUS = $"{(time < TimeSpan.Zero ? "-" : "")}{Math.Abs((int)time.TotalMinutes)}:{Math.Abs(time.Seconds):00}";
                    obj.ValueMetric = obj.ValueUS;
                    obj.IsValid = true;
                    break;
                case TeleAttributes.Amps:
                    SetReading(ref obj, _monitor.AmpsData?.Amps);
                    break;
                case TeleAttributes.RPM_RPM:
                    SetReading(ref obj, rpm?.Rpm);
                    break;
                case TeleAttributes.RPM_Volts:
                case TeleAttributes.Pack_voltage:
                    SetReading(ref obj, rpm?.PackVolts);
                    break;
                case TeleAttributes.RPM_Temperature:
                case TeleAttributes.Temp:
                    SetTemperature(ref obj, rpm?.Temperature);
                    break;
                case TeleAttributes.ESC_RPM:
                    SetReading(ref obj, esc?.Rpm);
                    break;
                case TeleAttributes.ESC_VoltsInput:
                    SetReading(ref obj, esc?.VoltsInput);
                    break;
                case TeleAttributes.ESC_TempFET:
                    SetTemperature(ref obj, esc?.TempFET);
                    break;
                case TeleAttributes.ESC_MotorCurrent:
                    SetReading(ref obj, esc?.CurrentMotor);
                    break;
                case TeleAttributes.ESC_TempBEC:
                    SetTemperature(ref obj, esc?.TempBEC);
                    break;
                case TeleAttributes.ESC_CurrentBEC:
                    SetReading(ref obj, esc?.CurrentBEC);
                    break;
                case TeleAttributes.ESC_VoltsBEC:
                    SetReading(ref obj, esc?.VoltsBEC);
                    break;
                case TeleAttributes.ESC_Throttle:
                    SetReading(ref obj, esc?.Throttle);
                    break;
                case TeleAttributes.ESC_PowerOut:
                    SetReading(ref obj, esc?.PowerOut);
                    break;
                case TeleAttributes.QOS_A:
                    SetReading(ref obj, qos?.FadesA);
                    break;
                case TeleAttributes.QOS_Frames:
                    SetReading(ref obj, qos?.FrameLosses);
                    break;
                case TeleAttributes.QOS_Holds:
                    SetReading(ref obj, qos?.Holds);
                    break;
                case TeleAttributes.QOS_RxVoltage:
                    SetReading(ref obj, qos?.ReceiverVolts);
                    break;
                case TeleAttributes.Voltage:
                    SetReading(ref obj, _monitor.RxVoltageIsValid ? _monitor.RxVoltage : null);
                    break;
                case TeleAttributes.MinVoltage:
                    SetReading(ref obj, _monitor.RxVoltageIsValid ? _monitor.MinRxVoltage : null);
                    break;
                case TeleAttributes.MaxVoltage:
                    SetReading(ref obj, _monitor.RxVoltageIsValid ? _monitor.MaxRxVoltage : null);
                    break;
                case TeleAttributes.GpsLatitude:
                    SetReading(ref obj, gps?.Latitude);
                    break;
                case TeleAttributes.GpsLongitude:
                    SetReading(ref obj, gps?.Longitude);
                    break;
                case TeleAttributes.GpsCourse:
                    SetReading(ref obj, gps?.Course);
                    break;
                case TeleAttributes.GpsHdop:
                    SetReading(ref obj, gps?.Hdop);
                    break;
                case TeleAttributes.Num_satellites:
                    SetReading(ref obj, gps?.Satellites);
                    break;
                case TeleAttributes.GpsAlt:
                    SetReading(ref obj, gps?.Altitude);
                    if (gps != null)
                        obj.ValueUS = UnitConversion.MeterToFeets(gps.Altitude);
                    break;
                case TeleAttributes.GpsSpeed:
                    SetReading(ref obj, gps?.GroundSpeedKph);
                    if (gps != null)
                        obj.ValueUS = gps.GroundSpeedMph;
                    break;
                default:
                    SetReading(ref obj, null);
                    break;
            }
        }

        /// <summary>
        /// A reading that is the same in both unit systems; none yet means not ready.
        /// </summary>
        private static void SetReading(ref TelemetryAttributeKeyValue obj, double? value)
        {
            if (value == null)
            {
                obj.ErrFlag = 1;
                obj.ErrMsg = "Value not ready yet";
                obj.IsValid = false;
                return;
            }
            obj.ValueMetric = value.Value;
            obj.ValueUS = value.Value;
            obj.IsValid = true;
        }

        /// <summary>
        /// A temperature read in degrees Celsius.
        /// </summary>
        private static void SetTemperature(ref TelemetryAttributeKeyValue obj, double? celsius)
        {
            SetReading(ref obj, celsius);
            if (celsius != null)
                obj.ValueUS = UnitConversion.CelsiusToFahrenheit(celsius.Value);
        }
    }
}
