using System;
using System.Windows.Forms;
using Xunit;

namespace ramtest_gui.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void WindowOpensWithHeaderAndPanels()
        {
            Ui.Run(() =>
            {
                Ui.ResetProgramFolder();
                Form1 form = Ui.ShowMainWindow();
                Assert.Equal("RAM Test Pro", form.Text);
                Ui.WaitFor(() => form.cpuTextBox.Text.Length > 0, what: "hardware boxes", form: form);
            });
        }
    }
}
