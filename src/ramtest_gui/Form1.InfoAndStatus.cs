/*
 * Builds the form's hardware-info panels and status area in code. Each info box is a borderless
 * RichTextBox paired with a hand-drawn scroll thumb: the thumb's position is recomputed from the
 * visible line range whenever the box scrolls, gets a wheel event or changes its text, and
 * dragging the thumb moves the caret line when the mouse is released. CalculateMemory turns the
 * thread and memory inputs into an even per-thread megabyte figure, while the KeyPress and
 * TextChanged helpers keep those inputs numeric and short. A nested class encrypts and decrypts
 * strings and text files with AES-CBC under a static key and IV, storing the ciphertext as Base64.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Http;
using System.Security.Cryptography;
using System.IO;

namespace ramtest_gui
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Static helpers only, with no instance state; every call builds its own Aes object from
        /// the shared Key and IV fields.
        /// </summary>
        class FileEncryptor
        {
            /// <summary>
            /// The UTF-8 bytes of this literal become the AES key, and the Aes.Key setter throws
            /// unless the byte count is a valid AES key size.
            /// </summary>
            private static readonly byte[] Key = System.Text.Encoding.UTF8.GetBytes("YOUR_32_CHARACTER_AES_KEY_HERE__");
            /// <summary>
            /// Used as the CBC initialisation vector for every call; the Aes.IV setter requires
            /// exactly one 16-byte block.
            /// </summary>
            private static readonly byte[] IV = System.Text.Encoding.UTF8.GetBytes("YOUR_16_CHAR_IV_");

            /// <summary>
            /// Encrypts text as UTF-8 through a CryptoStream and returns Base64. For example, 5
            /// ASCII characters give 5 bytes, which PKCS7 pads to one 16-byte block, which becomes
            /// 24 Base64 characters. An empty string still yields one full padding block.
            /// </summary>
            public static string EncryptString(string plainText)
            {
                byte[] key = Key;
                byte[] iv = IV;

                byte[] encrypted;

                using (Aes aes = Aes.Create())
                {
                    aes.Key = key;
                    aes.IV = iv;
                    aes.Padding = PaddingMode.PKCS7;
                    aes.Mode = CipherMode.CBC;
                    ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                        {
                            using (StreamWriter streamWriter = new StreamWriter(cryptoStream))
                            {
                                streamWriter.Write(plainText);
                            }
                        }
                        // This runs after the writer and crypto stream are disposed, because
                        // closing them flushes the final padded block into memoryStream; reading
                        // earlier would drop it.
                        encrypted = memoryStream.ToArray();
                    }
                }
                return Convert.ToBase64String(encrypted);
            }

            /// <summary>
            /// Reverses EncryptString using the same key, IV, mode and padding. Input that is not
            /// Base64 throws FormatException, and bytes that do not end in valid PKCS7 padding
            /// throw CryptographicException while the stream is read.
            /// </summary>
            public static string DecryptString(string cipherText)
            {
                byte[] key = Key;
                byte[] iv = IV;

                byte[] cipherBytes = Convert.FromBase64String(cipherText);
                using (Aes aes = Aes.Create())
                {
                    aes.Key = key;
                    aes.IV = iv;
                    aes.Padding = PaddingMode.PKCS7;
                    aes.Mode = CipherMode.CBC;
                    ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

                    using (MemoryStream memoryStream = new MemoryStream(cipherBytes))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader streamReader = new StreamReader(cryptoStream))
                            {
                                return streamReader.ReadToEnd();
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Writes only the Base64 ciphertext to the file, replacing any existing content.
            /// </summary>
            public static void EncryptStringToFile(string inputString, string outputFile)
            {
                string encrypted = EncryptString(inputString);
                File.WriteAllText(outputFile, encrypted);
            }

            /// <summary>
            /// Reads the whole file as Base64 text and returns the decrypted string.
            /// </summary>
            public static string DecryptStringFromFile(string inputFile)
            {
                string cipherText = File.ReadAllText(inputFile);
                return DecryptString(cipherText);
            }

            /// <summary>
            /// Overload that decrypts through the single-argument version and writes the plain text
            /// to outputFile.
            /// </summary>
            public static void DecryptStringFromFile(string inputFile, string outputFile)
            {
                string decryptedText = DecryptStringFromFile(inputFile);
                File.WriteAllText(outputFile, decryptedText);
            }
        }

        /// <summary>
        /// RichTextBox whose OnHandleDestroyed swallows any exception raised by the base handler,
        /// so tearing down the native window never throws out of this override.
        /// </summary>
        public class SafeRichTextBox : RichTextBox
        {
            protected override void OnHandleDestroyed(EventArgs e)
            {
                try
                {
                    base.OnHandleDestroyed(e);
                }
                catch { }
            }
        }

        /// <summary>
        /// One HttpClient instance shared by every Form1 object, since the field is static.
        /// </summary>
        private static HttpClient client = new HttpClient();
        private static string cpuAndMotherboard = null;
        /// <summary>
        /// Lays out two 50-pixel boxes side by side, a full-width 100-pixel RAM box, then two
        /// 45-pixel boxes. With a panel 600 wide, outputWidth is (600 - 30) / 2 = 285 and the right
        /// column starts at 10 + 285 + 10 = 305, ending 10 pixels from the edge.
        /// </summary>
        private void AddOutputControls(Panel panel)
        {
            int padding = 10;
            int outputY = 5;
            int stepY = 0;

            int horizontalSpacing = 10;
            int labelSpacing = 20;
            int outputWidth = (panel.Width - 3 * padding) / 2;

            CreateRichTextBoxWithScrollBar(panel, "CPU", padding, outputY, outputWidth, 50, out cpuTextBox, out cpuScrollBar);
            CreateRichTextBoxWithScrollBar(panel, "Motherboard", padding + outputWidth + horizontalSpacing, outputY, outputWidth, 50, out motherboardTextBox, out motherboardScrollBar);

            // Moves down 40 + 0 + 37 = 77 pixels, so from 5 the RAM row starts at 82. The CPU row
            // takes 17 for the label, 2 for the gap and 50 for the box, ending at 74, which leaves
            // an 8-pixel gap.
            outputY += labelSpacing * 2 + stepY + 37;
            CreateRichTextBoxWithScrollBar(panel, "RAM", padding, outputY, panel.Width - 2 * padding, 100, out ramTextBox, out ramScrollBar);

            // Adds 100 + 0 + 25, putting the last row at 207. The RAM label, gap and box end at 82
            // + 19 + 100 = 201.
            outputY += labelSpacing * 5 + stepY + 25;
            CreateRichTextBoxWithScrollBar(panel, "GPU", padding, outputY, outputWidth, 45, out gpuTextBox, out gpuScrollBar);
            CreateRichTextBoxWithScrollBar(panel, "OS", padding + outputWidth + horizontalSpacing, outputY, outputWidth, 45, out osTextBox, out osScrollBar);
        }
        private void UpdateScrollThumb(RichTextBox rtb, Panel thumb, Panel scrollBar)
        {
            // Line and position queries need a live window handle, so the update is skipped before
            // creation and during disposal.
            if (!rtb.IsHandleCreated || rtb.Disposing || rtb.IsDisposed)
                return;

            int firstVisibleLine = rtb.GetLineFromCharIndex(rtb.GetCharIndexFromPosition(new Point(0, 0)));
            int totalLines = rtb.Text.Length > 0 ? rtb.GetLineFromCharIndex(rtb.Text.Length - 1) : 0;
            int visibleLines = rtb.Height / rtb.Font.Height;

            // When everything fits, both panels are hidden. This early return also guarantees that
            // the divisor below is positive.
            if (totalLines <= visibleLines)
            {
                thumb.Visible = false;
                scrollBar.Visible = false;
                return;
            }

            thumb.Visible = true;
            scrollBar.Visible = true;

            float ratio = (float)firstVisibleLine / (totalLines - visibleLines);
            int thumbHeight = Math.Max(10, (int)((float)scrollBar.Height * visibleLines / totalLines));
            thumb.Height = thumbHeight;
            thumb.Top = (int)(ratio * (scrollBar.Height - thumbHeight));
        }
        /// <summary>
        /// Creates a label, a RichTextBox with its native scroll bars off, and a 10-pixel overlay
        /// panel holding the thumb. The box is 13 pixels narrower than textBoxWidth and the overlay
        /// sits at the right edge, leaving a 3-pixel gap. Both boxes are returned through the out
        /// parameters.
        /// </summary>
        private void CreateRichTextBoxWithScrollBar(Panel panel, string labelText, int x, int y, int textBoxWidth, int textBoxHeight, out SafeRichTextBox outRichTextBox, out Panel customScrollOverlay)
        {
            Label label = new Label
            {
                Text = labelText,
                ForeColor = Color.White,
                Font = new Font("Calibri", 10, FontStyle.Bold),
                Location = new Point(x, y),
                Size = new Size(textBoxWidth, 17)
            };
            panel.Controls.Add(label);

            int customScrollWidth = 10;

            SafeRichTextBox richTextBox = new SafeRichTextBox
            {
                Multiline = true,
                BackColor = Color.FromArgb(32, 34, 43),
                BorderStyle = BorderStyle.None,
                Font = new Font("Calibri", 10, FontStyle.Regular),
                ForeColor = Color.LightGray,
                Size = new Size(textBoxWidth - customScrollWidth - 3, textBoxHeight),
                Location = new Point(x, y + label.Height + 2),
                ScrollBars = RichTextBoxScrollBars.None
            };
            panel.Controls.Add(richTextBox);

            Panel overlayPanel = new Panel
            {
                Size = new Size(customScrollWidth, textBoxHeight),
                Location = new Point(x + textBoxWidth - customScrollWidth, y + label.Height + 2),
                BackColor = Color.FromArgb(30, 30, 40),
                Visible = false
            };
            panel.Controls.Add(overlayPanel);
            // Keeps the overlay above sibling controls added to the panel earlier.
            overlayPanel.BringToFront();

            // The starting height max(20, h / 5) lasts only until UpdateScrollThumb recomputes it
            // from the text.
            Panel scrollThumb = new Panel
            {
                Size = new Size(customScrollWidth, Math.Max(20, textBoxHeight / 5)),
                BackColor = Color.FromArgb(40, 43, 55),
                Location = new Point(0, 0),
                Visible = false
            };
            overlayPanel.Controls.Add(scrollThumb);

            richTextBox.VScroll += (sender, e) =>
            {
                if (richTextBox.IsDisposed || !richTextBox.IsHandleCreated) return;
                UpdateScrollThumb(richTextBox, scrollThumb, overlayPanel);
            };

            richTextBox.TextChanged += (sender, e) =>
            {
                if (richTextBox.IsDisposed || !richTextBox.IsHandleCreated) return;
                UpdateScrollThumb(richTextBox, scrollThumb, overlayPanel);
            };

            // Sends WM_VSCROLL with 0 (line up) for a positive wheel delta and 1 (line down)
            // otherwise, then resyncs the thumb.
            richTextBox.MouseWheel += (sender, e) =>
            {
                if (richTextBox.IsHandleCreated && !richTextBox.IsDisposed)
                {
                    int WM_VSCROLL = 0x115;
                    int direction = e.Delta > 0 ? 0 : 1;
                    SendMessage(richTextBox.Handle, WM_VSCROLL, (IntPtr)direction, IntPtr.Zero);
                    UpdateScrollThumb(richTextBox, scrollThumb, overlayPanel);
                }
            };

            // Drag state captured by the lambdas below, so each box created here has its own copy.
            bool isThumbDragging = false;
            int thumbDragOffset = 0;

            scrollThumb.MouseDown += (sender, e) =>
            {
                isThumbDragging = true;
                // Remembers where inside the thumb the press happened, so the grab point stays
                // under the cursor while dragging.
                thumbDragOffset = e.Y;
                ChangeScrollThumbColor(scrollThumb, overlayPanel, true);
            };
            scrollThumb.MouseMove += (sender, e) =>
            {
                if (!isThumbDragging) return;
                // e.Y is relative to the thumb, so adding its change to Top follows the cursor.
                // The result is clamped so the thumb stays inside the overlay.
                int newTop = scrollThumb.Top + e.Y - thumbDragOffset;
                newTop = Math.Max(0, Math.Min(overlayPanel.Height - scrollThumb.Height, newTop));
                scrollThumb.Top = newTop;
            };
            // The text scrolls only on release. The thumb's fraction of its travel maps to a line
            // number, the caret is moved to that line's first character, and ScrollToCaret brings
            // it into view.
            scrollThumb.MouseUp += (sender, e) =>
            {
                if (!isThumbDragging) return;
                isThumbDragging = false;

                float ratio = (float)scrollThumb.Top / (overlayPanel.Height - scrollThumb.Height);
                ratio = Math.Min(1.0f, Math.Max(0, ratio));

                int totalLines = richTextBox.Text.Length > 0 ? richTextBox.GetLineFromCharIndex(richTextBox.Text.Length - 1) : 0;
                int visibleLines = richTextBox.Height / richTextBox.Font.Height;
                // For example, with 19 as the last line index, 6 visible lines and ratio 0.5, this
                // gives round(0.5 * 14) = 7.
                int scrollToLine = (int)Math.Round(ratio * (totalLines - visibleLines + 1));

                richTextBox.SelectionStart = richTextBox.GetFirstCharIndexFromLine(Math.Max(0, scrollToLine));
                richTextBox.ScrollToCaret();

                ChangeScrollThumbColor(scrollThumb, overlayPanel, false);
            };

            // The box, the thumb and the overlay each toggle the highlight on hover; only the
            // thumb's colour differs between the two states.
            richTextBox.MouseEnter += (sender, e) => ChangeScrollThumbColor(scrollThumb, overlayPanel, true);
            richTextBox.MouseLeave += (sender, e) => ChangeScrollThumbColor(scrollThumb, overlayPanel, false);

            scrollThumb.MouseEnter += (sender, e) => ChangeScrollThumbColor(scrollThumb, overlayPanel, true);
            scrollThumb.MouseLeave += (sender, e) => ChangeScrollThumbColor(scrollThumb, overlayPanel, false);

            overlayPanel.MouseEnter += (sender, e) => ChangeScrollThumbColor(scrollThumb, overlayPanel, true);
            overlayPanel.MouseLeave += (sender, e) => ChangeScrollThumbColor(scrollThumb, overlayPanel, false);

            outRichTextBox = richTextBox;
            customScrollOverlay = overlayPanel;

            // If the box has no handle yet, this returns at the guard, and the first TextChanged
            // after creation sets the thumb instead.
            UpdateScrollThumb(richTextBox, scrollThumb, overlayPanel);
        }
        /// <summary>
        /// Active makes the thumb slightly lighter; the overlay gets the same colour either way.
        /// </summary>
        private void ChangeScrollThumbColor(Panel scrollThumb, Panel overlayPanel, bool isActive)
        {
            if (isActive)
            {
                scrollThumb.BackColor = Color.FromArgb(45, 48, 61);
                overlayPanel.BackColor = Color.FromArgb(30, 30, 40);
            }
            else
            {
                scrollThumb.BackColor = Color.FromArgb(40, 43, 55);
                overlayPanel.BackColor = Color.FromArgb(30, 30, 40); 
            }
        }

        /// <summary>
        /// Places a bold 17-pixel label with a plain multiline TextBox 2 pixels below it, and
        /// returns the box through outTextBox.
        /// </summary>
        private void CreateLabelAndTextBox(Panel panel, string labelText, int x, int y, int textBoxWidth, int textBoxHeight, out TextBox outTextBox)
        {
            Label label = new Label
            {
                Text = labelText,
                ForeColor = Color.White,
                Font = new Font("Calibri", 10, FontStyle.Bold),
                Location = new Point(x, y),
                Size = new Size(textBoxWidth, 17)
            };
            panel.Controls.Add(label);

            int scrollbarWidth = SystemInformation.VerticalScrollBarWidth;

            TextBox textBox = new TextBox
            {
                Multiline = true,
                BackColor = Color.FromArgb(32, 34, 43),
                BorderStyle = BorderStyle.None,
                Font = new Font("Calibri", 10),
                ForeColor = Color.LightGray,
                Size = new Size(textBoxWidth, textBoxHeight),
                Location = new Point(x, y + label.Height + 2),
                ScrollBars = ScrollBars.None
            };
            panel.Controls.Add(textBox);

            outTextBox = textBox;
        }
        /// <summary>
        /// Recomputes the per-thread memory figure; memoryTextBox_TextChanged does the same.
        /// </summary>
        private void threadsTextBox_TextChanged(object sender, EventArgs e)
        {
            CalculateMemory();
        }
        private void memoryTextBox_TextChanged(object sender, EventArgs e)
        {
            CalculateMemory();
        }
        /// <summary>
        /// Builds the status header, an Open Log button, the read-only status log box and a button
        /// that toggles its scroll bar. The log box is anchored on all sides, so it resizes with
        /// the panel.
        /// </summary>
        private void AddStatusControls(Panel panel)
        {
            Label statusLabel = new Label
            {
                Text = "Status",
                TextAlign = ContentAlignment.MiddleCenter,
                Location = new Point(10, 10),
                Size = new Size(70, 20),
                Font = new Font("Arial", 10, FontStyle.Bold),
                BackColor = Color.FromArgb(25, 25, 40),
                ForeColor = Color.White
            };
            panel.Controls.Add(statusLabel);

            Button btnOpenLog = new Button
            {
                Text = "Open Log",
                Size = new Size(80, 25),
                Font = new Font("Arial", 8, FontStyle.Bold),
                BackColor = Color.FromArgb(132, 87, 216),
                ForeColor = Color.White,
                Location = new Point(panel.Width - 80 - 7, 7),
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                FlatStyle = FlatStyle.Flat
            };
            btnOpenLog.FlatAppearance.BorderSize = 0;
            btnOpenLog.FlatAppearance.BorderColor = Color.LightGray;
            btnOpenLog.Click += (sender, e) =>
            {
                // Looks for logs\log.txt under baseDirectory and opens it with its associated
                // program. On .NET 6, UseShellExecute must be true for a non-executable file to
                // open this way.
                string logFilePath = Path.Combine(Path.Combine(baseDirectory, "logs"), "log.txt");
                if (File.Exists(logFilePath))
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = logFilePath,
                        UseShellExecute = true
                    });
                }
                else
                {
                    MessageBox.Show("Log file not found in logs folder.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            };
            panel.Controls.Add(btnOpenLog);

            statusTextBox = new TextBox
            {
                Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right,
                Multiline = true,
                ReadOnly = true,
                Font = new Font("Consolas", 10),
                BackColor = Color.FromArgb(32, 34, 43),
                ForeColor = Color.White,        
                ScrollBars = ScrollBars.None,
                BorderStyle = BorderStyle.None,
            };
            panel.Controls.Add(statusTextBox);

            // Leaves 10 pixels on each side and 45 pixels for the header and bottom margin.
            initialStatusTextBoxSize = new Size(panel.Width - 20, panel.Height - 45);

            Button toggleScrollBarButton = new Button
            {
                Text = "Scrollbar",
                ForeColor = Color.DarkSlateBlue,
                BackColor = Color.FromArgb(35, 38, 47),
                Font = new Font("Calibri", 9, FontStyle.Bold),
                FlatStyle = FlatStyle.Flat,
                Size = new Size(65, 25),
                Location = new Point(panel.Width - 65 - 5, panel.Height - 25 - 5),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right
            };

            FlatButtonAppearance appearance = toggleScrollBarButton.FlatAppearance;
            appearance.BorderSize = 0;
            

            toggleScrollBarButton.Click += ToggleScrollBarButton_Click;
            panel.Controls.Add(toggleScrollBarButton);

            statusTextBox.Location = new Point(10, 35);
            // Also subtracts the button height. With a panel 300 tall, the box runs from 35 to 35
            // + 230 = 265, and the button sits at 270.
            statusTextBox.Size = new Size(initialStatusTextBoxSize.Width, initialStatusTextBoxSize.Height - toggleScrollBarButton.Height);

        }

        /// <summary>
        /// Toggles between no scroll bar and a vertical one, then puts the caret at the end of the
        /// text.
        /// </summary>
        private void ToggleScrollBarButton_Click(object sender, EventArgs e)
        {
            statusTextBox.ScrollBars = statusTextBox.ScrollBars == ScrollBars.None ? ScrollBars.Vertical : ScrollBars.None;
            // BeginInvoke queues the caret move to run after this click handler returns, so it
            // acts on the box after the scroll-bar change has been applied.
            statusTextBox.BeginInvoke(new Action(() =>
            {
                statusTextBox.SelectionStart = statusTextBox.Text.Length;
                statusTextBox.SelectionLength = 0;
                statusTextBox.ScrollToCaret();
            }));
        }

        /// <summary>
        /// Divides the memory by the thread count and rounds to the nearest even number. For
        /// example, 8000 / 6 = 1333.33, halved to 666.67, rounded to 667 and doubled to 1334 MB.
        /// Math.Round uses banker's rounding, so a half of 2.5 becomes 2 and the result is 4.
        /// </summary>
        private void CalculateMemory()
        {
            int threads;
            int memory;

            if (int.TryParse(threadsTextBox.Text, out threads) && threads != 0 && int.TryParse(memoryTextBox.Text, out memory))
            {
                int result = (int)(Math.Round((memory / (double)threads) / 2) * 2);

                // int.TryParse accepts a leading minus sign, so negative inputs can make the
                // result negative; it is clamped to 0.
                if (result < 0)
                    result = 0;

                blockOutput.Text = result.ToString() + " MB";
            }
            else
            {
                // Clears the output when either box holds text that is not an integer, including
                // when it is empty, or when the thread count is zero.
                blockOutput.Text = "";
            }
        }

        /// <summary>
        /// Builds the text that would result from the keystroke and rejects the key if that text is
        /// longer than maxDigits, below minValue or not an int. The extra parameters mean this
        /// method is attached through a lambda rather than directly as a handler.
        /// </summary>
        private void OnlyNumbersAndLimit_KeyPress(object sender, KeyPressEventArgs e, int maxDigits, int minValue)
        {
            TextBox textBox = sender as TextBox;

            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
                return;
            }

            // Typed characters replace the current selection, so the selection is removed first. A
            // control key such as backspace only removes the selection here, and with nothing
            // selected the text is left unchanged.
            string tempText = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength);
            if (!char.IsControl(e.KeyChar))
            {
                tempText = tempText.Insert(textBox.SelectionStart, e.KeyChar.ToString());
            }

            if (tempText.Length > maxDigits)
            {
                e.Handled = true;
                return;
            }

            // Every keystroke is checked, so with minValue 2 a leading '1' is refused even when
            // more digits would follow.
            if (int.TryParse(tempText, out int number))
            {
                if (number < minValue)
                {
                    e.Handled = true;
                    return;
                }
            }
            else if (!string.IsNullOrEmpty(tempText))
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Truncates text to maxDigits after any change, including pasted text that never raised
        /// KeyPress. Setting Text raises TextChanged again, but the second call finds the length
        /// within the limit.
        /// </summary>
        private void TextBox_TextChanged(object sender, EventArgs e, int maxDigits)
        {
            TextBox textBox = sender as TextBox;

            if (textBox.Text.Length > maxDigits)
            {
                textBox.Text = textBox.Text.Substring(0, maxDigits);
                textBox.SelectionStart = textBox.Text.Length;
            }
        }

        public static string SocketsCount = "0";
        public static int SocketCount = 0;
        /// <summary>
        /// Built-in test list: a comment line followed by a bracketed Tests= block with one call
        /// per CRLF-terminated line.
        /// </summary>
        public static string defaultConfig = "//universal for DDR4 and DDR5 \r\n" +
            "[Tests=\r\n" +
            "inverseTest(15,4,0,0xFFBFAAFF12FFAFFF,1)\r\n" +
            "IOTest(100,4,0,1,10)\r\n" +
            "mirrorMoveSSE(50,32,2,1)\r\n" +
            "mirrorMove(100,0,4194200,1)\r\n" +
            "IO2Test(100,8,11,1)\r\n" +
            "mirrorMove(2,0,0,15,2)\r\n" +
            "mirrorMove(2,0,0,1)\r\n" +
            "mirrorMove(35,0,1024,1)\r\n" +
            "mirrorMoveSSE(25,32,4194304,1)\r\n" +
            "mirrorMove(40,0,768,1)\r\n" +
            "mirrorMove(4,0,0,1)\r\n" +
            "mirrorMove(40,0,2048,1)\r\n" +
            "rPrTest(4,0,13,1)\r\n" +
            "rPrTest(6,0,27,2)\r\n" +
            "inverseTest(5,0,7,0xFFB1AACF12FFAFFF,1)\r\n" +
            "IOTest(1,0,19,5,60)\r\n" +
            "mirrorMove(4,0,11,1)\r\n" +
            "mirrorMoveSSE(100,64,128,1)\r\n" +
            "prTest(2,0,43,1)\r\n" +
            "mirrorMove(35,0,1568,1)\r\n" +
            "inverseTestW(3,0,2,16)\r\n" +
            "mirrorMoveSSE(100,64,512,1)\r\n" +
            "inverseTest(5,0,768,0xFFBFAAFF12FFAFFF,1)\r\n" +
            "IOTest(100,16,8,1,1)\r\n" +
            "IOAVXTest(2,0,254,1,1)\r\n" +
            "mirrorMove(2,0,67,20,2)\r\n" +
            "inverseTestWN(3,0,4,8)\r\n" +
            "mirrorMove(2,11,0,20,2)\r\n" +
            "inverseTestMT(2,0,24,1)\r\n" +
            "IOAVXTest(100,32,8,1,1)\r\n" +
            "mirrorMove(2,0,3,64,1)\r\n" +
            "IO2Test(100,16,30,1)\r\n" +
            "mirrorMove(40,0,768,1)\r\n" +
            "mirrorMoveSSE(5,0,1024,1)\r\n" +
            "rPrTest(4,0,13,1)\r\n" +
            "mirrorMove(3,0,0,1)\r\n" +
            "inverseTest(5,0,1568,0xFFBFAAFF12FFAFFF,1)\r\n" +
            "inverseTestW(3,0,4,2)\r\n" +
            "inverseTest(10,0,1,0xFFFF00FF77FF70FF,1)\r\n" +
            "rPrSSETest(3,0,1,1)\r\n" +
            "mirrorMove(40,256,0,1)\r\n" +
            "mirrorMove(5,0,1,1)\r\n" +
            "mirrorMoveSSE(2,0,23,10,1)\r\n" +
            "mirrorMove(40,0,1568,1)\r\n" +
            "IO2Test(100,6,1,1)\r\n" +
            "rPrSSETest(5,0,5,1)\r\n" +
            "mirrorMove(2,0,54,1)\r\n" +
            "inverseTestWN(3,0,8,2)\r\n" +
            "inverseTestMT(3,0,111,3)\r\n" +
            "mirrorMoveSSE(5,0,11,1)\r\n" +
            "IOTest(100,128,2032,3,60)\r\n" +
            "inverseTest(5,0,544,0xFFBFAAFF12FFAFFF,1)\r\n" +
            "prTest(80,16,0,1)\r\n" +
            "inverseTestW(3,0,4,6)\r\n" +
            "mirrorMove(5,0,899,1)\r\n" +
            "inverseTest(5,0,1,0x1FF1FFFF00FF0F1F,1)\r\n" +
            "mirrorMove(10,32,99,1)\r\n" +
            "IO2Test(5,0,19,1)\r\n" +
            "mirrorMoveSSE(15,32,3333,1)\r\n" +
            "mirrorMove(1,0,0,50,3)\r\n" +
            "mirrorMove(5,0,0,1)\r\n" +
            "mirrorMoveSSE(15,32,311,1)\r\n" +
            "IO2Test(100,64,4,1)\r\n" +
            "inverseTestMT(3,0,27,3)\r\n" +
            "]";

        /// <summary>
        /// Handler whose only action is to call CheckProcessStatus.
        /// </summary>
        private void processCheckTimer_Tick(object s, EventArgs e)
        {
            CheckProcessStatus();
        }
    }
}
