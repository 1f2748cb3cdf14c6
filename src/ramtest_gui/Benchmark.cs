/*
 * Hosts a borderless dialog that times one pass of the test engine. It shows the CPU, motherboard
 * and memory modules from the HW object of the preset JSON, and the Threads and Memory values of
 * the main window. Start checks those two values and asks the owner to start the engine; the
 * stopwatch restarts on the first CYCLE line. The run finishes once, on the second CYCLE line or
 * when the engine exits: the engine is killed and the dialog shows the pass time and the mean of
 * the BANDWIDTH values. Engine output and exit arrive on background threads and are handed to the
 * UI thread with BeginInvoke. Closing the dialog kills a running engine. BorderlessDialog supplies
 * the window chrome: the title bar with the X button that closes the dialog, dragging by the bar
 * and its caption, and the scaling.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace ramtest_gui
{
    public class Benchmark : BorderlessDialog
    {
        /// <summary>
        /// The main window: supplies Threads and Memory and starts the engine.
        /// </summary>
        private readonly Form1 owner;
        private TextBox hardwareTextBox;
        private Label threadsOutput;
        private Label memoryOutput;
        private Label timeOutput;
        private Label bandwidthOutput;
        private Label statusLabel;
        private RoundButtonWithTextOffset startButton;
        /// <summary>
        /// The engine of the latest run; used only on the UI thread.
        /// </summary>
        private Process engineProcess;
        /// <summary>
        /// True when no run is in progress, so a run finishes only once.
        /// </summary>
        private bool runFinished = true;
        private readonly Stopwatch passStopwatch = new Stopwatch();
        private int cycleLineCount;
        private double bandwidthSum;
        private int bandwidthCount;

        /// <summary>
        /// The size is set before scaling so the owner can centre the window using Width and
        /// Height. Scaling runs last, first by screen DPI and then by GlobalSettings.ScaleFactor.
        /// </summary>
        public Benchmark(Form1 owner, string preset)
        {
            this.owner = owner;
            CustomizeForm();
            ShowHardware(preset);
            ShowRunParameters();
            ApplyScaling();
        }

        /// <summary>
        /// Builds the controls in 96-DPI pixels; the constructor scales them afterwards.
        /// </summary>
        private void CustomizeForm()
        {
            this.Text = "RAM Test Pro - Benchmark";
            this.Size = new Size(420, 330);

            AddTitleBar("Benchmark");

            this.hardwareTextBox = new TextBox();
            this.hardwareTextBox.Multiline = true;
            this.hardwareTextBox.Location = new Point(20, 50);
            this.hardwareTextBox.Size = new Size(380, 80);
            this.hardwareTextBox.Font = new Font("Calibri", 10F, FontStyle.Regular);
            this.hardwareTextBox.BackColor = Color.FromArgb(60, 63, 75);
            this.hardwareTextBox.ForeColor = Color.White;
            this.hardwareTextBox.BorderStyle = BorderStyle.None;
            this.hardwareTextBox.ReadOnly = true;
            this.hardwareTextBox.ScrollBars = ScrollBars.Vertical;
            // Keeps the box from taking the focus, which would select all its text.
            this.hardwareTextBox.TabStop = false;
            this.Controls.Add(this.hardwareTextBox);

            this.threadsOutput = CreateLabel(new Point(20, 140), new Size(180, 22), 12F, FontStyle.Bold, Color.White);
            this.memoryOutput = CreateLabel(new Point(210, 140), new Size(190, 22), 12F, FontStyle.Bold, Color.White);

            CreateLabel(new Point(20, 172), new Size(120, 22), 12F, FontStyle.Bold, Color.White).Text = "Pass time:";
            this.timeOutput = CreateLabel(new Point(140, 172), new Size(260, 22), 12F, FontStyle.Bold, Color.LightGray);

            CreateLabel(new Point(20, 200), new Size(120, 22), 12F, FontStyle.Bold, Color.White).Text = "Bandwidth:";
            this.bandwidthOutput = CreateLabel(new Point(140, 200), new Size(260, 22), 12F, FontStyle.Bold, Color.LightGray);
            this.timeOutput.Text = "-";
            this.bandwidthOutput.Text = "-";

            this.startButton = new RoundButtonWithTextOffset();
            this.startButton.FlatStyle = FlatStyle.Flat;
            this.startButton.FlatAppearance.BorderSize = 0;
            this.startButton.Size = new Size(100, 35);
            this.startButton.Location = new Point((this.ClientSize.Width - 100) / 2, 232);
            this.startButton.Text = "Start";
            this.startButton.BorderRadius = 10;
            this.startButton.DefaultBackColor = Color.FromArgb(132, 87, 216);
            this.startButton.BackColor = Color.FromArgb(132, 87, 216);
            this.startButton.MouseDownBackColor = Color.FromArgb(153, 117, 218);
            this.startButton.DisabledBackColor = Color.FromArgb(109, 102, 122);
            this.startButton.HoverBackColor = Color.FromArgb(141, 99, 220);
            this.startButton.Font = new Font("Calibri", 14F, FontStyle.Bold);
            this.startButton.ForeColor = Color.White;
            this.startButton.Click += new EventHandler(StartButton_Click);
            this.Controls.Add(this.startButton);

            // Two lines high, so a long exception message from StartEngine can wrap.
            this.statusLabel = CreateLabel(new Point(20, 276), new Size(380, 44), 11F, FontStyle.Bold, Color.White);
            this.statusLabel.TextAlign = ContentAlignment.TopCenter;
        }

        /// <summary>
        /// Adds a fixed-size Calibri label to the form and returns it.
        /// </summary>
        private Label CreateLabel(Point location, Size size, float fontSize, FontStyle style, Color foreColor)
        {
            Label label = new Label();
            label.AutoSize = false;
            label.Location = location;
            label.Size = size;
            label.Font = new Font("Calibri", fontSize, style);
            label.ForeColor = foreColor;
            this.Controls.Add(label);
            return label;
        }

        /// <summary>
        /// Shows "CPU: ...", "Motherboard: ..." and one "RAM: ..." line per module from the
        /// preset's HW object, as Form1.GenerateJson writes it.
        /// </summary>
        private void ShowHardware(string preset)
        {
            JObject hw = (JObject)JObject.Parse(preset)["HW"];
            List<string> lines = new List<string>
            {
                "CPU: " + (string)hw["CPU"],
                "Motherboard: " + (string)hw["Motherboard"]
            };
            foreach (JToken module in hw["RAM"])
            {
                lines.Add("RAM: " + (string)module);
            }
            hardwareTextBox.Text = string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Shows the main window's current Threads and Memory texts; an empty box shows as "-".
        /// </summary>
        private void ShowRunParameters()
        {
            string threads = owner.threadsTextBox.Text.Trim();
            string memory = owner.memoryTextBox.Text.Trim();
            threadsOutput.Text = "Threads: " + (threads.Length > 0 ? threads : "-");
            memoryOutput.Text = "Memory: " + (memory.Length > 0 ? memory : "-") + " MB";
        }

        /// <summary>
        /// Starts a run with the main window's Threads and Memory, or only shows a message when
        /// either is not a number above 0.
        /// </summary>
        private void StartButton_Click(object sender, EventArgs e)
        {
            ShowRunParameters();
            if (!int.TryParse(owner.threadsTextBox.Text, out int threads) || threads <= 0 ||
                !int.TryParse(owner.memoryTextBox.Text, out int memoryMB) || memoryMB <= 0)
            {
                statusLabel.Text = "Enter Threads and Memory in the main window first.";
                return;
            }

            timeOutput.Text = "-";
            bandwidthOutput.Text = "-";
            bandwidthSum = 0;
            bandwidthCount = 0;
            cycleLineCount = 0;
            runFinished = false;
            startButton.Enabled = false;
            statusLabel.Text = "Running...";
            passStopwatch.Restart();
            try
            {
                engineProcess = owner.StartEngine(threads, memoryMB, Engine_OutputDataReceived);
            }
            catch (Exception ex)
            {
                runFinished = true;
                statusLabel.Text = ex.Message;
                startButton.Enabled = true;
                return;
            }
            engineProcess.Exited += Engine_Exited;
        }

        /// <summary>
        /// Runs on a background thread for each output line and hands it to the UI thread.
        /// </summary>
        private void Engine_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            string line = e.Data;
            if (line != null)
            {
                PostToUiThread(() => HandleEngineLine((Process)sender, line));
            }
        }

        /// <summary>
        /// The first CYCLE line restarts the stopwatch and the second finishes the run. BANDWIDTH
        /// values are summed for the mean. Lines of an earlier engine are ignored.
        /// </summary>
        private void HandleEngineLine(Process process, string line)
        {
            if (process != engineProcess || runFinished)
            {
                return;
            }
            string[] parts = line.Trim().Split(new[] { ' ' }, 2);
            if (parts[0] == "CYCLE")
            {
                cycleLineCount++;
                if (cycleLineCount == 1)
                {
                    passStopwatch.Restart();
                }
                else
                {
                    FinishRun();
                }
            }
            else if (parts[0] == "BANDWIDTH" && parts.Length == 2 &&
                double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double bandwidth))
            {
                bandwidthSum += bandwidth;
                bandwidthCount++;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread when an engine exits, and finishes the run if that engine
        /// is still the current one.
        /// </summary>
        private void Engine_Exited(object sender, EventArgs e)
        {
            Process process = (Process)sender;
            // Without a timeout this also waits until all output has been read, so every line is
            // posted before the exit is.
            process.WaitForExit();
            PostToUiThread(() =>
            {
                if (process == engineProcess)
                {
                    FinishRun();
                    engineProcess = null;
                }
                process.Dispose();
            });
        }

        /// <summary>
        /// Ends the current run once: kills the engine and shows the pass time and mean bandwidth.
        /// </summary>
        private void FinishRun()
        {
            if (runFinished)
            {
                return;
            }
            runFinished = true;
            passStopwatch.Stop();
            Form1.KillEngine(engineProcess);

            timeOutput.Text = passStopwatch.Elapsed.TotalSeconds.ToString("0.0", CultureInfo.InvariantCulture) + " s";
            bandwidthOutput.Text = bandwidthCount > 0
                ? (bandwidthSum / bandwidthCount).ToString("0.0", CultureInfo.InvariantCulture) + " MB/s"
                : "n/a";
            statusLabel.Text = "Done.";
            startButton.Enabled = true;
        }

        private void PostToUiThread(Action action)
        {
            try
            {
                BeginInvoke(action);
            }
            catch (InvalidOperationException)
            {
                // The window is gone.
            }
        }

        /// <summary>
        /// Closing the window ends a running engine; queued lines and exits then do nothing.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            runFinished = true;
            Form1.KillEngine(engineProcess);
            base.OnFormClosed(e);
        }
    }
}
