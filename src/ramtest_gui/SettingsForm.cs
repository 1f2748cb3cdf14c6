/*
 * Hosts a borderless dialog with the program's general options: five checkboxes (test result
 * popup, error sound, memory reallocation every cycle, WHEA error detection, large pages) and a
 * drop-down that picks the error sound ("beep" or "exclamation"). The constructor takes the
 * current values and shows them. Save copies the controls' state into the public properties and
 * closes the dialog with DialogResult.OK; Cancel and the X button close it with
 * DialogResult.Cancel and leave the properties at the values passed in. BorderlessDialog supplies
 * the window chrome: the title bar with its X button, dragging by the bar and its caption, and the
 * scaling.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ramtest_gui
{
    public class SettingsForm : BorderlessDialog
    {
        /// <summary>
        /// The two values the sound drop-down offers, in display order. The caller maps these exact
        /// strings to its own sound choice, so they must not change.
        /// </summary>
        private static readonly string[] soundNames = { "beep", "exclamation" };

        private CustomCheckBox testResultPopupCheckBox;
        private CustomCheckBox errorSoundCheckBox;
        private CustomCheckBox memoryReallocationCheckBox;
        private CustomCheckBox wheaDetectCheckBox;
        private CustomCheckBox largePagesCheckBox;
        private CustomComboBox soundComboBox;
        private RoundButtonWithTextOffset saveButton;
        private RoundButtonWithTextOffset cancelButton;

        /// <summary>
        /// The six properties below hold the values passed to the constructor until Save
        /// replaces them with the state of the controls. Cancel and X leave them untouched.
        /// </summary>
        public bool TestResultPopupEnabled { get; private set; }
        public bool ErrorSoundEnabled { get; private set; }
        public bool MemoryReallocationEnabled { get; private set; }
        public bool WheaDetectEnabled { get; private set; }
        public bool LargePagesEnabled { get; private set; }
        /// <summary>
        /// Either "beep" or "exclamation" after Save. Before that it is the string passed in, even
        /// if that is neither of the two.
        /// </summary>
        public string SelectedSound { get; private set; }

        /// <summary>
        /// Stores the values first, because CustomizeForm reads them to set the controls' starting
        /// state. Scaling runs last so it applies to the finished layout, first by screen DPI and
        /// then by GlobalSettings.ScaleFactor.
        /// </summary>
        public SettingsForm(bool testResultPopupEnabled, bool errorSoundEnabled, bool memoryReallocationEnabled, bool wheaDetectEnabled, bool largePagesEnabled, string selectedSound)
        {
            TestResultPopupEnabled = testResultPopupEnabled;
            ErrorSoundEnabled = errorSoundEnabled;
            MemoryReallocationEnabled = memoryReallocationEnabled;
            WheaDetectEnabled = wheaDetectEnabled;
            LargePagesEnabled = largePagesEnabled;
            SelectedSound = selectedSound;

            CustomizeForm();
            ApplyScaling();
        }

        /// <summary>
        /// Sizes here are in 96-DPI pixels; the constructor scales them afterwards. With no border
        /// the client area equals the 400 x 330 size.
        /// </summary>
        private void CustomizeForm()
        {
            this.Text = "RAM Test Pro - Settings";
            this.Size = new Size(400, 330);
            this.StartPosition = FormStartPosition.CenterScreen;

            AddTitleBar("Settings", CancelButton_Click);

            // One row every 30 pixels below the title bar.
            this.testResultPopupCheckBox = CreateCheckBox("Show test result popup", TestResultPopupEnabled, 55);
            this.errorSoundCheckBox = CreateCheckBox("Play sound on error", ErrorSoundEnabled, 85);
            this.memoryReallocationCheckBox = CreateCheckBox("Reallocate memory every cycle", MemoryReallocationEnabled, 115);
            this.wheaDetectCheckBox = CreateCheckBox("WHEA error detection", WheaDetectEnabled, 145);
            this.largePagesCheckBox = CreateCheckBox("Use large pages", LargePagesEnabled, 175);

            Label soundLabel = new Label();
            soundLabel.Text = "Error sound";
            soundLabel.Font = new Font("Calibri", 12, FontStyle.Bold);
            soundLabel.ForeColor = Color.White;
            soundLabel.Location = new Point(20, 222);
            soundLabel.Size = new Size(110, 25);
            this.Controls.Add(soundLabel);

            this.soundComboBox = new CustomComboBox();
            this.soundComboBox.Font = new Font("Calibri", 12, FontStyle.Bold);
            this.soundComboBox.BackColor = Color.FromArgb(40, 43, 55);
            this.soundComboBox.ForeColor = Color.White;
            this.soundComboBox.BorderColor = Color.FromArgb(132, 87, 216);
            this.soundComboBox.Location = new Point(140, 220);
            this.soundComboBox.Size = new Size(150, 25);
            this.soundComboBox.Items.AddRange(soundNames);
            // An unknown or null sound name falls back to the first entry, "beep".
            int soundIndex = Array.IndexOf(soundNames, SelectedSound);
            this.soundComboBox.SelectedIndex = soundIndex >= 0 ? soundIndex : 0;
            this.Controls.Add(this.soundComboBox);

            this.saveButton = CreateDialogButton("Save", new Point(90, 275));
            this.saveButton.Click += new EventHandler(SaveButton_Click);
            this.Controls.Add(this.saveButton);

            this.cancelButton = CreateDialogButton("Cancel", new Point(210, 275));
            this.cancelButton.Click += new EventHandler(CancelButton_Click);
            this.Controls.Add(this.cancelButton);
        }

        /// <summary>
        /// Creates one option row at the given top edge, adds it to the form and returns it, with
        /// a purple check mark and white text when checked, grey text when not.
        /// </summary>
        private CustomCheckBox CreateCheckBox(string text, bool isChecked, int top)
        {
            CustomCheckBox checkBox = new CustomCheckBox();
            checkBox.Text = text;
            checkBox.Checked = isChecked;
            checkBox.Font = new Font("Calibri", 12, FontStyle.Bold);
            checkBox.BoxColor = Color.FromArgb(60, 63, 75);
            checkBox.CheckMarkColor = Color.FromArgb(132, 87, 216);
            checkBox.TextCheckedColor = Color.White;
            checkBox.TextUncheckedColor = Color.Gray;
            checkBox.Location = new Point(20, top);
            checkBox.Size = new Size(360, 25);
            this.Controls.Add(checkBox);
            return checkBox;
        }

        /// <summary>
        /// Builds a 100 x 30 button in the dialogs' button style: dark fill, purple bold text,
        /// lighter fills on hover and press. The caller adds the handler and the control.
        /// </summary>
        private RoundButtonWithTextOffset CreateDialogButton(string text, Point location)
        {
            RoundButtonWithTextOffset button = new RoundButtonWithTextOffset();
            button.Size = new Size(100, 30);
            button.FlatStyle = FlatStyle.Flat;
            button.FlatAppearance.BorderSize = 0;
            button.Text = text;
            button.Font = new Font("Calibri", 12, FontStyle.Bold);
            button.DefaultBackColor = Color.FromArgb(20, 20, 30);
            button.BackColor = Color.FromArgb(20, 20, 30);
            button.MouseDownBackColor = Color.FromArgb(54, 54, 69);
            button.ForeColor = Color.FromArgb(132, 87, 216);
            button.HoverBackColor = Color.FromArgb(34, 34, 49);
            button.Location = location;
            return button;
        }

        /// <summary>
        /// Copies the controls' state into the public properties, then closes with OK so the caller
        /// reads them back.
        /// </summary>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            TestResultPopupEnabled = testResultPopupCheckBox.Checked;
            ErrorSoundEnabled = errorSoundCheckBox.Checked;
            MemoryReallocationEnabled = memoryReallocationCheckBox.Checked;
            WheaDetectEnabled = wheaDetectCheckBox.Checked;
            LargePagesEnabled = largePagesCheckBox.Checked;
            SelectedSound = (string)soundComboBox.SelectedItem;

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Used by both the Cancel button and the X button. The properties keep the values passed
        /// to the constructor.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
