/*
 * The program's resources. pcstonks.ico is a blank placeholder icon embedded in the assembly; the
 * property reads it from the manifest each time, so every form gets its own Icon object.
 */
using System.Drawing;

namespace ramtest_gui.Properties
{
    internal static class Resources
    {
        internal static Icon pcstonks
        {
            get
            {
                using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("ramtest_gui.Properties.pcstonks.ico"))
                {
                    return new Icon(stream);
                }
            }
        }
    }
}
