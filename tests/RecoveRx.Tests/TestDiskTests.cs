using System;
using System.IO;
using System.Threading;
using RecoveRx;
using TestDisk;
using Xunit;

namespace RecoveRx.Tests
{
    /// <summary>
    /// Runs the real recovery engine, PhotoRec, on a small raw disk image.
    /// </summary>
    public class TestDiskTests : IDisposable
    {
        // A valid 1x1 grey PNG.
        private static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGNgAAAAAgABSK+kcQAAAABJRU5ErkJggg==");

        private readonly string root = Path.Combine(Path.GetTempPath(), "RecoveRx.Tests." + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private string[] Recover(params string[] checkedTypes)
        {
            Directory.CreateDirectory(root);
            byte[] image = new byte[512 * 64];
            Array.Copy(Png, 0, image, 512 * 8, Png.Length);
            string imagePath = Path.Combine(root, "card.img");
            File.WriteAllBytes(imagePath, image);

            RecoveryOption recoveryOption = new RecoveryOption();
            byte[] option = new byte[37];
            int i = 0;
            foreach (RecoveryOption.CheckBoxItem[] category in recoveryOption.all)
            {
                foreach (RecoveryOption.CheckBoxItem item in category)
                {
                    option[i++] = (byte)(Array.IndexOf(checkedTypes, item.name) >= 0 ? 1 : 0);
                }
            }

            string directory = Path.Combine(root, "out") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(directory);
            disk_t disk = new disk_t { device = imagePath, model = "image", size = image.Length };
            partition_t partition = new partition_t { disk = disk, number = 0, fsname = "", letter = "", size = image.Length };

            RecoveRx.TestDisk.Recovery(disk, partition, directory, option);
            return Directory.GetFiles(directory, "*.png", SearchOption.AllDirectories);
        }

        [Fact]
        public void RecoversACheckedType()
        {
            Assert.Single(Recover("png"));
        }

        [Fact]
        public void SkipsAnUncheckedType()
        {
            Assert.Empty(Recover("jpg"));
        }

        [Fact]
        public void StopEndsARunningRecovery()
        {
            Directory.CreateDirectory(root);
            string imagePath = Path.Combine(root, "large.img");
            // A sparse 64 GiB image: PhotoRec needs far longer than this test waits to read it.
            using (FileStream stream = new FileStream(imagePath, FileMode.Create))
            {
                stream.SetLength(64L << 30);
            }
            string directory = Path.Combine(root, "out") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(directory);
            disk_t disk = new disk_t { device = imagePath, model = "image", size = 64L << 30 };
            partition_t partition = new partition_t { disk = disk, number = 0, fsname = "", letter = "", size = disk.size };
            byte[] option = new byte[37];
            option[6] = 1;

            Thread recovery = new Thread(() => RecoveRx.TestDisk.Recovery(disk, partition, directory, option));
            recovery.Start();
            Assert.False(recovery.Join(1000));

            RecoveRx.TestDisk.stopRecovery();
            Assert.True(recovery.Join(10000));
        }

        [Fact]
        public void RunsWhenDocxIsChecked()
        {
            Assert.Single(Recover("png", "docx"));
        }
    }
}
