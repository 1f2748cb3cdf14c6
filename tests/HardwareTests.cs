/*
 * The hardware panel: what RetrieveSystemInfo shows from the machine description that the
 * hardware stand-in reads, and how the hardware hash follows it.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ramtest_gui.Tests
{
    public class HardwareTests
    {
        /// <summary>
        /// Writes a machine description and points the hardware stand-in at it.
        /// </summary>
        internal static void UseMachine(string cpu, string[] gpus, params JObject[] modules)
        {
            // The machine has one CPU and one storage entry, then one GpuAmd entry for each name
            // in gpus.
            JArray hardware = new JArray(new JObject { ["Name"] = cpu, ["HardwareType"] = "Cpu" },
                new JObject { ["Name"] = "Disk 1", ["HardwareType"] = "Storage" });
            foreach (string gpu in gpus)
                hardware.Add(new JObject { ["Name"] = gpu, ["HardwareType"] = "GpuAmd" });
            JObject machine = new JObject
            {
                ["Hardware"] = hardware,
                ["SMBios"] = new JObject
                {
                    ["Bios"] = new JObject { ["Version"] = "F12" },
                    ["Board"] = new JObject { ["ManufacturerName"] = "Maker", ["ProductName"] = "Board 9" },
                    ["Processors"] = new JArray(new JObject(), new JObject()),
                    ["MemoryDevices"] = new JArray(modules)
                }
            };
            string path = Path.Combine(Ui.BaseDirectory, "machine.json");
            File.WriteAllText(path, machine.ToString());
            // The callers reset LHM_STUB_HARDWARE in finally, so this machine does not carry over
            // into later tests.
            Environment.SetEnvironmentVariable("LHM_STUB_HARDWARE", path);
        }

        internal static JObject Module(string maker, string part, int sizeMB, int speed, string slot)
        {
            // Size is in megabytes, so 16384 shows as 16 GB; Speed shows with MT/s.
            return new JObject { ["ManufacturerName"] = maker, ["PartNumber"] = part, ["Size"] = sizeMB, ["Speed"] = speed, ["DeviceLocator"] = slot };
        }

        [Fact]
        public void BoxesShowTheMachineAndTheHashFollowsItsCpu()
        {
            // Two of the modules are identical, yet the RAM box still gets three lines, so
            // duplicates are not merged.
            JObject[] modules = { Module("A", "P1", 8192, 3600, "DIMM1"), Module("A", "P1", 8192, 3600, "DIMM2"), Module("B", "P2", 16384, 3600, "DIMM3") };
            Ui.Run(() =>
            {
                try
                {
                    UseMachine("CPU One", new[] { "GPU A", "GPU B" }, modules);
                    Form1 form = Ui.NewMainWindow();
                    Ui.RetrieveSystemInfo(form);
                    Assert.Equal("CPU One", form.cpuTextBox.Text.Trim());
                    // The motherboard box reads the manufacturer, the product, then the BIOS
                    // version in brackets.
                    Assert.Equal("Maker Board 9 (F12)", form.motherboardTextBox.Text.Trim());
                    Assert.Equal(3, form.ramTextBox.Text.Trim().Split('\n').Length);
                    Assert.Equal(new[] { "GPU A", "GPU B" }, form.gpuTextBox.Text.Trim().Split('\n'));
                    Assert.Equal(form.osInfo, form.osTextBox.Text.Trim());
                    Assert.NotEmpty(form.osInfo);
                    Assert.Equal("2", Form1.SocketsCount);
                    string hash = form.hwHash;
                    // The hash is 96 lowercase hex characters. Reading the same machine again must
                    // give the same value, and a different CPU name must change it.
                    Assert.Matches("^[0-9a-f]{96}$", hash);

                    Ui.RetrieveSystemInfo(form);
                    Assert.Equal(hash, form.hwHash);

                    UseMachine("CPU Two", new[] { "GPU A", "GPU B" }, modules);
                    Ui.RetrieveSystemInfo(form);
                    Assert.Equal("CPU Two", form.cpuTextBox.Text.Trim());
                    Assert.NotEqual(hash, form.hwHash);

                    // With no GPU entries the GPU box ends up empty.
                    UseMachine("CPU One", new string[0], modules);
                    Ui.RetrieveSystemInfo(form);
                    Assert.Equal("", form.gpuTextBox.Text.Trim());
                }
                finally
                {
                    Environment.SetEnvironmentVariable("LHM_STUB_HARDWARE", null);
                }
            });
        }

        [Fact]
        public void EachModuleGetsACleanLineAndTheHashPart()
        {
            Ui.Run(() =>
            {
                try
                {
                    // Trailing spaces in the maker and part and the trailing NUL in the slot are
                    // dropped; 16384 MB becomes 16 GB and 12288 MB becomes 12 GB.
                    UseMachine("CPU One", new string[0], Module("Kingston ", "KF432C16BB/16   ", 16384, 3200, "DIMM_A1\0"), Module("Samsung", "M378A1K43", 12288, 2666, "DIMM_B1"));
                    Form1 form = Ui.NewMainWindow();
                    Ui.RetrieveSystemInfo(form);
                    string[] lines = { "Kingston KF432C16BB/16 16 GB 3200 MT/s (DIMM_A1)", "Samsung M378A1K43 12 GB 2666 MT/s (DIMM_B1)" };
                    Assert.Equal(lines, form.ramModules);
                    Assert.Equal(lines, form.ramTextBox.Text.Trim().Split('\n'));
                    // ramModules, the RAM box and ramModulesString all carry the same lines; the
                    // string joins them with a comma and a space after "RAM: ".
                    Assert.Equal("RAM: " + string.Join(", ", lines), form.ramModulesString);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("LHM_STUB_HARDWARE", null);
                }
            });
        }
    }
}
