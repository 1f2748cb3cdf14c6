/*
 * Extends the rounded button with text that TextOffsetX and TextOffsetY can shift, and with a
 * corner size of zero that gives a plain rectangle. The class keeps its own radius, hover flag and
 * hover colour, which hide RoundButton's members of the same names. RoundButton's overrides run
 * first in each override here and still act on RoundButton's own fields. This class then
 * overwrites BackColor and paints over the base drawing using its own state.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

public class RoundButtonWithTextOffset : RoundButton
{
    private int textOffsetX = 0;
    private int textOffsetY = 0;
    private int borderRadius = 20; // Default border radius
    private bool isHovered = false;

    // Property for border radius
    public new int BorderRadius
    {
        get { return borderRadius; }
        set
        {
            // Negative values are clamped to 0, which switches both the painted path and the
            // Region to a plain rectangle.
            borderRadius = value >= 0 ? value : 0; // Ensure border radius is non-negative
            UpdateRegion(); // Update the region to apply the new border radius
            this.Invalidate();
        }
    }

    public int TextOffsetX
    {
        get { return textOffsetX; }
        set
        {
            textOffsetX = value;
            this.Invalidate();
        }
    }

    public int TextOffsetY
    {
        get { return textOffsetY; }
        set
        {
            textOffsetY = value;
            this.Invalidate();
        }
    }

    /// <summary>
    /// Defaults to light grey and is separate from RoundButton's HoverBackColor; setting it does
    /// not repaint until the next mouse event assigns BackColor.
    /// </summary>
    public new Color HoverBackColor { get; set; } = Color.LightGray; // Hover color property

    public RoundButtonWithTextOffset()
    {
        // DefaultBackColor here is RoundButton's instance property, which is purple unless
        // changed.
        this.BackColor = DefaultBackColor;
    }

    /// <summary>
    /// The text rectangle keeps the full control size but is moved by the offsets, so its centre
    /// shifts by the same amount: on a 100 by 40 button with TextOffsetX 10, the text centres at x
    /// 60.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
        // RoundButton paints first with its own radius and colours; everything below draws over it
        // using this class's radius and BackColor.
        base.OnPaint(e);

        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

        // Check if border radius is 0, then create a normal rectangle, otherwise create a rounded rectangle
        using (GraphicsPath path = BorderRadius > 0
            ? GetRoundRectanglePath(new Rectangle(0, 0, Width, Height), BorderRadius)
            : GetRectanglePath(new Rectangle(0, 0, Width, Height)))
        {
            // Paint the background
            using (Brush brush = new SolidBrush(this.BackColor))
            {
                e.Graphics.FillPath(brush, path);
            }

            // Paint the border
            using (Pen pen = new Pen(this.BackColor, 1))
            {
                e.Graphics.DrawPath(pen, path);
            }

            // Paint the text with the offset
            TextRenderer.DrawText(e.Graphics, this.Text, this.Font,
                                  new Rectangle(textOffsetX, textOffsetY, Width, Height),
                                  this.ForeColor, Color.Transparent,
                                  TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        e.Graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        UpdateRegion(); // Ensure the button's region is updated based on the border radius
    }

    // Update the button's region to reflect the current border radius
    private void UpdateRegion()
    {
        if (BorderRadius > 0)
        {
            // Rebuilt on every radius change and every resize, because the path depends on both
            // the radius and the control size.
            using (GraphicsPath path = GetRoundRectanglePath(new Rectangle(0, 0, Width, Height), BorderRadius))
                this.Region = new Region(path);
        }
        else
        {
            this.Region = new Region(new Rectangle(0, 0, Width, Height)); // Normal rectangle when no rounding
        }
    }

    // Method to create a rounded rectangle path with the specified radius
    private GraphicsPath GetRoundRectanglePath(Rectangle rect, int radius)
    {
        GraphicsPath path = new GraphicsPath();
        path.AddArc(rect.Left, rect.Top, radius, radius, 180, 90);
        path.AddArc(rect.Right - radius, rect.Top, radius, radius, 270, 90);
        path.AddArc(rect.Right - radius, rect.Bottom - radius, radius, radius, 0, 90);
        path.AddArc(rect.Left, rect.Bottom - radius, radius, radius, 90, 90);
        path.CloseFigure();
        return path;
    }

    // Method to create a normal rectangle (no rounding)
    private GraphicsPath GetRectanglePath(Rectangle rect)
    {
        GraphicsPath path = new GraphicsPath();
        path.AddRectangle(rect);
        return path;
    }

    // Handle mouse events for changing background color
    protected override void OnMouseDown(MouseEventArgs mevent)
    {
        base.OnMouseDown(mevent);
        if (this.Enabled)
        {
            this.BackColor = MouseDownBackColor;
        }
    }

    protected override void OnMouseUp(MouseEventArgs mevent)
    {
        base.OnMouseUp(mevent);
        if (this.Enabled)
        {
            // Uses the hover flag kept by OnMouseEnter and OnMouseLeave rather than the cursor's
            // current position.
            this.BackColor = isHovered ? HoverBackColor : DefaultBackColor;
        }
    }

    protected override void OnMouseEnter(EventArgs e)
    {
        base.OnMouseEnter(e);
        if (this.Enabled)
        {
            isHovered = true;
            this.BackColor = HoverBackColor;
        }
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        base.OnMouseLeave(e);
        if (this.Enabled)
        {
            isHovered = false;
            this.BackColor = DefaultBackColor;
        }
    }

    protected override void OnEnabledChanged(EventArgs e)
    {
        base.OnEnabledChanged(e);
        // Runs after RoundButton's handler has set BackColor and cleared RoundButton's hover flag,
        // so the colour chosen here wins. This class's own isHovered is taken from the cursor's
        // position, because no mouse leave arrives while the button is disabled.
        isHovered = this.ClientRectangle.Contains(this.PointToClient(Cursor.Position));
        this.BackColor = this.Enabled ? (isHovered ? HoverBackColor : DefaultBackColor) : DisabledBackColor;
    }
}
