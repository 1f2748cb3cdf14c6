/*
 * Hosts a borderless dialog that shows the test configuration named in config/current_config.txt
 * and lets the user switch to another .cfg file. The constructor builds the controls, makes sure
 * the config folder exists, then loads and validates the current file through ConfigValidator
 * against the shared term set. When the user picks a file, the dialog checks that it lies under
 * the program's config folder and validates it. It then stores the file's path below that folder in
 * current_config.txt and raises ConfigUpdated with that path. The title bar and caption label
 * share three drag fields that move the window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ramtest_gui
{
    public class ConfigSettingsForm : Form
    {
        private TextBox textBoxConfig;
        private RoundButtonWithTextOffset buttonOpenConfig;
        private TextBox messageLabel;
        /// <summary>
        /// Holds the active config's file name. It starts as the constructor argument and is
        /// replaced by the chosen file's name after a successful load, which is also the value
        /// passed to ConfigUpdated.
        /// </summary>
        private string test_config;
        /// <summary>
        /// Shared by both sets of drag handlers: mouse down sets it, mouse up clears it, and mouse
        /// move repositions the form only while it is true.
        /// </summary>
        private bool dragging = false;
        /// <summary>
        /// Screen positions of the cursor and of the form, captured at mouse down. Mouse move adds
        /// the cursor's travel from dragCursorPoint to dragFormPoint.
        /// </summary>
        private Point dragCursorPoint;
        private Point dragFormPoint;
        private Stack<string> addedTerms = new Stack<string>();
        /// <summary>
        /// Folder beside the executable that holds current_config.txt, default.cfg and the
        /// selectable .cfg files. It also bounds which files the open dialog accepts.
        /// </summary>
        private readonly string configFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config");
        /// <summary>
        /// Raised only after a chosen file passes validation and its name has been written to
        /// current_config.txt. The argument is that file name, not a path.
        /// </summary>
        public event Action<string> ConfigUpdated;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The order of steps matters. The folder must exist before LoadConfigFile writes files
        /// into it, and CustomizeForm must create textBoxConfig and messageLabel before
        /// LoadConfigFile writes to them. Scaling runs last so it applies to the finished layout,
        /// first by screen DPI and then by GlobalSettings.ScaleFactor.
        /// </summary>
        public ConfigSettingsForm(string testConfig)
        {
            // testConfig is only stored here. The text the dialog shows is read from the file
            // named in current_config.txt.
            test_config = testConfig;
            this.Icon = Properties.Resources.pcstonks;
            InitializeComponent();
            EnsureConfigFolderExists();
            CustomizeForm();
            LoadConfigFile();
            ApplyDpiScaling();
            UIUtils.ApplyGlobalScaling(this, GlobalSettings.ScaleFactor);
        }

        /// <summary>
        /// Test names accepted in the short name(integer) line form that ConfigValidator checks.
        /// The set is static, so every dialog and caller shares it, and its default comparer makes
        /// matching case-sensitive.
        /// </summary>
        public static HashSet<string> terms { get; private set; } = new HashSet<string>
        {
            "mirrorMoveTest",
            "inverseTest",
            "inverseTestMT",
            "inverseTestSC",
            "inverseTestW",
            "inverseTestWN",
            "refreshTest",
            "idleTest",
            "prTest",
            "rPrTest",
            "rPrSSETest",
            "mirrorMove",
            "IO2Test",
            "IOTest",
            "IOAVXTest",
            "mirrorMoveSSE"
        };


        /// <summary>
        /// Creates the config folder under the application base directory if it is absent,
        /// computing the same path as the configFolderPath field.
        /// </summary>
        private void EnsureConfigFolderExists()
        {
            string configFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config");
            if (!Directory.Exists(configFolderPath))
            {
                Directory.CreateDirectory(configFolderPath);
            }
        }

        /// <summary>
        /// Sizes here are in 96-DPI pixels; the constructor scales them afterwards. With no border
        /// the client area equals the 500 x 350 size, which the centering of the message box below
        /// relies on.
        /// </summary>
        private void CustomizeForm()
        {
            this.Text = "RAM Test Pro - Change Config";
            this.FormBorderStyle = FormBorderStyle.None;
            this.BackColor = Color.FromArgb(40, 43, 55);
            this.Size = new Size(500, 350);
            this.StartPosition = FormStartPosition.CenterScreen;

            Panel titleBar = new Panel();
            titleBar.Height = 40;
            titleBar.Dock = DockStyle.Top;
            titleBar.BackColor = Color.FromArgb(20, 20, 30);
            this.Controls.Add(titleBar);

            Label formNameLabel = new Label();
            formNameLabel.Text = "Change Config";
            formNameLabel.AutoSize = true;
            formNameLabel.Font = new Font("Calibri", 14, FontStyle.Bold);
            formNameLabel.ForeColor = Color.White;
            formNameLabel.Location = new Point(10, 10);
            titleBar.Controls.Add(formNameLabel);

            RoundButtonWithTextOffset closeButton = new RoundButtonWithTextOffset();
            closeButton.Size = new Size(30, 30);
            closeButton.FlatStyle = FlatStyle.Flat;
            closeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            closeButton.FlatAppearance.BorderSize = 0;
            closeButton.Text = "X";
            closeButton.Font = new Font("Calibri", 14, FontStyle.Bold);
            closeButton.DefaultBackColor = Color.FromArgb(20, 20, 30);
            closeButton.BackColor = Color.FromArgb(20, 20, 30);
            closeButton.MouseDownBackColor = Color.FromArgb(54, 54, 69);
            closeButton.ForeColor = Color.FromArgb(132, 87, 216);
            closeButton.HoverBackColor = Color.FromArgb(34, 34, 49);
            closeButton.TextOffsetY = 0;
            closeButton.Location = new Point(titleBar.Width - 30, 5);
            closeButton.Click += (sender, e) => this.Close();
            titleBar.Controls.Add(closeButton);

            // AddDraggableControl below also attaches drag handlers to the title bar. Both sets
            // write the same drag fields and compute the same location.
            titleBar.MouseDown += new MouseEventHandler(TitleBar_MouseDown);
            titleBar.MouseMove += new MouseEventHandler(TitleBar_MouseMove);
            titleBar.MouseUp += new MouseEventHandler(TitleBar_MouseUp);

            Label currentConfigLabel = new Label();
            currentConfigLabel.Font = new Font("Calibri", 14, FontStyle.Bold);
            currentConfigLabel.Text = "Current:";
            currentConfigLabel.ForeColor = Color.White;
            currentConfigLabel.Location = new Point(20, 50);
            currentConfigLabel.Size = new Size(160, 30);
            this.Controls.Add(currentConfigLabel);

            this.textBoxConfig = new TextBox();
            this.textBoxConfig.Multiline = true;
            this.textBoxConfig.Location = new Point(20, 80);
            this.textBoxConfig.Size = new Size(460, 160);
            this.textBoxConfig.BackColor = Color.FromArgb(60, 63, 75);
            this.textBoxConfig.ForeColor = Color.White;
            // Read-only, so the config text changes only when a file is loaded.
            this.textBoxConfig.ReadOnly = true;
            this.textBoxConfig.ScrollBars = ScrollBars.Vertical;
            this.textBoxConfig.GotFocus += new EventHandler(TextBoxConfig_GotFocus);
            this.Controls.Add(this.textBoxConfig);

            this.buttonOpenConfig = new RoundButtonWithTextOffset();
            this.buttonOpenConfig.Size = new Size(240, 30);
            this.buttonOpenConfig.FlatStyle = FlatStyle.Flat;
            this.buttonOpenConfig.FlatAppearance.BorderSize = 0;
            this.buttonOpenConfig.Text = "Load Config and Apply for test";
            this.buttonOpenConfig.Font = new Font("Calibri", 12, FontStyle.Bold);
            this.buttonOpenConfig.DefaultBackColor = Color.FromArgb(20, 20, 30);
            this.buttonOpenConfig.BackColor = Color.FromArgb(20, 20, 30);
            this.buttonOpenConfig.MouseDownBackColor = Color.FromArgb(54, 54, 69);
            this.buttonOpenConfig.ForeColor = Color.FromArgb(132, 87, 216);
            this.buttonOpenConfig.HoverBackColor = Color.FromArgb(34, 34, 49);
            this.buttonOpenConfig.Location = new Point(130, 250);
            this.buttonOpenConfig.Click += new EventHandler(ButtonOpenConfig_Click);
            this.Controls.Add(this.buttonOpenConfig);

            // A borderless read-only TextBox, painted in the form's background color, serves as a
            // status line that can wrap onto two lines. ShowMessage fills and shows it.
            this.messageLabel = new TextBox();
            this.messageLabel.Multiline = true;
            this.messageLabel.Size = new Size(450, 50);
            this.messageLabel.Font = new Font("Calibri", 12, FontStyle.Bold);
            this.messageLabel.ForeColor = Color.White;
            this.messageLabel.BackColor = this.BackColor;
            this.messageLabel.BorderStyle = BorderStyle.None;
            this.messageLabel.TextAlign = HorizontalAlignment.Center;
            // Centers the box horizontally in the client area: (500 - 450) / 2 = 25.
            int centerX = (this.ClientSize.Width - this.messageLabel.Width) / 2;
            this.messageLabel.Location = new Point(centerX, 290);
            this.messageLabel.ReadOnly = true;
            this.messageLabel.Visible = false;
            this.Controls.Add(this.messageLabel);
            
            // Lets the user drag the window by the title bar or by its caption label. Mouse events
            // over the label go to the label, so it needs its own handlers.
            AddDraggableControl(titleBar);
            AddDraggableControl(formNameLabel);
        }


        /// <summary>
        /// Adds one extra class style bit to the window class. Windows Forms reads CreateParams
        /// when it creates the handle, so the change takes effect only then.
        /// </summary>
        protected override System.Windows.Forms.CreateParams CreateParams
        {
            get
            {
                var cp = base.CreateParams;
                cp.ClassStyle = cp.ClassStyle | 0x00020000;
                return cp;
            }
        }

        

        /// <summary>
        /// On OK, GetFullPath resolves both paths, including any ".." segments, before the file is
        /// required to begin with the config folder path, compared case-insensitively. A rejected
        /// or invalid file clears the text box and shows the error both inline and in a message
        /// box. In that case test_config and current_config.txt keep their previous values.
        /// </summary>
        private void ButtonOpenConfig_Click(object sender, EventArgs e)
        {
            using OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Configuration files (*.cfg)|*.cfg";
            openFileDialog.Title = "Load Config File";
            openFileDialog.InitialDirectory = configFolderPath;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                string selectedFilePath = Path.GetFullPath(openFileDialog.FileName);
                string configFolderFullPath = Path.GetFullPath(configFolderPath) + Path.DirectorySeparatorChar;
                if (!selectedFilePath.StartsWith(configFolderFullPath, StringComparison.OrdinalIgnoreCase))
                {
                    ShowMessage("File not loaded. Please select test config from the program's config directory.");
                    textBoxConfig.Clear();
                    MessageBox.Show("File not loaded. Please select test config from the program's config directory.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                string configContent = File.ReadAllText(selectedFilePath);

                if (ConfigValidator.IsValidConfigFormat(configContent, terms))
                {
                    textBoxConfig.Text = configContent;
                    ShowMessage($"Config file '{Path.GetFileName(selectedFilePath)}' loaded and applied for test");
                    // The path below the config folder is kept, because LoadConfigFile rebuilds the
                    // full path by combining it with the config folder. For example, choosing
                    // config\fast.cfg stores "fast.cfg", and config\ddr5\fast.cfg "ddr5\fast.cfg".
                    test_config = selectedFilePath.Substring(configFolderFullPath.Length);
                    // Persisting the choice here makes LoadConfigFile open this file the next time
                    // the dialog is created.
                    File.WriteAllText(Path.Combine(configFolderPath, "current_config.txt"), test_config);
                    ConfigUpdated?.Invoke(test_config);
                }
                else
                {
                    ShowMessage("Invalid config file format");
                    textBoxConfig.Clear();
                    MessageBox.Show("Invalid config file format.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }


        /// <summary>
        /// Recreates missing state first. A missing current_config.txt is written to point at
        /// default.cfg, and a missing default.cfg is filled from Form1.defaultConfig, each with an
        /// inline and a popup notice. It then reads the stored name and resolves it inside the
        /// config folder. The file is shown only if it exists and passes validation; otherwise the
        /// text box is cleared and an error is shown.
        /// </summary>
        private void LoadConfigFile()
        {
            string configFilePath = Path.Combine(configFolderPath, "current_config.txt");
            string defaultConfigPath = Path.Combine(configFolderPath, "default.cfg");
            if(!File.Exists(configFilePath))
            {
                File.WriteAllText(configFilePath, "default.cfg");
                ShowMessage("current_config.txt not found, created new.");
                MessageBox.Show("current_config.txt not found, created new.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }    
            if(!File.Exists(defaultConfigPath))
            {
                File.WriteAllText(defaultConfigPath, Form1.defaultConfig);
                ShowMessage("default.cfg not found, created new.");
                MessageBox.Show("default.cfg not found, created new.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Trim drops trailing line breaks or spaces, so "default.cfg\r\n" still resolves to
            // config\default.cfg.
            string configFileName = File.ReadAllText(configFilePath).Trim();
            string fullConfigPath = Path.Combine(configFolderPath, configFileName);

            if (File.Exists(fullConfigPath))
            {
                string configContent = File.ReadAllText(fullConfigPath);

                if (ConfigValidator.IsValidConfigFormat(configContent, terms))
                {
                    textBoxConfig.Text = configContent;
                    ShowMessage($"Config file '{configFileName}' loaded");
                }
                else
                {
                    ShowMessage("Invalid config file format");
                    textBoxConfig.Clear();
                    MessageBox.Show("Invalid config file format.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                ShowMessage("Config file not found");
                textBoxConfig.Clear();  
                MessageBox.Show("Config file not found.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Moves the caret to the end with nothing selected, so focusing the read-only box does not
        /// leave its text highlighted.
        /// </summary>
        private void TextBoxConfig_GotFocus(object sender, EventArgs e)
        {
            textBoxConfig.SelectionStart = textBoxConfig.Text.Length;
            textBoxConfig.SelectionLength = 0;
        }

        /// <summary>
        /// Counts the messages shown, so only the newest one's delay hides the label.
        /// </summary>
        private int messageCount;

        /// <summary>
        /// async void lets callers continue at once. The label appears immediately, and the await
        /// hands the UI thread back for 30 seconds (30000 ms) before the label is hidden, unless a
        /// newer message has been shown meanwhile.
        /// </summary>
        private async void ShowMessage(string message)
        {
            int shown = ++messageCount;
            this.messageLabel.Text = string.Empty;
            this.messageLabel.Text = message;
            this.messageLabel.Visible = true;

            await Task.Delay(30000);

            if (shown == messageCount)
                this.messageLabel.Visible = false;
        }

        /// <summary>
        /// Attaches the same drag behaviour as the TitleBar_ handlers to any control. The lambdas
        /// move this form, whichever child was pressed.
        /// </summary>
        private void AddDraggableControl(Control control)
        {
            control.MouseDown += (sender, e) =>
            {
                dragging = true;
                dragCursorPoint = Cursor.Position;
                dragFormPoint = this.Location;
            };

            control.MouseMove += (sender, e) =>
            {
                if (dragging)
                {
                    Point currentCursorPoint = Cursor.Position;
                    // Moves the form by the cursor's travel since mouse down. Pressed at (500,
                    // 300) with the form at (200, 100), then moved to (520, 310), the offset is
                    // (20, 10) and the form goes to (220, 110). Cursor.Position gives screen
                    // coordinates, so the result does not depend on which control raised the
                    // event.
                    Point offset = Point.Subtract(currentCursorPoint, new Size(dragCursorPoint));
                    this.Location = Point.Add(dragFormPoint, new Size(offset));
                }
            };

            control.MouseUp += (sender, e) =>
            {
                dragging = false;
            };
        }

        /// <summary>
        /// Scales the form and its children from the 96-DPI baseline by the screen's DPI on each
        /// axis. At 144 DPI both factors are 1.5, so a 500 x 350 form becomes 750 x 525.
        /// </summary>
        private void ApplyDpiScaling()
        {
            using (Graphics graphics = this.CreateGraphics())
            {
                float dpiX = graphics.DpiX;
                float dpiY = graphics.DpiY;
                float scaleX = dpiX / 96f;
                float scaleY = dpiY / 96f;
                this.Scale(new SizeF(scaleX, scaleY));
            }
        }

        /// <summary>
        /// Records where the cursor and the form were when the button was pressed, as
        /// AddDraggableControl's handler does.
        /// </summary>
        private void TitleBar_MouseDown(object sender, MouseEventArgs e)
        {
            dragging = true;
            dragCursorPoint = Cursor.Position;
            dragFormPoint = this.Location;
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (dragging)
            {
                Point currentCursorPoint = Cursor.Position;
                Point offset = Point.Subtract(currentCursorPoint, new Size(dragCursorPoint));
                this.Location = Point.Add(dragFormPoint, new Size(offset));
            }
        }

        private void TitleBar_MouseUp(object sender, MouseEventArgs e)
        {
            dragging = false;
        }

        /// <summary>
        /// Disposes the container created in InitializeComponent before the base form releases its
        /// own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets starting values; CustomizeForm later replaces the size and title set here.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(800, 450);
            Text = "ConfigSettingsForm";
        }
    }
}
