/*
 * Builds the borderless main window entirely in code: a draggable header with the title, version
 * and caption buttons, then four panels for test settings, output, status and a centered column of
 * actions and links. CreateLayout creates every control and wires its handlers, and sets
 * isInitialized only at the very end. The settings and config dialogs write their results back
 * into this form's fields: bools mirrored as 0/1 numbers, and the config name mirrored into a
 * label. The header and its two labels share one drag state that moves the window.
 * ActionsPanel_Layout re-stacks the right-hand column each time that panel lays out.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Windows.Forms;

namespace ramtest_gui
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Creates and wires all controls in one pass. The start and stop buttons are made before
        /// any panel helper runs, and stop begins disabled. Panels use fixed pixel positions and
        /// rely on anchors to follow later resizes.
        /// </summary>
        private void CreateLayout()
        {
            startTestButton = new RoundButton();
            startTestButton.Click += startTestButton_Click;
            stopTestButton = new RoundButton();
            stopTestButton.Click += stopTestButton_Click;
            stopTestButton.Enabled = false;

            Text = "RAM Test Pro";
            // With no system border there is no caption bar, so the header's own close, minimize
            // and drag handling take over closing, minimizing and moving the window.
            FormBorderStyle = FormBorderStyle.None;

            // Docked to the top with height 40, the same height as the 30x40 caption buttons
            // placed on it.
            Panel headerPanel = new Panel
            {
                Height = 40,
                Dock = DockStyle.Top,
                BackColor = Color.FromArgb(20, 20, 30),
            };
            Controls.Add(headerPanel);

            Label titleLabel = new Label
            {
                Text = "RAM Test Pro",
                AutoSize = true,
                Font = new Font("Calibri", 17, FontStyle.Bold),
                ForeColor = Color.White,
                Location = new Point(10, 5),
                Anchor = AnchorStyles.Top | AnchorStyles.Left
            };
            headerPanel.Controls.Add(titleLabel);

            // X is counted back from the header's current width at creation time; with the default
            // Top|Left anchor the label keeps that position if the header later widens.
            Label versionLabel = new Label
            {
                Text = guiVersion,
                AutoSize = true,
                Font = new Font("Calibri", 12, FontStyle.Bold),
                ForeColor = Color.White,
                Location = new Point(headerPanel.Width - 555, 12)
            };
            headerPanel.Controls.Add(versionLabel);

            var authorLabel = new LinkLabel
            {
                Text = "by AldeBex | aldebex.example",
                Size = new Size(150, 17),
                Font = new Font("Calibri", 9, FontStyle.Bold),
                LinkColor = Color.FromArgb(145, 140, 153),
                VisitedLinkColor = Color.LightGray,
                ActiveLinkColor = Color.White,
                LinkBehavior = LinkBehavior.HoverUnderline
            };

            authorLabel.LinkClicked += (sender, e) =>
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = "https://aldebex.example/ram-test-pro",
                    UseShellExecute = true
                });
            };

            authorLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            int padding = 6;
            authorLabel.Location = new Point(ClientSize.Width - authorLabel.Width - padding, ClientSize.Height - authorLabel.Height - padding);
            Controls.Add(authorLabel);

            // Caption buttons sit right-to-left in 30-pixel steps: close at width-30, minimize at
            // width-60, settings at width-90, help at width-120. The Right|Top anchor keeps them
            // against the right edge when the header resizes.
            var closeButton = new RoundButtonWithTextOffset
            {
                Size = new Size(30, 40),
                FlatStyle = FlatStyle.Flat,
                Anchor = AnchorStyles.Right | AnchorStyles.Top,
                FlatAppearance = { BorderSize = 0 },
                Text = "X",
                Font = new Font("Calibri", 20, FontStyle.Bold),
                DefaultBackColor = Color.FromArgb(20, 20, 30),
                BackColor = Color.FromArgb(20, 20, 30),
                MouseDownBackColor = Color.FromArgb(54, 54, 69),
                ForeColor = Color.FromArgb(132, 87, 216),
                HoverBackColor = Color.FromArgb(34, 34, 49),
                TextOffsetY = 0,
                BorderRadius = 1,
            };

            closeButton.Location = new Point(headerPanel.Width - 30, 0);
            closeButton.Click += (sender, e) => { Close(); };
            headerPanel.Controls.Add(closeButton);

            // Same look as the close button, but TextOffsetY is -5 instead of 0.
            var minimizeButton = new RoundButtonWithTextOffset
            {
                Size = new Size(30, 40),
                FlatStyle = FlatStyle.Flat,
                Anchor = AnchorStyles.Right | AnchorStyles.Top,
                FlatAppearance = { BorderSize = 0 },
                Text = "_",
                Font = new Font("Calibri", 20, FontStyle.Bold),
                DefaultBackColor = Color.FromArgb(20, 20, 30),
                BackColor = Color.FromArgb(20, 20, 30),
                MouseDownBackColor = Color.FromArgb(54, 54, 69),
                ForeColor = Color.FromArgb(132, 87, 216),
                HoverBackColor = Color.FromArgb(34, 34, 49),
                TextOffsetY = -5,
            };

            minimizeButton.Location = new Point(headerPanel.Width - 60, 0);
            minimizeButton.BorderRadius = 1; 
            minimizeButton.Click += (sender, e) => { WindowState = FormWindowState.Minimized; };
            headerPanel.Controls.Add(minimizeButton);

            var settingsButton = new RoundButtonWithTextOffset
            {
                Size = new Size(30, 40),
                FlatStyle = FlatStyle.Flat,
                Anchor = AnchorStyles.Right | AnchorStyles.Top,
                FlatAppearance = { BorderSize = 0 },
                Text = "⚙",
                Font = new Font("Segoe UI Emoji", 15, FontStyle.Regular),
                DefaultBackColor = Color.FromArgb(20, 20, 30),
                BackColor = Color.FromArgb(20, 20, 30),
                MouseDownBackColor = Color.FromArgb(54, 54, 69),
                ForeColor = Color.FromArgb(132, 87, 216),
                HoverBackColor = Color.FromArgb(34, 34, 49),
                TextOffsetY = 0,
            };

            settingsButton.Location = new Point(headerPanel.Width - 90, 0);
            settingsButton.BorderRadius = 1;
            settingsButton.Click += (sender, e) =>
            {
                // The dialog starts from the current values. Nothing is copied back unless it
                // returns OK, so Cancel or closing the dialog leaves every field as it was.
                SettingsForm settingsForm = new SettingsForm(testResultPopupEnabled, ErrorSoundEnabled, MemoryReallocationEnabled, WheaDetectEnabled, LargePagesEnabled, SelectedSound);

                DialogResult result = settingsForm.ShowDialog();

                if (result == DialogResult.OK)
                {
                    testResultPopupEnabled = settingsForm.TestResultPopupEnabled;
                    ErrorSoundEnabled = settingsForm.ErrorSoundEnabled;
                    MemoryReallocationEnabled = settingsForm.MemoryReallocationEnabled;
                    WheaDetectEnabled = settingsForm.WheaDetectEnabled;
                    LargePagesEnabled = settingsForm.LargePagesEnabled;
                    SelectedSound = settingsForm.SelectedSound;

                    // Each bool is mirrored as 1 or 0 in a numeric field. In this file the numbers
                    // are refreshed only here, so changing a bool some other way leaves its number
                    // stale.
                    if (WheaDetectEnabled) { WheaDetectEnNum = 1; } else { WheaDetectEnNum = 0; }
                    if (MemoryReallocationEnabled) { MemoryReallocationNum = 1; } else { MemoryReallocationNum = 0; }
                    if (ErrorSoundEnabled) { SoundErrorNum = 1; } else { SoundErrorNum = 0; }

                    // Only the exact string "beep" maps to 0. Anything else, including null or
                    // "Beep", maps to 1.
                    if (SelectedSound == "beep") { SoundErrorChoiseNum = 0; } else { SoundErrorChoiseNum = 1; }

                    // Called after SelectedSound is assigned, so it works with the newly chosen
                    // sound rather than the old one.
                    LoadSelectedSound();

                    // license.bin keeps the settings, so the choice survives a restart.
                    FileEncryptor.EncryptStringToFile(GenerateJson(newSettings), Path.Combine(baseDirectory, "license.bin"));
                }
                settingsForm.Dispose();
            };

            headerPanel.Controls.Add(settingsButton);

            var helpButton = new RoundButtonWithTextOffset
            {
                Size = new Size(30, 40),
                FlatStyle = FlatStyle.Flat,
                Anchor = AnchorStyles.Right | AnchorStyles.Top, 
                FlatAppearance = { BorderSize = 0 },
                Text = "?",
                Font = new Font("Calibri", 18, FontStyle.Bold),
                DefaultBackColor = Color.FromArgb(20, 20, 30),
                BackColor = Color.FromArgb(20, 20, 30),
                MouseDownBackColor = Color.FromArgb(54, 54, 69),
                ForeColor = Color.FromArgb(132, 87, 216),
                HoverBackColor = Color.FromArgb(34, 34, 49),
                TextOffsetY = 0,
            };

            helpButton.Location = new Point(headerPanel.Width - 120, 0);
            helpButton.BorderRadius = 1;
            helpButton.Click += (sender, e) =>
            {
                // The help dialog is modal and sits inside using, so it is disposed as soon as it
                // closes.
                using (HelpForm helpForm = new HelpForm(guiVersion))
                {
                    helpForm.ShowDialog();
                }
            };
            headerPanel.Controls.Add(helpButton);

            // Top-left panel, 340x280. The Left|Right anchor lets it widen with the form, and
            // AddTestSettingsControls fills it.
            testSettingsPanel = new Panel
            {
                Location = new Point(10, 50),
                Size = new Size(340, 280),
                BorderStyle = BorderStyle.None,
                BackColor = Color.FromArgb(32, 34, 43),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
            };

            Controls.Add(testSettingsPanel);
            AddTestSettingsControls(testSettingsPanel);

            // Sits right of statusPanel (which spans x 10 to 500) and below outputPanel. Its
            // children get no Location here; ActionsPanel_Layout places them.
            actionsPanel = new Panel
            {
                Location = new Point(505, 340),
                Size = new Size(190, 220),
                BorderStyle = BorderStyle.None,
                BackColor = Color.FromArgb(40, 43, 55),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
            };
            Controls.Add(actionsPanel);

            // The text is built from licenseLevel once, at this point. Its position is computed
            // from the measured text in ActionsPanel_Layout.
            licenseLabel = new Label
            {
                Text = "License: " + licenseLevel,
                ForeColor = Color.LightGray,
                Font = new Font("Calibri", 10, FontStyle.Regular),
                AutoSize = true,
                TextAlign = ContentAlignment.MiddleCenter,
                Anchor = AnchorStyles.Top
            };

            actionsPanel.Controls.Add(licenseLabel); 

            donateButton = new RoundButtonWithTextOffset
            {
                Text = "Donate",
                Size = new Size(80, 30),
                Font = new Font("Calibri", 12, FontStyle.Bold),
                DefaultBackColor = Color.FromArgb(15, 15, 25),
                BackColor = Color.FromArgb(15, 15, 25),
                MouseDownBackColor = Color.FromArgb(54, 54, 69),
                ForeColor = Color.FromArgb(132, 87, 216),
                BorderRadius = 10,
                Anchor = AnchorStyles.Top

            };

            // The click goes to DonateButton_Click, which opens the product page.
            donateButton.Click += DonateButton_Click;

            configSettingsButton = new RoundButtonWithTextOffset
            {
                Size = new Size(120, 30),
                FlatStyle = FlatStyle.Flat,
                Anchor = AnchorStyles.Right | AnchorStyles.Bottom,
                FlatAppearance = { BorderSize = 0 },
                Text = "Test Config",
                Font = new Font("Calibri", 12, FontStyle.Bold),
                DefaultBackColor = Color.FromArgb(27, 27, 40),
                BackColor = Color.FromArgb(27, 27, 40),
                MouseDownBackColor = Color.FromArgb(54, 54, 69),
                ForeColor = Color.FromArgb(132, 87, 216),
                HoverBackColor = Color.FromArgb(34, 34, 49),
                TextOffsetY = 0,
                BorderRadius = 10,
            };

            configSettingsButton.Click += (sender, e) =>
            {
                ConfigSettingsForm configSettingsForm = new ConfigSettingsForm(test_config);

                // The handler stores the new name and refreshes the label together, so the label
                // follows every update the dialog raises. Unlike configNameShow, no 39-character
                // cap is applied here.
                configSettingsForm.ConfigUpdated += (updatedConfig) =>
                {
                    test_config = updatedConfig; 
                    currentConfigLabel.Text = "Config: " + test_config; 
                };

                configSettingsForm.ShowDialog();
                configSettingsForm.Dispose();
            };

            actionsPanel.Controls.Add(configSettingsButton);

            benchmarkButton = new RoundButtonWithTextOffset
            {
                Text = "Benchmark",
                Size = new Size(120, 30),
                Font = new Font("Calibri", 12, FontStyle.Bold),
                DefaultBackColor = Color.FromArgb(27, 27, 40),
                BackColor = Color.FromArgb(27, 27, 40),
                MouseDownBackColor = Color.FromArgb(54, 54, 69),
                ForeColor = Color.FromArgb(132, 87, 216),
                HoverBackColor = Color.FromArgb(34, 34, 49),
                BorderRadius = 10,
                Anchor = AnchorStyles.Top

            };

            benchmarkButton.Click += benchmarkButton_Click;
            actionsPanel.Controls.Add(benchmarkButton);

            siteLinkLabel = new LinkLabel
            {
                Text = "aldebex.example",
                Size = new Size(120, 20), // установим размер для центрирования
                TextAlign = ContentAlignment.MiddleCenter, // центрируем текст
                AutoSize = false, // отключаем autoSize для фиксированного размера
                Font = new Font("Calibri", 9, FontStyle.Bold),
                LinkColor = Color.FromArgb(145, 140, 153),
                VisitedLinkColor = Color.LightGray,
                ActiveLinkColor = Color.White,
                LinkBehavior = LinkBehavior.HoverUnderline
            };

            // UseShellExecute must be true for a URL. In .NET 6 its default is false, and
            // Process.Start would then try to run the URL as an executable.
            siteLinkLabel.LinkClicked += (sender, e) =>
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = "https://aldebex.example/ram-test-pro",
                    UseShellExecute = true
                });
            };

            actionsPanel.Controls.Add(siteLinkLabel);

            discordLinkLabel = new LinkLabel
            {
                Text = "Discord",
                Size = new Size(120, 20), // установим размер для центрирования
                TextAlign = ContentAlignment.MiddleCenter, // центрируем текст
                AutoSize = false, // отключаем autoSize для фиксированного размера
                Font = new Font("Calibri", 9, FontStyle.Bold),
                LinkColor = Color.FromArgb(145, 140, 153),
                VisitedLinkColor = Color.LightGray,
                ActiveLinkColor = Color.White,
                LinkBehavior = LinkBehavior.HoverUnderline
            };

            discordLinkLabel.LinkClicked += (sender, e) =>
            {
                // No try/catch here, so a failure to launch the browser is thrown from the click
                // handler. discordButton_Click catches that case and ignores it.
                Process.Start(new ProcessStartInfo
                {
                    FileName = "https://discord.gg/example",
                    UseShellExecute = true 

                });
            };

            actionsPanel.Controls.Add(discordLinkLabel);

            // The handler is attached before PerformLayout, so the column is positioned right
            // away. At that point label_update and conditionalButton are skipped if they are still
            // null.
            actionsPanel.Layout += ActionsPanel_Layout;
            actionsPanel.PerformLayout();


            // Top-right panel, 335x280, filled by AddOutputControls.
            outputPanel = new Panel
            {
                Location = new Point(360, 50),
                Size = new Size(335, 280),
                BorderStyle = BorderStyle.None,
                BackColor = Color.FromArgb(32, 34, 43),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
            };

            Controls.Add(outputPanel);
            AddOutputControls(outputPanel);

            // The only panel anchored on all four sides, so it is the one that also grows in
            // height with the form.
            statusPanel = new Panel
            {
                Location = new Point(10, 340),
                Size = new Size(490, 220),
                BorderStyle = BorderStyle.None,
                BackColor = Color.FromArgb(32, 34, 43),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right
            };

            Controls.Add(statusPanel);
            AddStatusControls(statusPanel);

            // Labels take their own mouse events, so the labels on the header need the drag
            // handlers too. The caption buttons get none, so their clicks still fire normally.
            AddDraggableControl(headerPanel);
            AddDraggableControl(titleLabel);
            AddDraggableControl(versionLabel);

            PerformLayout();

            // Set last, so it becomes true only after every control above exists and the layout
            // has run.
            isInitialized = true;

        }

        /// <summary>
        /// Shows the first line of config/current_config.txt under baseDirectory, trimmed and cut
        /// to 39 characters; for example, a 50-character name shows its first 39. If the file is
        /// missing or empty (FirstOrDefault gives null), or the line is blank, the label keeps its
        /// current text. Read errors are not caught here.
        /// </summary>
        private void configNameShow()
        {
            string runConfigPath = Path.Combine(Path.Combine(baseDirectory, "config"), "current_config.txt");
            if (File.Exists(runConfigPath))
            {
                string currentConfig = File.ReadLines(runConfigPath).FirstOrDefault()?.Trim();

                if (!string.IsNullOrEmpty(currentConfig) && currentConfig.Length > 39)
                {
                    currentConfig = currentConfig.Substring(0, 39);
                }

                if (!string.IsNullOrEmpty(currentConfig))
                {
                    currentConfigLabel.Text = "Config: " + currentConfig;
                }
            }
        }

        /// <summary>
        /// Opens the product page (with a trailing slash) in the default browser through the shell.
        /// </summary>
        private void DonateButton_Click(object sender, EventArgs e)
        {
            string url = "https://aldebex.example/ram-test-pro/";

            Process.Start(new ProcessStartInfo
            {
                FileName = url,
                UseShellExecute = true
            });
        }

        /// <summary>
        /// Keeps a single Benchmark window. A new one is built only when none exists or the old one
        /// was disposed; otherwise the existing one is raised. The preset JSON comes from
        /// GenerateJson(newSettings) only when the window is created, so bringing an existing
        /// window back does not refresh it.
        /// </summary>
        private void benchmarkButton_Click(object sender, EventArgs e)
        {

            if (benchmarkForm == null || benchmarkForm.IsDisposed)
            {
                string selectedPreset = GenerateJson(newSettings);
                benchmarkForm = new Benchmark(this, selectedPreset);
                benchmarkForm.StartPosition = FormStartPosition.Manual;
                // Centers the window over this form. For example, with this form at X 100 and
                // width 700 and a benchmark width of 400, X = 100 + (700 - 400) / 2 = 250.
                benchmarkForm.Location = new Point(
                    this.Location.X + (this.Width - benchmarkForm.Width) / 2,
                    this.Location.Y + (this.Height - benchmarkForm.Height) / 2
                );
                benchmarkForm.Activated += (s, args) =>
                {
                    // memoryUpdateTimer is paused while the benchmark window has focus and resumes
                    // when it loses focus or closes.
                    memoryUpdateTimer.Stop();
                };


                benchmarkForm.Deactivate += (s, args) =>
                {
                    memoryUpdateTimer.Start(); 
                };

                benchmarkForm.FormClosed += (s, args) =>
                {
                    memoryUpdateTimer.Start(); 
                    // Clearing the reference lets the next click create a new window instead of
                    // focusing a closed one.
                    benchmarkForm = null; 
                };

                benchmarkForm.Show();
            }
            else
            {
                benchmarkForm.BringToFront();
                benchmarkForm.Focus();
            }
        }

        /// <summary>
        /// Opens the chat invite. Any exception from Process.Start is swallowed, so a failed launch
        /// simply does nothing visible.
        /// </summary>
        private void discordButton_Click(object sender, EventArgs e)
        {
            string url = "https://discord.gg/example";

            try
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Moves the window by the cursor's travel since the press. Screen coordinates from
        /// Cursor.Position are used instead of e.Location, so moving the form under the cursor does
        /// not skew the offset. Example: press at (500,300) with the form at (200,100), move to
        /// (530,320); dif is (30,20) and the form moves to (230,120). There is no button check, so
        /// any mouse button starts a drag.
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
                    Point dif = Point.Subtract(Cursor.Position, new Size(dragCursorPoint));
                    this.Location = Point.Add(dragFormPoint, new Size(dif));
                }
            };

            // The dragging flag and the two saved points are shared by every control passed to
            // AddDraggableControl, and the flag is cleared on release.
            control.MouseUp += (sender, e) =>
            {
                dragging = false;
            };
        }

        /// <summary>
        /// Stacks the column top to bottom, each item centered horizontally. It first adds up each
        /// height plus the gap that follows it, then starts at one third of the leftover height, so
        /// there is twice as much space below the column as above it. Items that are null are left
        /// out of both the sum and the placement.
        /// </summary>
        private void ActionsPanel_Layout(object sender, LayoutEventArgs e)
        {
            SizeF licenseSize;
            SizeF labelSize = new SizeF(0, 0); 

            // The graphics object is disposed by using. The text sizes it measures are used to
            // center the two labels.
            using (var g = actionsPanel.CreateGraphics())
            {
                licenseSize = g.MeasureString(licenseLabel.Text, licenseLabel.Font);

                if (label_update != null)
                {
                    labelSize = g.MeasureString(label_update.Text, label_update.Font);
                }
            }

            int totalHeight = 0;

            totalHeight += (int)licenseSize.Height + 7;

            if (label_update != null)
            {
                totalHeight += (int)labelSize.Height + 7;
            }

            if (conditionalButton != null)
            {
                totalHeight += conditionalButton.Height + 7; 
            }

            totalHeight += benchmarkButton.Height + 7; 
            totalHeight += configSettingsButton.Height + 5; 
            totalHeight += siteLinkLabel.Height + 2; 
            totalHeight += discordLinkLabel.Height + 2; 

            // Example: panel height 220, license text about 16 (16+7=23), benchmark 30+7=37, config
            // 30+5=35, two links 20+2 each (44), giving 139; y = (220-139)/3 = 27. If the contents
            // are taller than the panel, y goes negative and the top item is cut off.
            int y = (actionsPanel.Height - totalHeight) / 3;

            licenseLabel.Location = new Point(
                (actionsPanel.Width - (int)licenseSize.Width) / 2,
                y
            );

            // Each later item starts at the previous Bottom plus the same gap used in the sum
            // above. The sum and the placements must change together, or the vertical centering
            // drifts.
            y = licenseLabel.Bottom + 7;

            if (label_update != null)
            {
                label_update.Location = new Point(
                    (actionsPanel.Width - (int)labelSize.Width) / 2,
                    y
                );

                y = label_update.Bottom + 7;
            }

            if (conditionalButton != null)
            {
                conditionalButton.Location = new Point(
                    (actionsPanel.Width - conditionalButton.Width) / 2,
                    y
                );
                y = conditionalButton.Bottom + 7;
            }

            benchmarkButton.Location = new Point(
                (actionsPanel.Width - benchmarkButton.Width) / 2,
                y
            );

            y = benchmarkButton.Bottom + 7;

            configSettingsButton.Location = new Point(
                (actionsPanel.Width - configSettingsButton.Width) / 2,
                y
            );

            y = configSettingsButton.Bottom + 5;

            // The links have a fixed width of 120, the same as the benchmark and config buttons, so
            // those four items share left edges.
            siteLinkLabel.Location = new Point(
                (actionsPanel.Width - siteLinkLabel.Width) / 2,
                y
            );

            y = siteLinkLabel.Bottom + 2;

            discordLinkLabel.Location = new Point(
                (actionsPanel.Width - discordLinkLabel.Width) / 2,
                y
            );
        }


    }
}
