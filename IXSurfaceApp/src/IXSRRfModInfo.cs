using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using PritaRen;
using PritaRen.Core;
using PritaRen.Core.CPComms;
using PritaRen.Core.RfMod;
using PritaRen.Core.Services;
using PritaRen.Core.Utils;
using System.IO;
using AStream = System.IO.Stream;

namespace IXSurfaceApp
{
    /// <summary>
    /// Checks whether the radio module's firmware matches the bundled image and flashes it through
    /// the CP bootloader, one checked record at a time, reporting progress through ProgressUpdated.
    /// </summary>
    public class IXSRRfModInfo : IRfUpdater
    {
        private const string StxFileName = "Firmware/Plano-0A.stx";

        /// <summary>
        /// Bundled firmware version; it must be kept in step with the file named by StxFileName, or
        /// RfModIsUpToDate will keep asking for an update or never ask.
        /// </summary>
        private readonly int _embeddedRfCodeVersion = 0x00A;
        private readonly string _embeddedRfPidStr = "SU";
        private int _installedRfCodeVersion = 0;
        private RfModType _rfModType;
        private ICPService _cp = null;
        private Context _context;

        // Bootloader commands
        private const int STX_CMD_STARTUPDATE = 0;
        private const byte STX_CMD_SEND_RECORD = 1;
        private const byte STX_CMD_SEND_GO_CMD = 2;

        /// <summary>
        /// Working buffer size; it must hold the largest single read, a 523-byte record.
        /// </summary>
        private const int BOOTLOADER_REQUEST_SIZE = 526;

        // Start byte of a bootloader NAK response
        private const byte BOOTLOADER_NAK = 0x80;

        // Number of record bytes sent to the CP at a time
        private const byte STX_UART_RECORD_CHUNK_SIZE = 120;

        // Expected Bootloader Product Code
        private const int STX_EXPECTED_BOOT_PRODUCT_CODE = 0x44;

        // Expected application Product Code
        private const int STX_EXPECTED_PRODUCT_CODE = 0x46;

        /// <summary>
        /// The three bootloader fields share group 0xB9 and differ only by sub-group: 2 carries
        /// record chunks, 1 carries commands and 3 carries the reset.
        /// </summary>
        private IFieldData _sendChunkFieldId = new FieldDataX { GroupId = 0xB9, SubGroupId = 2 };
        private IFieldData _sendCmdFieldId = new FieldDataX { GroupId = 0xB9, SubGroupId = 1 };
        private IFieldData _resetFieldId = new FieldDataX { GroupId = 0xB9, SubGroupId = 3 };

        /* Checksum seed matching the bundled stx file */
        private const ushort CHECKSUM_SEED = 0x170;

        public event EventHandler<int> ProgressUpdated;

        /// <summary>
        /// Constructor.
        /// </summary>
        public IXSRRfModInfo(Context context)
        {
            _context = context;
        }

        /// <summary>
        /// Return true if the installed RF Code matches the embedded RF Code.
        /// </summary>
        /// <returns>True if Installed RF Code matches, or no update can be done</returns>
        public bool RfModIsUpToDate()
        {
            // The CP service is resolved lazily and cached, so a later call can still pick it up
            // if it was not registered on the first call.
            if (_cp == null)
                _cp = Globals.IoC.Resolve<ICPService>();

            if (_cp == null)
            {
                // Trying to do an upgrade if the CP is null would cause a crash
                SollazaLogger.WriteLine("**** RFMod: NO CP?!?");
                // Returning true means "no update needed", so a missing CP never starts a flash.
                return true;
            }

            _installedRfCodeVersion = _cp.GetRfCodeVersion();
            _rfModType = _cp.GetRfModType();
            SollazaLogger.WriteLine($"**** RFMod: Type={_rfModType}, CodeVer={_installedRfCodeVersion:X}");

            // Only TI modules are compared against the bundled file; any other type is reported as
            // up to date.
            if (_rfModType != RfModType.TI)
            {
                SollazaLogger.WriteLine($"**** RFMod: NOT TI?!?");
                return true;
            }

            /* Code version of the RF module as found on the CP, and what the bundled firmware file contains */
            return (_embeddedRfCodeVersion == _installedRfCodeVersion);
        }

        /// <summary>
        /// Return the version of the bundled RF Code.
        /// </summary>
        /// <returns></returns>
        public string EmbeddedRfVersionString()
        {
            return _embeddedRfPidStr;
        }

        /// <summary>
        /// Update the RF Code to the one bundled with the app.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoOptimization)]
        public async Task<bool> UpdateFirmware()
        {
            byte[] stxFileContents;
            bool retVal = false;

            AStream stream = null;

            try
            {
                stxFileContents = ExtractStxFile();
                SollazaLogger.WriteLine($"**** RFMod: STX File size = {stxFileContents.Length}");
                // Any exception, including a missing asset, ends as false instead of propagating.
                retVal = PerformUpdate(stxFileContents);
            }
            catch
            {
                retVal = false;
            }
            finally
            {
                stream?.Close();
            }

            return retVal;
        }

        /// <summary>
        /// Update the RF Code from the given file.
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public async Task<bool> UpdateFirmwareFromFile(string filepath)
        {
            byte[] stxFileContents;
            bool retVal = false;

            AStream stream = null;

            try
            {
                using (var fileStream = System.IO.File.OpenRead(filepath))
                {
                    stream = fileStream;
                    stxFileContents = ReadFile(stream);
                    // PerformUpdate runs while the file is still open; the finally close is a
                    // second close of the same stream.
                    retVal = PerformUpdate(stxFileContents);
                }
            }
            catch
            {
                retVal = false;
            }
            finally
            {
                stream?.Close();
            }

            return retVal;
        }

        /// <summary>
        /// Common processing, regardless if we are using bundled firmware or not.
        /// </summary>
        /// <param name="stxFile"></param>
        /// <returns></returns>
        private bool PerformUpdate(byte[] stxFile)
        {
            CPServiceError ret = CPServiceError.None;

            // ExtractStxFile returns an empty array on failure, so an empty file means the asset
            // could not be read rather than a bad extension.
            if (stxFile.Length > 0)
            {
                bool wasTxLocked = true;
                bool wasHeartbeatEnabled = true;

                // When _cp is null the defaults of true/true are what get "restored" afterwards,
                // but both restore calls are skipped anyway.
                if (_cp != null)
                {
                    wasTxLocked = _cp.setTransmitLock(true);
                    wasHeartbeatEnabled = _cp.SetHeartbeatEnabled(false);
                }

                // A little delay allows the transmit lock to take affect
                Task.Delay(750).Wait();

                // Transmit is locked and the heartbeat is off for the whole flash, and both are
                // put back to their earlier states afterwards, in reverse order.
                ret = UpdateRfModUsingStxFile(stxFile);

                if (_cp != null)
                {
                    _cp.SetHeartbeatEnabled(wasHeartbeatEnabled);
                    _cp.setTransmitLock(wasTxLocked);
                }

                SollazaLogger.WriteLine($"**** UpdateRfMod Finished. ret = {ret}");
            }
            else
            {
                ret = CPServiceError.InvalidSTXFileExtension;
            }

            return (ret == CPServiceError.None);
        }

        private SpmBootloaderResponse SendCommand(int cmdId, int offset)
        {
            // The command id is carried in SubGroupIndex of the shared field object, so it is
            // overwritten on each call; the offset argument is not sent.
            _sendCmdFieldId.SubGroupIndex = (byte)cmdId;

            return _cp.GetCPFieldWithTimeout<SpmBootloaderResponse>(_sendCmdFieldId, 5000);
        }

        private void SendRadioReset()
        {
            _cp.SetField(_resetFieldId, (byte) 1, 0);
        }


        private CPServiceError UpdateRfModUsingStxFile(byte[] fileContents)
        {
            CPServiceError err = CPServiceError.None;
            SpmBootloaderResponse bootResponse = new SpmBootloaderResponse();

            // A single buffer is reused for the header, the skipped fields and every record, so
            // each read overwrites the previous contents.
            byte[] chunk = new byte[BOOTLOADER_REQUEST_SIZE];

            bool wantReset = false;

            /* Start the update */
            SollazaLogger.WriteLine("**** RFMod: Sending Start RF Update Command");
            bootResponse = SendCommand(STX_CMD_STARTUPDATE, -1);

            if (bootResponse.startByte == BOOTLOADER_NAK)
            {
                SollazaLogger.WriteLine("**** RFMod: STARTUPDATE Error: ");
                bootResponse.Dump();
                err = CPServiceError.BootloaderStartError;
            }
            else
            {
                // The RF Module may not respond to the updater app if it believes it's already got valid code.
                // So make sure it get's a reset cmd no matter what.
                wantReset = true;

                // Past a non-NAK start, every path ends with a radio reset, including a
                // product-code mismatch or a bad file.
                IdRequestAckResponse idResponse = bootResponse.GetIdRequestAckResponse();

                byte bootProdId = idResponse.BootProductID;
                byte appProdId = idResponse.AppProductID;

                /* If we got a successful ACK response,
                 * make sure it's for the expected Product Code */
                if ((bootProdId != STX_EXPECTED_BOOT_PRODUCT_CODE)
                    || ((appProdId != STX_EXPECTED_PRODUCT_CODE) && (appProdId != 0xFF)))
                {
                    SollazaLogger.WriteLine($"**** RFMod: Unexpected Product Code: BT: {bootProdId}, AP: {appProdId}");
                    err = CPServiceError.InvalidProductCode;
                }
                else
                {
                    try
                    {
                        using (MemoryStream stream = new MemoryStream(fileContents))
                        {
                            /* Read the .STX fixed header */
                            if (stream.Read(chunk, 0, 11) == 11)
                            {
                                STRU_STX_FIXED_HEADER hdr = new STRU_STX_FIXED_HEADER();
                                hdr.FromBytes(chunk, 0);

                                if (hdr.sigStr == "\x89SAX\r\n\x1A\n")
                                {
                                    byte version = hdr.version;

                                    byte productCodeCount = hdr.productCodeCount;

                                    // Only header versions 1 and 2 are understood; version 2 adds
                                    // a 30-byte version string after the product codes.
                                    if ((version == 1) || (version == 2))
                                    {
                                        if (productCodeCount != 0)
                                        {
                                            /* Bypass product-Code[] */
                                            stream.Read(chunk, 0, productCodeCount);
                                        }

                                        if (version == 2)
                                        {
                                            /* Bypass the firmware version string */
                                            stream.Read(chunk, 0, 30);
                                        }
                                    }
                                    else
                                    {
                                        err = CPServiceError.InvalidSTXFileContents;
                                    }
                                }
                                else
                                {
                                    err = CPServiceError.InvalidSTXFileContents;
                                }
                            }
                            else
                            {
                                err = CPServiceError.InvalidSTXFileContents;
                            }

                            if (err != CPServiceError.None)
                            {
                                stream.Close();
                            }
                            else
                            {
                                SollazaLogger.WriteLine($"**** RFMod: Sending file. Size = {stream.Length}");

                                /* The builtin versions of the firmware files seemed to be missing the final record,
                                 * so we'll watch for the end of file here rather than just the Go command.
                                 */
                                bool allDone = false;

                                int chunkCount = 0;

                                while (!allDone)
                                {
                                    int offset = (int)stream.Position;

                                    STRU_STX_UART_RECORD record = new STRU_STX_UART_RECORD();

                                    // Records are a fixed 523 bytes, and the checksum covers the
                                    // first 521, so the last two bytes presumably hold the stored
                                    // checksum that FromBytes reads. A trailing partial record
                                    // fails the whole update.
                                    if (stream.Read(chunk, 0, 523) == 523)
                                    {
                                        ushort checksum = fskCRC(chunk, 521);

                                        record.FromBytes(chunk, 0);

                                        if (checksum != record.checksum)
                                        {
                                            SollazaLogger.WriteLine($"**** RFMod: !! Checksum failed at offset {offset}");
                                            err = CPServiceError.InvalidSTXFileContents;
                                            break;
                                        }

                                        // A record gets up to three attempts, with a 250 ms pause
                                        // only before the third.
                                        err = WriteUartRecord(record, offset);
                                        if (err != CPServiceError.None)
                                        {
                                            SollazaLogger.WriteLine($"**** RFMod: !! Send failed, retrying");
                                            err = WriteUartRecord(record, offset);

                                            if (err != CPServiceError.None)
                                            {
                                                Task.Delay(250).Wait();

                                                SollazaLogger.WriteLine($"**** RFMod: !! Send failed again, retrying");
                                                err = WriteUartRecord(record, offset);
                                            }
                                        }

                                        if (err != CPServiceError.None)
                                        {
                                            SollazaLogger.WriteLine($"**** RFMod: !! Record write failed at offset {offset}");
                                            break;
                                        }

                                        long currentPosn = stream.Position;
                                        long streamLen = stream.Length;

                                        // The Go command is sent as soon as the stream runs out
                                        // after a full record, and not on seeing a Go record.
                                        if (currentPosn >= streamLen)
                                        {
                                            /* Send the Go Command */
                                            bootResponse = SendCommand(STX_CMD_SEND_GO_CMD, -1);

                                            if (bootResponse.startByte == BOOTLOADER_NAK)
                                            {
                                                SollazaLogger.WriteLine($"**** RFMod: GO Command failed.");
                                                /* A failed Go command still ends with a reset. */
                                                wantReset = true;
                                                err = CPServiceError.BootloaderStartError;
                                            }

                                            allDone = true;
                                        }
                                        else
                                        {
                                            // Progress comes from the byte position, e.g. 26150 of
                                            // 52300 bytes gives 50; 100 is left for the final
                                            // report.
                                            int progress = (int)(((100 * currentPosn) / streamLen));
                                            ProgressUpdated?.Invoke(this, progress);
                                        }
                                    }
                                    else
                                    {
                                        err = CPServiceError.InvalidSTXFileContents;
                                        break;
                                    }

                                    chunkCount++;
                                }

                                stream.Close();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A throw from the CP, even after good records, fails the update.
                        SollazaLogger.WriteLine(ex);
                        err = ex is SG3CPApiException cpError ? cpError.Error : CPServiceError.NO_RESPONSE;
                    }
                }
            }

            if (wantReset)
            {
                SollazaLogger.WriteLine($"**** RFMod: Resetting RF Module");
                SendRadioReset();
            }

            /* The above block could fail for various reasons. In any case,
             * we need to set the progress bar to 100% so the bar becomes invisible.
             */
            ProgressUpdated?.Invoke(this, 100);

            return err;
        }

        private CPServiceError WriteUartRecord(STRU_STX_UART_RECORD record, int offset)
        {
            CPServiceError err = CPServiceError.None;
            byte[] recChunk = record.ToBytes();
            STRU_UART_RECORD_CHUNK chunk = new STRU_UART_RECORD_CHUNK();
            ushort offsetFrom = 0;
            // A record is split into pieces of at most 120 bytes, e.g. 523 bytes goes out as 120,
            // 120, 120, 120 and 43, each tagged with its offset within the record.
            int byteCount = recChunk.Length;

            /* We have to write STX_UART_RECORD_CHUNK_SIZE bytes at a time,
             * so ship it out in chunks */
            while (byteCount > 0)
            {
                byte doByte = 0;

                if (byteCount > STX_UART_RECORD_CHUNK_SIZE)
                {
                    doByte = STX_UART_RECORD_CHUNK_SIZE;
                }
                else
                {
                    doByte = (byte)byteCount;
                }

                chunk.offset = offsetFrom;
                chunk.numBytes = doByte;
                Array.Copy(recChunk, offsetFrom, chunk.data, 0, doByte);

                /* Send it to CP for transmit */
                _cp.SetField(_sendChunkFieldId, chunk, 0);
                offsetFrom += doByte;
                byteCount -= doByte;
            }

            /* Now do the deed: Write the record to flash */
            SpmBootloaderResponse bootResponse = SendCommand(1, offset);

            if (bootResponse.startByte == BOOTLOADER_NAK)
            {
                SollazaLogger.WriteLine($"**** RFMod: SEND_RECORD Error: ");
                bootResponse.Dump();
                err = CPServiceError.BootloaderStartError;
            }

            return err;
        }


        /**
         * We have to calc the checksum the same as on the RF module,
         * which is different from the STX standard.
         * This is a 16-bit calculation.
         */
        private ushort fskCRC(byte[] data, ushort len)
        {
            // This is a plain 16-bit sum of the bytes starting from the seed, and it wraps on
            // overflow. For example, 0x170 plus bytes 0x01 and 0x02 gives 0x173.
            ushort crc = CHECKSUM_SEED;

            for (int i = 0; i < len; i++)
            {
                crc += data[i];
            }

            return crc;
        }

        /// <summary>
        /// Reads our special case for retrieving the .stx file from Assets.
        /// Android file assets can't be generated on the fly (easily),
        /// so we read chunks and leave the assets bit to the generic Stream class.
        /// </summary>
        /// <returns></returns>
        public byte[] ExtractStxFile()
        {
            byte[] stxData;
            AStream inStream = null;

            try
            {
                inStream = _context.Assets.Open(StxFileName);
                List<byte> contents = new List<byte>();

                // Reading goes on until Read returns 0, so short reads from the asset stream are
                // handled.
                int size = ReadChunk(inStream, contents);

                while (size > 0)
                {
                    size = ReadChunk(inStream, contents);
                }

                stxData = contents.ToArray();
            }
            catch
            {
                stxData = new byte[0];
            }
            finally
            {
                inStream?.Close();
            }

            return stxData;
        }

        /// <summary>
        /// Read a chunk from the stream.
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="contents"></param>
        /// <returns></returns>
        private int ReadChunk(AStream stream, List<byte> contents)
        {
            byte[] chunk = new byte[1024];
            int size = stream.Read(chunk, 0, 1024);

            // Only the bytes actually read are appended, so the final partial chunk adds no
            // padding.
            contents.AddRange(new ArraySegment<byte>(chunk, 0, size).ToArray());

            return size;
        }

        /// <summary>
        /// Reads the file contents from the stream until the end is reached.
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public byte[] ReadFile(AStream stream)
        {
            List<byte> contents = new List<byte>();

            int size = ReadChunk(stream, contents);

            while (size > 0)
            {
                size = ReadChunk(stream, contents);
            }

            return contents.ToArray();
        }
    }
}
