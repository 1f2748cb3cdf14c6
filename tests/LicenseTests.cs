/*
 * license.bin: each branch of RetrieveSystemInfo that reads, rewrites and sends it, the settings
 * it carries over a restart, and a failed upload.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ramtest_gui.Tests
{
    public class LicenseTests
    {
        private static string LicensePath => Path.Combine(Ui.BaseDirectory, "license.bin");

        /// <summary>
        /// FileEncryptor is a private type nested in Form1, so it is reached by reflection. Its
        /// EncryptString and DecryptString take one string and are static, hence the null target.
        /// </summary>
        private static MethodInfo Encryptor(string name) =>
            typeof(Form1).GetNestedType("FileEncryptor", BindingFlags.NonPublic).GetMethod(name, new[] { typeof(string) });

        /// <summary>
        /// The file holds encrypted text, and decrypting it gives the license JSON.
        /// </summary>
        private static JObject ReadLicense() => JObject.Parse((string)Encryptor("DecryptString").Invoke(null, new object[] { File.ReadAllText(LicensePath) }));

        private static void WriteLicense(string json) => File.WriteAllText(LicensePath, (string)Encryptor("EncryptString").Invoke(null, new object[] { json }));

        /// <summary>
        /// Starts the program's system-info step once and returns what it uploaded.
        /// </summary>
        private static string[] StartOnce(out Form1 form)
        {
            // The upload queue is emptied first, so the returned array holds only what this start
            // sent.
            while (UploadListener.Bodies.TryDequeue(out _)) { }
            form = Ui.NewMainWindow();
            Ui.RetrieveSystemInfo(form);
            return UploadListener.Bodies.ToArray();
        }

        [Fact]
        public void LicenseIsWrittenSentAndKeptAcrossStartsAndHardwareChanges()
        {
            Ui.Run(() =>
            {
                Ui.ResetProgramFolder();
                // Deleting the key (no error if it is absent) forces a new SoftID, which is then
                // read back from the registry.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\RAM Test Pro", false);

                // First start: a new SoftID, license.bin with the defaults, and the same file sent.
                string[] sent = StartOnce(out Form1 form);
                JObject license = ReadLicense();
                // The order of the properties is checked as well as their names.
                Assert.Equal(new[] { "SoftID", "HwHash", "License", "Version", "HW", "SETTINGS" }, license.Properties().Select(p => p.Name));
                Assert.Equal(Registry.CurrentUser.OpenSubKey(@"Software\RAM Test Pro").GetValue("SoftID"), (string)license["SoftID"]);
                Assert.Equal(form.hwHash, (string)license["HwHash"]);
                Assert.Equal("Free", (string)license["License"]);
                // SETTINGS is stored as a JSON string inside the JSON, so it is parsed a second
                // time.
                Assert.Equal(JTokenType.String, license["SETTINGS"].Type);
                Assert.True((bool)JObject.Parse((string)license["SETTINGS"])["TestResultPopupEnabled"]);
                // The uploaded body is the encrypted file text, sent exactly once.
                Assert.Equal(new[] { File.ReadAllText(LicensePath) }, sent);

                // Second start on the same hardware: nothing written or sent.
                string before = File.ReadAllText(LicensePath);
                Assert.Empty(StartOnce(out _));
                Assert.Equal(before, File.ReadAllText(LicensePath));

                // Other hardware: rewritten with the new hash, keeping the stored settings, and sent.
                license["SETTINGS"] = "{\"TestResultPopupEnabled\":false,\"ErrorSoundEnabled\":false,\"MemoryReallocationEnabled\":true,\"WheaDetectEnabled\":false,\"LargePagesEnabled\":true,\"SelectedSound\":\"exclamation\"}";
                WriteLicense(license.ToString());
                try
                {
                    // A different machine gives a different hash, and that triggers the rewrite.
                    HardwareTests.UseMachine("Other CPU", new string[0]);
                    sent = StartOnce(out form);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("LHM_STUB_HARDWARE", null);
                }
                JObject rewritten = ReadLicense();
                Assert.Equal(form.hwHash, (string)rewritten["HwHash"]);
                Assert.NotEqual((string)license["HwHash"], form.hwHash);
                Assert.Equal((string)license["SETTINGS"], (string)rewritten["SETTINGS"]);
                Assert.Equal(new[] { File.ReadAllText(LicensePath) }, sent);
                // The settings kept in the file are applied on start: large pages on, reallocation
                // 1, sound index 1 for "exclamation".
                Assert.True(form.LargePagesEnabled);
                Assert.Equal(1, form.MemoryReallocationNum);
                Assert.Equal(1, form.SoundErrorChoiseNum);
            });
        }

        [Fact]
        public void LicenseWithoutHwOrHoldingGarbageIsRewrittenWithTheDefaults()
        {
            Ui.Run(() =>
            {
                Ui.ResetProgramFolder();
                StartOnce(out Form1 form);
                JObject license = ReadLicense();
                string defaults = (string)license["SETTINGS"];

                // With HW removed the stored SETTINGS are not kept: the file is rewritten with the
                // defaults and sent once, and HW is back.
                license.Remove("HW");
                license["SETTINGS"] = "{\"TestResultPopupEnabled\":false}";
                WriteLicense(license.ToString());
                Assert.Single(StartOnce(out _));
                Assert.Equal(defaults, (string)ReadLicense()["SETTINGS"]);
                Assert.NotNull(ReadLicense()["HW"]);

                // A file that cannot be decrypted is also replaced by a default license and sent,
                // and the popup setting is on again.
                File.WriteAllText(LicensePath, "not a license");
                Assert.Single(StartOnce(out form));
                Assert.Equal(defaults, (string)ReadLicense()["SETTINGS"]);
                Assert.True(form.testResultPopupEnabled);
            });
        }

        [Fact]
        public void SettingsSavedInTheDialogAreInForceAfterARestart()
        {
            Ui.Run(() =>
            {
                Ui.ResetProgramFolder();
                Form1 form = Ui.ShowMainWindow();
                // The test waits for startup to write license.bin before opening the dialog, so
                // the saved settings are the last write before the restart.
                Ui.WaitFor(() => File.Exists(LicensePath), what: "license.bin", form: form);
                DialogTests.ChangeSettings(form, "saveButton");
                form.Close();

                // A second window on the same folder acts as the restart and must pick up the
                // saved settings.
                StartOnce(out Form1 restarted);
                Assert.True(restarted.LargePagesEnabled);
                Assert.Equal("exclamation", restarted.SelectedSound);
                Assert.Equal(1, restarted.SoundErrorChoiseNum);
            });
        }

        [Fact]
        public void FailedUploadIsReportedAndTheProgramGoesOn()
        {
            Ui.Run(() =>
            {
                Ui.ResetProgramFolder();
                // Uploads go to RAMTEST_UPLOAD_URL; here it is pointed at a local port so that the
                // upload fails, as the assertions expect.
                Environment.SetEnvironmentVariable("RAMTEST_UPLOAD_URL", "http://127.0.0.1:9/");
                Form1 form = new Form1();
                form.Show();
                // The failure shows in the status box, yet license.bin is still written and Start
                // stays enabled.
                Ui.WaitFor(() => form.statusTextBox.Text.Length > 0, what: "the upload to fail");
                Assert.Contains("upload failed", form.statusTextBox.Text);
                Assert.True(File.Exists(LicensePath));
                Assert.True(form.startTestButton.Enabled);
            });
        }
    }
}
