/*
 * Builds the test-settings panel in code: number boxes for threads, memory, max errors and max
 * time, status readouts, and the Start, Stop, Edit and Auto buttons, each wired to handlers on
 * Form1. All four number boxes share one KeyPress filter and one TextChanged handler, and each box
 * passes in its own digit cap and minimum. Edits to the threads or memory box also call
 * CalculateMemory. editButton_Click switches the max-time and max-errors boxes between editable
 * and locked, and copies the parsed limits into fields when it locks them. AutoButton_Click fills
 * the memory and thread boxes from free memory and the processor count. AutoButton_EnabledChanged
 * recolours the Auto button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ramtest_gui
{
    public partial class Form1 : Form
    {
        #region TEST SETTINGS

        #region TEST MENU CONTROLS
        /// <summary>
        /// Creates every control at fixed pixel positions inside the given panel and keeps each one
        /// in a Form1 field. The handlers below dereference those fields, so this method must run
        /// before any of them can fire. The digit caps and minimums are local constants captured by
        /// the lambdas, so each box keeps its own limits.
        /// </summary>
        private void AddTestSettingsControls(Panel panel)
        {
            threadsLabel = new Label();
            threadsLabel.Text = "Threads";
            threadsLabel.Location = new Point(18, 10);
            threadsLabel.Size = new Size(65, 20);
            threadsLabel.ForeColor = Color.White;
            threadsLabel.Font = new Font("Calibri", 12F, FontStyle.Bold);

            panel.Controls.Add(threadsLabel);

            threadsTextBox = new CustomTextBox();
            threadsTextBox.Location = new Point(100, 10);
            threadsTextBox.Size = new Size(60, 40);
            threadsTextBox.BorderColor = Color.FromArgb(80, 70, 120);
            threadsTextBox.BorderSize = 3;
            threadsTextBox.BackgroundColor = Color.FromArgb(30, 30, 40);
            threadsTextBox.VerticalPadding = 10;
            const int maxThreadsDigits = 3; // Maximum allowed digits.
            // Threads use a minimum of 1, while max errors and max time use 0, because zero is a
            // meaningful setting for those two.
            const int minThreadsValue = 1;

            // The same two handlers serve all four boxes and only the captured constants differ,
            // so a box's limits are changed here, not in the handlers.
            threadsTextBox.KeyPress += (sender, e) =>
                OnlyNumbersAndLimit_KeyPress(sender, e, maxThreadsDigits, minThreadsValue);

            threadsTextBox.TextChanged += (sender, e) =>
                TextBox_TextChanged(sender, e, maxThreadsDigits);

            threadsTextBox.Font = new Font("Arial", 11, FontStyle.Bold);
            threadsTextBox.ForeColor = Color.White;
            threadsTextBox.TextAlign = HorizontalAlignment.Center;
            threadsTextBox.Enabled = true;
            panel.Controls.Add(threadsTextBox);


            maxTimeLabel = new Label();
            maxTimeLabel.Text = "Max Time";
            maxTimeLabel.Location = new Point(13, 92);
            maxTimeLabel.Size = new Size(83, 18);
            maxTimeLabel.ForeColor = Color.White;
            maxTimeLabel.Font = new Font("Calibri", 12F, FontStyle.Bold);

            panel.Controls.Add(maxTimeLabel);


            maxTimeTextBox = new CustomTextBox();
            maxTimeTextBox.Location = new Point(100, 98);
            maxTimeTextBox.Size = new Size(60, 40);
            maxTimeTextBox.BorderColor = Color.FromArgb(80, 70, 120);
            maxTimeTextBox.BorderSize = 3;
            maxTimeTextBox.BackgroundColor = Color.FromArgb(30, 30, 40);
            // Max time is in minutes and allows five digits, against three for threads and errors
            // and six for memory.
            const int maxTimeDigits = 5; // Maximum allowed digits.
            const int minTimeValue = 0;

            maxTimeTextBox.KeyPress += (sender, e) =>
                OnlyNumbersAndLimit_KeyPress(sender, e, maxTimeDigits, minTimeValue);

            maxTimeTextBox.TextChanged += (sender, e) =>
                TextBox_TextChanged(sender, e, maxTimeDigits);

            maxTimeTextBox.Font = new Font("Arial", 11, FontStyle.Bold);
            maxTimeTextBox.ForeColor = Color.White;
            maxTimeTextBox.TextAlign = HorizontalAlignment.Center;
            maxTimeTextBox.Enabled = true;
            panel.Controls.Add(maxTimeTextBox);

            // This label sits under the box label: maxTimeLabel spans y 92 to 110, so the two
            // overlap by 2 px. Controls added earlier sit higher in the z-order, so maxTimeLabel
            // draws on top there.
            minutesLabel = new Label();
            minutesLabel.Text = "minutes";
            minutesLabel.Location = new Point(23, 108);
            minutesLabel.Size = new Size(70, 17);
            minutesLabel.ForeColor = Color.White;
            minutesLabel.Font = new Font("Calibri", 10F, FontStyle.Regular);

            panel.Controls.Add(minutesLabel);


            maxerrorsLabel = new Label();
            maxerrorsLabel.Text = "Max Errors";
            maxerrorsLabel.Location = new Point(8, 65);
            maxerrorsLabel.Size = new Size(90, 20);
            maxerrorsLabel.ForeColor = Color.White;
            maxerrorsLabel.Font = new Font("Calibri", 12F, FontStyle.Bold);

            panel.Controls.Add(maxerrorsLabel);


            maxerrorsTextBox = new CustomTextBox();
            maxerrorsTextBox.Location = new Point(100, 65);
            maxerrorsTextBox.Size = new Size(60, 30);
            maxerrorsTextBox.BorderColor = Color.FromArgb(80, 70, 120);
            maxerrorsTextBox.BorderSize = 3;
            maxerrorsTextBox.BackgroundColor = Color.FromArgb(30, 30, 40);
            const int maxErrorsDigits = 3; // Maximum allowed digits.
            const int minErrorsValue = 0;

            maxerrorsTextBox.KeyPress += (sender, e) =>
                OnlyNumbersAndLimit_KeyPress(sender, e, maxErrorsDigits, minErrorsValue);

            maxerrorsTextBox.TextChanged += (sender, e) =>
                TextBox_TextChanged(sender, e, maxErrorsDigits);

            maxerrorsTextBox.Font = new Font("Arial", 11, FontStyle.Bold);
            maxerrorsTextBox.ForeColor = Color.White;
            maxerrorsTextBox.TextAlign = HorizontalAlignment.Center;
            maxerrorsTextBox.Enabled = true;
            panel.Controls.Add(maxerrorsTextBox);

            // Small toggle button that unlocks and relocks the max-time and max-errors boxes, and
            // shows ✏️ while they are locked.
            editButton = new Button();
            editButton.Text = "✏️";
            editButton.Size = new Size(15, 50);
            // Placed from maxerrorsTextBox's bounds: x = 100 + 60 + 3 = 163 and y = 65. For that
            // reason it has to come after that box's Location and Size are set.
            editButton.Location = new Point(maxerrorsTextBox.Right + 3, maxerrorsTextBox.Top);
            editButton.Font = new Font("Arial", 8F, FontStyle.Bold);
            editButton.BackColor = Color.FromArgb(132, 87, 216);
            editButton.ForeColor = Color.White;
            editButton.FlatStyle = FlatStyle.Flat;
            editButton.FlatAppearance.BorderSize = 0;
            // Starts hidden, and nothing in this method makes it visible.
            editButton.Visible = false;
            editButton.Click += editButton_Click;
            panel.Controls.Add(editButton);


            subthreadsCheckBox = new CheckBox();
            subthreadsCheckBox.Text = "Subthreads";
            subthreadsCheckBox.Location = new Point(200, 120);
            subthreadsCheckBox.Size = new Size(105, 20);
            subthreadsCheckBox.ForeColor = Color.White;
            subthreadsCheckBox.FlatStyle = FlatStyle.Flat;
            subthreadsCheckBox.Font = new Font("Calibri", 12F, FontStyle.Bold);


            freeMemoryLabel = new Label();
            freeMemoryLabel.Text = "Free:";
            freeMemoryLabel.Location = new Point(180, 98);
            freeMemoryLabel.Size = new Size(40, 20);
            freeMemoryLabel.ForeColor = Color.White;
            freeMemoryLabel.Font = new Font("Calibri", 10F, FontStyle.Regular);

            panel.Controls.Add(freeMemoryLabel);

            freeMemoryOutput = new Label();
            freeMemoryOutput.Location = new Point(220, 98);
            freeMemoryOutput.Size = new Size(100, 20);
            freeMemoryOutput.ForeColor = Color.White;
            freeMemoryOutput.Font = new Font("Calibri", 10F, FontStyle.Regular);

            panel.Controls.Add(freeMemoryOutput);

            // Start updating memory information
            memoryUpdateTimer.Start();

            memoryLabel = new Label();
            memoryLabel.Text = "Memory";
            memoryLabel.Location = new Point(17, 32);
            memoryLabel.Size = new Size(70, 20);
            memoryLabel.ForeColor = Color.White;
            memoryLabel.Font = new Font("Calibri", 12F, FontStyle.Bold);

            panel.Controls.Add(memoryLabel);

            // Create the custom TextBox for the memory size input.
            memoryTextBox = new CustomTextBox();
            memoryTextBox.Location = new Point(100, 38);
            memoryTextBox.Size = new Size(60, 30);
            memoryTextBox.BorderColor = Color.FromArgb(80, 70, 120);
            memoryTextBox.BorderSize = 3;
            memoryTextBox.BackgroundColor = Color.FromArgb(30, 30, 40);
            // Six digits because this box holds the memory amount in MB, the widest value of the
            // four boxes.
            const int maxMemoryDigits = 6;
            const int minMemoryValue = 1;

            memoryTextBox.KeyPress += (sender, e) =>
                OnlyNumbersAndLimit_KeyPress(sender, e, maxMemoryDigits, minMemoryValue);

            memoryTextBox.TextChanged += (sender, e) =>
                TextBox_TextChanged(sender, e, maxMemoryDigits);
            memoryTextBox.Font = new Font("Arial", 11, FontStyle.Bold);
            memoryTextBox.ForeColor = Color.White;
            memoryTextBox.TextAlign = HorizontalAlignment.Center;
            memoryTextBox.Enabled = true;
            panel.Controls.Add(memoryTextBox);

            // Create the "MB" label.
            mbLabel = new Label();
            mbLabel.Text = "MB";
            // Overlaps memoryLabel (y 32 to 52) by 2 px at its top. memoryLabel was
            // added first, so it stays on top.
            mbLabel.Location = new Point(38, 50);
            mbLabel.Size = new Size(30, 20);
            mbLabel.ForeColor = Color.White;
            mbLabel.Font = new Font("Calibri", 9F, FontStyle.Regular);

            panel.Controls.Add(mbLabel);


            errorsLabel = new Label();
            errorsLabel.Text = "Errors:";
            errorsLabel.Location = new Point(10, 180);
            errorsLabel.Size = new Size(69, 20);
            errorsLabel.ForeColor = Color.White;
            errorsLabel.Font = new Font("Calibri", 14F, FontStyle.Bold);

            panel.Controls.Add(errorsLabel);


            errorsOutput = new Label();
            errorsOutput.Location = new Point(81, 180);
            errorsOutput.Size = new Size(60, 20);
            errorsOutput.BorderStyle = BorderStyle.None;
            errorsOutput.ForeColor = Color.White;
            errorsOutput.Font = new Font("Calibri", 14F, FontStyle.Bold);
            errorsOutput.BackColor = Color.FromArgb(32, 34, 43);

            panel.Controls.Add(errorsOutput);

            currentConfigLabel = new Label();
            currentConfigLabel.Text = "Config: ";
            currentConfigLabel.Location = new Point(11, 207);
            currentConfigLabel.Size = new Size(350, 20);
            currentConfigLabel.ForeColor = Color.LightGray;
            currentConfigLabel.Font = new Font("Calibri", 10F, FontStyle.Bold);

            panel.Controls.Add(currentConfigLabel);

            elapsedLabel = new Label();
            elapsedLabel.Text = "Time:";
            elapsedLabel.Location = new Point(10, 130);
            elapsedLabel.Size = new Size(57, 25);
            elapsedLabel.ForeColor = Color.White;
            elapsedLabel.Font = new Font("Calibri", 14F, FontStyle.Bold);
            panel.Controls.Add(elapsedLabel);

            elapsedOutput = new Label();
            elapsedOutput.Location = new Point(68, 130);
            elapsedOutput.Size = new Size(130, 20);
            elapsedOutput.BorderStyle = BorderStyle.None;
            elapsedOutput.ForeColor = Color.White;
            elapsedOutput.Font = new Font("Calibri", 14F, FontStyle.Bold);
            panel.Controls.Add(elapsedOutput);

            currentCycleLabel = new Label();
            currentCycleLabel.Text = "Cycle:";
            currentCycleLabel.Location = new Point(10, 155);
            currentCycleLabel.Size = new Size(60, 25);
            currentCycleLabel.ForeColor = Color.White;
            currentCycleLabel.Font = new Font("Calibri", 14F, FontStyle.Bold);

            panel.Controls.Add(currentCycleLabel);

            currentCycleOutput = new Label();
            currentCycleOutput.Location = new Point(68, 155);
            currentCycleOutput.Size = new Size(60, 25);
            currentCycleOutput.BorderStyle = BorderStyle.None;
            currentCycleOutput.ForeColor = Color.White;
            currentCycleOutput.Font = new Font("Calibri", 14F, FontStyle.Bold);

            panel.Controls.Add(currentCycleOutput);

            currentCycleProgressBar = new CustomProgressBar();
            currentCycleProgressBar.Location = new Point(125, 160);
            // Height is 25 - 10 = 15 px. Because it reads currentCycleOutput.Height, this line
            // must follow that label's Size.
            currentCycleProgressBar.Size = new Size(80, currentCycleOutput.Height - 10); // Reducing height of progress bar (smaller bar)
            currentCycleProgressBar.Minimum = 0;
            currentCycleProgressBar.Maximum = 100; // 100% for progress
            currentCycleProgressBar.Visible = false; // Hidden initially
            panel.Controls.Add(currentCycleProgressBar);


            bandwidthOutput = new Label();
            bandwidthOutput.Location = new Point(255, 240);
            bandwidthOutput.Size = new Size(150, 25);
            bandwidthOutput.BorderStyle = BorderStyle.None;
            bandwidthOutput.ForeColor = Color.White;
            bandwidthOutput.Font = new Font("Calibri", 12F, FontStyle.Bold);

            startTestButton = new RoundButton();
            startTestButton.FlatStyle = FlatStyle.Flat;
            startTestButton.FlatAppearance.BorderSize = 1;
            startTestButton.FlatAppearance.BorderColor = Color.FromArgb(132, 87, 216);
            startTestButton.Location = new Point(60, 235);
            startTestButton.Size = new Size(100, 35);
            startTestButton.Text = "Start";
            startTestButton.BorderRadius = 10;
            startTestButton.DefaultBackColor = Color.FromArgb(132, 87, 216);
            startTestButton.MouseDownBackColor = Color.FromArgb(153, 117, 218);
            startTestButton.DisabledBackColor = Color.FromArgb(109, 102, 122);
            startTestButton.HoverBackColor = Color.FromArgb(141, 99, 220);
            startTestButton.Font = new Font("Calibri", 14F, FontStyle.Bold);
            startTestButton.ForeColor = Color.White;
            // Stop starts disabled (see below), so Start is the only action available before a
            // test runs.
            startTestButton.Click += startTestButton_Click;

            panel.Controls.Add(startTestButton);

            stopTestButton = new RoundButton();
            stopTestButton.FlatStyle = FlatStyle.Flat;
            stopTestButton.FlatAppearance.BorderSize = 1;
            stopTestButton.FlatAppearance.BorderColor = Color.FromArgb(132, 87, 216);
            stopTestButton.Location = new Point(180, 235); // After Start button.
            stopTestButton.Size = new Size(100, 35);
            stopTestButton.Text = "Stop";
            stopTestButton.BorderRadius = 10;
            stopTestButton.DefaultBackColor = Color.FromArgb(132, 87, 216);
            stopTestButton.MouseDownBackColor = Color.FromArgb(153, 117, 218);
            stopTestButton.DisabledBackColor = Color.FromArgb(109, 102, 122);
            stopTestButton.Font = new Font("Calibri", 14F, FontStyle.Bold);
            stopTestButton.ForeColor = Color.White;
            stopTestButton.Enabled = false; // Disabled Stop button initially.
            stopTestButton.HoverBackColor = Color.FromArgb(141, 99, 220);
            stopTestButton.Click += stopTestButton_Click;
            panel.Controls.Add(stopTestButton);


            blockLabel = new Label();
            blockLabel.Text = "Block:";
            blockLabel.Location = new Point(180, 65);
            blockLabel.Size = new Size(50, 20);
            blockLabel.ForeColor = Color.White;
            blockLabel.Font = new Font("Calibri", 10F, FontStyle.Regular);

            panel.Controls.Add(blockLabel);

            blockOutput = new Label();
            blockOutput.Location = new Point(230, 65);
            blockOutput.Size = new Size(100, 20);
            blockOutput.ForeColor = Color.White;
            blockOutput.Font = new Font("Calibri", 10F, FontStyle.Regular);
            blockOutput.Text = "";
            panel.Controls.Add(blockOutput);


            autoButton = new Button();
            autoButton.Text = "Auto";
            autoButton.Size = new Size(70, 25);
            autoButton.Font = new Font("Arial", 11, FontStyle.Bold);
            autoButton.BackColor = Color.FromArgb(132, 87, 216);
            autoButton.ForeColor = Color.White;
            autoButton.FlatStyle = FlatStyle.Flat;
            autoButton.FlatAppearance.BorderSize = 0;
            // X is measured from the panel's current width. With a 400 px panel, for example, x =
            // 400 - 70 - 89 = 241. The right anchor then keeps that 89 px gap when the panel
            // resizes.
            autoButton.Location = new Point(panel.Width - autoButton.Width - 89, 22);
            autoButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            autoButton.Click += AutoButton_Click;
            // Any code that toggles Enabled gets the matching colours through
            // AutoButton_EnabledChanged.
            autoButton.EnabledChanged += AutoButton_EnabledChanged;
            panel.Controls.Add(autoButton);

            // These handlers are subscribed last, so on each change TextBox_TextChanged runs
            // before CalculateMemory, since .NET events invoke handlers in the order they were
            // added. An Auto click writes both boxes and so triggers CalculateMemory twice.
            threadsTextBox.TextChanged += (s, e) => CalculateMemory();
            memoryTextBox.TextChanged += (s, e) => CalculateMemory();
        }

        /// <summary>
        /// The limits reach the fields only on the locking click. The unlocking click reads
        /// nothing, so typed values take effect only after the user presses the button again.
        /// </summary>
        private void editButton_Click(object sender, EventArgs e)
        {
            if (maxTimeTextBox.Enabled)
            {
                // If the box is empty or not a number, maxTimeMinutes keeps its previous value, and the
                // box is still locked below.
                if (int.TryParse(maxTimeTextBox.Text, out int newMaxTime))
                {
                    maxTimeMinutes = newMaxTime;
                }
                if (int.TryParse(maxerrorsTextBox.Text, out int newMaxErrors))
                {
                    // All three fields take the typed value first. The zero case below then
                    // overrides only the two working fields.
                    maxErrorsAllowedInternal = newMaxErrors;
                    MaxErrorsAllowedPipe = newMaxErrors;
                    originalMaxErrorsAllowed = newMaxErrors;
                    // A zero stores 999999 in MaxErrorsAllowedPipe and 999 in
                    // maxErrorsAllowedInternal, while originalMaxErrorsAllowed keeps the 0 the
                    // user entered.
                    if (newMaxErrors == 0)
                    {
                        MaxErrorsAllowedPipe = 999999;
                        maxErrorsAllowedInternal = 999;
                    }
                }
                // Both boxes lock whether or not parsing succeeded, so an invalid entry is dropped
                // silently.
                maxTimeTextBox.Enabled = false;
                maxerrorsTextBox.Enabled = false;

                editButton.Text = "✏️";

            }
            else
            {
                // The boxes are unlocked and the button shows ✔️, which marks the next click as
                // the one that commits.
                maxTimeTextBox.Enabled = true;
                maxerrorsTextBox.Enabled = true;
                editButton.Text = "✔️";
            }
        }
        #endregion

        #region DETERMINE MEM & THREADS
        /// <summary>
        /// Derives a memory amount and thread count from free memory and writes them into the
        /// boxes. The steps are: reserve some memory for the system, use the rest, then drop
        /// threads until each gets at least 50. With free = 8000, the reserve is about 495 and the
        /// memory box gets 7505. With 16 threads that is 469 per thread, so all 16 stay.
        /// </summary>
        private void AutoButton_Click(object sender, EventArgs e)
        {
            var freeMemory = MemoryHelper.GetFreeMemory();
            // If free memory is unavailable, 1 is used. The reserve then exceeds it, so usable
            // becomes 1 and the thread loop cuts the count down to 1.
            double free = freeMemory.HasValue ? Convert.ToDouble(freeMemory.Value) : 1;

            // The reserve grows more slowly than free memory (exponent below 1). For free = 8000,
            // 1.4677 × 8000^0.6478 ≈ 1.4677 × 337.6 ≈ 495.5.
            double targetMemoryToUse = 1.4677 * Math.Pow(free, 0.6478);
            int minimumMemoryUnused = 200;
            // The reserve is never less than 200. For free = 1000 the formula gives about 129, so
            // 200 is reserved and usable is 800.
            int memoryUnused = (int)Math.Max(minimumMemoryUnused, targetMemoryToUse);
            int usableMemory = (int)(free - memoryUnused);
            // If the reserve would leave under 50, all free memory is used instead. For free =
            // 240, usable would be 240 - 200 = 40, so it becomes 240.
            if (usableMemory < 50) usableMemory = (int)free;

            int totalThreads = GetTotalProcessorThreads();

            // Integer division per thread must reach 50, but the count never goes below 1. With
            // 240 and 16 threads, 240/16 = 15 fails, and so do 12 through 5 (240/5 = 48). It stops
            // at 4, since 240/4 = 60.
            while (totalThreads > 1 && (usableMemory / totalThreads) < 50)
            {
                totalThreads--;
            }

            // Setting Text fires both boxes' TextChanged handlers, which include CalculateMemory.
            memoryTextBox.Text = usableMemory.ToString();
            threadsTextBox.Text = totalThreads.ToString();

            // Empty limit boxes get "0", so a later int.TryParse on them yields 0 instead of
            // failing.
            if (string.IsNullOrWhiteSpace(maxerrorsTextBox.Text))
                maxerrorsTextBox.Text = "0";
            if (string.IsNullOrWhiteSpace(maxTimeTextBox.Text))
                maxTimeTextBox.Text = "0";
        }

        /// <summary>
        /// Adds the active processor count of every processor group, so machines with more than one
        /// group report all their logical processors. If there are no groups, the result is 0.
        /// </summary>
        private static int GetTotalProcessorThreads()
        {
            int total = 0;
            ushort groupCount = GetMaximumProcessorGroupCount();
            for (ushort group = 0; group < groupCount; group++)
            {
                total += (int)GetActiveProcessorCount(group);
            }
            return total;
        }
        #endregion

        /// <summary>
        /// Purple with white text when enabled, grey when disabled. The enabled colours match the
        /// ones the button gets when it is created.
        /// </summary>
        private void AutoButton_EnabledChanged(object sender, EventArgs e)
        {
            if (autoButton.Enabled)
            {
                autoButton.BackColor = Color.FromArgb(132, 87, 216);
                autoButton.ForeColor = Color.White;
            }
            else
            {
                autoButton.BackColor = Color.Gray;
                autoButton.ForeColor = Color.DarkGray;
            }
        }

        #endregion
    }
}
