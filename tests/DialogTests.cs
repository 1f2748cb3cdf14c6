/*
 * The header's gear (settings) and ? (help) dialogs, opened through the main window.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ramtest_gui.Tests
{
    public class DialogTests
    {
        /// <summary>
        /// Clicks the first control anywhere in the window whose text is exactly the given header
        /// symbol.
        /// </summary>
        private static void Press(Form1 form, string header) => ((Button)Ui.AllControls(form).First(c => c.Text == header)).PerformClick();

        /// <summary>
        /// Opens the settings, ticks two options, picks the other sound and leaves by the button named.
        /// </summary>
        internal static void ChangeSettings(Form1 form, string button)
        {
            // The handler is registered before the click because the settings dialog is modal, and
            // the click does not return until it closes.
            Ui.OnModal(dialog =>
            {
                Ui.Field<CustomCheckBox>(dialog, "memoryReallocationCheckBox").Checked = true;
                Ui.Field<CustomCheckBox>(dialog, "largePagesCheckBox").Checked = true;
                // "exclamation" is the other sound; once saved, SoundErrorChoiseNum reads 1 where
                // "beep" gives 0.
                Ui.Field<CustomComboBox>(dialog, "soundComboBox").SelectedItem = "exclamation";
                Ui.Field<Button>(dialog, button).PerformClick();
            });
            Press(form, "⚙");
        }

        [Fact]
        public void SettingsSaveChangesTheFieldsAndCancelLeavesThem()
        {
            Ui.Run(() =>
            {
                Ui.ResetProgramFolder();
                Form1 form = Ui.NewMainWindow();
                Ui.RetrieveSystemInfo(form);
                form.Show();

                // Cancel must leave every field at its start value: both options off, "beep",
                // index 0.
                ChangeSettings(form, "cancelButton");
                Assert.False(form.MemoryReallocationEnabled);
                Assert.False(form.LargePagesEnabled);
                Assert.Equal("beep", form.SelectedSound);
                Assert.Equal(0, form.SoundErrorChoiseNum);

                // Saving turns both options on and sets MemoryReallocationNum to 1; the result
                // popup stays on although the dialog never touched it.
                ChangeSettings(form, "saveButton");
                Assert.True(form.MemoryReallocationEnabled);
                Assert.Equal(1, form.MemoryReallocationNum);
                Assert.True(form.LargePagesEnabled);
                Assert.True(form.testResultPopupEnabled);
                Assert.Equal("exclamation", form.SelectedSound);
                Assert.Equal(1, form.SoundErrorChoiseNum);
            });
        }

        [Fact]
        public void HelpShowsTheVersionAndClosesWithX()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.ShowMainWindow();
                bool closed = false;
                // The returned collection holds the texts seen in the help window; the X click
                // inside the handler must close it, which the FormClosed flag records.
                var seen = Ui.OnModal(help =>
                {
                    help.FormClosed += (s, e) => closed = true;
                    ((Button)Ui.AllControls(help).First(c => c.Text == "X")).PerformClick();
                });
                Press(form, "?");
                Assert.Contains("GUI version: " + form.guiVersion, seen.Single());
                Assert.True(closed);
            });
        }
    }
}
