// Stand-in for the HardwareInformation package (not served here). Only the members the programs
// call: GatherInformation and the CPU, GPU, RAM and board fields they read. Values are read from
// /proc and /sys on Linux; on Windows the CPU name and the board's product, version and
// manufacturer come from the registry (HKLM\HARDWARE\DESCRIPTION\System). Anything that can't be
// read is left empty.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace HardwareInformation
{
    public class CPU
    {
        public string Name { get; set; } = string.Empty;
    }

    public class GPU
    {
        public string Name { get; set; } = string.Empty;
        public string DriverDate { get; set; } = string.Empty;
        public string DriverVersion { get; set; } = string.Empty;
    }

    public class RAM
    {
        public string Name { get; set; } = string.Empty;
        public string Manufacturer { get; set; } = string.Empty;
        public ulong Capacity { get; set; }
    }

    public class SMBios
    {
        public string BoardName { get; set; } = string.Empty;
        public string BoardVersion { get; set; } = string.Empty;
        public string BoardVendor { get; set; } = string.Empty;
    }

    public class MachineInformation
    {
        public CPU Cpu { get; set; } = new CPU();
        public IReadOnlyList<GPU> Gpus { get; set; } = new List<GPU>();
        public IReadOnlyList<RAM> RAMSticks { get; set; } = new List<RAM>();
        public SMBios SmBios { get; set; } = new SMBios();
    }

    public static class MachineInformationGatherer
    {
        private static MachineInformation? s_cached;

        /// <summary>
        /// Gathers once and caches, unless invalidateCache is true. The clock-speed test is not
        /// run by this stand-in.
        /// </summary>
        public static MachineInformation GatherInformation(bool skipClockspeedTest = true, bool invalidateCache = false)
        {
            if (s_cached != null && !invalidateCache)
            {
                return s_cached;
            }

            var info = new MachineInformation
            {
                Cpu = new CPU { Name = ReadKeyedValue("/proc/cpuinfo", "model name") },
                Gpus = ReadGpus(),
                RAMSticks = ReadMemory(),
                SmBios = new SMBios
                {
                    BoardName = ReadFirstLine("/sys/class/dmi/id/board_name"),
                    BoardVersion = ReadFirstLine("/sys/class/dmi/id/board_version"),
                    BoardVendor = ReadFirstLine("/sys/class/dmi/id/board_vendor"),
                },
            };

            if (OperatingSystem.IsWindows())
            {
                const string system = @"HARDWARE\DESCRIPTION\System\";
                info.Cpu.Name = ReadRegistryValue(system + @"CentralProcessor\0", "ProcessorNameString");
                info.SmBios.BoardName = ReadRegistryValue(system + "BIOS", "BaseBoardProduct");
                info.SmBios.BoardVersion = ReadRegistryValue(system + "BIOS", "BaseBoardVersion");
                info.SmBios.BoardVendor = ReadRegistryValue(system + "BIOS", "BaseBoardManufacturer");
            }

            s_cached = info;
            return info;
        }

        [System.Runtime.Versioning.SupportedOSPlatform("windows")]
        private static string ReadRegistryValue(string keyPath, string name)
        {
            try
            {
                using var key = Registry.LocalMachine.OpenSubKey(keyPath);
                return (key?.GetValue(name) as string ?? string.Empty).Trim();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static string ReadFirstLine(string path)
        {
            try
            {
                return File.Exists(path) ? (File.ReadLines(path).FirstOrDefault() ?? string.Empty).Trim() : string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static string ReadKeyedValue(string path, string key, char separator = ':')
        {
            try
            {
                if (!File.Exists(path))
                {
                    return string.Empty;
                }

                foreach (var line in File.ReadLines(path))
                {
                    var colon = line.IndexOf(separator);
                    if (colon > 0 && line.Substring(0, colon).Trim() == key)
                    {
                        return line.Substring(colon + 1).Trim();
                    }
                }
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }

        private static List<GPU> ReadGpus()
        {
            var gpus = new List<GPU>();
            const string drm = "/sys/class/drm";
            if (!Directory.Exists(drm))
            {
                return gpus;
            }

            foreach (var card in Directory.GetDirectories(drm, "card*").Where(d => !Path.GetFileName(d).Contains('-')).OrderBy(d => d))
            {
                var driver = ReadKeyedValue(Path.Combine(card, "device", "uevent"), "DRIVER", '=');
                var pciId = ReadKeyedValue(Path.Combine(card, "device", "uevent"), "PCI_ID", '=');
                gpus.Add(new GPU
                {
                    Name = string.IsNullOrEmpty(pciId) ? Path.GetFileName(card) : pciId,
                    DriverVersion = driver,
                });
            }

            return gpus;
        }

        private static List<RAM> ReadMemory()
        {
            // /proc/meminfo gives the total in kB; the sticks themselves need root (SMBIOS tables).
            var total = ReadKeyedValue("/proc/meminfo", "MemTotal").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (total.Length > 0 && ulong.TryParse(total[0], out var kiloBytes))
            {
                // Gives a single entry for all memory, taken from MemTotal, whereas the package
                // lists each installed module with its own capacity.
                return new List<RAM> { new RAM { Name = "System memory", Capacity = kiloBytes * 1024 } };
            }

            return new List<RAM>();
        }
    }
}
