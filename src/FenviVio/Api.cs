/*
 * Declares the P/Invoke signatures and structures for finding HID devices through SetupAPI,
 * opening them with CreateFile, and exchanging reports by overlapped ReadFile and WriteFile or by
 * feature reports. The constants are Win32 values passed to these calls or compared with their
 * results. The struct layouts are marshalled by position, so they must match the native ones field
 * for field. The class is unsafe only because of the NativeOverlapped pointers.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace FenviVio
{
    /// <summary>
    /// Windows HID, SetupAPI and file calls used by the USB link.
    /// </summary>
    internal static unsafe class Api
    {
        /// <summary>
        /// These are Win32 error codes; because the imports set SetLastError, they are read back
        /// through Marshal.GetLastWin32Error.
        /// </summary>
        internal const int ERROR_INSUFFICIENT_BUFFER = 122;
        internal const int ERROR_IO_PENDING = 997;
        internal const int ERROR_OPERATION_ABORTED = 995;
        /// <summary>
        /// CreateFile gives -1 as its handle when it fails, and a SafeFileHandle holding that value
        /// reports IsInvalid.
        /// </summary>
        internal const int INVALID_HANDLE_VALUE = -1;

        internal const uint GENERIC_READ = 0x80000000;
        internal const uint GENERIC_WRITE = 0x40000000;
        internal const uint FILE_SHARE_READ = 0x00000001;
        internal const uint FILE_SHARE_WRITE = 0x00000002;
        internal const uint OPEN_EXISTING = 3;
        /// <summary>
        /// With FILE_FLAG_OVERLAPPED, reads and writes on the handle are asynchronous. ReadFile and
        /// WriteFile then need a NativeOverlapped and may return false with ERROR_IO_PENDING.
        /// </summary>
        internal const uint FILE_FLAG_OVERLAPPED = 0x40000000;

        /// <summary>
        /// DIGCF_PRESENT limits the set to devices attached now. DIGCF_INTERFACEDEVICE enumerates
        /// device interfaces of the given class GUID.
        /// </summary>
        internal const uint DIGCF_PRESENT = 0x00000002;
        internal const uint DIGCF_INTERFACEDEVICE = 0x00000010;

        [StructLayout(LayoutKind.Sequential)]
        internal struct HIDD_ATTRIBUTES
        {
            /// <summary>
            /// Size must hold the struct's size in bytes before HidD_GetAttributes is called.
            /// </summary>
            public int Size;
            public ushort VendorID;
            public ushort ProductID;
            public ushort VersionNumber;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct HIDP_CAPS
        {
            public ushort Usage;
            public ushort UsagePage;
            public ushort InputReportByteLength;
            public ushort OutputReportByteLength;
            public ushort FeatureReportByteLength;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            public ushort[] Reserved;
            public ushort NumberLinkCollectionNodes;
            public ushort NumberInputButtonCaps;
            public ushort NumberInputValueCaps;
            public ushort NumberInputDataIndices;
            public ushort NumberOutputButtonCaps;
            public ushort NumberOutputValueCaps;
            public ushort NumberOutputDataIndices;
            public ushort NumberFeatureButtonCaps;
            public ushort NumberFeatureValueCaps;
            public ushort NumberFeatureDataIndices;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct SECURITY_ATTRIBUTES
        {
            public uint nLength;
            public IntPtr lpSecurityDescriptor;
            public bool bInheritHandle;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct SP_DEVICE_INTERFACE_DATA
        {
            public uint cbSize;
            public Guid InterfaceClassGuid;
            public uint Flags;
            public IntPtr Reserved;
        }

        /// <summary>
        /// Only the start of the variable-length detail record is declared, and DevicePath marks
        /// where the path string begins. The real record lives in an unmanaged buffer, sized by a
        /// first call that fails with ERROR_INSUFFICIENT_BUFFER and returns the size needed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal struct SP_DEVICE_INTERFACE_DETAIL_DATA
        {
            public uint cbSize;
            public char DevicePath;
        }

        [DllImport("hid.dll", SetLastError = true)]
        internal static extern void HidD_GetHidGuid(ref Guid hidGuid);

        [DllImport("hid.dll", SetLastError = true)]
        internal static extern bool HidD_SetNumInputBuffers(SafeFileHandle hidDeviceObject, int numberBuffers);

        [DllImport("hid.dll", SetLastError = true)]
        internal static extern int HidD_GetAttributes(SafeFileHandle hidDeviceObject, ref HIDD_ATTRIBUTES attributes);

        /// <summary>
        /// ref byte passes the address of the first array element, so the whole buffer is handed
        /// over, report ID byte first. The length given must cover that buffer.
        /// </summary>
        [DllImport("hid.dll", SetLastError = true)]
        internal static extern bool HidD_GetFeature(SafeFileHandle hidDeviceObject, ref byte reportBuffer, int reportBufferLength);

        [DllImport("hid.dll", SetLastError = true)]
        internal static extern bool HidD_SetFeature(SafeFileHandle hidDeviceObject, ref byte reportBuffer, int reportBufferLength);

        /// <summary>
        /// The preparsed data must be released with HidD_FreePreparsedData once HidP_GetCaps has
        /// read it.
        /// </summary>
        [DllImport("hid.dll", SetLastError = true)]
        internal static extern bool HidD_GetPreparsedData(SafeHandle hidDeviceObject, ref IntPtr preparsedData);

        [DllImport("hid.dll", SetLastError = true)]
        internal static extern bool HidD_FreePreparsedData(ref IntPtr preparsedData);

        /// <summary>
        /// Returns an NTSTATUS code rather than a bool. The report byte lengths it fills in include
        /// the report ID byte.
        /// </summary>
        [DllImport("hid.dll", SetLastError = true)]
        internal static extern int HidP_GetCaps(IntPtr preparsedData, ref HIDP_CAPS capabilities);

        /// <summary>
        /// The device information set must be released with SetupDiDestroyDeviceInfoList. On
        /// failure the call returns INVALID_HANDLE_VALUE.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, string enumerator, IntPtr hwndParent, uint flags);

        /// <summary>
        /// Called with memberIndex 0, 1, 2 and so on until it returns false; ERROR_NO_MORE_ITEMS
        /// then marks the end of the list.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true)]
        internal static extern bool SetupDiEnumDeviceInterfaces(IntPtr deviceInfoSet, IntPtr deviceInfoData, ref Guid interfaceClassGuid, uint memberIndex, ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData);

        [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr deviceInfoSet, ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData, IntPtr deviceInterfaceDetailData, uint deviceInterfaceDetailDataSize, ref uint requiredSize, IntPtr deviceInfoData);

        [DllImport("setupapi.dll", SetLastError = true)]
        internal static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, uint shareMode, ref SECURITY_ATTRIBUTES securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        /// <summary>
        /// numberOfBytesRead is an IntPtr so that null can be passed for an overlapped read, whose
        /// count comes from GetOverlappedResult instead.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool ReadFile(SafeFileHandle file, IntPtr buffer, uint numberOfBytesToRead, IntPtr numberOfBytesRead, NativeOverlapped* overlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool WriteFile(SafeFileHandle file, IntPtr buffer, uint numberOfBytesToWrite, out uint numberOfBytesWritten, NativeOverlapped* overlapped);

        /// <summary>
        /// Cancels I/O the calling thread started on the handle; each cancelled operation ends with
        /// ERROR_OPERATION_ABORTED.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool CancelIo(SafeFileHandle file);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool GetOverlappedResult(SafeFileHandle file, NativeOverlapped* overlapped, out uint numberOfBytesTransferred, bool wait);
    }
}
