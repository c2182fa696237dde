using System.Runtime.InteropServices;
using IXSurfaceApp;
using IXSurfaceApp.Service;
using PritaRen.Core;
using PritaRen.Core.CPComms;
using PritaRen.Core.Models;
using PritaRen.Core.Services;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PritaRen.Tests.CP
{
    /// <summary>
    /// The CP link as the app makes it (IXServiceFactory, CPService), against the device stand-in.
    /// </summary>
    public class CPServiceTests
    {
        private static ICPService Bind()
        {
            var factory = new IXServiceFactory();
            factory.StartService(null);
            Assert.True(factory.BindService(null));
            Globals.IoC.Register<ICPService, ICPService>(factory.Comms, PritaRen.Core.simple_ioc.LifecycleScope.Singleton, true);
            Globals.Features = new IXSurfaceAppFeatures();
            return factory.Comms;
        }

        [Fact]
        public void LinkComesUpAndReportsTheDevicesIdentity()
        {
            var cp = Bind();

            Assert.True(cp.IsInitialized);
            Assert.False(cp.IsFactoryMode);
            var version = cp.GetVersionData();
            Assert.Equal((2, 1, 0), (version.SG3Major, version.SG3Minor, version.SG3Build));
            Assert.Equal((1, 4, 7), (version.FirmwareMajor, version.FirmwareMinor, version.FirmwareBuild));
            Assert.Equal(0x30, version.ProductCode);
            Assert.Equal(3, version.SG3ProtocolVersion);
            Assert.Equal("IXSR0001234567", cp.GetSerialNumber().TrimEnd('\0'));
        }

        [Fact]
        public void WrittenFieldReadsBack()
        {
            var cp = Bind();
            var field = new FieldDataX { GroupId = 0x42, SubGroupId = 3, SubGroupIndex = 1 };

            cp.SetField(field, (ushort)0xBEEF);

            Assert.Equal((ushort)0xBEEF, cp.GetCPField<ushort>(field));
            Assert.Equal((ushort)0, cp.GetCPField<ushort>(new FieldDataX { GroupId = 0x42, SubGroupId = 3, SubGroupIndex = 2 }));

            // A value longer than a field holds is refused by the CP, and each kind of write says so.
            Assert.Equal(CPServiceError.ERR_INVALID_PARAM, Assert.Throws<SG3CPApiException>(() => cp.SetField(field, new TooLong())).Error);
            Assert.Throws<SG3CPApiException>(() => cp.SetFieldBytes(field, new byte[300]));
            Assert.Throws<SG3CPApiException>(() => cp.SetFieldWords(field, new short[150]));
            Assert.Equal((ushort)0xBEEF, cp.GetCPField<ushort>(field));
        }

        [StructLayout(LayoutKind.Sequential, Size = 300)]
        private struct TooLong
        {
            public byte First;
        }

        [Fact]
        public void SettingsSentThroughTheServiceReadBack()
        {
            var cp = Bind();

            cp.SetModelType(ModelType.Boat);
            Assert.Equal(ModelType.Boat, cp.GetModelType());
            cp.SetTrimPercent(EDriveMode.Normal, Trimmer.Ch2_Trim_Up, 25);
            // Both directions of one trim address the same CP trim.
            Assert.Equal(25, cp.GetTrimPercent(Trimmer.Ch2_Trim_Down));
            cp.SetVSwitchPosition(3, 2);
            Assert.Equal(2, cp.GetVSwitchPosition(3));
        }

        [Fact]
        public void SystemRegionPassesOnlyOneAndReportsItAsEU()
        {
            var cp = Bind();

            cp.SetSystemRegion(5);
            Assert.Equal(0, cp.GetSystemRegion());
            Assert.Equal("US", cp.GetVersionData().Region);
            cp.SetSystemRegion(1);
            Assert.Equal("EU", cp.GetVersionData().Region);
        }

        [Fact]
        public void RfPidIsMadeFromTheNibblesOfTheRfVersion()
        {
            var cp = Bind();

            cp.SetField(new FieldDataX { GroupId = 208, SubGroupId = 10 }, (byte)0x23);

            Assert.Equal("TE", cp.GetRfPID());
        }

        [Fact]
        public void RfStateFollowsEnableAndTheRfField()
        {
            var cp = Bind();

            cp.EnableRFCommunications(true);
            Assert.True(cp.IsRFEnabled());
            cp.EnableRFCommunications(false);
            Assert.False(cp.IsRFEnabledCached());
            Assert.False(cp.IsRFEnabled());
        }

        [Fact]
        public void RawCalibrationInputsAreReordered()
        {
            var cp = Bind();

            cp.SetRadioCalibrationValues(new short[] { 1, 2, 3 }, new short[] { 900, 900, 900 }, new short[] { 100, 200, 300 });
            cp.SetChannelCalibrationValues(EGlueIndex.Knob, 0, 900, 400);

            var inputs = cp.GetRadioRawCalibrationInputs();
            Assert.Equal(new short[] { 300, 400, 200 }, inputs.Take(3).ToArray());
        }

        [Fact]
        public void LaunchModeUsesTheSoftSwitchWhenTheModelSaysSo()
        {
            var cp = Bind();

            cp.SetLaunchModeAvailable(true);
            Assert.Equal(1, cp.GetSoftSwitchPosition(1));
            cp.SetLaunchModeAvailable(false);
            Assert.Equal(0, cp.GetSoftSwitchPosition(1));
        }

        [Fact]
        public void FieldsBeforeInitializeAreDefaultAndPushAfterTerminateThrows()
        {
            ICPService idle = new CPService();
            Assert.Equal((ushort)0, idle.GetCPField<ushort>(new FieldDataX { GroupId = 0x42, SubGroupId = 3, SubGroupIndex = 1 }));

            var cp = Bind();
            cp.Terminate();
            Assert.False(cp.IsInitialized);
            Assert.Throws<SG3CPApiException>(() => cp.PushModelDump());
            cp.Initialize(null, null, null);
            Assert.True(cp.IsInitialized);
            cp.PushModelDump();
        }
    }
}
