/*
 * Hosts a borderless dialog with a short help text: one line for each field and button of the
 * main window (Threads, Memory, Max Errors, Max Time, Auto, Start, Stop, Test Config, Benchmark,
 * Open Log), followed by the GUI version passed to the constructor. The text sits in a read-only
 * scrolling text box. The X button closes the dialog, and the title bar and caption label share
 * three drag fields that move the window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ramtest_gui
{
    public class HelpForm : Form
    {
        private TextBox helpTextBox;
        /// <summary>
        /// Shared by the drag handlers of the title bar and the caption label: mouse down sets it,
        /// mouse up clears it, and mouse move repositions the form only while it is true.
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
        /// The version is only shown, on the last line of the help text. Scaling runs last so it
        /// applies to the finished layout, first by screen DPI and then by
        /// GlobalSettings.ScaleFactor.
        /// </summary>
        public HelpForm(string version)
        {
            this.Icon = Properties.Resources.pcstonks;
            InitializeComponent();
            CustomizeForm();
            helpTextBox.Text = BuildHelpText(version);
            ApplyDpiScaling();
            UIUtils.ApplyGlobalScaling(this, GlobalSettings.ScaleFactor);
        }

        /// <summary>
        /// Sizes here are in 96-DPI pixels; the constructor scales them afterwards. With no border
        /// the client area equals the 500 x 400 size.
        /// </summary>
        private void CustomizeForm()
        {
            this.Text = "RAM Test Pro - Help";
            this.FormBorderStyle = FormBorderStyle.None;
            this.BackColor = Color.FromArgb(40, 43, 55);
            this.Size = new Size(500, 400);
            this.StartPosition = FormStartPosition.CenterScreen;

            Panel titleBar = new Panel();
            titleBar.Height = 40;
            titleBar.Dock = DockStyle.Top;
            titleBar.BackColor = Color.FromArgb(20, 20, 30);
            this.Controls.Add(titleBar);

            Label formNameLabel = new Label();
            formNameLabel.Text = "Help";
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
            // The title bar is docked, so its width is already the form's width here.
            closeButton.Location = new Point(titleBar.Width - 30, 5);
            closeButton.Click += (sender, e) => this.Close();
            titleBar.Controls.Add(closeButton);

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

            // Lets the user drag the window by the title bar or by its caption label. Mouse events
            // over the label go to the label, so it needs its own handlers.
            AddDraggableControl(titleBar);
            AddDraggableControl(formNameLabel);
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

        /// <summary>
        /// Attaches drag behaviour to a control. The lambdas move this form, whichever child was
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
                    // Cursor.Position gives screen coordinates, so the form moves by the cursor's
                    // travel since mouse down whichever control raised the event.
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
        /// axis. At 144 DPI both factors are 1.5, so a 500 x 400 form becomes 750 x 600.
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
            Text = "HelpForm";
        }
    }
}
