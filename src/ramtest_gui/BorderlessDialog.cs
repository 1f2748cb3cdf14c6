/*
 * Base class of the program's borderless dialogs (Settings, Help, Benchmark). The constructor sets
 * the program icon, removes the window border and paints the dark background. AddTitleBar builds
 * the 40-pixel dark title bar with the caption and the X button, and lets the user drag the window
 * by the bar or its caption; the three drag fields here serve every control made draggable.
 * ApplyScaling scales the finished layout by the screen's DPI and then by
 * GlobalSettings.ScaleFactor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ramtest_gui
{
    public class BorderlessDialog : Form
    {
        /// <summary>
        /// Shared by the drag handlers of every draggable control: mouse down sets it, mouse up
        /// clears it, and mouse move repositions the form only while it is true.
        /// </summary>
        private bool dragging = false;
        /// <summary>
        /// Screen positions of the cursor and of the form, captured at mouse down. Mouse move adds
        /// the cursor's travel from dragCursorPoint to dragFormPoint.
        /// </summary>
        private Point dragCursorPoint;
        private Point dragFormPoint;

        /// <summary>
        /// Runs before the derived constructor, so the icon, the missing border and the background
        /// are in place before it builds its controls.
        /// </summary>
        public BorderlessDialog()
        {
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Icon = Properties.Resources.pcstonks;
            this.FormBorderStyle = FormBorderStyle.None;
            this.BackColor = Color.FromArgb(40, 43, 55);
        }

        /// <summary>
        /// Adds the title bar docked at the top, with the caption at the left and the X button at
        /// the right. The X runs closeClick, or closes the form when that is null. Call it after
        /// the form's size is set and before the other controls are added.
        /// </summary>
        protected void AddTitleBar(string caption, EventHandler closeClick = null)
        {
            Panel titleBar = new Panel();
            titleBar.Height = 40;
            titleBar.Dock = DockStyle.Top;
            titleBar.BackColor = Color.FromArgb(20, 20, 30);
            this.Controls.Add(titleBar);

            Label formNameLabel = new Label();
            formNameLabel.Text = caption;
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
            closeButton.Click += closeClick ?? ((sender, e) => this.Close());
            titleBar.Controls.Add(closeButton);

            // Lets the user drag the window by the title bar or by its caption label. Mouse events
            // over the label go to the label, so it needs its own handlers.
            AddDraggableControl(titleBar);
            AddDraggableControl(formNameLabel);
        }

        /// <summary>
        /// Attaches drag behaviour to a control. The lambdas move this form, whichever child was
        /// pressed.
        /// </summary>
        protected void AddDraggableControl(Control control)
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
        /// axis, then by GlobalSettings.ScaleFactor. At 144 DPI and factor 1, a 400 x 330 form
        /// becomes 600 x 495. Call it last, on the finished layout.
        /// </summary>
        protected void ApplyScaling()
        {
            using (Graphics graphics = this.CreateGraphics())
            {
                float dpiX = graphics.DpiX;
                float dpiY = graphics.DpiY;
                float scaleX = dpiX / 96f;
                float scaleY = dpiY / 96f;
                this.Scale(new SizeF(scaleX, scaleY));
            }
            UIUtils.ApplyGlobalScaling(this, GlobalSettings.ScaleFactor);
        }
    }
}
