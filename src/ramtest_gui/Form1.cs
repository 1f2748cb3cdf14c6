/*
 * Collects CPU, motherboard, memory, GPU and OS details, shows them in the form's text boxes, and
 * turns part of them into a lowercase hex SHA-384 string kept in hwHash. It then reads the
 * encrypted license.bin in baseDirectory and loads settings from it or from defaultSettings. The
 * file is rewritten through GenerateJson when it can't be read, lacks a required field, fails
 * IsValidHwInfo, holds a different HwHash, or when isNewUuidGenerated is set. Whenever a rewrite
 * was attempted and the file exists, it is passed to SendEncryptedJsonAsync.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace ramtest_gui
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Runs the whole sequence once. Exceptions not handled by the inner handlers are rethrown
        /// to the awaiting caller.
        /// </summary>
        private async Task RetrieveSystemInfo()
        {
            try
            {
                // 获取系统信息
                StringBuilder hashStrBuilder = new StringBuilder();
                // 版本信息字符串
                string guiString = $"GUI Version: {CleanString(guiVersion)}";
                string cliString = $"CLI Version: {CleanString(cliVersion)}";
                string licenseString = $"License Level: {CleanString(licenseLevel)}";

                // 获取基本硬件信息
                GetCPUInfo();
                // The display and hash steps below read the hardware fields only after these calls
                // have run.
                GetSocketsCount();
                GetMotherboardInfo();
                GetMemoryInfo();
                GetStorageDevices();
                GetVideoAdapters();
                GetWindowsVersionInfo();

                cpuTextBox.Clear();
                cpuTextBox.Text = cpuModel;
                cpuTextBox.AppendText(Environment.NewLine);

                motherboardTextBox.Clear();
                motherboardTextBox.Text = motherboardManufacturer + " " + motherboardModel + " (" + biosVersion + ")";
                motherboardTextBox.AppendText(Environment.NewLine);

                ramTextBox.Clear();
                ramTextBox.AppendText(string.Join(Environment.NewLine, ramModules));
                ramTextBox.AppendText(Environment.NewLine);

                string concatenatedStr = string.Join(Environment.NewLine, gpus);
                gpuTextBox.Clear();
                gpuTextBox.Text = concatenatedStr;
                gpuTextBox.AppendText(Environment.NewLine);

                osTextBox.Clear();
                osTextBox.Text = osInfo;
                osTextBox.AppendText(Environment.NewLine);

                // 先关闭 lhm相关的组件，防止阻塞hash计算
                CloseDll();
                // Only the CPU model, the motherboard maker and model, ramModulesString and the
                // GPU list go into the hash, so BIOS, OS or storage changes leave hwHash
                // unchanged.
                hashStrBuilder.Append("CPU: " + cpuModel + " ");
                hashStrBuilder.Append("Motherboard: " + motherboardManufacturer + " " + motherboardModel + " ");
                hashStrBuilder.Append(ramModulesString + " ");
                hashStrBuilder.Append("GPU: " + concatenatedStr);

                // cpuAndMotherboard takes the CPU model, motherboard maker and motherboard model
                // joined by "+", with no RAM or GPU part.
                cpuAndMotherboard = cpuModel + "+" + motherboardManufacturer + "+" + motherboardModel;
                // Hash主板CPU内存显卡信息
                string informationToHash = CleanString(hashStrBuilder.ToString());
                UTF8Encoding encoding = new UTF8Encoding();
                byte[] shaArray;
                using (var sha = SHA384.Create())
                {
                    shaArray = sha.ComputeHash(encoding.GetBytes(informationToHash));
                }
                StringBuilder stringBuilder = new StringBuilder();
                // Each byte becomes two lowercase hex digits, so the 48-byte SHA-384 digest gives
                // a 96-character string; for example, byte 0x0A becomes "0a".
                for (int i = 0; i < shaArray.Length; i++)
                {
                    stringBuilder.Append(shaArray[i].ToString("x2"));
                }
                hwHash = stringBuilder.ToString();

                string licenseFilePath = Path.Combine(baseDirectory, "license.bin");
                bool json_has_saved = false;
                // storedJsonValid stays true only when the file decrypts to non-empty JSON with all
                // six fields and IsValidHwInfo accepts HW. Every other path clears it, which
                // forces a rewrite.
                bool storedJsonValid = true;
                string jsonString;
                // settingsTmp is what gets written back. It stays defaultSettings unless SETTINGS
                // is read from the file.
                string settingsTmp = defaultSettings;
                // 读取现有的json，从中将对应的结果提取出来
                try
                {
                    // A missing file, an unreadable file or a failed decryption all end in the
                    // catch, with jsonString set to null.
                    jsonString = FileEncryptor.DecryptString(File.ReadAllText(licenseFilePath));
                }
                catch (Exception)
                {
                    jsonString = null;
                    storedJsonValid = false;
                }

                if (string.IsNullOrEmpty(jsonString))
                {
                    // 文件中没有识别出任何内容
                    storedJsonValid = false;
                    // Only this branch loads the defaults. The missing-field and invalid-HW
                    // branches below call LoadSettings not at all.
                    json_has_saved = true;

                    // 解析默认配置
                    LoadSettings(defaultSettings);
                }
                else
                {
                    // 解析Json的变量
                    try
                    {
                        dynamic jsonObject = JsonConvert.DeserializeObject(jsonString);

                        if (jsonObject.SoftID == null || jsonObject.HwHash == null || jsonObject.License == null || jsonObject.Version == null || jsonObject.HW == null || jsonObject.SETTINGS == null)
                        {
                            // 缺少必要字段，需要重新生成并保存
                            storedJsonValid = false;
                            json_has_saved = true;
                        }
                        else
                        {
                            // 检查Hash信息
                            string hwInfo = jsonObject.HW.ToString();
                            if (!IsValidHwInfo(hwInfo))
                            {
                                storedJsonValid = false;
                                json_has_saved = true;
                            }
                            else
                            {
                                // 如果能读取到相关的内容
                                try
                                {
                                    // If the string conversion throws, settingsTmp keeps the
                                    // defaults. If only LoadSettings throws, the file's SETTINGS
                                    // is still written back even though the defaults are loaded.
                                    string jsonSettings = jsonObject.SETTINGS;
                                    settingsTmp = jsonSettings;
                                    LoadSettings(jsonSettings);
                                }
                                catch (Exception)
                                {
                                    LoadSettings(defaultSettings);
                                }
                            }
                        }
                    }
                    catch (JsonReaderException)
                    {
                        storedJsonValid = false;
                    }
                    catch(Exception)
                    {
                        storedJsonValid = false;
                    }
                }

                if (!storedJsonValid)
                {
                    // 修改json存储文件
                    try
                    {
                        // The flag is set before the write, and the write's failure is swallowed.
                        // The upload check below therefore also requires the file to exist.
                        json_has_saved = true;
                        FileEncryptor.EncryptStringToFile(GenerateJson(settingsTmp), licenseFilePath);
                    }
                    catch (Exception)
                    {
                        // 防止没有权限创建license.bin文件
                    }
                }
                else
                {
                    // 存储的硬件哈希值是否与当前一致
                    try
                    {
                        // Compares the stored HwHash with the fresh hwHash. On a mismatch the file
                        // is rewritten with the stored settings, so they carry over to the new
                        // hardware hash.
                        dynamic storedJson = JsonConvert.DeserializeObject(jsonString);
                        string storedHwHash = storedJson.HwHash;

                        if (storedHwHash != hwHash)
                        {
                            json_has_saved = true;
                            FileEncryptor.EncryptStringToFile(GenerateJson(settingsTmp), licenseFilePath);

                        }
                        else if (isNewUuidGenerated)
                        {
                            //如果是新生成的则存储
                            json_has_saved = true;
                            // When the hashes match, the file is rewritten only if
                            // isNewUuidGenerated is set. Otherwise nothing is written or uploaded.
                            FileEncryptor.EncryptStringToFile(GenerateJson(settingsTmp), licenseFilePath);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // 需要更新设置时，上传加密的Json
                if (json_has_saved && File.Exists(licenseFilePath))
                {
                    // Upload happens only after a write path set json_has_saved. Awaiting it means
                    // upload errors reach the outer catch and are rethrown.
                    await SendEncryptedJsonAsync(licenseFilePath);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
