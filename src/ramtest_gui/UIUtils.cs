/*
 * Program-wide scaling. GlobalSettings.ScaleFactor is 1 unless something sets it; the dialogs pass
 * it to UIUtils.ApplyGlobalScaling after their own DPI scaling.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ramtest_gui
{
    public static class GlobalSettings
    {
        public static float ScaleFactor { get; set; } = 1f;
    }

    public static class UIUtils
    {
        /// <summary>
        /// Scales the form and its children when the factor isn't 1, then hands the factor to
        /// every CustomProgressBar and CustomCheckBox inside, which size their own drawing by it.
        /// </summary>
        public static void ApplyGlobalScaling(Form form, float scaleFactor)
        {
            if (scaleFactor != 1f)
            {
                form.Scale(new SizeF(scaleFactor, scaleFactor));
            }
            ApplyScalingToControls(form.Controls, scaleFactor);
        }

        private static void ApplyScalingToControls(Control.ControlCollection controls, float scaleFactor)
        {
            foreach (Control control in controls)
            {
                if (control is CustomProgressBar progressBar)
                {
                    progressBar.ApplyScaling(scaleFactor);
                }
                else if (control is CustomCheckBox checkBox)
                {
                    checkBox.ApplyScaling(scaleFactor);
                }
                ApplyScalingToControls(control.Controls, scaleFactor);
            }
        }
    }
}
