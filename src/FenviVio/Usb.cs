/*
 * Drives a USB HID device through Windows HID and SetupDi calls wrapped in Api. A state machine
 * opens the device whose vendor and product IDs match UsbParams. It then keeps one overlapped
 * input-report read outstanding and rebuilds STX/ETX-framed text messages from the reports for
 * RxMessageCallback. SetCommand and GetCommand build framed 's' and 'g' command strings, pick the
 * smallest serial output report that fits, and write it through SendOutputReport with retries.
 * StateProcessor takes one step per call through Connect, WaitForStx (issue a read), WaitForEtx
 * (poll for its end) and Close. Changing UsbParams while open raises usbAbort, which routes the
 * machine through Close back to Connect.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;
using RWey.Utilities.Extensions;

namespace FenviVio
{
    /// <summary>
    /// State, Run, Suspend, Resume, the frame characters, parent and RxMessageCallback are used
    /// here but not declared, so they come from the base; this class supplies StateProcessor and
    /// the HID I/O.
    /// </summary>
    public class Usb : AmpInterface
    {
        /// <summary>
        /// Attempts made at a feature-report get or set before an exception is thrown; output
        /// reports get three tries, each waiting up to 100 ms for completion.
        /// </summary>
        private const uint c_nFeatureReportRetries = 30;
        private const uint c_nOutputReportRetries = 3;
        private const byte c_nFeatureReportCpuVer = 1;
        private const byte c_nFeatureReportDsp1Ver = 2;
        private const byte c_nFeatureReportDsp2Ver = 3;
        private const byte c_nFeatureReportBootloaderVer = 4;
        private const byte c_nFeatureReportFirmwareUpdate = 15;
        private const byte c_nFeatureReportCpuStatus = 16;
        private const byte c_nFeatureReportDsp1Status = 17;
        private const byte c_nFeatureReportDsp2Status = 18;
        /// <summary>
        /// Serial report IDs come in four tiers by payload size: receive 32–35 and transmit 48–51.
        /// SetCommand and GetCommand send with the transmit IDs.
        /// </summary>
        private const byte c_nInputReportSerialReceive8 = 32;
        private const byte c_nInputReportSerialReceive16 = 33;
        private const byte c_nInputReportSerialReceive32 = 34;
        private const byte c_nInputReportSerialReceive62 = 35;
        private const byte c_nInputReportSerialTransmit8 = 48;
        private const byte c_nInputReportSerialTransmit16 = 49;
        private const byte c_nInputReportSerialTransmit32 = 50;
        private const byte c_nInputReportSerialTransmit62 = 51;
        private const byte c_nReportIdSize = 1;
        private const byte c_nReportVerSize = 2;
        private const byte c_nReportFirmwareUpdateSize = 4;
        private const byte c_nReportCpuStatusSize = 4;
        private const byte c_nReportDspStatusSize = 4;
        /// <summary>
        /// Each serial tier is one length byte plus the text: 9 = 1 + 8, 17 = 1 + 16, 33 = 1 + 32
        /// and 63 = 1 + 62 characters.
        /// </summary>
        private const byte c_nReportSerial8Size = 9;
        private const byte c_nReportSerial16Size = 17;
        private const byte c_nReportSerial32Size = 33;
        private const byte c_nReportSerial62Size = 63;

        /// <summary>
        /// HID interface class GUID, filled by the constructor and passed to UsbFindDevices to list
        /// device paths.
        /// </summary>
        private Guid guid = Guid.Empty;
        /// <summary>
        /// Set only when OpenDevice finds a matching device and released by CloseDevice; every
        /// read, write and feature call goes through it.
        /// </summary>
        private SafeFileHandle deviceHandle = null;
        private string devicePathName = null;
        /// <summary>
        /// Filled by GetDeviceCapabilities when a device opens; its input, output and feature
        /// lengths size every report buffer in this class.
        /// </summary>
        private Api.HIDP_CAPS capabilities;
        /// <summary>
        /// Raised by the UsbParams setter while open; the wait states see it and go to Close, and
        /// Close then goes to Connect instead of Idle.
        /// </summary>
        private bool usbAbort = false;
        /// <summary>
        /// Text gathered since the last frame start; together with StxRecv it persists across input
        /// reports, so one message can span several reports.
        /// </summary>
        private string rxQueue = null;
        private UsbParameters usbParams;
        private bool isOpen;


        /// <summary>
        /// Target of every overlapped read; it stays pinned through gchInputReportBuffer from
        /// Connect to Close so the driver writes to a fixed address.
        /// </summary>
        private Byte[] InputReportBuffer;
        private GCHandle gchInputReportBuffer;
        /// <summary>
        /// Set by InputReportCompletionCallback on a thread-pool thread and polled in WaitForEtx;
        /// because it auto-resets, a successful poll clears it.
        /// </summary>
        private AutoResetEvent inputReportComplete = new AutoResetEvent(false);
        /// <summary>
        /// One overlapped structure is packed at Connect and reused for every read until Close
        /// frees it.
        /// </summary>
        private Overlapped inputReportOverlapped;
        private unsafe NativeOverlapped* inputReportNativeOverlapped = null;
        private bool StxRecv = false;
        /// <summary>
        /// Replaced by SendOutputReport on each try; the completion callback signals whichever
        /// event the field holds at that moment.
        /// </summary>
        private AutoResetEvent outputReportComplete;
        
        internal UsbParameters UsbParams
        {
            get { return usbParams; }
            set
            {
                // Only a changed value acts. While open, usbAbort lets the read loop close and
                // reconnect with the new value; when closed, the machine goes straight to Connect.
                // Setting null while open ends in Close, then Connect, which finds no parameters
                // and goes Idle showing "USB Closed".
                if (usbParams != value)
                {
                    usbParams = value;
                    if (IsOpen)
                    {
                        usbAbort = true;
                    }
                    else
                    {
                        State = eCommState.Connect;
                    }
                    Resume();
                }
            }
        }
        internal override bool IsOpen
        {
            get { return isOpen; }
        }

        /// <summary>
        /// Caches the HID class GUID, sets Close as the AbortState and starts the machine in Idle,
        /// whose StateProcessor step calls Suspend.
        /// </summary>
        internal unsafe Usb(MainForm parent, dRxMessage rxMessageHandler)
            : base(parent, rxMessageHandler)
        {
            // Get the HID class GUID.
            guid = Guid.Empty;
            Api.HidD_GetHidGuid(ref guid);
            AbortState = eCommState.Close;
            Run(eCommState.Idle);
        }

        /// <summary>
        /// value.ToString() formats with the current culture before the string overload builds the
        /// command.
        /// </summary>
        internal override void SetCommand(string channels, string item, int value)
        {
            SetCommand(channels, item, value.ToString());
        }

        /// <summary>
        /// Builds STX, "s", channels, "@" (only when channels is non-empty), item, ":", value, ETX.
        /// Example: channels "1", item "gain", value "3" give 11 characters. That is not under 9,
        /// so it goes into a 17-byte buffer with byte 0 = 11 and report ID 49.
        /// </summary>
        internal override void SetCommand(string channels, string item, string value)
        {
            string tmpCmd = COMM_STX_CHAR + "s" + channels + (channels != "" ? "@" : "") + item + ":" + value + COMM_ETX_CHAR;

            // When closed nothing is sent, yet the command still appears in stsTxMessage below.
            if (IsOpen)
            {
                try
                {
                    Byte[] CommandBytes;
                    // A command fits a tier when its length is below the tier size, leaving room
                    // for the length byte. That byte counts characters, and the text is written as
                    // UTF-8 from byte 1. Commands of 63 characters or more are rejected.
                    if (tmpCmd.Length < c_nReportSerial8Size)
                    {
                        CommandBytes = new byte[c_nReportSerial8Size];
                        CommandBytes[0] = (byte)tmpCmd.Length;
                        System.Text.Encoding.UTF8.GetBytes(tmpCmd, 0, tmpCmd.Length, CommandBytes, 1);
                        SendOutputReport(c_nInputReportSerialTransmit8, CommandBytes);
                    }
                    else if (tmpCmd.Length < c_nReportSerial16Size)
                    {
                        CommandBytes = new byte[c_nReportSerial16Size];
                        CommandBytes[0] = (byte)tmpCmd.Length;
                        System.Text.Encoding.UTF8.GetBytes(tmpCmd, 0, tmpCmd.Length, CommandBytes, 1);
                        SendOutputReport(c_nInputReportSerialTransmit16, CommandBytes);
                    }
                    else if (tmpCmd.Length < c_nReportSerial32Size)
                    {
                        CommandBytes = new byte[c_nReportSerial32Size];
                        CommandBytes[0] = (byte)tmpCmd.Length;
                        System.Text.Encoding.UTF8.GetBytes(tmpCmd, 0, tmpCmd.Length, CommandBytes, 1);
                        SendOutputReport(c_nInputReportSerialTransmit32, CommandBytes);
                    }
                    else if (tmpCmd.Length < c_nReportSerial62Size)
                    {
                        CommandBytes = new byte[c_nReportSerial62Size];
                        CommandBytes[0] = (byte)tmpCmd.Length;
                        System.Text.Encoding.UTF8.GetBytes(tmpCmd, 0, tmpCmd.Length, CommandBytes, 1);
                        SendOutputReport(c_nInputReportSerialTransmit62, CommandBytes);
                    }
                    else throw new UsbException("Command longer than a serial report: " + tmpCmd);
                    
                }
                catch (Exception ex)
                {
                    // Any failure, including the oversize throw and SendOutputReport's timeout,
                    // shows "Error" in red and returns before stsTxMessage is updated.
                    Console.WriteLine(ex.ToString());                    
                    parent.SetStatusLabel("stsTxMessage", "Error", Color.FromArgb(255, 0, 0));
                    return;
                }

            }

            // Reached only when the send succeeded or the device is closed.
            parent.stsTxMessage.Text = tmpCmd;
        }

        /// <summary>
        /// Same framing as SetCommand with "g" and no ":value" part. Example: channels "" and item
        /// "ver" give STX g v e r ETX, 6 characters, which fit the 9-byte tier with byte 0 = 6 and
        /// report ID 48.
        /// </summary>
        internal override void GetCommand(string channels, string item)
        {
            string tmpCmd = COMM_STX_CHAR + "g" + channels + (channels != "" ? "@" : "") + item + COMM_ETX_CHAR;

            if (IsOpen)
            {

                try
                {
                    Byte[] CommandBytes;
                    if (tmpCmd.Length < c_nReportSerial8Size)
                    {
                        CommandBytes = new byte[c_nReportSerial8Size];
                        CommandBytes[0] = (byte)tmpCmd.Length;
                        System.Text.Encoding.UTF8.GetBytes(tmpCmd, 0, tmpCmd.Length, CommandBytes, 1);
                        SendOutputReport(c_nInputReportSerialTransmit8, CommandBytes);
                    }
                    else if (tmpCmd.Length < c_nReportSerial16Size)
                    {
                        CommandBytes = new byte[c_nReportSerial16Size];
                        CommandBytes[0] = (byte)tmpCmd.Length;
                        System.Text.Encoding.UTF8.GetBytes(tmpCmd, 0, tmpCmd.Length, CommandBytes, 1);
                        SendOutputReport(c_nInputReportSerialTransmit16, CommandBytes);
                    }
                    else if (tmpCmd.Length < c_nReportSerial32Size)
                    {
                        CommandBytes = new byte[c_nReportSerial32Size];
                        CommandBytes[0] = (byte)tmpCmd.Length;
                        System.Text.Encoding.UTF8.GetBytes(tmpCmd, 0, tmpCmd.Length, CommandBytes, 1);
                        SendOutputReport(c_nInputReportSerialTransmit32, CommandBytes);
                    }
                    else if (tmpCmd.Length < c_nReportSerial62Size)
                    {
                        CommandBytes = new byte[c_nReportSerial62Size];
                        CommandBytes[0] = (byte)tmpCmd.Length;
                        System.Text.Encoding.UTF8.GetBytes(tmpCmd, 0, tmpCmd.Length, CommandBytes, 1);
                        SendOutputReport(c_nInputReportSerialTransmit62, CommandBytes);
                    }
                    else throw new UsbException("Command longer than a serial report: " + tmpCmd);

                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                    parent.SetStatusLabel("stsTxMessage", "Error", Color.FromArgb(255, 0, 0));
                    return;
                }

            }
            parent.stsTxMessage.Text = tmpCmd;
        }
        
        /// <summary>
        /// One step per call: each case does its work and sets the next State. Connect opens the
        /// device and prepares the read, WaitForStx issues an overlapped ReadFile, WaitForEtx polls
        /// for its end, and Close releases the read resources and then reconnects or idles.
        /// </summary>
        protected override unsafe void StateProcessor()
        {
            uint bytesRead;
            bool returnValue;
            int lastError;
            
            switch (State)
            {
                case eCommState.Idle:
                    Suspend(this);
                    break;

                case eCommState.Connect:

                    // Reconnecting first drops any handle still open.
                    if (IsOpen) CloseDevice();
                    // With no parameters (never set, or cleared by a failed open) there is nothing
                    // to open.
                    if (usbParams == null)
                    {
                        State = eCommState.Idle;
                        parent.SetStatusLabel("stsCommStatus", "USB Closed", Color.Gainsboro);
                        break;
                    }

                    if (OpenDevice(usbParams) == true)
                    {
                        // Asks the HID driver to queue up to 512 input reports, so reports
                        // arriving between reads can wait in the driver.
                        Api.HidD_SetNumInputBuffers(deviceHandle, 512);
                        // Binding to the thread pool makes overlapped completions on this handle
                        // run the IOCompletionCallback packed into each overlapped structure.
                        ThreadPool.BindHandle(deviceHandle);

                        // With fileHandle and the device's capabilities, you can now perform read and write 
                        // operations with the device.

                        // Save the Input report buffer size -- it equals the value of the
                        // HIDP_CAPS.InputReportByteLength member returned by HidP_GetCaps.

                        // Allocate the managed buffer for the Input report, get a pinned
                        // pointer to it, and overlap the asynchronous report reads. 

                        inputReportComplete.Reset();
                        // inputReportComplete was reset just above so a signal left from an
                        // earlier session does not count as a finished read. Pack registers
                        // InputReportCompletionCallback for this structure.
                        inputReportOverlapped = new Overlapped();
                        inputReportNativeOverlapped = inputReportOverlapped.Pack(new IOCompletionCallback(InputReportCompletionCallback), null);
                        InputReportBuffer = new Byte[capabilities.InputReportByteLength];
                        gchInputReportBuffer = GCHandle.Alloc(InputReportBuffer, GCHandleType.Pinned);

                        // New session: framing state is cleared and usbAbort lowered. isOpen is
                        // set here, not in OpenDevice.
                        usbAbort = false;
                        rxQueue = string.Empty;
                        StxRecv = false;
                        isOpen = true;
                        returnValue = true;
                        parent.SetStatusLabel("stsCommStatus", usbParams.VendorId.ToString() + ":" + usbParams.ProductId.ToString() + "  Open", parent.LIGHT_GREEN);
                        State = eCommState.WaitForStx;
                    }
                    else
                    {
                        parent.SetStatusLabel("stsCommStatus", usbParams.VendorId.ToString() + ":" + usbParams.ProductId.ToString() + "  Error", parent.LIGHT_RED);
                        // Clearing usbParams makes a later assignment of parameters count as a
                        // change in the setter, which triggers another attempt.
                        usbParams = null;
                        State = eCommState.Idle;
                    }
                    break;

                case eCommState.WaitForStx:
                    // Abort is checked before each new read, so a reconnect waits at most for the
                    // current read to finish or be cancelled.
                    if (usbAbort)
                    {
                        State = eCommState.Close;
                        break;
                    }
                    // With an overlapped structure, ReadFile either completes at once (true) or
                    // returns false with ERROR_IO_PENDING while the read continues in the
                    // background.
                    returnValue = Api.ReadFile(deviceHandle, gchInputReportBuffer.AddrOfPinnedObject(), (uint)InputReportBuffer.Length, IntPtr.Zero, inputReportNativeOverlapped);
                    if (returnValue)
                    {
                        // Completed at once: the report is processed and the state stays
                        // WaitForStx, so the next call issues another read.
                        ProcessInputReportBuffer();
                        break;
                    }
                    lastError = Marshal.GetLastWin32Error();
                    if (lastError == Api.ERROR_IO_PENDING)
                    {
                        State = eCommState.WaitForEtx;
                        break;
                        
                    }
                    // Any other error closes the device; with usbAbort false, Close then goes to
                    // Idle.
                    Console.WriteLine(string.Format("ReadFile error {0}", lastError));
                    State = eCommState.Close;
                    break;

                case eCommState.WaitForEtx:
                    if (usbAbort)
                    {
                        // On abort the pending read is cancelled and GetOverlappedResult waits for
                        // it to end, so the driver is done with the pinned buffer and overlapped
                        // structure before Close frees them. ERROR_OPERATION_ABORTED is the
                        // expected result of the cancel and is not logged.
                        lastError = 0;
                        if (Api.CancelIo(deviceHandle))
                        {
                            if (!Api.GetOverlappedResult(deviceHandle, inputReportNativeOverlapped, out bytesRead, true))
                            {
                                lastError = Marshal.GetLastWin32Error();
                                if (lastError != Api.ERROR_OPERATION_ABORTED)
                                {
                                    Console.WriteLine(string.Format("Get overlapped results error {0}", lastError));
                                }
                            }
                        }
                        else
                        {
                            lastError = Marshal.GetLastWin32Error();
                            Console.WriteLine(string.Format("Cancel I/O error {0}", lastError));
                        }

                        State = eCommState.Close;
                        break;
                    }
                    // A zero timeout means the poll never blocks; with no completion the state is
                    // unchanged and the next call polls again.
                    if (inputReportComplete.WaitOne(0))
                    {
                        // The read has already ended, so the wait flag does not block here; on
                        // failure the report is dropped and a new read is still issued.
                        if (Api.GetOverlappedResult(deviceHandle, inputReportNativeOverlapped, out bytesRead, true))
                        {
                            ProcessInputReportBuffer();
                        }
                        State = eCommState.WaitForStx;
                    }
                    break;

                case eCommState.Close:
                    // Releases the handle first, then the pin and the overlapped structure packed
                    // at Connect. Each release is guarded, so a second Close, or one after a
                    // failed Connect, does not free them again.
                    CloseDevice();

                    if (gchInputReportBuffer.IsAllocated)
                    {
                        gchInputReportBuffer.Free();
                    }
                    if (inputReportNativeOverlapped != null)
                    {
                        try
                        {
                            Overlapped.Unpack(inputReportNativeOverlapped);
                            Overlapped.Free(inputReportNativeOverlapped);
                            inputReportNativeOverlapped = null;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e.ToString());
                        }
                    }
                    // If usbAbort is still raised, new parameters are waiting and the machine
                    // reconnects; otherwise it goes Idle, which suspends.
                    if (usbAbort)
                    {
                        State = eCommState.Connect;
                    }
                    else
                    {
                        State = eCommState.Idle;
                    }
                    break;
            }
        }


        /// <summary>
        /// Runs on a thread-pool thread through the binding made at Connect. It only signals, and
        /// the report is processed later on StateProcessor's thread.
        /// </summary>
        public unsafe void InputReportCompletionCallback(uint errorCode, uint numBytes, NativeOverlapped* pOVERLAP)
        {
            inputReportComplete.Set();
        }

        /// <summary>
        /// Byte 1 of the report holds the payload byte count, and the payload starts at byte 2;
        /// byte 0 is not examined. STX starts a new message and drops any partial one, ETX inside a
        /// message passes the text to RxMessageCallback, and bytes in between are appended. Bytes
        /// outside a frame, and an ETX with no STX, are ignored. Example: STX 'o' 'k' in one report
        /// and ETX in the next deliver "ok".
        /// </summary>
        private void ProcessInputReportBuffer()
        {
            byte tmpLen = InputReportBuffer[1];
            byte[] tmpData = new byte[tmpLen];

            Array.Copy(InputReportBuffer, 2, tmpData, 0, tmpData.Length);

            for (int i = 0; i < tmpData.Length; i++)
            {
                if (tmpData[i] == COMM_STX_CHAR)
                {
                    StxRecv = true;
                    rxQueue = string.Empty;
                }
                else if (tmpData[i] == COMM_ETX_CHAR && StxRecv)
                {
                    RxMessageCallback(rxQueue);
                    rxQueue = string.Empty;
                    StxRecv = false;
                }
                else if (StxRecv)
                {
                    // Each byte becomes one char with the same code; the bytes are not UTF-8
                    // decoded.
                    rxQueue += Convert.ToChar(tmpData[i]);
                }
            }


        }

        /// <summary>
        /// Opens each present HID interface path for overlapped read/write and keeps the first one
        /// whose 16-bit vendor and product IDs equal Params; non-matching handles are closed. On a
        /// match, the capabilities are read and the handle moves to deviceHandle. The method
        /// returns false when nothing matches, and any exception comes back wrapped in a
        /// UsbException.
        /// </summary>
        public bool OpenDevice(UsbParameters Params)
        {
            Api.HIDD_ATTRIBUTES attributes = new Api.HIDD_ATTRIBUTES();
            Api.SECURITY_ATTRIBUTES mySecurityAttributes = new Api.SECURITY_ATTRIBUTES();
            mySecurityAttributes.lpSecurityDescriptor = System.IntPtr.Zero;
            // bInheritHandle true lets child processes inherit the handles opened with these
            // attributes.
            mySecurityAttributes.bInheritHandle = true;
            mySecurityAttributes.nLength = System.Convert.ToUInt32(Marshal.SizeOf(mySecurityAttributes));

            bool deviceFound = false;

            // Close any open communications with the device.

            CloseDevice();

            try
            {
                // Get the path names of the HID devices.

                ArrayList deviceHardwarePath = UsbFindDevices(guid);

                // Open the handle with both read and write access.

                SafeFileHandle hidHandle = null;

                // Get a device test and get any HID-class device's hid Handle
                foreach (string filePath in deviceHardwarePath)
                {
                    // FILE_FLAG_OVERLAPPED is required for the overlapped ReadFile and WriteFile
                    // calls made on this handle later; shared read/write lets other programs keep
                    // the device open too.
                    hidHandle = Api.CreateFile(filePath, Api.GENERIC_READ | Api.GENERIC_WRITE,
                        Api.FILE_SHARE_READ | Api.FILE_SHARE_WRITE, ref mySecurityAttributes, Api.OPEN_EXISTING,
                        Api.FILE_FLAG_OVERLAPPED, IntPtr.Zero);

                    // hidHandle.IsInvalid is a flag to check if we got an invalid device
                    if (!hidHandle.IsInvalid)
                    {
                        attributes.Size = Marshal.SizeOf(attributes);
                        int attributesResult = Api.HidD_GetAttributes(hidHandle, ref attributes);
                        if (attributesResult != 0)
                        {
                            Console.WriteLine("");
                            Console.WriteLine("Vendor ID: " + attributes.VendorID.ToString("x"));
                            Console.WriteLine("Product ID: " + attributes.ProductID.ToString("x"));
                            Console.WriteLine("Version Number: " + attributes.VersionNumber.ToString("x"));
                            Console.WriteLine("HID Handle: " + hidHandle.ToString());

                            // The masks keep the low 16 bits, the width of USB vendor and product
                            // IDs.
                            uint vendorId = (uint)(attributes.VendorID & 0x0000ffff);
                            uint productId = (uint)(attributes.ProductID & 0x0000ffff);

                            if(vendorId == Params.VendorId && productId == Params.ProductId)
                            {
                                Console.WriteLine("Device detected and opened");
                                deviceFound = true;
                                devicePathName = filePath;
                                // Leaving the loop here keeps hidHandle on the matched, still-open
                                // handle used below.
                                break;
                            }
                            else
                            {
                                // Rejected handles are held only in hidHandle, not in
                                // deviceHandle, so they are closed here.
                                hidHandle.Close();
                                CloseDevice();
                                Console.WriteLine("Wrong device, closing");
                            }
                        }
                        else
                        {
                            Console.WriteLine("Error reading device attributes.");
                            hidHandle.Close();
                            CloseDevice();
                        }
                    }
                }
                Console.WriteLine("");

                if (deviceFound)
                {
                    // Get the device's capablities.
                    GetDeviceCapabilities(hidHandle);


                    // Capabilities are read before the handle is stored, so buffers sized from
                    // them are ready when the state machine uses deviceHandle.
                    deviceHandle = hidHandle;
                }
                else
                {
                    Console.WriteLine("Device not found.");
                }
            }
            catch (Exception ex)
            {
                throw new UsbException(MethodBase.GetCurrentMethod().ToString(), ex);
            }
            // Let calling program know what happened.
            return deviceFound;
        }

        /// <summary>
        /// Clears isOpen even when no handle is held. The pinned input buffer and overlapped
        /// structure are freed by the Close state, not here.
        /// </summary>
        public void CloseDevice()
        {
            isOpen = false;
            if (deviceHandle != null)
            {
                deviceHandle.Close();
                devicePathName = String.Empty;
                deviceHandle = null;
            }

        }

        /// <summary>
        /// Uses the default of 30 tries.
        /// </summary>
        public byte[] GetFeatureReport(byte nReportID, byte nBytes)
        {
            return GetFeatureReport(nReportID, nBytes, c_nFeatureReportRetries);
        }

        /// <summary>
        /// The buffer is FeatureReportByteLength + 1 bytes with the requested ID in byte 0, and
        /// HidD_GetFeature is tried up to nRetries times. After success, the ID in byte 0 must
        /// match, and the nBytes bytes after it are returned, so nBytes must not exceed
        /// FeatureReportByteLength. With nRetries 0 no call is made and the method throws with
        /// error 0.
        /// </summary>
        public byte[] GetFeatureReport(byte nReportID, byte nBytes, uint nRetries)
        {
            bool success = false;
            int lastError = 0;
            Byte[] featureReportBuffer = new byte[capabilities.FeatureReportByteLength + 1];
            featureReportBuffer[0] = nReportID;
            for (uint tryCount = 0; tryCount < nRetries; tryCount++)
            {
                success = Api.HidD_GetFeature(deviceHandle, ref featureReportBuffer[0], featureReportBuffer.Length);
                if (success)
                {
                    break;
                }
                lastError = Marshal.GetLastWin32Error();
            }

            Byte[] featureData = new byte[nBytes];
            if (!success)
            {
                throw new UsbException(MethodBase.GetCurrentMethod().ToString() + " - HidD API error: " + lastError.ToString());
            }
            if (nReportID != featureReportBuffer[0])
            {
                throw new UsbException(String.Format("{0} - Report ID incorrect. Sent: {1} Received: {2}",
                    MethodBase.GetCurrentMethod().ToString(), nReportID, featureReportBuffer[0]));
            }
            for (int i = 0; i < nBytes; i++)
            {
                featureData[i] = featureReportBuffer[i + 1];
            }
            return featureData;
        }

        /// <summary>
        /// nData must be shorter than FeatureReportByteLength so the ID byte plus data fit the
        /// buffer, and only nData.Length + 1 bytes are passed to HidD_SetFeature. Example: a length
        /// of 8 and 5 data bytes give an 8-byte buffer, of which 6 bytes are sent.
        /// </summary>
        public void SetFeatureReport(byte nReportID, byte[] nData)
        {
            bool success = false;
            int lastError = 0;
            if (capabilities.FeatureReportByteLength <= nData.Length)
            {
                throw new UsbException(String.Format("{0} - Report {1} byte length {2}, data length {3}",
                    MethodBase.GetCurrentMethod().ToString(), nReportID, capabilities.FeatureReportByteLength, nData.Length));
            }

            Byte[] featureReportBuffer;
            try
            {
                featureReportBuffer = new byte[capabilities.FeatureReportByteLength];
                featureReportBuffer[0] = nReportID;
                nData.CopyTo(featureReportBuffer, 1);
            }
            catch (Exception ex)
            {
                throw new UsbException(MethodBase.GetCurrentMethod().ToString(), ex);
            }

            for (uint tryCount = 0; tryCount < c_nFeatureReportRetries; tryCount++)
            {
                success = Api.HidD_SetFeature(deviceHandle, ref featureReportBuffer[0], nData.Length + 1);
                // The last error is read after every try, so on failure it reflects the final
                // attempt.
                lastError = Marshal.GetLastWin32Error();
                if (success)
                {
                    break;
                }
            }

            if (!success)
            {
                throw new UsbException(MethodBase.GetCurrentMethod().ToString() + " - HidD API error: " + lastError.ToString());
            }
        }

        /// <summary>
        /// Writes one output report sized to the device's output length, with the ID in byte 0 and
        /// nData after it. Each try allocates a fresh event, overlapped struct and pinned buffer. A
        /// pending write is given 100 ms to complete, then cancelled, before the next try.
        /// </summary>
        public unsafe void SendOutputReport(byte nReportID, byte[] nData)
        {
            // nData.Length must be at most OutputReportByteLength - 1, or CopyTo throws inside the
            // first try.
            bool success = false;
            int lastError = 0;
            for (int tryCount = 0; tryCount < c_nOutputReportRetries; tryCount++)
            {
                outputReportComplete = new AutoResetEvent(false);
                Overlapped outputReportOverlapped = new Overlapped();
                NativeOverlapped* outputReportNativeOverlapped = outputReportOverlapped.Pack(new IOCompletionCallback(SendOutputReportCompletionCallback), null);
                Byte[] outputReportBuffer = new byte[capabilities.OutputReportByteLength];
                outputReportBuffer[0] = nReportID;
                nData.CopyTo(outputReportBuffer, 1);
                GCHandle gchOutputReportBuffer = GCHandle.Alloc(outputReportBuffer, GCHandleType.Pinned);

                uint bytesWritten;
                // A true result means the write finished at once, and the loop ends after the
                // cleanup below.
                success = Api.WriteFile(deviceHandle, gchOutputReportBuffer.AddrOfPinnedObject(), (uint)outputReportBuffer.Length, out bytesWritten, outputReportNativeOverlapped);

                

                if (!success)
                {
                    lastError = Marshal.GetLastWin32Error();
                    if (lastError == Api.ERROR_IO_PENDING)
                    {
                        // Worst case: three tries each time out after about 100 ms, so roughly 300
                        // ms pass before the timeout exception.
                        if (outputReportComplete.WaitOne(100))
                        {
                            success = true;
                        }
                        else
                        {
                            Console.WriteLine("USB SendOutputReport: Timeout waiting for asynchronous write!");
                            // The write is cancelled and its end awaited, so the driver is done with
                            // the buffer and the overlapped struct before they are freed below.
                            if (Api.CancelIo(deviceHandle))
                                Api.GetOverlappedResult(deviceHandle, outputReportNativeOverlapped, out bytesWritten, true);
                        }
                    }
                }
                // Each try frees its pinned buffer and overlapped struct, whether it wrote or not.
                if (gchOutputReportBuffer.IsAllocated)
                {
                    gchOutputReportBuffer.Free();
                }
                Overlapped.Unpack(outputReportNativeOverlapped);
                Overlapped.Free(outputReportNativeOverlapped);
                if (success)
                {
                    break;
                }
            }

            // A lastError of ERROR_IO_PENDING means the last try timed out; any other value is
            // WriteFile's own error code.
            if (!success)
            {
                if (lastError == Api.ERROR_IO_PENDING)
                {
                    throw new UsbException(MethodBase.GetCurrentMethod().ToString() + " - API error: Timeout waiting for asynchronous write!");
                }
                else
                {
                    throw new UsbException(MethodBase.GetCurrentMethod().ToString() + " - API error: " + lastError.ToString());
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread through the handle binding made at Connect; it sets
        /// whichever event the field holds when it runs.
        /// </summary>
        public unsafe void SendOutputReportCompletionCallback(uint errorCode, uint numBytes, NativeOverlapped* pOVERLAP)
        {
            outputReportComplete.Set();
        }




        // Get the path names of the present HID devices.

        private ArrayList UsbFindDevices(Guid Guid)
        {
            // Lists the interface paths of present devices in the Guid class. SetupDiGetClassDevs
            // builds the set, SetupDiEnumDeviceInterfaces walks it with a rising index, and each
            // interface gets a two-call SetupDiGetDeviceInterfaceDetail. An empty list means none
            // were found. The finally block releases the info list and any detail buffer,
            // including on error.
            ArrayList devices = new ArrayList();

            IntPtr hidDataHandle = IntPtr.Zero;
            IntPtr deviceHardwareDetails = IntPtr.Zero;


            try
            {
                bool result;
                uint deviceIndex;

                deviceIndex = 0;

                Api.SP_DEVICE_INTERFACE_DATA deviceInterfaceData = new Api.SP_DEVICE_INTERFACE_DATA();
                // cbSize must hold the structure size before the enumeration call accepts the
                // structure.
                deviceInterfaceData.cbSize = Convert.ToUInt32(Marshal.SizeOf(deviceInterfaceData));

                uint detailDataSize;

                //
                // Step 1) builds a system handle for our query

                hidDataHandle = Api.SetupDiGetClassDevs(ref Guid, null, System.IntPtr.Zero,
                        Api.DIGCF_PRESENT | Api.DIGCF_INTERFACEDEVICE);

                if (hidDataHandle.ToInt64() == Api.INVALID_HANDLE_VALUE)
                {
                    throw new UsbException(String.Format("{0} API (SetupDiGetClassDevs) Last Error: {1}",
                        MethodInfo.GetCurrentMethod(),
                        Marshal.GetLastWin32Error()));
                }

                result = true;

                while (result)
                {
                    //
                    // Step 2) fetch interface Data based

                    result = Api.SetupDiEnumDeviceInterfaces(hidDataHandle, System.IntPtr.Zero, ref Guid, deviceIndex, ref deviceInterfaceData);
                    
                    // Enumeration ends at the first failing index, normally once the index passes
                    // the last interface.
                    if (!result)
                    {
                        break;
                    }


                    //
                    // Step 3) fetch interface details based on the interface data request

                    detailDataSize = 0;

                    // The first call passes no buffer and only reports the required size in
                    // detailDataSize.
                    result = Api.SetupDiGetDeviceInterfaceDetail(hidDataHandle, ref deviceInterfaceData, IntPtr.Zero, 0, ref detailDataSize, IntPtr.Zero);

                    // That sizing call is expected to fail with ERROR_INSUFFICIENT_BUFFER, and any
                    // other failure aborts. The buffer allocated next has detailDataSize bytes.
                    // Its first DWORD is set to the fixed detail-structure size (8 on 64-bit, 4
                    // plus one char on 32-bit) before the second call fills it.
                    if (!result && Marshal.GetLastWin32Error() != Api.ERROR_INSUFFICIENT_BUFFER)
                    {
                        throw new UsbException(String.Format("{0} API (SetupDiGetDeviceInterfaceDetail) Last Error: {1}",
                                                             MethodInfo.GetCurrentMethod(),
                                                             Marshal.GetLastWin32Error()));
                    }

                    //
                    // Step 5) build our interface interop structure

                    Api.SP_DEVICE_INTERFACE_DETAIL_DATA detailData = new Api.SP_DEVICE_INTERFACE_DETAIL_DATA();

                    //
                    // Step 6) set default properties on the interop structure

                    detailData.cbSize = Convert.ToUInt32(Marshal.SizeOf(detailData));

                    //
                    // Step 7) initialize unmanaged pointer to our interop structure

                    deviceHardwareDetails = Marshal.AllocHGlobal(Convert.ToInt32(detailDataSize));

                    //
                    // Step 8) tell the unmanged handle what to expect by setting size parameter

                    Marshal.WriteInt32(deviceHardwareDetails, IntPtr.Size == 4 ? (4 + Marshal.SystemDefaultCharSize) : 8); // size of structure + size of char in system default character set

                    //
                    // Step 9) re-query to get actual data

                    result = Api.SetupDiGetDeviceInterfaceDetail(hidDataHandle, ref deviceInterfaceData, deviceHardwareDetails, detailDataSize, ref detailDataSize, System.IntPtr.Zero);

                    
                    // After the second call the path begins 4 bytes in, just after the cbSize
                    // DWORD, and is read as a null-terminated string in the platform default
                    // character set.
                    if (!result)
                    {
                        throw new UsbException(String.Format("{0} API (SetupDiGetDeviceInterfaceDetail) Last Error: {1}", MethodInfo.GetCurrentMethod(), Marshal.GetLastWin32Error()));
                    }

                    //
                    // Step 10) offset the allocated unmanaged memory to get the path of our device set

                    IntPtr pointerToDevicePath = new IntPtr(deviceHardwareDetails.ToInt64() + 4);

                    //
                    // Step 11) add the path of our device to the output parameter collection

                    devices.Add(Marshal.PtrToStringAuto(pointerToDevicePath));


                    //
                    // Step 12) free unmanaged memory

                    Marshal.FreeHGlobal(deviceHardwareDetails);
                    // Zeroed so the finally block does not free the same buffer again.
                    deviceHardwareDetails = IntPtr.Zero;

                    //
                    // Increment our loop index

                    deviceIndex += 1;

                }
                return devices;
            }
            catch (Exception ex)
            {
                // UsbExceptions raised above pass through; other errors are wrapped with this
                // method's name.
                if (ex is UsbException)
                {
                    throw ex;
                }
                else
                {
                    throw new UsbException(MethodBase.GetCurrentMethod().ToString(), ex);
                }
            }
            finally
            {
                //
                // cleanup

                if (deviceHardwareDetails != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(deviceHardwareDetails);
                }
                if (hidDataHandle != IntPtr.Zero)
                {
                    Api.SetupDiDestroyDeviceInfoList(hidDataHandle);
                }
            }
        }



        /// <summary>
        /// Fills the capabilities field from the device's preparsed data. The report byte lengths
        /// it sets size every report buffer built later, and the preparsed data is freed inside the
        /// nonzero-result branch.
        /// </summary>
        private void GetDeviceCapabilities(SafeHandle hidHandle)
        {
            // Using the device's HID handle (returned by CreateFile), use
            // HidD_GetPreparsedData to obtain a buffer of device capabilities.

            IntPtr unmanagedByteArray = new IntPtr();

            try
            {
                Api.HidD_GetPreparsedData(hidHandle, ref unmanagedByteArray);

                // Use HidP_GetCaps to get the device's capabilities from the returned array.

                int result = Api.HidP_GetCaps(unmanagedByteArray, ref capabilities);

                if (result != 0)
                {
                    Console.WriteLine("Device Capabilities:");
                    Console.WriteLine("\tUsage: " + capabilities.Usage.ToString("x"));
                    Console.WriteLine("\tUsage Page: " + capabilities.UsagePage.ToString("x"));
                    Console.WriteLine("\tInput Report Byte Length: " + capabilities.InputReportByteLength);
                    Console.WriteLine("\tOutput Report Byte Length: " + capabilities.OutputReportByteLength);
                    Console.WriteLine("\tFeature Report Byte Length: " + capabilities.FeatureReportByteLength);
                    Console.WriteLine("\tNumber of Link Collection Nodes: " + capabilities.NumberLinkCollectionNodes);
                    Console.WriteLine("\tNumber of Input Button Caps: " + capabilities.NumberInputButtonCaps);
                    Console.WriteLine("\tNumber of Input Value Caps: " + capabilities.NumberInputValueCaps);
                    Console.WriteLine("\tNumber of Input Data Indices: " + capabilities.NumberInputDataIndices);
                    Console.WriteLine("\tNumber of Output Button Caps: " + capabilities.NumberOutputButtonCaps);
                    Console.WriteLine("\tNumber of Output Value Caps: " + capabilities.NumberOutputValueCaps);
                    Console.WriteLine("\tNumber of Output Data Indices: " + capabilities.NumberOutputDataIndices);
                    Console.WriteLine("\tNumber of Feature Button Caps: " + capabilities.NumberFeatureButtonCaps);
                    Console.WriteLine("\tNumber of Feature Value Caps: " + capabilities.NumberFeatureValueCaps);
                    Console.WriteLine("\tNumber of Feature Data Indices: " + capabilities.NumberFeatureDataIndices);
                    Console.WriteLine("");
                    Api.HidD_FreePreparsedData(ref unmanagedByteArray);
                }
            }
            catch (Exception ex)
            {
                throw new UsbException(MethodBase.GetCurrentMethod().ToString(), ex);
            }
        }

    }
    /// <summary>
    /// Error type thrown throughout this class; wrapped cases keep the original exception as
    /// InnerException.
    /// </summary>
    class UsbException : ApplicationException
    {
        public UsbException(string Message) : base(Message)
        {
        }
        public UsbException(string Message, Exception innerException) : base(Message, innerException)
        {
        }
    }
}
