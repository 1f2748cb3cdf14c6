/*
 * Form1's fields and constructor. The constructor sets the window up, creates the timers, builds
 * the layout, shows and reads the config name, and on Load runs RetrieveSystemInfo, writing any
 * failure to the status box. Also holds the Windows API declarations the other parts call: user32
 * SendMessage for wheel scrolling and the kernel32 processor-count calls for the Auto button.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ramtest_gui
{
    public partial class Form1 : Form
    {
        internal Panel testSettingsPanel;
        internal Panel outputPanel;
        internal Panel actionsPanel;
        internal Panel statusPanel;

        internal Label threadsLabel;
        internal Label memoryLabel;
        internal Label mbLabel;
        internal Label maxerrorsLabel;
        internal Label maxTimeLabel;
        internal Label minutesLabel;
        internal Label freeMemoryLabel;
        internal Label freeMemoryOutput;
        internal Label blockLabel;
        internal Label blockOutput;
        internal Label errorsLabel;
        internal Label errorsOutput;
        internal Label elapsedLabel;
        internal Label elapsedOutput;
        internal Label currentCycleLabel;
        internal Label currentCycleOutput;
        internal Label currentConfigLabel;
        internal Label bandwidthOutput;
        internal Label licenseLabel;
        /// <summary>
        /// Declared only: nothing creates it, and ActionsPanel_Layout skips it while it is null.
        /// </summary>
        internal Label label_update;

        internal CustomTextBox threadsTextBox;
        internal CustomTextBox memoryTextBox;
        internal CustomTextBox maxerrorsTextBox;
        internal CustomTextBox maxTimeTextBox;
        internal CustomProgressBar currentCycleProgressBar;
        internal CheckBox subthreadsCheckBox;

        internal RoundButton startTestButton;
        internal RoundButton stopTestButton;
        internal Button editButton;
        internal Button autoButton;
        internal RoundButtonWithTextOffset donateButton;
        internal RoundButtonWithTextOffset configSettingsButton;
        internal RoundButtonWithTextOffset benchmarkButton;
        /// <summary>
        /// Declared only: nothing creates it, and ActionsPanel_Layout skips it while it is null.
        /// </summary>
        internal RoundButtonWithTextOffset conditionalButton;
        internal LinkLabel siteLinkLabel;
        internal LinkLabel discordLinkLabel;

        internal SafeRichTextBox cpuTextBox;
        internal SafeRichTextBox motherboardTextBox;
        internal SafeRichTextBox ramTextBox;
        internal SafeRichTextBox gpuTextBox;
        internal SafeRichTextBox osTextBox;
        internal Panel cpuScrollBar;
        internal Panel motherboardScrollBar;
        internal Panel ramScrollBar;
        internal Panel gpuScrollBar;
        internal Panel osScrollBar;

        internal TextBox statusTextBox;
        private Size initialStatusTextBoxSize;

        private bool dragging;
        private Point dragCursorPoint;
        private Point dragFormPoint;

        /// <summary>
        /// Shows the free memory every second; the Benchmark window pauses it while it is active.
        /// </summary>
        internal Timer memoryUpdateTimer;
        internal Benchmark benchmarkForm;
        internal bool isInitialized;

        /// <summary>
        /// The program's folder, which holds config, logs, license.bin and ramtest_cli.exe.
        /// </summary>
        internal string baseDirectory;
        /// <summary>
        /// File name of the test config inside the config folder.
        /// </summary>
        internal string test_config;
        internal string guiVersion = "v1.0";
        internal string cliVersion = "v1.0";
        internal string licenseLevel = "Free";

        internal bool testResultPopupEnabled;
        internal bool ErrorSoundEnabled;
        internal bool MemoryReallocationEnabled;
        internal bool WheaDetectEnabled;
        internal bool LargePagesEnabled;
        internal string SelectedSound;
        // The settings mirrored as the 0/1 numbers that the test engine takes as arguments.
        internal int WheaDetectEnNum;
        internal int MemoryReallocationNum;
        internal int SoundErrorNum;
        internal int SoundErrorChoiseNum;

        // The limits of a test run. Max errors 0 means no limit: the engine gets 999999 and the
        // window stops at 999, while originalMaxErrorsAllowed keeps the 0. maxTimeMinutes is the
        // Max Time in minutes, 0 for no limit.
        internal int maxErrorsAllowedInternal = 999;
        internal int MaxErrorsAllowedPipe = 999999;
        internal int originalMaxErrorsAllowed;
        internal int maxTimeMinutes;

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll")]
        private static extern ushort GetMaximumProcessorGroupCount();

        [DllImport("kernel32.dll")]
        private static extern uint GetActiveProcessorCount(ushort groupNumber);

        public Form1()
        {
            baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // The panels sit at fixed positions reaching x 695 and y 560, and the header's caption
            // buttons are placed from its width, so the size is set before the layout is built.
            ClientSize = new Size(705, 570);
            BackColor = Color.FromArgb(25, 25, 35);
            StartPosition = FormStartPosition.CenterScreen;
            Icon = Properties.Resources.pcstonks;

            memoryUpdateTimer = new Timer { Interval = 1000 };
            memoryUpdateTimer.Tick += (sender, e) =>
            {
                ulong? freeMemory = MemoryHelper.GetFreeMemory();
                freeMemoryOutput.Text = freeMemory.HasValue ? freeMemory.Value + " MB" : "N/A";
            };
            processCheckTimer = new Timer { Interval = 1000 };
            processCheckTimer.Tick += processCheckTimer_Tick;

            softID = LoadSoftID();

            CreateLayout();
            configNameShow();

            string runConfigPath = Path.Combine(baseDirectory, "config", "current_config.txt");
            test_config = File.Exists(runConfigPath) ? File.ReadLines(runConfigPath).FirstOrDefault()?.Trim() : null;
            if (string.IsNullOrEmpty(test_config))
            {
                test_config = "default.cfg";
            }

            Load += async (sender, e) =>
            {
                try
                {
                    await RetrieveSystemInfo();
                }
                catch (Exception ex)
                {
                    statusTextBox.AppendText("System info or its upload failed: " + ex.Message + Environment.NewLine);
                }
            };
            // A test still running when the window closes would otherwise keep its memory.
            FormClosed += (sender, e) => KillEngine(testProcess);
        }
    }
}
