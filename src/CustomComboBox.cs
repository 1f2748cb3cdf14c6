/*
 * Draws a drop-down list box entirely by hand: OnPaint fills the closed control with the parent's
 * background, outlines it in BorderColor, writes the selected item's text and adds a white arrow,
 * while OnDrawItem paints each row of the open list with a grey highlight on the selected row. The
 * constructor's UserPaint and OwnerDrawFixed settings are what route drawing to these two
 * overrides.
 */
using System.Drawing;
using System.Windows.Forms;

public class CustomComboBox : ComboBox
{
    public Color BorderColor { get; set; } = Color.LightGray; // Default border color

    public CustomComboBox()
    {
        // Set styles to allow OnPaint override to work
        this.SetStyle(ControlStyles.UserPaint, true);

        // Disable default drawing mode and set it to owner drawn
        this.DrawMode = DrawMode.OwnerDrawFixed;

        // Make the combo box a non-editable drop-down list
        this.DropDownStyle = ComboBoxStyle.DropDownList;
    }

    // Custom paint event to change the default appearance
    protected override void OnPaint(PaintEventArgs e)
    {
        // Painting needs a parent control, because both this background and the list rows take
        // Parent.BackColor.
        Graphics g = e.Graphics;
        Rectangle rect = ClientRectangle;

        // Paint the background color of the combo box
        using (Brush backgroundBrush = new SolidBrush(Parent.BackColor))
        {
            g.FillRectangle(backgroundBrush, rect);
        }

        // Paint the border of the combo box with the border color
        using (Pen borderPen = new Pen(BorderColor, 2))
        {
            g.DrawRectangle(borderPen, rect.Left, rect.Top, rect.Width - 1, rect.Height - 1);
        }

        // Draw the selected item text
        if (Items.Count > 0)
        {
            string text = GetItemText(SelectedItem);
            TextRenderer.DrawText(g, text, Font, rect, ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
        }

        // Draw the dropdown button
        Rectangle dropDownRect = new Rectangle(rect.Width - 15, (rect.Height - 5) / 2, 10, 5);
        // The arrow is a 10 by 5 triangle set 5 pixels in from the right edge: on a 120 by 24
        // control it spans x 105 to 115, starts at y (24 - 5) / 2 = 9 and points down to its
        // bottom centre.
        Point[] points = {
            new Point(dropDownRect.Left, dropDownRect.Top),
            new Point(dropDownRect.Right, dropDownRect.Top),
            new Point(dropDownRect.Left + dropDownRect.Width / 2, dropDownRect.Bottom)
        };
        g.FillPolygon(Brushes.White, points);
    }

    // Custom draw item event to change the colors of the dropdown items
    protected override void OnDrawItem(DrawItemEventArgs e)
    {
        // Index is -1 when there is no row to draw, and Items[-1] would throw.
        if (e.Index < 0) return; // Invalid index

        Graphics g = e.Graphics;
        Rectangle rect = e.Bounds;
        string itemText = GetItemText(Items[e.Index]);

        // Set background color for the dropdown items based on selection
        using (Brush bg = new SolidBrush(e.State.HasFlag(DrawItemState.Selected) ? Color.Gray : Parent.BackColor))
        {
            g.FillRectangle(bg, rect);
        }

        // Draw the text of the dropdown item
        TextRenderer.DrawText(g, itemText, e.Font, rect, e.State.HasFlag(DrawItemState.Selected) ? Color.Black : ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
    }
}
