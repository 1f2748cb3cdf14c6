/*
 * Paints a flat button as a filled rounded rectangle with centred text, and clips the control to
 * the same shape through its Region. GetCurrentBackColor chooses the fill colour from the enabled,
 * pressed and hover states. The mouse and enabled-change overrides keep those states current and
 * call Invalidate, so the next paint picks them up. Each colour and the corner size are exposed as
 * properties whose setters trigger a repaint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

public class RoundButton : Button
{
    /// <summary>
    /// Passed to AddArc as the width and height of each corner's bounding box, so it acts as the
    /// arc's diameter: 20 gives corners that curve with a 10-pixel radius.
    /// </summary>
    private int borderRadius = 20; // Default border radius for rounded corners
    private bool isHovered = false; // Track if the mouse is hovering over the button
    private bool isPressed = false; // Track if the mouse button is held down on the button

    // Default background color
    private Color defaultBackColor = Color.Purple;

    // Mouse down background color
    private Color mouseDownBackColor = Color.Pink;

    // Disabled background color
    private Color disabledBackColor = Color.Gray;

    // Hover background color
    private Color hoverBackColor = Color.MediumPurple;

    // Property for border radius
    public int BorderRadius
    {
        get { return borderRadius; }
        set
        {
            borderRadius = value;
            using (GraphicsPath path = GetRoundRectanglePath(new Rectangle(0, 0, Width, Height), borderRadius))
                this.Region = new Region(path);
            this.Invalidate(); // Redraw to apply the new border radius
        }
    }

    // Property for default background color
    public new Color DefaultBackColor
    {
        get { return defaultBackColor; }
        set
        {
            defaultBackColor = value;
            // Also written to BackColor, which RoundButtonWithTextOffset fills from.
            this.BackColor = value;
            this.Invalidate(); // Redraw to apply the new default background color
        }
    }

    // Property for mouse down background color
    public Color MouseDownBackColor
    {
        get { return mouseDownBackColor; }
        set
        {
            mouseDownBackColor = value;
            this.Invalidate(); // Redraw if needed
        }
    }

    // Property for disabled background color
    public Color DisabledBackColor
    {
        get { return disabledBackColor; }
        set
        {
            disabledBackColor = value;
            this.Invalidate(); // Redraw if the button is disabled
        }
    }

    // Property for hover background color
    public Color HoverBackColor
    {
        get { return hoverBackColor; }
        set
        {
            hoverBackColor = value;
            this.Invalidate(); // Redraw if the button is hovered
        }
    }

    // Constructor
    public RoundButton()
    {
        this.BackColor = defaultBackColor; // Default background color
        // FlatStyle.Flat with a zero-width border keeps the base Button from drawing its own frame
        // around the shape.
        this.FlatStyle = FlatStyle.Flat; // Flat style to prevent system theme interference
        this.FlatAppearance.BorderSize = 0; // Remove border
    }

    // Custom paint event to create rounded corners
    protected override void OnPaint(PaintEventArgs e)
    {
        // The base Button paints first, and the rounded fill then covers it; outside the path, the
        // Region set in OnResize has already cut the control away.
        base.OnPaint(e);
        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

        using (GraphicsPath path = GetRoundRectanglePath(new Rectangle(0, 0, Width, Height), borderRadius))
        {
            Color backgroundColor = GetCurrentBackColor();

            // Create a filled brush with the current background color
            using (Brush brush = new SolidBrush(backgroundColor))
            {
                e.Graphics.FillPath(brush, path);
            }

            // Optionally draw a border (matching the background color if desired)
            using (Pen pen = new Pen(backgroundColor, 1))
            {
                e.Graphics.DrawPath(pen, path);
            }

            // Set the text color and font
            TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(0, 0, Width, Height), ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        e.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
    }

    // Override OnResize to ensure the region is updated when the button size changes
    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        // Setting Region clips both drawing and mouse hit-testing to the rounded shape, so the
        // corners show the parent and clicks there miss the button. It is rebuilt on every resize
        // because the path depends on Width and Height.
        using (GraphicsPath path = GetRoundRectanglePath(new Rectangle(0, 0, Width, Height), borderRadius))
            this.Region = new Region(path);
    }

    // Method to create a rounded rectangle path
    private GraphicsPath GetRoundRectanglePath(Rectangle rect, int radius)
    {
        GraphicsPath path = new GraphicsPath();
        // The four arcs run clockwise from the top-left corner at 180 degrees, each sweeping 90,
        // and CloseFigure joins them with straight edges. On a 100 by 40 button at radius 20, the
        // top-right arc sits in the box from x 80 to 100 and y 0 to 20.
        path.AddArc(rect.Left, rect.Top, radius, radius, 180, 90);
        path.AddArc(rect.Right - radius, rect.Top, radius, radius, 270, 90);
        path.AddArc(rect.Right - radius, rect.Bottom - radius, radius, radius, 0, 90);
        path.AddArc(rect.Left, rect.Bottom - radius, radius, radius, 90, 90);
        path.CloseFigure();
        return path;
    }

    // Method to get the current background color based on the button state
    private Color GetCurrentBackColor()
    {
        // Disabled takes priority over pressed, pressed over hover, and hover over the default.
        if (!this.Enabled)
        {
            return disabledBackColor;
        }
        if (isPressed)
        {
            return mouseDownBackColor;
        }
        if (isHovered)
        {
            return hoverBackColor;
        }
        return defaultBackColor; // Default background color when button is enabled and not hovered
    }

    // Mouse enter event
    protected override void OnMouseEnter(EventArgs e)
    {
        // Any exception from the base handler or the redraw is caught and dropped, which leaves
        // isHovered as it stood at that point.
        try
        {
            base.OnMouseEnter(e);
            // Hover is tracked only while enabled, so entering a disabled button leaves isHovered
            // false.
            if (this.Enabled)
            {
                isHovered = true;
                this.Invalidate(); // Redraw to apply the new background color
            }
        }
        catch (Exception)
        {

        }
    }

    // Mouse leave event
    protected override void OnMouseLeave(EventArgs e)
    {
        try
        {
            base.OnMouseLeave(e);
            if (this.Enabled)
            {
                isHovered = false;
                this.Invalidate(); // Redraw to apply the new background color
            }
        }
        catch (Exception)
        {

        }
    }

    // Mouse down event to apply mouse down color
    protected override void OnMouseDown(MouseEventArgs mevent)
    {
        try
        {
            base.OnMouseDown(mevent);
            if (this.Enabled)
            {
                isPressed = true;
                this.BackColor = mouseDownBackColor;
                this.Invalidate(); // Redraw to apply the mouse down color
            }
        }
        catch (Exception)
        {

        }
    }

    // Mouse up event to restore the background color or set it to hover color if still hovering
    protected override void OnMouseUp(MouseEventArgs mevent)
    {
        try
        {
            base.OnMouseUp(mevent);
            isPressed = false;
            if (this.Enabled)
            {
                // Hover is recomputed from the cursor's screen position converted to client
                // coordinates, because the mouse may have left while the button was held:
                // releasing outside gives the default colour, and releasing inside gives the hover
                // colour.
                isHovered = this.ClientRectangle.Contains(this.PointToClient(Cursor.Position));
                this.BackColor = GetCurrentBackColor(); // Restore to hover color if still hovering, otherwise default color
                this.Invalidate(); // Redraw to apply the new background color
            }
        }
        catch (Exception)
        {

        }
    }

    // Handle Enabled/Disabled changes
    protected override void OnEnabledChanged(EventArgs e)
    {
        try
        {
            base.OnEnabledChanged(e);
            // Clearing hover means a re-enabled button shows its default colour until the next
            // mouse enter, even if the cursor is already over it.
            isHovered = false; // Reset hover state when enabled/disabled changes
            this.BackColor = GetCurrentBackColor(); // Update background color based on state
            this.Invalidate(); // Redraw to reflect the changes
        }
        catch (Exception)
        {
            
        }
    }
}
