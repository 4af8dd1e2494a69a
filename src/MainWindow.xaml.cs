/*
 * Sets up the main window of a tool that recovers files from, formats, and locks or unlocks
 * removable disks. The constructor first exits if another matching process is running and makes
 * sure the recovery output folder exists. It then wires four BackgroundWorkers and four one-second
 * DispatcherTimers to their handlers, starts a WMI watcher for disk drive events, and applies
 * localized text before showing the window. The fields hold the shared state that those handlers
 * read and change: disk and partition lists, the current selection, format and lock settings, and
 * progress flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Threading;
using System.Management;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using TestDisk;
using MahApps.Metro.Controls;
using System.Windows.Resources;
using System.Windows.Threading;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;


namespace RecoveRx
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    /// 
    public partial class MainWindow : MetroWindow
    {
        #region [ DLL Function Import ]
        /// <summary>
        /// Imported under the name ZeroMemory, RtlZeroMemory writes size zero bytes starting at
        /// dest.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "RtlZeroMemory")]
        private static extern void ZeroMemory(IntPtr dest, int size);

        /// <summary>
        /// CharSet.Ansi matches GetProcAddress, which only takes ANSI export names. Only this
        /// import sets SetLastError, so Marshal.GetLastWin32Error is meaningful after this call but
        /// not after LoadLibrary.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string procName);
        [DllImport("kernel32.dll")]
        public static extern IntPtr LoadLibrary(string dllToLoad);
        #endregion 

        #region [ W M I ]
        /// <summary>
        /// Windows sends WM_DEVICECHANGE, and these two wParam codes mark a device arriving and a
        /// device's removal completing.
        /// </summary>
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        #endregion

        #region [ Recovery ]
        /// <summary>
        /// RecoveryWorker and CardLock_Scan_Worker accept cancellation and FormatWorker reports
        /// progress; the constructor turns on neither feature for Recovery_Scan_Worker.
        /// </summary>
        private BackgroundWorker RecoveryWorker = new BackgroundWorker();
        private BackgroundWorker FormatWorker = new BackgroundWorker();
        private BackgroundWorker Recovery_Scan_Worker = new BackgroundWorker();
        private BackgroundWorker CardLock_Scan_Worker = new BackgroundWorker();

        private Dictionary<string, int> RecoveryFiles = new Dictionary<string, int>();
        /// <summary>
        /// Each ID is offset from 0x8000, the start of the WM_APP range, so none can clash with
        /// system messages. For example, WM_FILE_RECOVER is 32768 + 4097 = 36865.
        /// </summary>
        private const int WM_FILE_RECOVER = (0x8000 + 4097);
        private const int WM_RECOVERY_INFO = (0x8000 + 4098);
        private const int WM_FINISH = (0x8000 + 4099);
        private const int WM_FIND_BLOCKSIZE = (0x8000 + 4100);
        #endregion

        #region [ Card Lock ]
        private const int SD_CARD = 0;
        private const int CF_CARD = 1;
        private const int MMC_CARD = 2;
        private const int JDG_CARD = 3;
        private const int StoreJet = 4;
        private const int CARD_READER_IN = 1;
        private const int CARD_IN = 2;

        /// <summary>
        /// Both error results are negative and every other result is zero or positive, so checking
        /// the sign separates failures from states.
        /// </summary>
        private const int CARD_LockOnErr = -2;
        private const int CARD_LockOffErr = -1;
        private const int CARD_Leave = 0;
        private const int CARD_LockOn = 1;
        private const int CARD_LockOff = 2;
        private const int CARD_Unlock = 3;
        private const int CARD_NotSupport = 4;

        /// <summary>
        /// Holds exactly three entries, so only indexes 0 to 2 are valid.
        /// </summary>
        private CardLock.CardInfo[] cardInfo = new CardLock.CardInfo[3];
        /// <summary>
        /// Both passwords start empty rather than null, so string comparisons on them need no null
        /// check.
        /// </summary>
        private string PW = "", ComPW = "";
        private DispatcherTimer passwordCheckTimer = new DispatcherTimer();
        #endregion

        #region [ Format ]
        private string FormatFileSystem;
        private string FormatDiskLabel;
        private DispatcherTimer diskLabelTimer = new DispatcherTimer();
        /// <summary>
        /// These two timers are created in the constructor instead of at their declarations. Their
        /// counters start at different values: 1000 for jdg and 0 for StoreJet.
        /// </summary>
        private DispatcherTimer jdgFormatTimer;
        private DispatcherTimer StoreJetFormatTimer;
        private int jdgTimerCount;
        private int StoreJetTimerCount;
        private bool bForceOffSJ, bForceOffDevice;
        private bool isFormatting = false, isMultiDisk = false;
        private UInt64 DiskSizeinGB;
        #endregion

        #region [ Disk ]
        private bool isScanStarted = false, isScanFinished = false;
        private string DiskPathCheck = "";
        private List<VolumeInfo> USBVolumeList;
        private List<VolumeInfo> USBVolumeCheckList;
        private List<disk_t> DiskList;
        private List<device_type> WMIDiskList;
        private List<String> WMIDiskNameList;
        private List<long> WMIDiskSizeList;
        private List<partition_t> PartitionList;

        private disk_t currentDisk;
        private partition_t currentPartition;
        private DiskListItem expandItem;
        private RecoveryOption recoveryOption;

        private ManagementEventWatcher wmiEvent;

        int[] CalculateRecoveryResult;
        /// <summary>
        /// -1 is not a valid list index, so it means no item is expanded; the constructor sets it
        /// to -1 again.
        /// </summary>
        private int expandIndex = -1;
        private int partitionCount;

        private int recoveryStep = 0;
        private int formatCardType;

        //For Main Tab
        private int mainTabIndex;
        #endregion

        #region [ Format ]
        private bool isOptimizedFormat, isCompleteFormat;
        #endregion

        #region [ Recovery ]
        private bool isFindBlockSize;

        private string recoveryDirectory;
        private List<string> recoveryDirectoryPreArray;
        private List<string> recoveryDirectoryArray;

        /// <summary>
        /// The array has five slots, but the constructor fills only indexes 0 and 1, so the other
        /// three stay null until they are assigned.
        /// </summary>
        Grid[] recovery_step_grid;
        #endregion

        public MainWindow()
        {
            InitializeComponent();

            // Window_Closing_Alternate receives a CancelEventArgs, so it can keep the window from
            // closing.
            this.Closing += new System.ComponentModel.CancelEventHandler(Window_Closing_Alternate);

            // initialize components.
            USBVolumeList = new List<VolumeInfo>();
            // These lists are created before any worker or WMI handler is attached, so the
            // handlers never see them as null.
            USBVolumeCheckList = new List<VolumeInfo>();
            DiskList = new List<disk_t>();
            PartitionList = new List<partition_t>();

            // Avoid multiple RecoveRx
            ScanProcess();
            
            // Create RecoveryFile folder.
            CreateRecovedFolder();
            // The step index starts at 0, which matches recovery_step_grid[0], the first step
            // grid.
            expandIndex = -1;
            recoveryStep = 0;
            recovery_step_grid = new Grid[5];
            recovery_step_grid[0] = Step1_Grid;
            recovery_step_grid[1] = Step2_Grid;
            
            recoveryOption = new RecoveryOption();
            // Default options are loaded before any worker is wired, so a recovery run always
            // begins with populated settings.
            recoveryOption.LoadDefault();

            // The handlers are attached here but no worker is started; each one runs only when
            // RunWorkerAsync is called on it.
            RecoveryWorker.DoWork += new DoWorkEventHandler(RecoveryWorker_DoWork);
            RecoveryWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RecoveryWorker_RunWorkerCompleted);
            RecoveryWorker.WorkerSupportsCancellation = true;

            FormatWorker.DoWork += new DoWorkEventHandler(FormatWorker_DoWork);
            FormatWorker.WorkerReportsProgress = true;
            FormatWorker.ProgressChanged += new ProgressChangedEventHandler(FormatWorker_ProgressChanged);
            FormatWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(FormatWorker_RunWorkerCompleted);

            CardLock_Scan_Worker.DoWork += new DoWorkEventHandler(CardLock_Scan_Worker_DoWork);
            CardLock_Scan_Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(CardLock_Scan_Worker_RunWorkerCompleted);
            CardLock_Scan_Worker.WorkerSupportsCancellation = true;

            Recovery_Scan_Worker.DoWork += new DoWorkEventHandler(Recovery_Scan_Worker_DoWork);
            Recovery_Scan_Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Recovery_Scan_Worker_RunWorkerCompleted);

            // DispatcherTimer for password check
            passwordCheckTimer.Tick += new EventHandler(passwordCheckTimer_Tick);
            // Every timer in the constructor gets a one-second interval but is not started, so
            // none of them ticks until Start is called.
            passwordCheckTimer.Interval = new TimeSpan(0, 0, 1);

            // Disk Label check Timer
            diskLabelTimer.Tick += new EventHandler(CheckDiskLabelTimer_Tick);
            diskLabelTimer.Interval = new TimeSpan(0, 0, 1);

            // JDG format timer
            jdgFormatTimer = new DispatcherTimer();
            jdgFormatTimer.Tick += new EventHandler(jdgFormatTimer_Tick);
            jdgFormatTimer.Interval = new TimeSpan(0, 0, 1);
            // jdgTimerCount starts at 1000 and StoreJetTimerCount at 0, so the two format timers
            // count from different starting points.
            jdgTimerCount = 1000;

            // StoreJet format timer
            StoreJetFormatTimer = new DispatcherTimer();
            StoreJetFormatTimer.Tick += new EventHandler(StoreJetFormatTimer_Tick);
            StoreJetFormatTimer.Interval = new TimeSpan(0, 0, 1);
            StoreJetTimerCount = 0;

            isFormatting = false;

            // SET Disk Path is ""
            DiskPathCheck = "";

            // Register USB 插拔 Event
            wmiEvent = new ManagementEventWatcher(new WqlEventQuery("select * from __InstanceOperationEvent within 1 where TargetInstance isa 'Win32_DiskDrive'"));
            // __InstanceOperationEvent covers creation, deletion and modification of
            // Win32_DiskDrive instances, and "within 1" makes WMI poll once per second.
            // EventArrived is raised on a thread-pool thread, not the UI thread.
            wmiEvent.EventArrived += new EventArrivedEventHandler(OnWMIEvent);
            // Start begins delivering events right away, even though the language setup below has
            // not yet run.
            wmiEvent.Start();

            // Multi-Language
            MultiLanguage();

            // This blocks the UI thread for one second before the window is shown.
            System.Threading.Thread.Sleep(1000);
            Show();
        }

        // Multi-Language
        private void MultiLanguage()
        {
            // Each Language property supplies one UI string. Every caption is assigned here once,
            // so captions are only as current as the Language object at startup.
            Language language = new Language();

            // Main
            Title = language.Main_appname;
            RecoverTabItem.Header = language.Main_recovery;
            FormatTabItem.Header = language.Main_format;
            CardLockTabItem.Header = language.Main_lockSD;
            ExitButton.Content = language.Rec_exit;
            AboutButton.Content = language.Main_about;
            NextButton.Content = language.Rec_next;
            PreviousButton.Content = language.Rec_back;

            // Step 1 + 2
            TitleLabel.Content = language.Rec_step1Msg;
            step3_message_Label.Content = language.Rec_savePathMsg;
            browseButton.Content = language.Rec_browse;

            // Step 2
            defaultDialog.Content = language.Rec_selectDefault;
            advancedDialog.Content = language.Rec_fileTypes;
            selectAllButton.Content = language.Rec_selectAll;
            clearAllButton.Content = language.Rec_clearAll;
            defaultButton.Content = language.Rec_selectDefault;
            PhotoListBoxItemText.Text = language.Rec_photo;
            VideoListBoxItemText.Text = language.Rec_video;
            DocumentListBoxItemText.Text = language.Rec_document;
            OthersListBoxItemText.Text = language.Rec_others;

            // Step 3
            step4_title_label4.Content = language.Rec_parName;
            step4_title_label1.Content = language.Rec_elapTime;
            step4_title_label2.Content = language.Rec_estiTime;
            step4_title_label5.Content = language.Rec_savePath;

            // Format
            sizeLabel.Content = language.For_size;
            diskLabel.Content = language.For_label;
            OptRadioButton.Content = language.For_opt;
            ComRadioButton.Content = language.For_com;
            formatButton.Content = language.For_format;

            // Lock
            passwordLabel.Content = language.Lock_PW;
            ConfirmPasswordLabel.Content = language.Lock_ComPW;
            LockButton.Content = language.Main_lockSD;
            UnlockButton.Content = language.Lock_unlock;

        }

        // Avoid multiple RecoveRx
        private void ScanProcess()
        {
            // The current process also matches the name test, so the first match only raises the
            // count from 0 to 1. Any later match finds countProcess > 0 and exits. For example,
            // with two instances running, the second match triggers the warning and
            // Environment.Exit.
            Language language = new Language();
            int countProcess = 0;
            Process[] processlist = Process.GetProcesses();

            foreach (Process p in processlist)
            {
                // Contains matches any process whose name includes "RecoveRx" as a substring, and
                // names with "vshost" are excluded from the count.
                if (p.ProcessName.Contains("RecoveRx") && !p.ProcessName.Contains("vshost"))
                {
                    if (countProcess > 0)
                    {
                        MessageBox.Show(language.Main_open, language.Main_warning, System.Windows.MessageBoxButton.OK, MessageBoxImage.Warning);
                        // Environment.ExitCode is 0 unless it has been set, so this exit normally
                        // reports success.
                        Environment.Exit(Environment.ExitCode);                       
                    }
                    countProcess++;
                }
            }
        }

        /// <summary>
        /// Windows paths are case-insensitive, so "C:" in the check and "c:" in the create refer to
        /// the same folder. CreateDirectory also does nothing if the folder already exists.
        /// </summary>
        private void CreateRecovedFolder()
        {
            if (!Directory.Exists(@"C:\Recovered Files"))
            {
                Directory.CreateDirectory(@"c:\Recovered Files");
            }
        }
    }
}
