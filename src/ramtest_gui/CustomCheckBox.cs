/*
 * Draws a checkbox by hand: a square box, a filled check mark when checked, and the text to its
 * right, all placed by the chosen alignment. Clicking toggles Checked only while the control is
 * enabled. The box size is a 16-pixel base multiplied by the product of the ApplyScaling factor
 * and the screen DPI read in the constructor.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ramtest_gui
{
    public class CustomCheckBox : Control
    {
        private bool _checked;
        private bool isHovered;

        public bool Checked
        {
            get => _checked;
            // Assigning the current value does nothing, so CheckedChanged is raised and a repaint
            // requested only on a real change.
            set
            {
                if (_checked != value)
                {
                    _checked = value;
                    OnCheckedChanged(EventArgs.Empty);
                    Invalidate();
                }
            }
        }

        public event EventHandler CheckedChanged;

        protected virtual void OnCheckedChanged(EventArgs e)
        {
            CheckedChanged?.Invoke(this, e);
        }

        /// <summary>
        /// This nested enum hides System.Drawing.ContentAlignment inside the class, so
        /// TextAlignment accepts only Left, Center or Right.
        /// </summary>
        public enum ContentAlignment
        {
            Left,
            Center,
            Right
        }

        public ContentAlignment TextAlignment { get; set; } = ContentAlignment.Left;
        public Color CheckMarkColor { get; set; } = Color.Black;
        public Color BoxColor { get; set; } = Color.White;
        public Color TextCheckedColor { get; set; } = Color.White;
        public Color TextUncheckedColor { get; set; } = Color.Gray;
        public Color TextHoverColor { get; set; } = Color.LightGray;
        public Color DisabledTextColor { get; set; } = Color.DarkGray;
        public Color DisabledBoxColor { get; set; } = Color.DarkGray;
        public float CheckMarkThickness { get; set; } = 2f;
        /// <summary>
        /// The two factors multiply in OnPaint. For example, 1.25 from ApplyScaling times 1.5 at
        /// 144 DPI gives a 30-pixel box.
        /// </summary>
        private float programScaleFactor = 1f;
        private float dpiScaleFactor = 1f;

        public CustomCheckBox()
        {
            // UserPaint leaves all drawing to OnPaint, and double buffering avoids flicker on the
            // repaints caused by hover and click.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.SupportsTransparentBackColor, true);
            this.BackColor = Color.Transparent;
            this.MouseEnter += (s, e) => { isHovered = true; Invalidate(); };
            this.MouseLeave += (s, e) => { isHovered = false; Invalidate(); };
            this.MouseClick += (s, e) =>
            {
                if (this.Enabled)
                {
                    Checked = !Checked;
                    Invalidate();
                }
            };
            UpdateDpiScaleFactor();
        }

        public void ApplyScaling(float scaleFactor)
        {
            programScaleFactor = scaleFactor;
            Invalidate();
        }

        /// <summary>
        /// Only the horizontal DPI is read, and it is used for both directions. It is taken once,
        /// at construction.
        /// </summary>
        private void UpdateDpiScaleFactor()
        {
            using (Graphics g = this.CreateGraphics())
            {
                dpiScaleFactor = g.DpiX / 96f;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Graphics g = e.Graphics;
            float scale = programScaleFactor * dpiScaleFactor;

            // The layout is the box, a 5-pixel gap, then the measured text. Centered in a
            // 200-pixel control with a 16-pixel box and 100-pixel text, the total width is 121 and
            // the box starts at 39; right-aligned, it starts at 79.
            int boxSize = (int)(16 * scale);
            SizeF textSize = g.MeasureString(this.Text, this.Font);
            int totalWidth = boxSize + 5 + (int)textSize.Width;

            int startX = 0;
            switch (this.TextAlignment)
            {
                case ContentAlignment.Center:
                    startX = (this.ClientSize.Width - totalWidth) / 2;
                    break;
                case ContentAlignment.Right:
                    startX = this.ClientSize.Width - totalWidth;
                    break;
                default:
                    startX = 0;
                    break;
            }

            Rectangle boxRect = new Rectangle(startX, (this.Height - boxSize) / 2, boxSize, boxSize);

            using (SolidBrush boxBrush = new SolidBrush(this.Enabled ? BoxColor : DisabledBoxColor))
            {
                g.FillRectangle(boxBrush, boxRect);
            }

            g.DrawRectangle(Pens.Black, boxRect);

            if (Checked)
            {
                using (GraphicsPath checkMarkPath = GetCheckMarkPath(boxRect))
                using (SolidBrush checkMarkBrush = new SolidBrush(CheckMarkColor))
                using (Pen checkMarkPen = new Pen(CheckMarkColor, CheckMarkThickness))
                {
                    g.FillPath(checkMarkBrush, checkMarkPath);
                    g.DrawPath(checkMarkPen, checkMarkPath);
                }
            }

            // When the control is disabled, DisabledTextColor is used whatever the checked state;
            // otherwise TextHoverColor while the mouse is over it, else the color follows Checked.
            using (SolidBrush textBrush = new SolidBrush(this.Enabled ? (isHovered ? TextHoverColor : (Checked ? TextCheckedColor : TextUncheckedColor)) : DisabledTextColor))
            {
                g.DrawString(this.Text, this.Font, textBrush, boxRect.Right + 5, (this.Height - (int)textSize.Height) / 2);
            }
        }

        /// <summary>
        /// Builds a closed outline from box-relative fractions: from (10%, 20%) to the center (50%,
        /// 50%), up to (90%, 20%), down to (50%, 80%) and back to the start. The caller disposes
        /// the returned path.
        /// </summary>
        private GraphicsPath GetCheckMarkPath(Rectangle boxRect)
        {
            GraphicsPath path = new GraphicsPath();

            float boxWidth = boxRect.Width;
            float boxHeight = boxRect.Height;

            float startX = boxRect.X + boxWidth * 0.1f;
            float startY = boxRect.Y + boxHeight * 0.2f;
            float middleX = boxRect.X + boxWidth * 0.5f;
            float middleY = boxRect.Y + boxHeight * 0.8f;
            float endX = boxRect.X + boxWidth * 0.9f;
            float endY = boxRect.Y + boxHeight * 0.2f;
            float extraX = boxRect.X + boxWidth * 0.5f;
            float extraY = boxRect.Y + boxHeight * 0.5f;

            path.StartFigure();
            path.AddLine(startX, startY, extraX, extraY);
            path.AddLine(extraX, extraY, endX, endY);
            path.AddLine(endX, endY, middleX, middleY);
            path.CloseFigure();

            return path;
        }

        /// <summary>
        /// Repaints on every resize because alignment and vertical centering depend on the client
        /// size.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }
    }
}
