/*
 * The main window's own jobs, through Form1 as the program builds it: the window and its header,
 * free memory, the number boxes and Block, Auto, Test Config, Open Log and Scrollbar.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ramtest_gui.Tests
{
    public class MainWindowTests
    {
        /// <summary>
        /// The header is the one Panel docked to the top; Single throws if there is none or more
        /// than one.
        /// </summary>
        private static Panel Header(Form1 form) => form.Controls.OfType<Panel>().Single(p => p.Dock == DockStyle.Top);

        private static Control Find(Control parent, string text) => Ui.AllControls(parent).First(c => c.Text == text);

        /// <summary>
        /// OnKeyPress, OnMouseDown and the like are protected on Control, so they are called
        /// through reflection to run the form's handlers without real input.
        /// </summary>
        private static void Raise(Control control, string method, EventArgs args)
        {
            typeof(Control).GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(control, new object[] { args });
        }

        /// <summary>
        /// Types one key into a box as the keyboard would; returns whether the box took it.
        /// </summary>
        private static bool Type(TextBox box, char key)
        {
            KeyPressEventArgs args = new KeyPressEventArgs(key);
            // The caret moves to the end so that an accepted key is appended, as typing at the end
            // would do.
            box.SelectionStart = box.Text.Length;
            Raise(box, "OnKeyPress", args);
            // A handler that rejects the key sets Handled; only when it does not is the character
            // inserted, as the box's default handling would insert it.
            if (!args.Handled)
                box.SelectedText = key.ToString();
            return !args.Handled;
        }

        [Fact]
        public void WindowOpensWithHeaderPanelsAndStoredConfigName()
        {
            Ui.Run(() =>
            {
                Ui.ResetProgramFolder();
                // The stored name ends in a line break, which must be trimmed before it reaches
                // the label and test_config.
                Ui.WriteConfig("current_config.txt", "fast.cfg\r\n");
                Form1 form = Ui.ShowMainWindow();

                string[] header = Ui.AllControls(Header(form)).Select(c => c.Text).ToArray();
                // The header texts come in control order: title, version, close, minimize,
                // settings, help.
                Assert.Equal(new[] { "RAM Test Pro", form.guiVersion, "X", "_", "⚙", "?" }, header);
                Assert.Equal("Config: fast.cfg", form.currentConfigLabel.Text);
                Assert.Equal("fast.cfg", form.test_config);
                // The CPU and OS boxes may fill after the window shows, so the test waits for
                // them.
                Ui.WaitFor(() => form.cpuTextBox.Text.Length > 0 && form.osTextBox.Text.Length > 0, what: "hardware boxes", form: form);
                Assert.True(form.startTestButton.Enabled);
                Assert.False(form.stopTestButton.Enabled);
            });
        }

        [Fact]
        public void HeaderClosesMinimizesAndDragsTheWindow()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.ShowMainWindow();
                Control title = Find(Header(form), "RAM Test Pro");
                Point start = form.Location;
                // Between press and move the cursor goes 30 right and 20 down, and the event
                // coordinates shift by the same amount, so the window must move by exactly that
                // offset whichever of the two the drag reads.
                Cursor.Position = new Point(500, 300);
                Raise(title, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                Cursor.Position = new Point(530, 320);
                Raise(title, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 35, 25, 0));
                Raise(title, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 35, 25, 0));
                Assert.Equal(new Point(start.X + 30, start.Y + 20), form.Location);

                ((Button)Find(Header(form), "_")).PerformClick();
                // Minimizing goes through the window manager, so the state is polled for up to
                // five seconds.
                Ui.WaitFor(() => form.WindowState == FormWindowState.Minimized, 5, "the window manager to minimize");

                ((Button)Find(Header(form), "X")).PerformClick();
                // Closing a shown non-modal form disposes it, so IsDisposed confirms that X closed
                // the window.
                Assert.True(form.IsDisposed);
            });
        }

        [Fact]
        public void FreeMemoryShowsAndFollowsUse()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.ShowMainWindow();
                Ui.WaitFor(() => form.freeMemoryOutput.Text.EndsWith(" MB"), what: "free memory");
                int before = int.Parse(form.freeMemoryOutput.Text.Split(' ')[0]);

                // One GiB is allocated and one byte in every 4096 is written so the pages are
                // really committed. Free memory must then fall by more than 600 MB, and KeepAlive
                // holds the array until the wait ends.
                byte[] used = new byte[1024 * 1024 * 1024];
                for (int i = 0; i < used.Length; i += 4096)
                    used[i] = 1;
                Ui.WaitFor(() => int.Parse(form.freeMemoryOutput.Text.Split(' ')[0]) < before - 600, what: "free memory to drop");
                GC.KeepAlive(used);
            });
        }

        [Fact]
        public void NumberBoxesTakeOnlyDigitsWithinTheirLimitsAndBlockFollows()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.ShowMainWindow();
                // The threads box refuses a letter and a leading zero, takes 1, 0, 0, and refuses
                // a fourth digit, leaving 100.
                Assert.False(Type(form.threadsTextBox, 'a'));
                Assert.False(Type(form.threadsTextBox, '0'));
                Assert.True(Type(form.threadsTextBox, '1'));
                Assert.True(Type(form.threadsTextBox, '0'));
                Assert.True(Type(form.threadsTextBox, '0'));
                Assert.False(Type(form.threadsTextBox, '1'));
                Assert.Equal("100", form.threadsTextBox.Text);

                // Unlike the threads box, the max-errors box accepts a leading zero.
                Assert.True(Type(form.maxerrorsTextBox, '0'));
                foreach (char key in "12345")
                    Type(form.maxTimeTextBox, key);
                // The max-time box takes five digits and refuses a sixth.
                Assert.False(Type(form.maxTimeTextBox, '6'));
                // Text set in code is cut to six characters, so 12345678 becomes 123456.
                form.memoryTextBox.Text = "12345678";
                Assert.Equal("123456", form.memoryTextBox.Text);

                form.memoryTextBox.Text = "8000";
                form.threadsTextBox.Text = "6";
                // Block is memory divided by threads, rounded up: 8000 / 6 = 1333.33 shows as 1334
                // MB. With threads empty, Block goes blank.
                Assert.Equal("1334 MB", form.blockOutput.Text);
                form.threadsTextBox.Text = "";
                Assert.Equal("", form.blockOutput.Text);
            });
        }

        [Fact]
        public void AutoFillsMemoryAndThreadsFromFreeMemoryAndProcessors()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.ShowMainWindow();
                // Collecting first and reading free memory on both sides of the click brackets the
                // value that Auto saw.
                GC.Collect();
                ulong before = MemoryHelper.GetFreeMemory().Value;
                form.autoButton.PerformClick();
                ulong after = MemoryHelper.GetFreeMemory().Value;

                Assert.Equal(Environment.ProcessorCount.ToString(), form.threadsTextBox.Text);
                int memory = int.Parse(form.memoryTextBox.Text);
                // Auto fills memory with a value between 90% of the lower reading and the higher
                // reading, threads with the processor count, and zeros for max errors and max
                // time.
                Assert.InRange(memory, (int)(Math.Min(before, after) * 0.9), (int)Math.Max(before, after));
                Assert.Equal("0", form.maxerrorsTextBox.Text);
                Assert.Equal("0", form.maxTimeTextBox.Text);
                Assert.EndsWith(" MB", form.blockOutput.Text);
            });
        }

        /// <summary>
        /// Opens Test Config from the main window, asks its file dialog for path and returns the
        /// texts of the message boxes that follow.
        /// </summary>
        private static List<string> LoadConfigThroughDialog(Form1 form, string path)
        {
            List<string> messages = new List<string>();
            // Three handlers are nested in the order the windows open: the config dialog, then its
            // file dialog, then any message box, whose text goes into messages.
            Ui.OnModal(dialog =>
            {
                Ui.OnModal(fileDialog =>
                {
                    Ui.OnModal(box => box.Close(), seen: messages);
                    // The file name field is the plain ComboBox whose text is not the file-type
                    // filter; typing the path there picks the file.
                    Ui.AllControls(fileDialog).OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && !c.Text.StartsWith("Configuration files")).Text = path;
                    ((Button)Find(fileDialog, "Open")).PerformClick();
                });
                ((Button)Ui.AllControls(dialog).First(c => c.Text.StartsWith("Load Config"))).PerformClick();
                // Pumping for 300 ms lets any message box from the load appear before the config
                // dialog is closed.
                Ui.Pump(300);
                dialog.Close();
            });
            form.configSettingsButton.PerformClick();
            Ui.CancelModals();
            return messages;
        }

        [Fact]
        public void TestConfigCreatesDefaultsLoadsAValidFileAndRefusesOthers()
        {
            Ui.Run(() =>
            {
                Ui.ResetProgramFolder();
                Form1 form = Ui.ShowMainWindow();
                string config = Path.Combine(Ui.BaseDirectory, "config");

                // First use: both files are created, each with a notice, and default.cfg is shown.
                string shown = null;
                // Three modal windows are expected on first use: the two created-file notices and
                // the config dialog, whose first text box shows the config.
                var notices = Ui.OnModal(dialog =>
                {
                    if (dialog is ConfigSettingsForm)
                        shown = Ui.AllControls(dialog).OfType<TextBox>().First().Text;
                    dialog.Close();
                }, 3);
                form.configSettingsButton.PerformClick();
                Assert.Contains(notices, n => n.Contains("current_config.txt not found, created new."));
                Assert.Contains(notices, n => n.Contains("default.cfg not found, created new."));
                Assert.Equal(Form1.defaultConfig, shown);
                // current_config.txt is written with no line break after the name.
                Assert.Equal("default.cfg", File.ReadAllText(Path.Combine(config, "current_config.txt")));

                Ui.WriteConfig("fast.cfg", "[Tests=\nidleTest(10)\nmirrorMove(2,0,0,1)\n]");
                // A valid file inside the config folder loads with no message and becomes the
                // current config in the file, the label and the field.
                Assert.Empty(LoadConfigThroughDialog(form, Path.Combine(config, "fast.cfg")));
                Assert.Equal("fast.cfg", File.ReadAllText(Path.Combine(config, "current_config.txt")));
                Assert.Equal("Config: fast.cfg", form.currentConfigLabel.Text);
                Assert.Equal("fast.cfg", form.test_config);

                // noSuchTest(10) uses the short form with a name that is not a known test, so it
                // is refused.
                Ui.WriteConfig("bad.cfg", "[Tests=\nnoSuchTest(10)\n]");
                Assert.Contains("Invalid config file format.", LoadConfigThroughDialog(form, Path.Combine(config, "bad.cfg")).Single());

                // Valid content outside the config folder is still refused because of where it is.
                string outside = Path.Combine(Ui.BaseDirectory, "outside.cfg");
                File.WriteAllText(outside, "[Tests=\nidleTest(10)\n]");
                Assert.Contains("Please select test config from the program's config directory.", LoadConfigThroughDialog(form, outside).Single());

                // Neither refusal changed the current config.
                Assert.Equal("fast.cfg", File.ReadAllText(Path.Combine(config, "current_config.txt")));
                Assert.Equal("Config: fast.cfg", form.currentConfigLabel.Text);
            });
        }

        [Fact]
        public void OpenLogOpensTheLogOrSaysItIsMissingAndScrollbarToggles()
        {
            Ui.Run(() =>
            {
                Ui.ResetProgramFolder();
                Form1 form = Ui.ShowMainWindow();
                Button openLog = (Button)Find(form, "Open Log");

                // With no logs/log.txt, a message box says the log is missing.
                var missing = Ui.OnModal(box => box.Close());
                openLog.PerformClick();
                Assert.Contains("Log file not found in logs folder.", missing.Single());

                // With the log there it is handed to the shell instead; Mono has no shell that
                // opens documents, so there the hand-over fails.
                Directory.CreateDirectory(Path.Combine(Ui.BaseDirectory, "logs"));
                File.WriteAllText(Path.Combine(Ui.BaseDirectory, "logs", "log.txt"), "CYCLE 1\n");
                // A Win32Exception from the hand-over is tolerated; what is checked is that no
                // message box appears within 300 ms.
                var notices = Ui.OnModal(box => box.Close());
                try
                {
                    openLog.PerformClick();
                }
                catch (System.ComponentModel.Win32Exception)
                {
                }
                Ui.Pump(300);
                Assert.Empty(notices);

                // Scrollbar toggles the status box between a vertical bar and none, starting from
                // none.
                Button scrollbar = (Button)Find(form, "Scrollbar");
                scrollbar.PerformClick();
                Assert.Equal(ScrollBars.Vertical, form.statusTextBox.ScrollBars);
                scrollbar.PerformClick();
                Assert.Equal(ScrollBars.None, form.statusTextBox.ScrollBars);
            });
        }
    }
}
