/*
 * Replaces the native progress bar with a flat purple fill in proportion to Value over Maximum and
 * a white label centred on the whole control. ApplyScaling stores the factor that OnPaint uses to
 * size the label font. UpdateProgress sets value and text together and repaints only when value,
 * text or visibility has changed since its last call.
 */
using System.Drawing;
using System.Windows.Forms;

public class CustomProgressBar : ProgressBar
{
    public string ProgressText { get; set; } = ""; // Initialize progress text
    /// <summary>
    /// Starts at -1 so the first UpdateProgress call always counts as a change.
    /// </summary>
    private int previousValue = -1; // To track previous progress value
    private float scaleFactor = 1;  // To store the current scaling factor
    private Font scaledFont;         // The font that ApplyScaling last set, disposed when replaced

    public CustomProgressBar()
    {
        // Enable double buffering to reduce flickering
        this.SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
    }

    // Method to apply scaling from the main form
    public void ApplyScaling(float scaleFactor)
    {
        this.scaleFactor = scaleFactor;

        // Update the font size based on the scale factor
        Font oldFont = scaledFont;
        this.Font = scaledFont = new Font("Calibri", 10 * scaleFactor, FontStyle.Bold);
        oldFont?.Dispose();

        // Trigger a refresh after scaling
        this.Refresh();
    }

    // Override the OnPaint to control the appearance of the progress bar
    protected override void OnPaint(PaintEventArgs e)
    {
        // The filled width is the control's width times Value / Maximum, whatever part of it is
        // being repainted: a 200-pixel bar at Value 30 of 100 gives 60 pixels.
        Rectangle rect = this.ClientRectangle;
        Graphics g = e.Graphics;

        // Draw the background
        using (SolidBrush background = new SolidBrush(Color.FromArgb(85, 82, 102)))
            e.Graphics.FillRectangle(background, rect);

        // Calculate the width of the bar based on the progress
        rect.Width = (int)((rect.Width * ((double)Value / Maximum)));

        // Only draw the filled portion if it has a positive width
        if (rect.Width > 0)
            using (SolidBrush fill = new SolidBrush(Color.FromArgb(132, 87, 216)))
                e.Graphics.FillRectangle(fill, rect);

        // Draw the text on top if it's set
        if (!string.IsNullOrEmpty(ProgressText))
        {
            using (Font font = new Font("Calibri", 10 * scaleFactor, FontStyle.Bold))
            {
                SizeF textSize = g.MeasureString(ProgressText, font);
                // Centred on the full control rather than the clip rectangle: a 200-wide bar and
                // an 80-wide label give textX = 60.
                float textX = (Width - textSize.Width) / 2;
                float textY = (Height - textSize.Height) / 2;
                g.DrawString(ProgressText, font, Brushes.White, textX, textY);
            }
        }
    }

    // Add a method to update the progress and text simultaneously to reduce flickering
    public void UpdateProgress(int newValue, string newText)
    {
        // Only refresh if the value, text or visibility changed
        if (previousValue != newValue || ProgressText != newText || wasVisible != Visible)
        {
            previousValue = newValue;
            ProgressText = newText;
            wasVisible = Visible;

            // The Value setter throws if newValue lies outside Minimum to Maximum, and by that
            // point the cached value, text and visibility have already been updated.
            Value = newValue;
            this.Refresh(); // Refresh only the progress bar
        }
    }

    private bool wasVisible;
}
