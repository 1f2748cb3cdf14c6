/*
 * Gives a borderless dark text box a drawn rectangular outline in BorderColor and BorderSize. A
 * TextBox is painted by the native edit control, so the outline is redrawn in WndProc after each
 * WM_PAINT that the base handles. The property setters and OnResize invalidate the control, so a
 * new paint message brings the outline up to date.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public class CustomTextBox : TextBox
{
    private Color borderColor = Color.Red; // Default border color
    private int borderSize = 2;             // Default border size
    private Color backgroundColor = Color.FromArgb(30, 30, 40); // Default background color
    private int verticalPadding = 2;        // Default vertical padding

    // Constructor
    public CustomTextBox()
    {
        this.BackColor = backgroundColor;
        this.ForeColor = Color.White;
        // Turning off the native border leaves the edge free for the drawn outline.
        this.BorderStyle = BorderStyle.None;
        // Only the top padding is set, from verticalPadding, and the VerticalPadding setter
        // rebuilds it the same way.
        this.Padding = new Padding(0, verticalPadding, 0, 0); // Set padding around text
    }

    // Property for border color
    public Color BorderColor
    {
        get { return borderColor; }
        set
        {
            borderColor = value;
            this.Invalidate(); // Redraw to apply the new border color
        }
    }

    // Property for border size
    public int BorderSize
    {
        get { return borderSize; }
        set
        {
            borderSize = value;
            this.Invalidate(); // Redraw to apply the new border size
        }
    }

    // Property for background color
    public Color BackgroundColor
    {
        get { return backgroundColor; }
        set
        {
            backgroundColor = value;
            // Changing BackColor repaints the control on its own, so this setter does not call
            // Invalidate.
            this.BackColor = value; // Apply the new background color
        }
    }

    // Property for vertical padding
    public int VerticalPadding
    {
        get { return verticalPadding; }
        set
        {
            verticalPadding = value;
            this.Padding = new Padding(0, verticalPadding, 0, 0); // Adjust padding accordingly
            this.Invalidate();
        }
    }

    // Custom paint event to draw the border
    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);

        // Draw the custom border
        Rectangle rect = new Rectangle(0, 0, Width, Height);
        using (Graphics g = e.Graphics)
        {
            using (Pen pen = new Pen(borderColor, borderSize))
            {
                g.DrawRectangle(pen, rect);
            }
        }
    }

    // Overriding the WndProc method to draw the custom border
    protected override void WndProc(ref Message m)
    {
        // The base call lets the edit control paint its text first; the outline is then drawn on
        // top through a Graphics taken from the window handle.
        base.WndProc(ref m);

        if (m.Msg == 0xF) // WM_PAINT
        {
            using (Graphics g = Graphics.FromHwnd(Handle))
            {
                Rectangle rect = new Rectangle(0, 0, Width, Height);
                using (Pen pen = new Pen(borderColor, borderSize))
                {
                    g.DrawRectangle(pen, rect);
                }
            }
        }
    }

    // Override OnResize to ensure the border redraws when resized
    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        this.Invalidate(); // Redraw to ensure the border stays consistent when resized
    }
}
