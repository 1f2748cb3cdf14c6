/*
 * What license.bin holds and how it is kept: the install's SoftID from the registry, the settings
 * JSON (defaults, the values in force, and loading them into the fields), the JSON that
 * GenerateJson writes and IsValidHwInfo checks, and the upload of the encrypted file.
 */
using System;
using System.Linq;
using System.Media;
using System.Net.Http;
using System.Text;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ramtest_gui
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// The settings with their defaults, in the JSON form that license.bin keeps as SETTINGS.
        /// </summary>
        private const string defaultSettings = "{\"TestResultPopupEnabled\":true,\"ErrorSoundEnabled\":true,\"MemoryReallocationEnabled\":false,\"WheaDetectEnabled\":true,\"LargePagesEnabled\":false,\"SelectedSound\":\"beep\"}";

        /// <summary>
        /// The keys GenerateJson writes into HW; IsValidHwInfo requires all of them.
        /// </summary>
        private static readonly string[] hwInfoKeys = { "CPU", "Sockets", "Motherboard", "BIOS", "RAM", "GPU", "Storage", "OS" };

        /// <summary>
        /// The install's GUID, kept in the registry.
        /// </summary>
        internal string softID;
        internal bool isNewUuidGenerated;
        internal string hwHash = "";
        internal SystemSound errorSound;

        /// <summary>
        /// The settings JSON of the values now in force.
        /// </summary>
        private string newSettings => JsonConvert.SerializeObject(new
        {
            TestResultPopupEnabled = testResultPopupEnabled,
            ErrorSoundEnabled,
            MemoryReallocationEnabled,
            WheaDetectEnabled,
            LargePagesEnabled,
            SelectedSound
        });

        /// <summary>
        /// Where license.bin is sent: RAMTEST_UPLOAD_URL, else the maker's server.
        /// </summary>
        private static string UploadUrl => Environment.GetEnvironmentVariable("RAMTEST_UPLOAD_URL") ?? "https://aldebex.example/ram-test-pro/upload";

        /// <summary>
        /// Reads SoftID from HKEY_CURRENT_USER\Software\RAM Test Pro; when it is missing, writes a
        /// new GUID there and sets isNewUuidGenerated.
        /// </summary>
        private string LoadSoftID()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\RAM Test Pro"))
            {
                string id = key.GetValue("SoftID") as string;
                if (string.IsNullOrEmpty(id))
                {
                    id = Guid.NewGuid().ToString();
                    key.SetValue("SoftID", id);
                    isNewUuidGenerated = true;
                }
                return id;
            }
        }

        /// <summary>
        /// Sets the settings fields and their 0/1 mirrors from a settings JSON, then loads the
        /// chosen sound. A missing or mistyped value throws.
        /// </summary>
        private void LoadSettings(string json)
        {
            JObject settings = JObject.Parse(json);
            testResultPopupEnabled = (bool)settings["TestResultPopupEnabled"];
            ErrorSoundEnabled = (bool)settings["ErrorSoundEnabled"];
            MemoryReallocationEnabled = (bool)settings["MemoryReallocationEnabled"];
            WheaDetectEnabled = (bool)settings["WheaDetectEnabled"];
            LargePagesEnabled = (bool)settings["LargePagesEnabled"];
            SelectedSound = (string)settings["SelectedSound"];

            WheaDetectEnNum = WheaDetectEnabled ? 1 : 0;
            MemoryReallocationNum = MemoryReallocationEnabled ? 1 : 0;
            SoundErrorNum = ErrorSoundEnabled ? 1 : 0;
            SoundErrorChoiseNum = SelectedSound == "beep" ? 0 : 1;
            LoadSelectedSound();
        }

        /// <summary>
        /// Takes the system sound for SelectedSound: "beep" gives Beep, anything else Exclamation,
        /// as the settings dialog maps it.
        /// </summary>
        private void LoadSelectedSound()
        {
            errorSound = SelectedSound == "beep" ? SystemSounds.Beep : SystemSounds.Exclamation;
        }

        /// <summary>
        /// The JSON object license.bin holds: {SoftID, HwHash, License, Version, HW, SETTINGS},
        /// with the collected hardware in HW and the settings JSON as a string in SETTINGS.
        /// </summary>
        private string GenerateJson(string settings)
        {
            JObject hardware = new JObject
            {
                ["CPU"] = cpuModel,
                ["Sockets"] = SocketsCount,
                ["Motherboard"] = motherboardManufacturer + " " + motherboardModel,
                ["BIOS"] = biosVersion,
                ["RAM"] = new JArray(ramModules),
                ["GPU"] = new JArray(gpus),
                ["Storage"] = new JArray(storageDevices),
                ["OS"] = osInfo
            };
            JObject json = new JObject
            {
                ["SoftID"] = softID,
                ["HwHash"] = hwHash,
                ["License"] = licenseLevel,
                ["Version"] = guiVersion,
                ["HW"] = hardware,
                ["SETTINGS"] = settings
            };
            return json.ToString(Formatting.None);
        }

        /// <summary>
        /// True when hw is a JSON object with every key that GenerateJson writes into HW.
        /// </summary>
        private bool IsValidHwInfo(string hw)
        {
            try
            {
                JObject hardware = JObject.Parse(hw);
                return hwInfoKeys.All(key => hardware.ContainsKey(key));
            }
            catch (JsonReaderException)
            {
                return false;
            }
        }

        /// <summary>
        /// POSTs the file's text to the upload address; a non-success answer throws.
        /// </summary>
        private async Task SendEncryptedJsonAsync(string filePath)
        {
            using (StringContent content = new StringContent(File.ReadAllText(filePath), Encoding.UTF8, "text/plain"))
            using (HttpResponseMessage response = await client.PostAsync(UploadUrl, content))
            {
                response.EnsureSuccessStatusCode();
            }
        }
    }
}
