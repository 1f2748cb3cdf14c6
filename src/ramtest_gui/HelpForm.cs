/*
 * Hosts a borderless dialog with a short help text: one line for each field and button of the
 * main window (Threads, Memory, Max Errors, Max Time, Auto, Start, Stop, Test Config, Benchmark,
 * Open Log), followed by the GUI version passed to the constructor. The text sits in a read-only
 * scrolling text box. BorderlessDialog supplies the window chrome: the title bar with the X
 * button that closes the dialog, dragging by the bar and its caption, and the scaling.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ramtest_gui
{
    public class HelpForm : BorderlessDialog
    {
        private TextBox helpTextBox;

        /// <summary>
        /// The version is only shown, on the last line of the help text. Scaling runs last so it
        /// applies to the finished layout, first by screen DPI and then by
        /// GlobalSettings.ScaleFactor.
        /// </summary>
        public HelpForm(string version)
        {
            CustomizeForm();
            helpTextBox.Text = BuildHelpText(version);
            ApplyScaling();
        }

        /// <summary>
        /// Sizes here are in 96-DPI pixels; the constructor scales them afterwards. With no border
        /// the client area equals the 500 x 400 size.
        /// </summary>
        private void CustomizeForm()
        {
            this.Text = "RAM Test Pro - Help";
            this.Size = new Size(500, 400);
            this.StartPosition = FormStartPosition.CenterScreen;

            AddTitleBar("Help");

            this.helpTextBox = new TextBox();
            this.helpTextBox.Multiline = true;
            this.helpTextBox.Location = new Point(20, 55);
            this.helpTextBox.Size = new Size(460, 325);
            this.helpTextBox.Font = new Font("Calibri", 11, FontStyle.Regular);
            this.helpTextBox.BackColor = Color.FromArgb(60, 63, 75);
            this.helpTextBox.ForeColor = Color.White;
            this.helpTextBox.ReadOnly = true;
            this.helpTextBox.ScrollBars = ScrollBars.Vertical;
            this.helpTextBox.GotFocus += new EventHandler(HelpTextBox_GotFocus);
            this.Controls.Add(this.helpTextBox);
        }

        /// <summary>
        /// Returns the help text, one entry per line joined with Environment.NewLine, ending with
        /// the GUI version line.
        /// </summary>
        private static string BuildHelpText(string version)
        {
            string[] lines =
            {
                "Threads: the number of test threads.",
                "Memory: MB of memory tested in total, split over the threads. Block shows the share of each thread.",
                "Max Errors: the test stops when this many errors are found. 0: no limit.",
                "Max Time: in minutes; the test stops after this time. 0: no limit.",
                "Auto: fills Memory and Threads from the free memory and the processor count.",
                "Start: starts the test with the selected config.",
                "Stop: ends the running test.",
                "Test Config: shows the current test config and loads another .cfg file from the config folder.",
                "Benchmark: runs one timed pass and shows the time and the bandwidth.",
                "Open Log: opens logs/log.txt.",
                "",
                "GUI version: " + version
            };
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Moves the caret to the start with nothing selected, so focusing the read-only box
        /// neither highlights its text nor scrolls away from the first line.
        /// </summary>
        private void HelpTextBox_GotFocus(object sender, EventArgs e)
        {
            helpTextBox.SelectionStart = 0;
            helpTextBox.SelectionLength = 0;
        }
    }
}
