/*
 * Finds card readers through WMI disk queries and records each card in a caller-supplied CardInfo
 * array, with slot 0 for a CF card and slots 1 upward for SD cards. It then sends vendor SCSI
 * pass-through commands to read lock state, set a password or reset one. CheckCardReaderIn must
 * run first, because the other methods take the physicalDrive paths from the array it fills. CF
 * cards are driven with 0xF9 CDBs and SD cards with 0xF5 CDBs. Every method that opens a device
 * handle closes it before returning.
 */
using System;
using System.Text;
using ATA;
using System.Threading;

namespace RecoveRx
{
    class CardLock
    {
        /// <summary>
        /// CARD_READER_IN and CARD_IN are bit flags OR'd into CheckCardReaderIn's result, so 3
        /// means a reader with a card in it. The values below them are lockState and status-method
        /// return codes, so CARD_LockOn sharing the value 1 never clashes.
        /// </summary>
        private const int CARD_READER_IN = 1;
        private const int CARD_IN = 2;
        /// <summary>
        /// The negative codes are error returns from the password methods. CARD_Leave (0) also
        /// marks an empty slot.
        /// </summary>
        private const int CARD_LockOnErr = -2;
        private const int CARD_LockOffErr = -1;
        private const int CARD_Leave = 0;
        private const int CARD_LockOn = 1;
        private const int CARD_LockOff = 2;
        private const int CARD_Unlock = 3;
        private const int CARD_NotSupport = 4;

        /// <summary>
        /// One entry per card slot. state is CARD_Leave or CARD_IN. lockState is written by the
        /// status methods and stays CARD_Leave until one of them succeeds.
        /// </summary>
        public struct CardInfo
        {
            public string logicalDrive;
            public string physicalDrive;
            public int state;
            public int lockState;
        }

        /// <summary>
        /// 抓所有的REV
        /// </summary>
        /// <param name="cardInfo"></param>
        /// <returns></returns>

        public static int CheckCardReaderIn(ref CardInfo[] cardInfo)
        {
            // nSDNum starts at 1 because slot 0 is kept for the CF card. The caller's array
            // therefore needs one slot plus one more for each SD drive found.
            int nRet = 0;
            int nSDNum = 1;
            // Every slot is cleared first, so a card removed since the last scan no longer shows a
            // path, and the password methods will not pick it up.
            for (int i = 0; i < cardInfo.Length; i++)
            {
                cardInfo[i].logicalDrive = "";
                cardInfo[i].physicalDrive = "";
                cardInfo[i].state = CARD_Leave;
                cardInfo[i].lockState = CARD_Leave;
            }

            System.Management.ManagementObjectSearcher mosDisks = new System.Management.ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_DiskDrive");

            string strDeviceId, strPNPDeviceId;
            foreach (System.Management.ManagementObject moDisk in mosDisks.Get())
            {
                strDeviceId = moDisk["DeviceID"].ToString();
                strPNPDeviceId = moDisk["PNPDeviceID"].ToString();
                // The revision is the text between "REV_" and the next backslash of the PNP id.
                // nStart > 0 requires the tag to be present and not at the very start.
                int nStart = strPNPDeviceId.IndexOf("REV_", 0);
                if (nStart > 0)
                {
                    int nEnd = strPNPDeviceId.IndexOf("\\", nStart);
                    // Example: "...&REV_TS25\..." gives strVerTemp "TS25" and nRevTemp 0x25. A
                    // revision below 0x20 skips the drive. A revision in 0x20–0x30 counts as a
                    // reader. A revision above 0x30 counts only if the text contains "RDF8".
                    string strVerTemp = strPNPDeviceId.Substring(nStart + 4, nEnd - nStart - 4);
                    int nRevTemp = 0;
                    try
                    {
                        // Convert.ToInt32 with base 16 throws on non-hex text, and the empty catch
                        // then skips that drive. The scan goes on with the next disk.
                        nRevTemp = Convert.ToInt32(strVerTemp.Substring(2), 16);
                        if (strVerTemp.Substring(0, 2) == "TS")
                        {
                            if (nRevTemp < 0x20)
                            {
                                continue;
                            }
                            else
                            {
                                if ((nRevTemp > 0x30) && !strVerTemp.Contains("RDF8"))
                                {
                                    // This returns at once, so disks later in the WMI enumeration
                                    // are never examined. Only flags gathered so far are reported.
                                    return nRet;
                                }
                                else
                                {
                                    nRet |= CARD_READER_IN;
                                    // A non-empty Size is taken as media present. A reader without
                                    // media sets CARD_READER_IN but fills no slot.
                                    if (moDisk["Size"].ToString() != "")
                                    {
                                        // A CF card always overwrites slot 0, so with two CF cards
                                        // the last one enumerated wins. SD cards fill consecutive
                                        // slots.
                                        if (IsCFCard(strDeviceId) == true)
                                        {
                                            cardInfo[0].physicalDrive = strDeviceId;
                                            cardInfo[0].logicalDrive = GetLogicalDrive(strDeviceId);
                                            cardInfo[0].state = CARD_IN;
                                        }
                                        else
                                        {
                                            cardInfo[nSDNum].physicalDrive = strDeviceId;
                                            cardInfo[nSDNum].logicalDrive = GetLogicalDrive(strDeviceId);
                                            cardInfo[nSDNum].state = CARD_IN;
                                            nSDNum++;
                                        }
                                        nRet |= CARD_IN;
                                    }
                                }
                                continue;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                    }

                }
            }

            return nRet;
        }

        /// <summary>
        /// Reads slot 0's drive with a 0xF9 read command. It waits on Get_Ata_Status, then derives
        /// the lock code from byte 0x100 (word 128) of the 512 returned bytes.
        /// </summary>
        public static int GetCFCardStatus(ref CardInfo[] cardInfo)
        {
            byte[] DataBuffer = new byte[512];
            byte[] cdb = new byte[16];
            byte[] Sense = new byte[32];
            byte[] res = new byte[2];

            // The CF CDB layout is byte 0 0xF9, byte 1 the direction variant (0x80 for reads here,
            // 0x81 for the writes below), byte 7 0xE0, byte 8 the command and byte 11 a count of
            // 1. IsCFCard, Get_Ata_Status and the CF password paths build the same layout.
            cdb[0] = 0xF9;    // SCSI_ATA
            cdb[1] = 0x80;
            //Drive = 0xE0
            cdb[7] = 0xE0;
            //IDE_COMMAND_GET_STATUS
            cdb[8] = 0xEC;
            //T_Read_Sec = 0x1
            cdb[11] = 0x1;

            IntPtr hDevice = ATAClass.CreateFile(cardInfo[0].physicalDrive,
                                                 ATAClass.EFileAccess.GenericRead | ATAClass.EFileAccess.GenericWrite,
                                                 ATAClass.EFileShare.Read | ATAClass.EFileShare.Write,
                                                 IntPtr.Zero,
                                                 ATAClass.ECreationDisposition.OpenExisting,
                                                 0,
                                                 IntPtr.Zero);

            // 0x10 matches the 16-byte cdb array. DataBuffer receives the 512 bytes read from the
            // card.
            ATAClass.SCSICommand(hDevice, 0x10, cdb, 512, ref DataBuffer, ATAClass.SCSI_IOCTL_DATA_IN, ref Sense);

            // If the status check fails, the method returns CARD_Leave and leaves
            // cardInfo[0].lockState unchanged.
            if (Get_Ata_Status(hDevice))
            {
                ATAClass.CloseHandle(hDevice);
                res[0] = DataBuffer[0x100];
                res[1] = DataBuffer[0x101];
                //using the 2th Word to represent support password or not
                if ((res[0] & 0x01) > 0)
                {
                    //using the 3th Word to represent lock password is set or not
                    if ((res[0] & 0x02) > 0)
                    {
                        //using the 4th bit of the 4th Word to represent current lock status
                        if ((res[0] & 0x04) > 0)
                        {
                            // The lock-on result needs all three bits 0x01, 0x02 and 0x04; 0x01
                            // and 0x02 set with 0x04 clear is a protected card that is unlocked.
                            cardInfo[0].lockState = CARD_LockOn;
                            return CARD_LockOn;
                        }
                        else
                        {
                            cardInfo[0].lockState = CARD_Unlock;
                            return CARD_Unlock;
                        }
                    }
                    else
                    {
                        // Bit 0x01 is set but 0x02 is clear here, for example 0x01 or 0x05, so the
                        // card supports a password but has none set.
                        cardInfo[0].lockState = CARD_LockOff;
                        return CARD_LockOff;
                    }
                }
                else
                {
                    // Bit 0x01 is clear, for example 0x00 or 0x06. The other bits are not
                    // consulted.
                    cardInfo[0].lockState = CARD_NotSupport;
                    return CARD_NotSupport;
                }

            }
            else
            {
                ATAClass.CloseHandle(hDevice);
            }

            return CARD_Leave;
        }
        /// <summary>
        /// Works only on slot 1, even when the SD card sits in a later slot. No status check
        /// follows the command. If DataBuffer comes back as allocated (all zero), the result is
        /// CARD_LockOff.
        /// </summary>
        public static int GetSDCardStatus(ref CardInfo[] cardInfo)
        {
            byte[] DataBuffer = new byte[512];
            byte[] cdb = new byte[16];
            byte[] Sense = new byte[32];

            cdb[0] = 0xF5;    // SCSI_ATA
            cdb[1] = 0x13;      //SMI disk module

            cdb[11] = 1;

            IntPtr hDevice = ATAClass.CreateFile(cardInfo[1].physicalDrive,
                                                 ATAClass.EFileAccess.GenericRead | ATAClass.EFileAccess.GenericWrite,
                                                 ATAClass.EFileShare.Read | ATAClass.EFileShare.Write,
                                                 IntPtr.Zero,
                                                 ATAClass.ECreationDisposition.OpenExisting,
                                                 0,
                                                 IntPtr.Zero);

            ATAClass.SCSICommand(hDevice, 0x10, cdb, 512, ref DataBuffer, ATAClass.SCSI_IOCTL_DATA_IN, ref Sense);
            ATAClass.CloseHandle(hDevice);

            // Only bit 0x02 of byte 1 decides the result. For example, 0x03 gives CARD_LockOn and
            // 0x01 gives CARD_LockOff.
            if ((DataBuffer[1] & 0x2) == 0x2)
            {
                cardInfo[1].lockState = CARD_LockOn;
                return CARD_LockOn;
            }
            else
            {
                cardInfo[1].lockState = CARD_LockOff;
                return CARD_LockOff;
            }

        }
        /// <summary>
        /// 以下方法集中所有抓取设备分割区相关功能
        /// </summary>
        /// <param name="physicalDrive"></param>
        /// <returns></returns>
        public static string GetLogicalDrive(string physicalDrive)
        {
            // Follows two WMI associations, disk to partitions and then each partition to its
            // logical disks. It returns an empty string when no logical disk is found.
            string strLogicalDrive = string.Empty;

            string strQuery = "ASSOCIATORS OF {Win32_DiskDrive.DeviceID='" + physicalDrive + "'} WHERE AssocClass = Win32_DiskDriveToDiskPartition";
            System.Management.ManagementObjectSearcher mosLogicalDrives = new System.Management.ManagementObjectSearcher(strQuery);

            System.Management.ManagementObjectCollection collection = mosLogicalDrives.Get();
            foreach (System.Management.ManagementObject manage in collection)
            {
                strQuery = "ASSOCIATORS OF {Win32_DiskPartition.DeviceID='" + manage["DeviceID"] + "'} WHERE AssocClass = Win32_LogicalDiskToPartition";
                mosLogicalDrives = new System.Management.ManagementObjectSearcher(strQuery);
                System.Management.ManagementObjectCollection collection1 = mosLogicalDrives.Get();
                foreach (System.Management.ManagementObject manage1 in collection1)
                {
                    // Each match overwrites the previous one, so a drive with several volumes
                    // reports only the last one enumerated.
                    strLogicalDrive = manage1["DeviceID"].ToString();
                }
            }
            return strLogicalDrive;
        }

        /// <summary>
        /// Check is CF card or SD card
        /// </summary>
        /// <param name="physicalDrive"></param>
        /// <returns></returns>
        public static bool IsCFCard(string physicalDrive)
        {
            // Sends the same 0xF9 read command used for CF status. The drive counts as CF only if
            // all 32 sense bytes are still zero afterwards; any non-zero byte means SD.
            bool bSucess = true;
            byte[] DataBuffer = new byte[512];
            byte[] cdb = new byte[16];
            byte[] Sense = new byte[32];

            cdb[0] = 0xF9;    // SCSI_ATA
            cdb[1] = 0x80;
            //Drive = 0xE0
            cdb[7] = 0xE0;
            //IDE_COMMAND_GET_STATUS
            cdb[8] = 0xEC;
            //T_Read_Sec = 0x1
            cdb[11] = 0x1;

            IntPtr hDevice = ATAClass.CreateFile(physicalDrive,
                                                 ATAClass.EFileAccess.GenericRead | ATAClass.EFileAccess.GenericWrite,
                                                 ATAClass.EFileShare.Read | ATAClass.EFileShare.Write,
                                                 IntPtr.Zero,
                                                 ATAClass.ECreationDisposition.OpenExisting,
                                                 0,
                                                 IntPtr.Zero);

            ATAClass.SCSICommand(hDevice, 0x10, cdb, 512, ref DataBuffer, ATAClass.SCSI_IOCTL_DATA_IN, ref Sense);
            ATAClass.CloseHandle(hDevice);
            foreach (byte bSen in Sense)
            {
                if (bSen != 0x00)
                {
                    bSucess = false;
                    break;

                }
            }
            if (bSucess)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// true when the device is ready and reports no error
        /// </summary>
        /// <param name="hDevice"></param>
        /// <returns></returns>

        public static bool Get_Ata_Status(IntPtr hDevice)
        {
            // Polls with command 0xAA until bit 0x80 of DataBuffer[7] is clear, sleeping 2 s
            // between polls with no limit on tries. BSYBit starts at 1 so at least one poll is
            // sent.
            byte[] cdb = new byte[16];
            byte[] DataBuffer = new byte[512];
            byte[] Sense = new byte[32];
            byte BSYBit = 1;
            cdb[0] = 0xF9;    // SCSI_ATA
            cdb[1] = 0x80;
            //Drive = 0xE0
            cdb[7] = 0xE0;
            //IDE_COMMAND_GET_STATUS
            cdb[8] = 0xAA;
            //T_Read_Sec = 0x1
            cdb[11] = 0x1;

            while (BSYBit > 0)
            {
                ATAClass.SCSICommand(hDevice, 0x10, cdb, 512, ref DataBuffer, ATAClass.SCSI_IOCTL_DATA_IN, ref Sense);
                BSYBit = (byte)(DataBuffer[7] & 0x80);// 0x80 is CF card Busy bit
                if (BSYBit > 0)
                {
                    Thread.Sleep(2000);
                }
            }
            // Example: 0x50 passes both checks and returns true. 0x51 fails on bit 0x01, and 0x70
            // fails on bit 0x20.
            if ((DataBuffer[7] & 0x1) > 0)
            {
                return false;
            }

            if ((DataBuffer[7] & 0x20) > 0)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// A filled slot 0 takes the CF path. Otherwise slot 1 or 2 must be filled for the SD path,
        /// so the array needs at least three entries. With neither, the method returns
        /// CARD_LockOnErr.
        /// </summary>
        public static int SetPwdToLockDevice(ref CardInfo[] cardInfo, string PWD)
        {
            byte[] Sense = new byte[32];
            // The password must fit in the 510 bytes after offset 2. On the SD path its length
            // must also fit in one byte.
            byte[] PWDBytes = Encoding.Default.GetBytes(PWD);
            if ((cardInfo[0].physicalDrive != "") && cardInfo[0].physicalDrive != null)
            {
                byte[] cdb = new byte[16];
                byte[] DataBuffer = new byte[512];

                cdb[0] = 0xF9;    // SCSI_ATA
                cdb[1] = 0x81;
                //Drive = 0xE0
                cdb[7] = 0xE0;
                //IDE_COMMAND_GET_STATUS
                cdb[8] = 0xF1;
                //T_Read_Sec = 0x1
                cdb[11] = 1;

                // The CF path places the password at offset 2 and leaves bytes 0–1 zero. No length
                // byte is written.
                for (int i = 0; i < PWDBytes.Length; i++)
                {
                    DataBuffer[2 + i] = PWDBytes[i];
                }

                IntPtr hDevice = ATAClass.CreateFile(cardInfo[0].physicalDrive,
                                                 ATAClass.EFileAccess.GenericRead | ATAClass.EFileAccess.GenericWrite,
                                                 ATAClass.EFileShare.Read | ATAClass.EFileShare.Write,
                                                 IntPtr.Zero,
                                                 ATAClass.ECreationDisposition.OpenExisting,
                                                 0,
                                                 IntPtr.Zero);

                // Neither the sense data nor the device status is checked, so CARD_Unlock is
                // returned whatever the card did.
                ATAClass.SCSICommand(hDevice, 0x10, cdb, 512, ref DataBuffer, ATAClass.SCSI_IOCTL_DATA_OUT, ref Sense);
                ATAClass.CloseHandle(hDevice);

                Thread.Sleep(1000);

                return CARD_Unlock;
            }
            else if (((cardInfo[1].physicalDrive != null && cardInfo[1].physicalDrive != "") || (cardInfo[2].physicalDrive != null && cardInfo[2].physicalDrive != "")))
            {
                string strPhysicalDrive = "";
                byte[] cdb = new byte[16];
                byte[] DataBuffer = new byte[512];

                cdb[0] = 0xF5;    // SCSI_ATA
                cdb[1] = 0x42;

                cdb[11] = 1;
                // Picks the first filled slot from 1 upward as the SD target.
                for (int i = 1; i < cardInfo.Length; i++)
                {
                    if ((cardInfo[i].physicalDrive != "" && cardInfo[i].physicalDrive != null))
                    {
                        strPhysicalDrive = cardInfo[i].physicalDrive;
                        break;
                    }
                }
                // The SD buffer layout is a mode byte (0x05 here, 0x02 for reset), a length byte,
                // then the password from offset 2.
                DataBuffer[0] = 0x5;

                DataBuffer[1] = (byte)PWDBytes.Length;
                for (int i = 0; i < PWDBytes.Length; i++)
                {
                    DataBuffer[2 + i] = PWDBytes[i];
                }
                IntPtr hDevice = ATAClass.CreateFile(strPhysicalDrive,
                                                 ATAClass.EFileAccess.GenericRead | ATAClass.EFileAccess.GenericWrite,
                                                 ATAClass.EFileShare.Read | ATAClass.EFileShare.Write,
                                                 IntPtr.Zero,
                                                 ATAClass.ECreationDisposition.OpenExisting,
                                                 0,
                                                 IntPtr.Zero);

                ATAClass.SCSICommand(hDevice, 0x10, cdb, 512, ref DataBuffer, ATAClass.SCSI_IOCTL_DATA_OUT, ref Sense);
                ATAClass.CloseHandle(hDevice);

                Thread.Sleep(1000);
                return CARD_LockOn;
            }


            return CARD_LockOnErr;
        }



        /// <summary>
        /// The return value is a lock code read back from the card. It is -1 when a CF status check
        /// fails and -2 when no card slot is filled.
        /// </summary>
        public static int SetPwdToResetDevice(ref CardInfo[] cardInfo, string PWD)
        {
            byte[] cdb = new byte[16];
            byte[] DataBuffer = new byte[512];
            byte[] Sense = new byte[32];
            byte[] PWDBytes = Encoding.Default.GetBytes(PWD);

            // The slot checks follow the same rules as SetPwdToLockDevice.
            if ((cardInfo[0].physicalDrive != "") && cardInfo[0].physicalDrive != null)
            {
                cdb[0] = 0xF9;    // SCSI_ATA
                cdb[1] = 0x81;
                //Drive = 0xE0
                cdb[7] = 0xE0;
                //IDE_COMMAND_SET_PASSWORD
                cdb[8] = 0xF2;
                //T_Read_Sec = 0x1
                cdb[11] = 1;

                for (int i = 0; i < PWDBytes.Length; i++)
                {
                    DataBuffer[2 + i] = PWDBytes[i];
                }

                IntPtr hDevice = ATAClass.CreateFile(cardInfo[0].physicalDrive,
                                                 ATAClass.EFileAccess.GenericRead | ATAClass.EFileAccess.GenericWrite,
                                                 ATAClass.EFileShare.Read | ATAClass.EFileShare.Write,
                                                 IntPtr.Zero,
                                                 ATAClass.ECreationDisposition.OpenExisting,
                                                 0,
                                                 IntPtr.Zero);

                // The password command 0xF2 goes out first, and its status must pass before 0xF6
                // is sent.
                ATAClass.SCSICommand(hDevice, 0x10, cdb, 512, ref DataBuffer, ATAClass.SCSI_IOCTL_DATA_OUT, ref Sense);

                Thread.Sleep(1000);

                // -1 equals CARD_LockOffErr. The handle is closed before leaving.
                if (!Get_Ata_Status(hDevice))
                {
                    ATAClass.CloseHandle(hDevice);
                    return -1;
                }

                byte[] cdb2 = new byte[16];
                cdb2[0] = 0xF9;    // SCSI_ATA
                cdb2[1] = 0x81;
                //Drive = 0xE0
                cdb2[7] = 0xE0;
                //IDE_COMMAND_SET_PASSWORD
                cdb2[8] = 0xF6;
                //T_Read_Sec = 0x1
                cdb2[11] = 1;
                // DataBuffer still holds the password at offset 2, so 0xF6 is sent with the same
                // password on the same handle.
                ATAClass.SCSICommand(hDevice, 0x10, cdb2, 512, ref DataBuffer, ATAClass.SCSI_IOCTL_DATA_OUT, ref Sense);
                bool bReady = Get_Ata_Status(hDevice);
                ATAClass.CloseHandle(hDevice);
                if (bReady)
                {
                    // The handle is closed before GetCFCardStatus opens the drive again to read
                    // the new lock state.
                    return GetCFCardStatus(ref cardInfo);
                }
                return -1;
            }
            else if (((cardInfo[1].physicalDrive != null && cardInfo[1].physicalDrive != "") || (cardInfo[2].physicalDrive != null && cardInfo[2].physicalDrive != "")))
            {
                string strPhysicalDrive = "";
                cdb[0] = 0xF5;    // SCSI_ATA
                cdb[1] = 0x42;

                cdb[11] = 1;
                for (int i = 1; i < cardInfo.Length; i++)
                {
                    if ((cardInfo[i].physicalDrive != "" && cardInfo[i].physicalDrive != null))
                    {
                        strPhysicalDrive = cardInfo[i].physicalDrive;
                        break;
                    }
                }
                // DataBuffer is freshly zeroed, so the OR leaves 0x02 in byte 0.
                DataBuffer[0] |= 0x2;

                DataBuffer[1] = (byte)PWDBytes.Length;
                for (int i = 0; i < PWDBytes.Length; i++)
                {
                    DataBuffer[2 + i] = PWDBytes[i];
                }
                IntPtr hDevice = ATAClass.CreateFile(strPhysicalDrive,
                                                 ATAClass.EFileAccess.GenericRead | ATAClass.EFileAccess.GenericWrite,
                                                 ATAClass.EFileShare.Read | ATAClass.EFileShare.Write,
                                                 IntPtr.Zero,
                                                 ATAClass.ECreationDisposition.OpenExisting,
                                                 0,
                                                 IntPtr.Zero);

                ATAClass.SCSICommand(hDevice, 0x10, cdb, 512, ref DataBuffer, ATAClass.SCSI_IOCTL_DATA_OUT, ref Sense);
                ATAClass.CloseHandle(hDevice);

                // The new state is read back from slot 1, even if the first filled slot found
                // above was slot 2.
                return GetSDCardStatus(ref cardInfo);
            }
            else
            {
                return -2;
            }

        }
    }
}
