/*
 * Reads the free physical memory for the main window's free-memory label and the Auto button.
 */
using System;
using Microsoft.VisualBasic.Devices;

namespace ramtest_gui
{
    public static class MemoryHelper
    {
        /// <summary>
        /// Free physical memory in MB, or null when it can't be read.
        /// </summary>
        public static ulong? GetFreeMemory()
        {
            try
            {
                return new ComputerInfo().AvailablePhysicalMemory / (1024 * 1024);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
