using System.Diagnostics;
using System.Text;
using TestDisk;

namespace TestDisk
{
    /// <summary>
    /// One disk of this machine, named the way PhotoRec takes it (e.g. \\.\PHYSICALDRIVE1).
    /// </summary>
    public class disk_t
    {
        public string device;
        public string model;
        public long size;
    }

    /// <summary>
    /// One partition of a disk. Number 0 stands for the whole disk.
    /// </summary>
    public class partition_t
    {
        public disk_t disk;
        public int number;
        public string fsname;
        public string letter;
        public long size;
    }

    public class device_type
    {
    }
}

namespace RecoveRx
{
    /// <summary>
    /// Runs the recovery engine, PhotoRec, on one partition and lets it be stopped.
    /// </summary>
    class TestDisk
    {
        /// <summary>
        /// Set by the UI when the user stops a recovery.
        /// </summary>
        public static bool bForceStopRecovery = false;

        private static Process photorec;

        /// <summary>
        /// Recovers the file types that option enables (one byte a type, in the order of
        /// RecoveryOption.all) from the partition into directory, which must exist and end in a
        /// separator, and waits until PhotoRec ends.
        /// </summary>
        public static void Recovery(disk_t disk, partition_t partition, string directory, byte[] option)
        {
            StringBuilder cmd = new StringBuilder(partition.number == 0 ? "partition_none" : partition.number.ToString());
            cmd.Append(",fileopt,everything,disable");
            int i = 0;
            foreach (RecoveryOption.CheckBoxItem[] category in new RecoveryOption().all)
            {
                foreach (RecoveryOption.CheckBoxItem item in category)
                {
                    if (option[i++] != 0)
                    {
                        // PhotoRec recovers docx files under its zip type.
                        cmd.Append(",").Append(item.name == "docx" ? "zip" : item.name).Append(",enable");
                    }
                }
            }
            cmd.Append(",search");

            ProcessStartInfo info = new ProcessStartInfo("photorec",
                "/log /d " + Quote(directory) + " /cmd " + Quote(disk.device) + " " + cmd);
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            photorec = Process.Start(info);
            photorec.WaitForExit();
        }

        /// <summary>
        /// Ends the PhotoRec that is running, if any.
        /// </summary>
        public static void stopRecovery()
        {
            try
            {
                if (photorec != null && !photorec.HasExited)
                {
                    photorec.Kill();
                }
            }
            catch (System.InvalidOperationException)
            {
                // It ended between the check and the kill.
            }
        }

        // A backslash before the closing quote would escape it, so it is doubled.
        private static string Quote(string text)
        {
            return "\"" + text + (text.EndsWith("\\") ? "\\" : "") + "\"";
        }
    }
}
