using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace RecoveRx
{
    /// <summary>
    /// Wraps native formatting and disk-open entry points, and holds a write test for an open
    /// device handle.
    /// </summary>
    class CFormatatDLL
    {
        #region AsinDLL

        //MMC(X, label = Name)
        [DllImport("FormatDLL.dll", EntryPoint = "?Format_MMC@@YAHDPAD@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Format_MMC(char DiskLetter, string szLabel);

        //SD(X, label = Name)
        [DllImport("FormatDLL.dll", EntryPoint = "?Format_SD@@YAHDPAD@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Format_SD(char DiskLetter, string szLabel);

        //ExCF(X, label = Name)
        [DllImport("FormatDLL.dll", EntryPoint = "?Format_CF@@YAHDPAD@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Format_CF(char DiskLetter, string szLabel);

        //FAT32(X, label = Name)
        [DllImport("FormatDLL.dll", EntryPoint = "?Format_FAT32@@YAHDPAD@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Format_FAT32(char DiskLetter, string szLabel);

        //ExFAT(X, label = Name)
        [DllImport("FormatDLL.dll", EntryPoint = "?Format_ExtFAT@@YAHDPAD@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Format_ExtFAT(char DiskLetter, string szLabel);

        /// <summary>
        /// The tester ID is written into the caller's byte array, which must be large enough for
        /// what the library writes.
        /// </summary>
        [DllImport("FormatDLL.dll", EntryPoint = "?FindDeviceAndReadTesterID@@YAHDPAD@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int FindDeviceAndReadTesterID(char Disk, Byte[] nTesterID);

        #endregion

        #region SMIDLL

        //parameter EFI of the SMI partition formatdll
        [DllImport("SMIFormatDLL.dll", EntryPoint = "FormatFAT32", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int FAT32(IntPtr DiskLetter, [MarshalAs(UnmanagedType.LPStr)]string szLabel);

        /// <summary>
        /// A handle returned through pDisk is meant to be released with CloseDisk.
        /// </summary>
        [DllImport("SMIFormatDLL.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int OpenDisk(char szDevice, ref IntPtr pDisk);

        [DllImport("SMIFormatDLL.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int CloseDisk(IntPtr pDisk);

        #endregion

        /// <summary>
        /// use it to check hDevice before Q edit
        /// </summary>
        /// <param name="hDevice"></param>
        /// <returns></returns>
        public static bool CheckIsWriteProtect(IntPtr hDevice)
        {
            // Stays 0 if WriteFile fails, so any failed write counts as protected.
            UInt32 nBytesWrite = 0;
            UInt32 nBytesRead = 0;

            // A zero handle is reported as write-protected instead of being written to.
            if (hDevice == IntPtr.Zero)
            {
                DiskBench.CloseHandle(hDevice);
                return true;
            }

            // Sector 0 is read and the same 512 bytes are written back over it, so the test leaves
            // the device as it was. A sector that cannot be read is not written.
            Byte[] bySectorBuffer1 = new Byte[0x200];
            ///Set the offset right at the start of  file 
            DiskBench.SetFilePointerEx(hDevice, 0, IntPtr.Zero, DiskBench.EMoveMethod.File_Begin);
            if (!DiskBench.ReadFile(hDevice, bySectorBuffer1, 512, out nBytesRead, IntPtr.Zero) || nBytesRead != 512)
            {
                return true;
            }
            DiskBench.SetFilePointerEx(hDevice, 0, IntPtr.Zero, DiskBench.EMoveMethod.File_Begin);
            DiskBench.WriteFile(hDevice, bySectorBuffer1, 512, out nBytesWrite, IntPtr.Zero);

            // Only a full 512-byte write counts as writable; a short or failed write reports
            // protection.
            if (nBytesWrite == 512)
            {
                return false;
            }
            else
            {
                return true;
            }

        }
    }
}
