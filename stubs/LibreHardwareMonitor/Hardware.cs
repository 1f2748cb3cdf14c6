/*
 * Stand-in for LibreHardwareMonitorLib, which the package registry here does not serve. It stands
 * in for the hardware itself: Computer.Open() reads a JSON description of a machine from the file
 * named by the environment variable LHM_STUB_HARDWARE, else from hardware.json beside this
 * assembly, and lists only the kinds of hardware that are enabled. Only the members the program
 * calls are here, named as in the real library.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace LibreHardwareMonitor.Hardware
{
    public enum HardwareType
    {
        Motherboard,
        Cpu,
        Memory,
        GpuNvidia,
        GpuAmd,
        GpuIntel,
        Storage
    }

    public interface IHardware
    {
        string Name { get; }
        HardwareType HardwareType { get; }
    }

    public class Computer
    {
        public bool IsCpuEnabled { get; set; }
        public bool IsGpuEnabled { get; set; }
        public bool IsMemoryEnabled { get; set; }
        public bool IsMotherboardEnabled { get; set; }
        public bool IsStorageEnabled { get; set; }

        public IList<IHardware> Hardware { get; private set; } = new List<IHardware>();
        public SMBios SMBios { get; private set; }

        /// <summary>
        /// Reads the machine description and keeps the hardware whose kind is enabled.
        /// </summary>
        public void Open()
        {
            string path = Environment.GetEnvironmentVariable("LHM_STUB_HARDWARE");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Path.GetDirectoryName(typeof(Computer).Assembly.Location), "hardware.json");
            }
            MachineDescription machine = JsonConvert.DeserializeObject<MachineDescription>(File.ReadAllText(path));
            Hardware = (machine.Hardware ?? new List<HardwareItem>()).Where(IsEnabled).Cast<IHardware>().ToList();
            SMBios = machine.SMBios ?? new SMBios();
        }

        public void Close()
        {
            Hardware = new List<IHardware>();
            SMBios = null;
        }

        private bool IsEnabled(HardwareItem item)
        {
            switch (item.HardwareType)
            {
                case HardwareType.Cpu: return IsCpuEnabled;
                case HardwareType.GpuNvidia:
                case HardwareType.GpuAmd:
                case HardwareType.GpuIntel: return IsGpuEnabled;
                case HardwareType.Memory: return IsMemoryEnabled;
                case HardwareType.Motherboard: return IsMotherboardEnabled;
                case HardwareType.Storage: return IsStorageEnabled;
                default: return false;
            }
        }

        private class MachineDescription
        {
            public List<HardwareItem> Hardware { get; set; }
            public SMBios SMBios { get; set; }
        }

        private class HardwareItem : IHardware
        {
            public string Name { get; set; }
            public HardwareType HardwareType { get; set; }
        }
    }

    public class SMBios
    {
        public BiosInformation Bios { get; set; } = new BiosInformation();
        public BaseBoardInformation Board { get; set; } = new BaseBoardInformation();
        public ProcessorInformation[] Processors { get; set; } = new ProcessorInformation[0];
        public MemoryDevice[] MemoryDevices { get; set; } = new MemoryDevice[0];
    }

    public class BiosInformation
    {
        public string Version { get; set; }
    }

    public class BaseBoardInformation
    {
        public string ManufacturerName { get; set; }
        public string ProductName { get; set; }
    }

    public class ProcessorInformation
    {
    }

    public class MemoryDevice
    {
        public string ManufacturerName { get; set; }
        public string PartNumber { get; set; }
        public string DeviceLocator { get; set; }
        /// <summary>Size in MB.</summary>
        public int Size { get; set; }
        /// <summary>Speed in MT/s.</summary>
        public int Speed { get; set; }
    }
}
