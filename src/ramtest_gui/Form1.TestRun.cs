/*
 * Runs a memory test: Start checks the inputs and the config, commits the limits, locks the inputs
 * and starts the engine (ramtest_cli.exe); the engine's output lines are kept as they come; a
 * one-second timer runs CheckProcessStatus, which shows the lines kept since its last run and the
 * elapsed time, applies the error and time limits and ends the run once the engine has exited or a
 * stop was asked for.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ramtest_gui
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Ticks every second during a run; its Tick is processCheckTimer_Tick.
        /// </summary>
        private Timer processCheckTimer;
        internal Process testProcess;
        private Stopwatch testStopwatch = new Stopwatch();
        /// <summary>
        /// The engine's error count, set on the output thread as soon as a line reports it.
        /// </summary>
        private volatile int testErrors;
        private int shownErrors;
        /// <summary>
        /// Why the run is being ended; null while nothing has asked it to stop.
        /// </summary>
        private string stopReason;
        /// <summary>
        /// The engine's lines read on the output thread and not shown yet; CheckProcessStatus shows them.
        /// </summary>
        private readonly List<string> engineLines = new List<string>();

        /// <summary>
        /// Starts ramtest_cli.exe from the program folder with the given thread count and memory,
        /// the current config and the settings' 0/1 numbers, in the order the engine reads them.
        /// Every output line goes to outputHandler on a background thread.
        /// </summary>
        internal Process StartEngine(int threads, int memoryMB, DataReceivedEventHandler outputHandler)
        {
            string configPath = Path.Combine(baseDirectory, "config", test_config);
            Process process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = Path.Combine(baseDirectory, "ramtest_cli.exe"),
                    Arguments = $"{threads} {memoryMB} \"{configPath}\" {MaxErrorsAllowedPipe} {WheaDetectEnNum} {MemoryReallocationNum} {(LargePagesEnabled ? 1 : 0)} {SoundErrorNum} {SoundErrorChoiseNum}",
                    WorkingDirectory = baseDirectory,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                },
                EnableRaisingEvents = true
            };
            process.OutputDataReceived += outputHandler;
            process.Start();
            process.BeginOutputReadLine();
            return process;
        }

        internal static void KillEngine(Process process)
        {
            try
            {
                if (process != null && !process.HasExited)
                {
                    process.Kill();
                }
            }
            catch (InvalidOperationException)
            {
                // It exited in the meantime.
            }
        }

        private void startTestButton_Click(object sender, EventArgs e)
        {
            if (!int.TryParse(threadsTextBox.Text, out int threads) || threads <= 0 ||
                !int.TryParse(memoryTextBox.Text, out int memory) || memory <= 0)
            {
                statusTextBox.AppendText("Enter Threads and Memory above 0 to start the test." + Environment.NewLine);
                return;
            }
            if (!File.Exists(Path.Combine(baseDirectory, "config", test_config)))
            {
                statusTextBox.AppendText($"Config file {test_config} not found. Open Test Config to create or choose one." + Environment.NewLine);
                return;
            }

            // An empty limit box means no limit; the edit button's handler then commits both limit
            // boxes into the limit fields.
            if (string.IsNullOrWhiteSpace(maxerrorsTextBox.Text))
                maxerrorsTextBox.Text = "0";
            if (string.IsNullOrWhiteSpace(maxTimeTextBox.Text))
                maxTimeTextBox.Text = "0";
            if (maxTimeTextBox.Enabled)
                editButton_Click(editButton, EventArgs.Empty);

            testErrors = 0;
            shownErrors = 0;
            stopReason = null;
            errorsOutput.Text = "0";
            elapsedOutput.Text = "00:00:00";
            currentCycleOutput.Text = "";
            bandwidthOutput.Text = "";
            currentCycleProgressBar.Visible = false;
            SetTestRunning(true);

            try
            {
                testProcess = StartEngine(threads, memory, Engine_OutputDataReceived);
            }
            catch (Exception ex)
            {
                statusTextBox.AppendText("The test engine could not be started: " + ex.Message + Environment.NewLine);
                SetTestRunning(false);
                return;
            }
            testStopwatch.Restart();
            processCheckTimer.Start();
        }

        private void stopTestButton_Click(object sender, EventArgs e)
        {
            stopReason = stopReason ?? "stopped by user";
            CheckProcessStatus();
        }

        /// <summary>
        /// Start, Auto and the four boxes are locked while a test runs, and Stop only then.
        /// </summary>
        private void SetTestRunning(bool running)
        {
            startTestButton.Enabled = !running;
            autoButton.Enabled = !running;
            threadsTextBox.Enabled = !running;
            memoryTextBox.Enabled = !running;
            maxerrorsTextBox.Enabled = !running;
            maxTimeTextBox.Enabled = !running;
            stopTestButton.Enabled = running;
        }

        private void Engine_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data == null)
                return;
            string line = e.Data.Trim();
            if (line.StartsWith("ERRORS ") && int.TryParse(line.Substring(7), out int errors))
            {
                testErrors = errors;
            }
            lock (engineLines)
            {
                engineLines.Add(line);
            }
        }

        /// <summary>
        /// Shows the engine lines read since the last call: of CYCLE, PROGRESS, ERRORS and BANDWIDTH
        /// only the latest, and the other lines in one append to the status box.
        /// </summary>
        private void ShowEngineLines()
        {
            string[] lines;
            lock (engineLines)
            {
                lines = engineLines.ToArray();
                engineLines.Clear();
            }
            Dictionary<string, string> latest = new Dictionary<string, string>();
            StringBuilder status = new StringBuilder();
            foreach (string line in lines)
            {
                string kind = line.Split(' ')[0];
                if (kind == "CYCLE" || kind == "PROGRESS" || kind == "ERRORS" || kind == "BANDWIDTH")
                    latest[kind] = line;
                else
                    status.Append(line + Environment.NewLine);
            }
            if (status.Length > 0)
                statusTextBox.AppendText(status.ToString());
            foreach (string line in latest.Values)
            {
                ShowEngineLine(line);
            }
        }

        /// <summary>
        /// Shows one engine line: CYCLE, PROGRESS, ERRORS and BANDWIDTH go to their outputs, any
        /// other line to the status box.
        /// </summary>
        private void ShowEngineLine(string line)
        {
            string[] parts = line.Split(new[] { ' ' }, 2);
            string value = parts.Length == 2 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "CYCLE":
                    currentCycleOutput.Text = value;
                    break;
                case "PROGRESS" when int.TryParse(value, out int progress):
                    currentCycleProgressBar.Visible = true;
                    currentCycleProgressBar.UpdateProgress(Math.Max(0, Math.Min(100, progress)), progress + "%");
                    break;
                case "ERRORS" when int.TryParse(value, out int errors):
                    errorsOutput.Text = errors.ToString();
                    if (errors > shownErrors && ErrorSoundEnabled)
                    {
                        errorSound?.Play();
                    }
                    shownErrors = errors;
                    if (errors >= maxErrorsAllowedInternal)
                    {
                        stopReason = stopReason ?? "max errors reached";
                    }
                    break;
                case "BANDWIDTH" when double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double bandwidth):
                    bandwidthOutput.Text = bandwidth.ToString("F1", CultureInfo.InvariantCulture) + " MB/s";
                    break;
                default:
                    statusTextBox.AppendText(line + Environment.NewLine);
                    break;
            }
        }

        /// <summary>
        /// Shows the engine lines kept since the last call and the elapsed time, stops the test once
        /// Max Errors is reached or Max Time (maxTimeMinutes minutes) has passed, and ends the run once
        /// the engine has exited or a stop was asked for; its last lines are shown before the result.
        /// </summary>
        private void CheckProcessStatus()
        {
            if (testProcess == null)
                return;

            ShowEngineLines();
            TimeSpan elapsed = testStopwatch.Elapsed;
            elapsedOutput.Text = elapsed.ToString(@"hh\:mm\:ss");
            if (maxTimeMinutes > 0 && elapsed.TotalMinutes >= maxTimeMinutes)
            {
                stopReason = stopReason ?? "max time reached";
            }
            if (stopReason == null && !testProcess.HasExited)
                return;

            Process process = testProcess;
            testProcess = null;
            processCheckTimer.Stop();
            testStopwatch.Stop();
            KillEngine(process);
            // Waits for the rest of the output, so the error count below is the final one.
            process.WaitForExit();
            ShowEngineLines();
            SetTestRunning(false);

            string result = $"Test finished: {testErrors} errors ({stopReason ?? "engine exited"})";
            statusTextBox.AppendText(result + Environment.NewLine);
            if (testResultPopupEnabled)
            {
                MessageBox.Show(result, "Test result", MessageBoxButtons.OK, testErrors > 0 ? MessageBoxIcon.Error : MessageBoxIcon.Information);
            }
        }
    }
}
