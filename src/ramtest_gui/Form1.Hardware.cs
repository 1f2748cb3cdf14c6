/*
 * Hardware readers behind RetrieveSystemInfo. The CPU, sockets, motherboard, memory modules,
 * storage and GPUs come from LibreHardwareMonitor through one Computer, opened by the first
 * reader that needs it and closed by CloseDll; the OS comes from ComputerInfo.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using LibreHardwareMonitor.Hardware;
using ComputerInfo = Microsoft.VisualBasic.Devices.ComputerInfo;

namespace ramtest_gui
{
    public partial class Form1 : Form
    {
        internal string cpuModel = "";
        internal string motherboardManufacturer = "";
        internal string motherboardModel = "";
        internal string biosVersion = "";
        /// <summary>
        /// One line per memory module, shown in the RAM box.
        /// </summary>
        internal List<string> ramModules = new List<string>();
        /// <summary>
        /// "RAM: " and the module lines, the memory part of the hardware hash.
        /// </summary>
        internal string ramModulesString = "";
        internal List<string> gpus = new List<string>();
        internal List<string> storageDevices = new List<string>();
        internal string osInfo = "";

        private Computer computer;

        /// <summary>
        /// The Computer with every kind of hardware the readers use enabled, opened on first use.
        /// </summary>
        private Computer OpenedComputer
        {
            get
            {
                if (computer == null)
                {
                    computer = new Computer
                    {
                        IsCpuEnabled = true,
                        IsGpuEnabled = true,
                        IsMemoryEnabled = true,
                        IsMotherboardEnabled = true,
                        IsStorageEnabled = true
                    };
                    computer.Open();
                }
                return computer;
            }
        }

        private List<string> HardwareNames(params HardwareType[] types)
        {
            return OpenedComputer.Hardware.Where(h => types.Contains(h.HardwareType)).Select(h => CleanString(h.Name)).ToList();
        }

        private void GetCPUInfo()
        {
            cpuModel = HardwareNames(HardwareType.Cpu).FirstOrDefault() ?? "";
        }

        /// <summary>
        /// The number of SMBIOS processors, at least 1.
        /// </summary>
        private void GetSocketsCount()
        {
            SocketCount = Math.Max(1, OpenedComputer.SMBios.Processors.Length);
            SocketsCount = SocketCount.ToString();
        }

        private void GetMotherboardInfo()
        {
            motherboardManufacturer = CleanString(OpenedComputer.SMBios.Board.ManufacturerName);
            motherboardModel = CleanString(OpenedComputer.SMBios.Board.ProductName);
            biosVersion = CleanString(OpenedComputer.SMBios.Bios.Version);
        }

        /// <summary>
        /// One line per module: maker, part number, size in GB, speed and slot, for example
        /// "Kingston KF432C16 16 GB 3200 MT/s (DIMM_A1)".
        /// </summary>
        private void GetMemoryInfo()
        {
            ramModules = OpenedComputer.SMBios.MemoryDevices
                .Select(m => CleanString(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2:0.##} GB {3} MT/s ({4})",
                    CleanString(m.ManufacturerName), CleanString(m.PartNumber), m.Size / 1024.0, m.Speed, CleanString(m.DeviceLocator))))
                .ToList();
            ramModulesString = "RAM: " + string.Join(", ", ramModules);
        }

        private void GetStorageDevices()
        {
            storageDevices = HardwareNames(HardwareType.Storage);
        }

        private void GetVideoAdapters()
        {
            gpus = HardwareNames(HardwareType.GpuNvidia, HardwareType.GpuAmd, HardwareType.GpuIntel);
        }

        private void GetWindowsVersionInfo()
        {
            ComputerInfo info = new ComputerInfo();
            osInfo = CleanString(info.OSFullName + " " + info.OSVersion);
        }

        private void CloseDll()
        {
            computer?.Close();
            computer = null;
        }

        /// <summary>
        /// Removes control characters and trims surrounding white space; null gives "".
        /// </summary>
        private static string CleanString(string text)
        {
            return text == null ? "" : new string(text.Where(c => !char.IsControl(c)).ToArray()).Trim();
        }
    }
}
