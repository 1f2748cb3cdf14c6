/*
 * Running a memory test from the main window with the engine stand-in: a run ended by Stop, a run
 * ended by max errors with faulty memory standing in, a start refused for an empty box, and the
 * progress fill when only part of the bar is repainted.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace ramtest_gui.Tests
{
    /// <summary>
    /// Each fact runs its body on the harness's UI thread through Ui.Run, which disposes every open
    /// form afterwards, so each test builds its own window from a cleared program folder.
    /// </summary>
    public class TestRunTests
    {
        internal const string SmallConfig = "[Tests=\ninverseTest(15,4,0,0xFFBFAAFF12FFAFFF,1)\nmirrorMove(100,0,4194200,1)\nIOTest(100,4,0,1,10)\n]";

        /// <summary>
        /// Clears config, logs and license.bin, then writes current_config.txt pointing at
        /// small.cfg before the window is built and shown; the thread and memory boxes are filled
        /// last so each test picks its own values.
        /// </summary>
        internal static Form1 ReadyWindow(string threads, string memory)
        {
            Ui.ResetProgramFolder();
            Ui.WriteConfig("current_config.txt", "small.cfg");
            Ui.WriteConfig("small.cfg", SmallConfig);
            Form1 form = Ui.ShowMainWindow();
            form.threadsTextBox.Text = threads;
            form.memoryTextBox.Text = memory;
            return form;
        }

        [Fact]
        public void RunShowsProgressAndEndsOnStop()
        {
            Ui.Run(() =>
            {
                // Memory 1 makes the engine write its lines faster than the window could show each alone.
                Form1 form = ReadyWindow("2", "1");
                // The status length before Start lets the later checks look only at the lines this
                // run added.
                int before = form.statusTextBox.TextLength;
                form.startTestButton.PerformClick();
                Assert.False(form.startTestButton.Enabled);
                Assert.False(form.autoButton.Enabled);
                Assert.False(form.threadsTextBox.Enabled);
                Assert.True(form.stopTestButton.Enabled);

                // Waits up to 60 seconds for the cycle counter to reach 2; passing the form puts
                // the status text into the timeout message.
                Ui.WaitFor(() => int.TryParse(form.currentCycleOutput.Text, out int cycle) && cycle >= 2, 60, "the second cycle", form);
                Assert.True(form.currentCycleProgressBar.Visible);
                Assert.Equal("0", form.errorsOutput.Text);
                Assert.Matches(@"^\d+\.\d MB/s$", form.bandwidthOutput.Text);
                Assert.Contains("mirrorMove(100,0,4194200,1)", form.statusTextBox.Text);
                Ui.WaitFor(() => form.elapsedOutput.Text != "00:00:00", 5, "the time to count");
                Assert.Contains("CYCLE 2", File.ReadAllText(Path.Combine(Ui.BaseDirectory, "logs", "log.txt")));

                // The answerer is registered before Stop so its timer is already ticking when the
                // result box opens inside the click.
                var result = Ui.OnModal(box => box.Close());
                form.stopTestButton.PerformClick();
                // Pumping 300 ms lets the window handle the messages queued as the run ended
                // before its status is read.
                Ui.Pump(300);
                string[] shown = form.statusTextBox.Text.Substring(before).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal("Test finished: 0 errors (stopped by user)", shown.Last());
                // Every status line the engine wrote, in order; the log may hold one more, written as the engine was ended.
                string[] logged = File.ReadAllLines(Path.Combine(Ui.BaseDirectory, "logs", "log.txt")).Where(line => !Regex.IsMatch(line, "^(CYCLE|PROGRESS|ERRORS|BANDWIDTH) ")).ToArray();
                // Every shown line but the final result must match the log's first lines; with 5
                // shown lines, 4 are compared, and the filtered log may hold 4 or 5 lines.
                Assert.Equal(logged.Take(shown.Length - 1), shown.Take(shown.Length - 1));
                Assert.InRange(logged.Length - (shown.Length - 1), 0, 1);
                Assert.Contains("Test finished: 0 errors", result.Single());
                Assert.True(form.startTestButton.Enabled);
                Assert.True(form.threadsTextBox.Enabled);
                Assert.False(form.stopTestButton.Enabled);
                Assert.Null(form.testProcess);
            });
        }

        [Fact]
        public void RunEndsAtMaxErrorsWithTheResultMessage()
        {
            Ui.Run(() =>
            {
                Environment.SetEnvironmentVariable("RAMTEST_STUB_FAULTS", "1");
                try
                {
                    Form1 form = ReadyWindow("2", "16");
                    form.maxerrorsTextBox.Text = "3";
                    var result = Ui.OnModal(box => box.Close());
                    form.startTestButton.PerformClick();
                    // The limit typed in the box is checked in both the window's own copy and the
                    // pipe value right after Start.
                    Assert.Equal(3, form.maxErrorsAllowedInternal);
                    Assert.Equal(3, form.MaxErrorsAllowedPipe);

                    // Start turning enabled again means the run ended by itself at the limit, with
                    // no Stop clicked.
                    Ui.WaitFor(() => form.startTestButton.Enabled, 60, "the run to end", form);
                    Assert.Equal("3", form.errorsOutput.Text);
                    Assert.Contains("Test finished: 3 errors", result.Single());
                    Assert.Contains("Test finished: 3 errors (max errors reached)", form.statusTextBox.Text);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("RAMTEST_STUB_FAULTS", null);
                }
            });
        }

        [Fact]
        public void StartWithAnEmptyThreadsBoxIsRefused()
        {
            Ui.Run(() =>
            {
                // An empty threads box must stop the start before any process is made, so
                // testProcess stays null and Start stays enabled.
                Form1 form = ReadyWindow("", "64");
                form.startTestButton.PerformClick();
                Assert.Contains("Enter Threads and Memory above 0", form.statusTextBox.Text);
                Assert.True(form.startTestButton.Enabled);
                Assert.Null(form.testProcess);
            });
        }

        /// <summary>
        /// Exposes the protected OnPaint so a test can pass a paint rectangle that covers only part
        /// of the bar.
        /// </summary>
        class PartlyRepaintedBar : CustomProgressBar
        {
            public void Repaint(Graphics g, Rectangle part) => OnPaint(new PaintEventArgs(g, part));
        }

        [Fact]
        public void ProgressFillKeepsItsLengthWhenPartOfTheBarIsRepainted()
        {
            Ui.Run(() =>
            {
                using (var bar = new PartlyRepaintedBar { Size = new Size(200, 20), Value = 30 })
                using (var bitmap = new Bitmap(200, 20))
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    // 30 of 100 fills x 0 to 60 of the bar, so its repainted right half stays unfilled.
                    bar.Repaint(g, new Rectangle(100, 0, 100, 20));
                    // Pixel 115 lies in the repainted half past the fill, so it must show the
                    // unfilled colour.
                    Assert.Equal(Color.FromArgb(85, 82, 102).ToArgb(), bitmap.GetPixel(115, 10).ToArgb());
                    // Pixel 30 lies outside the repainted rectangle yet shows the fill colour,
                    // which shows the fill is drawn to 60 from the bar's full width rather than
                    // sized from the repainted part.
                    Assert.Equal(Color.FromArgb(132, 87, 216).ToArgb(), bitmap.GetPixel(30, 10).ToArgb());
                }
            });
        }
    }
}
