/*
 * Hosts a borderless dialog that times one pass of the test engine. The constructor reads the CPU,
 * motherboard and memory modules from the HW object of the preset JSON and shows them with the
 * Threads and Memory values of the main window. Start checks those two values, then asks the owner
 * to start the engine and restarts the stopwatch when the first CYCLE line arrives. The run is
 * finished once, on the second CYCLE line or when the engine exits: the engine is killed, and the
 * dialog shows the pass time and the mean of the BANDWIDTH values reported meanwhile. Engine output
 * arrives on background threads and is handed to the UI thread with BeginInvoke. Closing the
 * dialog ends a running engine. The title bar and caption label share three drag fields that move
 * the window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ramtest_gui
{
    public class Benchmark : Form
    {
        /// <summary>
        /// The main window. Its Threads and Memory boxes supply the run's parameters, and its
        /// StartEngine starts the engine.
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
        /// The engine of the latest run, or null before the first run and after that engine's
        /// exit has been handled. It is read and written only on the UI thread.
        /// </summary>
        private Process engineProcess;
        /// <summary>
        /// Started by Start and restarted by the first CYCLE line, so the time shown covers the
        /// first pass without the engine's start-up.
        /// </summary>
        private readonly Stopwatch passStopwatch = new Stopwatch();
        private double bandwidthSum;
        private int bandwidthCount;
        /// <summary>
        /// Number of CYCLE lines seen in the current run. The first marks the start of the pass
        /// and the second its end.
        /// </summary>
        private int cycleLineCount;
        /// <summary>
        /// Incremented by every Start that launches an engine. Callbacks carry the number of the
        /// run they belong to, so output and exit events of an earlier engine are ignored.
        /// </summary>
        private int runNumber;
        /// <summary>
        /// True when no run is in progress. FinishRun sets it first, so a run finishes only once
        /// even if both the second CYCLE line and the exit arrive.
        /// </summary>
        private bool runFinished = true;
        /// <summary>
        /// Shared by the drag handlers: mouse down sets it, mouse up clears it, and mouse move
        /// repositions the form only while it is true.
        /// </summary>
        private bool dragging = false;
        /// <summary>
        /// Screen positions of the cursor and of the form, captured at mouse down. Mouse move adds
        /// the cursor's travel from dragCursorPoint to dragFormPoint.
        /// </summary>
        private Point dragCursorPoint;
        private Point dragFormPoint;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The size is set before scaling so the owner can centre the window using Width and
        /// Height. Scaling runs last so it applies to the finished layout, first by screen DPI and
        /// then by GlobalSettings.ScaleFactor.
        /// </summary>
        public Benchmark(Form1 owner, string preset)
        {
            this.owner = owner;
            this.Icon = Properties.Resources.pcstonks;
            InitializeComponent();
            CustomizeForm();
            hardwareTextBox.Text = BuildHardwareText(preset);
            ShowRunParameters();
            ApplyDpiScaling();
            UIUtils.ApplyGlobalScaling(this, GlobalSettings.ScaleFactor);
        }

        /// <summary>
        /// Sizes here are in 96-DPI pixels; the constructor scales them afterwards. With no border
        /// the client area equals the 420 x 330 size.
        /// </summary>
        private void CustomizeForm()
        {
            this.Text = "RAM Test Pro - Benchmark";
            this.FormBorderStyle = FormBorderStyle.None;
            this.BackColor = Color.FromArgb(40, 43, 55);
            this.Size = new Size(420, 330);

            Panel titleBar = new Panel();
            titleBar.Height = 40;
            titleBar.Dock = DockStyle.Top;
            titleBar.BackColor = Color.FromArgb(20, 20, 30);
            this.Controls.Add(titleBar);

            Label formNameLabel = new Label();
            formNameLabel.Text = "Benchmark";
            formNameLabel.AutoSize = true;
            formNameLabel.Font = new Font("Calibri", 14, FontStyle.Bold);
            formNameLabel.ForeColor = Color.White;
            formNameLabel.Location = new Point(10, 10);
            titleBar.Controls.Add(formNameLabel);

            RoundButtonWithTextOffset closeButton = new RoundButtonWithTextOffset();
            closeButton.Size = new Size(30, 30);
            closeButton.FlatStyle = FlatStyle.Flat;
            closeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            closeButton.FlatAppearance.BorderSize = 0;
            closeButton.Text = "X";
            closeButton.Font = new Font("Calibri", 14, FontStyle.Bold);
            closeButton.DefaultBackColor = Color.FromArgb(20, 20, 30);
            closeButton.BackColor = Color.FromArgb(20, 20, 30);
            closeButton.MouseDownBackColor = Color.FromArgb(54, 54, 69);
            closeButton.ForeColor = Color.FromArgb(132, 87, 216);
            closeButton.HoverBackColor = Color.FromArgb(34, 34, 49);
            closeButton.TextOffsetY = 0;
            closeButton.Location = new Point(titleBar.Width - 30, 5);
            closeButton.Click += (sender, e) => this.Close();
            titleBar.Controls.Add(closeButton);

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
            // Without a tab stop the box does not take the focus when the window opens, which
            // would select its whole text.
            this.hardwareTextBox.TabStop = false;
            this.Controls.Add(this.hardwareTextBox);

            this.threadsOutput = CreateLabel(new Point(20, 140), new Size(180, 22), 12F, FontStyle.Bold, Color.White);
            this.memoryOutput = CreateLabel(new Point(210, 140), new Size(190, 22), 12F, FontStyle.Bold, Color.White);

            CreateLabel(new Point(20, 172), new Size(120, 22), 12F, FontStyle.Bold, Color.White).Text = "Pass time:";
            this.timeOutput = CreateLabel(new Point(140, 172), new Size(260, 22), 12F, FontStyle.Bold, Color.LightGray);

            CreateLabel(new Point(20, 200), new Size(120, 22), 12F, FontStyle.Bold, Color.White).Text = "Bandwidth:";
            this.bandwidthOutput = CreateLabel(new Point(140, 200), new Size(260, 22), 12F, FontStyle.Bold, Color.LightGray);
            ClearResults();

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

            // Lets the user drag the window by the title bar or by its caption label. Mouse events
            // over the label go to the label, so it needs its own handlers.
            AddDraggableControl(titleBar);
            AddDraggableControl(formNameLabel);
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
        /// Adds one extra class style bit (CS_DROPSHADOW) to the window class. Windows Forms reads
        /// CreateParams when it creates the handle, so the change takes effect only then.
        /// </summary>
        protected override System.Windows.Forms.CreateParams CreateParams
        {
            get
            {
                var cp = base.CreateParams;
                cp.ClassStyle = cp.ClassStyle | 0x00020000;
                return cp;
            }
        }

        /// <summary>
        /// Builds the hardware lines from the preset: "CPU: ...", "Motherboard: ..." and one
        /// "RAM: ..." line per memory module. Lines whose value is missing are left out, and a
        /// preset that is not a JSON object, or has no usable HW object, gives a short notice
        /// instead of an exception.
        /// </summary>
        private static string BuildHardwareText(string preset)
        {
            JObject hw = null;
            if (!string.IsNullOrWhiteSpace(preset))
            {
                try
                {
                    hw = JObject.Parse(preset)["HW"] as JObject;
                }
                catch (JsonException)
                {
                    hw = null;
                }
            }
            if (hw == null)
            {
                return "Hardware information is not available.";
            }

            List<string> lines = new List<string>();
            string cpu = TokenText(hw["CPU"]);
            if (cpu != null)
            {
                lines.Add("CPU: " + cpu);
            }
            string motherboard = TokenText(hw["Motherboard"]);
            if (motherboard != null)
            {
                lines.Add("Motherboard: " + motherboard);
            }
            // RAM is normally an array of module lines; a single value is shown as one module.
            JToken ram = hw["RAM"];
            IEnumerable<JToken> modules = ram is JArray array ? (IEnumerable<JToken>)array : new[] { ram };
            foreach (JToken module in modules)
            {
                string moduleText = TokenText(module);
                if (moduleText != null)
                {
                    lines.Add("RAM: " + moduleText);
                }
            }
            if (lines.Count == 0)
            {
                return "Hardware information is not available.";
            }
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Returns a JSON value as display text, or null when the token is missing, null or blank.
        /// Objects and arrays are written out as compact JSON.
        /// </summary>
        private static string TokenText(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return null;
            }
            string text = token is JValue value
                ? Convert.ToString(value.Value, CultureInfo.InvariantCulture)
                : token.ToString(Formatting.None);
            return string.IsNullOrWhiteSpace(text) ? null : text.Trim();
        }

        /// <summary>
        /// Copies the main window's current Threads and Memory box texts into the two labels. An
        /// empty box is shown as "-".
        /// </summary>
        private void ShowRunParameters()
        {
            string threads = owner.threadsTextBox.Text.Trim();
            string memory = owner.memoryBlockTextBox.Text.Trim();
            threadsOutput.Text = "Threads: " + (threads.Length > 0 ? threads : "-");
            memoryOutput.Text = "Memory: " + (memory.Length > 0 ? memory : "-") + " MB";
        }

        /// <summary>
        /// Parses a box's text as a whole number above 0. Empty text, other characters and values
        /// too large for an int all fail.
        /// </summary>
        private static bool TryParsePositive(string text, out int value)
        {
            return int.TryParse(text.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out value) && value > 0;
        }

        private void ClearResults()
        {
            timeOutput.Text = "-";
            bandwidthOutput.Text = "-";
        }

        /// <summary>
        /// Starts a new run with the main window's current values. If they are not usable, only a
        /// message is shown. The run number is incremented before StartEngine, so every callback
        /// of the new engine carries it.
        /// </summary>
        private void StartButton_Click(object sender, EventArgs e)
        {
            ShowRunParameters();
            int threads;
            int memoryMB;
            if (!TryParsePositive(owner.threadsTextBox.Text, out threads) ||
                !TryParsePositive(owner.memoryBlockTextBox.Text, out memoryMB))
            {
                statusLabel.Text = "Enter Threads and Memory in the main window first.";
                return;
            }

            ClearResults();
            bandwidthSum = 0;
            bandwidthCount = 0;
            cycleLineCount = 0;
            runNumber++;
            int run = runNumber;
            runFinished = false;
            startButton.Enabled = false;
            statusLabel.Text = "Running...";
            passStopwatch.Restart();

            Process process;
            try
            {
                process = owner.StartEngine(threads, memoryMB, (s, args) =>
                {
                    // Runs on a background thread. A null line marks the end of the stream; the
                    // end of the run is taken from the Exited event instead.
                    string line = args.Data;
                    if (line != null)
                    {
                        PostToUiThread(() => HandleEngineLine(line, run));
                    }
                });
            }
            catch (Exception ex)
            {
                runFinished = true;
                passStopwatch.Stop();
                statusLabel.Text = ex.Message;
                startButton.Enabled = true;
                return;
            }

            engineProcess = process;
            process.Exited += (s, args) => OnEngineExited(process, run);
            // An engine that exited before the handler was attached would never raise Exited for
            // it, so that case is handled here. A second call is harmless.
            bool exitedAlready;
            try
            {
                exitedAlready = process.HasExited;
            }
            catch (InvalidOperationException)
            {
                exitedAlready = true;
            }
            if (exitedAlready)
            {
                OnEngineExited(process, run);
            }
        }

        /// <summary>
        /// Runs on the UI thread for each engine line. CYCLE lines are counted: the first restarts
        /// the stopwatch and the second ends the run. BANDWIDTH values are summed for the mean.
        /// Other lines are not used.
        /// </summary>
        private void HandleEngineLine(string line, int run)
        {
            if (run != runNumber || runFinished)
            {
                return;
            }
            string trimmed = line.Trim();
            int space = trimmed.IndexOf(' ');
            string keyword = space < 0 ? trimmed : trimmed.Substring(0, space);
            string argument = space < 0 ? string.Empty : trimmed.Substring(space + 1).Trim();

            if (keyword == "CYCLE")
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
            else if (keyword == "BANDWIDTH")
            {
                double bandwidth;
                if (double.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out bandwidth) &&
                    !double.IsNaN(bandwidth) && !double.IsInfinity(bandwidth))
                {
                    bandwidthSum += bandwidth;
                    bandwidthCount++;
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread when the engine exits. WaitForExit() without a timeout
        /// returns only after the redirected output has been read to its end, so every line the
        /// engine printed has been posted before the exit is. On the UI thread the run is finished
        /// if it is still the current one, and the process object is released.
        /// </summary>
        private void OnEngineExited(Process process, int run)
        {
            try
            {
                process.WaitForExit();
            }
            catch (Exception)
            {
                // The process object may already be released; the exit is posted regardless.
            }
            PostToUiThread(() =>
            {
                if (run == runNumber)
                {
                    FinishRun();
                }
                if (engineProcess == process)
                {
                    engineProcess = null;
                }
                process.Dispose();
            });
        }

        /// <summary>
        /// Ends the current run once: stops the stopwatch, kills the engine if it still runs and
        /// shows the pass time and the mean bandwidth. Later calls for the same run do nothing.
        /// </summary>
        private void FinishRun()
        {
            if (runFinished)
            {
                return;
            }
            runFinished = true;
            passStopwatch.Stop();
            KillEngine();

            timeOutput.Text = passStopwatch.Elapsed.TotalSeconds.ToString("0.0", CultureInfo.InvariantCulture) + " s";
            bandwidthOutput.Text = bandwidthCount > 0
                ? (bandwidthSum / bandwidthCount).ToString("0.0", CultureInfo.InvariantCulture) + " MB/s"
                : "n/a";
            statusLabel.Text = "Done.";
            startButton.Enabled = true;
        }

        /// <summary>
        /// Kills the engine if it has not exited. The process can exit between the check and the
        /// kill, and a released process object throws, so both errors are ignored.
        /// </summary>
        private void KillEngine()
        {
            Process process = engineProcess;
            if (process == null)
            {
                return;
            }
            try
            {
                if (!process.HasExited)
                {
                    process.Kill();
                }
            }
            catch (InvalidOperationException)
            {
            }
            catch (Win32Exception)
            {
            }
        }

        /// <summary>
        /// Queues an action on the UI thread from any thread. Nothing is queued once the window is
        /// disposed, and the action itself does nothing if the window was disposed before it ran.
        /// BeginInvoke throws if the handle is destroyed between the check and the call; that case
        /// is skipped too.
        /// </summary>
        private void PostToUiThread(Action action)
        {
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }
            try
            {
                BeginInvoke((MethodInvoker)(() =>
                {
                    if (!IsDisposed)
                    {
                        action();
                    }
                }));
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Closing the window ends a running engine. Marking the run finished first keeps any
        /// callback that is still queued from updating the closed window.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            runFinished = true;
            passStopwatch.Stop();
            KillEngine();
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Attaches drag handlers to a control. The lambdas move this form, whichever child was
        /// pressed.
        /// </summary>
        private void AddDraggableControl(Control control)
        {
            control.MouseDown += (sender, e) =>
            {
                dragging = true;
                dragCursorPoint = Cursor.Position;
                dragFormPoint = this.Location;
            };

            control.MouseMove += (sender, e) =>
            {
                if (dragging)
                {
                    // Moves the form by the cursor's travel since mouse down. Cursor.Position
                    // gives screen coordinates, so the result does not depend on which control
                    // raised the event.
                    Point currentCursorPoint = Cursor.Position;
                    Point offset = Point.Subtract(currentCursorPoint, new Size(dragCursorPoint));
                    this.Location = Point.Add(dragFormPoint, new Size(offset));
                }
            };

            control.MouseUp += (sender, e) =>
            {
                dragging = false;
            };
        }

        /// <summary>
        /// Scales the form and its children from the 96-DPI baseline by the screen's DPI on each
        /// axis. At 144 DPI both factors are 1.5, so a 420 x 330 form becomes 630 x 495.
        /// </summary>
        private void ApplyDpiScaling()
        {
            using (Graphics graphics = this.CreateGraphics())
            {
                float dpiX = graphics.DpiX;
                float dpiY = graphics.DpiY;
                float scaleX = dpiX / 96f;
                float scaleY = dpiY / 96f;
                this.Scale(new SizeF(scaleX, scaleY));
            }
        }

        /// <summary>
        /// Disposes the container created in InitializeComponent before the base form releases its
        /// own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets starting values; CustomizeForm later replaces the size and title set here.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(800, 450);
            Text = "Benchmark";
        }
    }
}
