/*
 * The Benchmark window, opened from the main window: one timed pass of the engine stand-in.
 */
using System.Windows.Forms;
using Xunit;

namespace ramtest_gui.Tests
{
    public class BenchmarkTests
    {
        [Fact]
        public void BenchmarkTimesOnePassAndShowsTheBandwidth()
        {
            Ui.Run(() =>
            {
                Form1 form = TestRunTests.ReadyWindow("2", "64");
                form.benchmarkButton.PerformClick();
                Benchmark benchmark = form.benchmarkForm;
                Assert.True(benchmark.Visible);
                // Opening the benchmark pauses the main window's free-memory timer; the wait
                // allows five seconds for that.
                Ui.WaitFor(() => !form.memoryUpdateTimer.Enabled, 5, "free memory to pause");
                Assert.Contains("CPU: Sample CPU 8-Core Processor", Ui.Field<TextBox>(benchmark, "hardwareTextBox").Text);

                Ui.Field<Button>(benchmark, "startButton").PerformClick();
                // The run counts as done once the time label ends in " s"; the bandwidth must then
                // read digits, one decimal and MB/s, such as 812.4 MB/s.
                Ui.WaitFor(() => Ui.Field<Label>(benchmark, "timeOutput").Text.EndsWith(" s"), 60, "the benchmark");
                Assert.Matches(@"^\d+\.\d MB/s$", Ui.Field<Label>(benchmark, "bandwidthOutput").Text);

                // A second click while the window is open reuses the same instance; closing it
                // restarts the timer and clears the reference.
                form.benchmarkButton.PerformClick();
                Assert.Same(benchmark, form.benchmarkForm);
                benchmark.Close();
                Assert.True(form.memoryUpdateTimer.Enabled);
                Assert.Null(form.benchmarkForm);
            });
        }
    }
}
