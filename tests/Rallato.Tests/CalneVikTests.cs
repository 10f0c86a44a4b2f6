/*
 * Checks the hardware inventory reader and its main window against a hand-written WMI-style
 * repository text. Each test writes that text to a fresh temp file and points the WMI_REPOSITORY
 * environment variable at it before building HardwareInfo or Main. The Get methods then fill
 * public fields from the matching sections. Drives and network cards are not in the repository
 * text, so those checks only ask for at least one entry of a given shape.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CalneVik.SystemInfo;
using CalneVik.Utils;
using Xunit;

namespace Rallato.Tests
{
    public class CalneVikTests
    {
        /// <summary>
        /// The two Win32_Processor sections differ, and the tests expect the second one's values.
        /// Capacities are in bytes. The expected module sizes are these divided by 1024 (8589934592
        /// / 1024 = 8388608), and the expected total is their sum, 15032385536. Win32_BaseBoard has
        /// no Manufacturer value.
        /// </summary>
        private const string Repository = @"[Win32_ComputerSystem]
NumberOfProcessors=2
[Win32_Processor]
Name=First CPU
MaxClockSpeed=2000
NumberOfCores=2
[Win32_Processor]
Name=Second CPU
MaxClockSpeed=3600
NumberOfCores=8
[Win32_PhysicalMemory]
Capacity=8589934592
[Win32_PhysicalMemory]
Capacity=4294967296
[Win32_PhysicalMemory]
Capacity=2147483648
[Win32_PhysicalMemoryArray]
MaxCapacity=33554432
[Win32_VideoController]
Name=Test GPU
DriverVersion=1.2.3
CurrentHorizontalResolution=2560
CurrentVerticalResolution=1440
[Win32_BIOS]
SerialNumber=SN-42
[Win32_BaseBoard]
Product=Board-9
";

        /// <summary>
        /// Each call makes a new, uniquely named file, so tests never share one. The environment
        /// variable is process-wide, and the tests set it before constructing HardwareInfo or Main.
        /// </summary>
        private static void UseRepository(string text)
        {
            string file = Path.Combine(Path.GetTempPath(), "wmi-" + Guid.NewGuid() + ".txt");
            File.WriteAllText(file, text);
            Environment.SetEnvironmentVariable("WMI_REPOSITORY", file);
        }

        [Fact]
        public void HardwareInfoFillsEachPart()
        {
            UseRepository(Repository);
            HardwareInfo hw = new HardwareInfo();
            hw.GetProcessorInfo();
            Assert.Equal("Second CPU", hw.cpu.type);
            Assert.Equal("3600", hw.cpu.speed);
            Assert.Equal("8", hw.cpu.number_of_cores);
            Assert.Equal("2", hw.cpu.number_of_processors);

            hw.GetMemoryInfo();
            Assert.Equal(3, hw.mem.slots);
            Assert.Equal(15032385536L, hw.mem.size);
            Assert.Equal(new long[] { 8388608, 4194304, 2097152 }, hw.mem.modules);

            hw.GetDisplayDriverName();
            Assert.Equal("2560x1440", hw.primary_screen_resolution);
            Assert.Equal("Test GPU", hw.gpu_type);
            Assert.Equal("1.2.3", hw.gpu_version);

            hw.GetBIOSInfo();
            Assert.Equal("SN-42", hw.service_tag);

            // The log length is taken before the call so the growth check below covers this call
            // only; a log that doesn't exist yet counts as zero.
            long logged = File.Exists(LoggerUtil.LogFile) ? new FileInfo(LoggerUtil.LogFile).Length : 0;
            hw.GetMotherBoardInfo();
            Assert.Equal("Board-9", hw.model);
            // With no Manufacturer in the repository, the field stays null and an ERROR line is
            // expected in the log.
            Assert.Null(hw.manufacturer);
            Assert.True(new FileInfo(LoggerUtil.LogFile).Length > logged);
            Assert.Contains("ERROR", File.ReadAllText(LoggerUtil.LogFile));

            // Drives and network cards don't come from the repository text, so these checks only
            // require some drive whose type and file system differ, and a loopback card with mask
            // 255.0.0.0.
            hw.GetNumberOfDrives();
            Assert.NotEmpty(hw.Drives);
            Assert.Contains(hw.Drives, d => d.type != d.file_system);
            hw.GetNetworkInfo();
            Assert.NotEmpty(hw.NetworkCards);
            Assert.Contains(hw.NetworkCards, n => n.ip_address == "127.0.0.1" && n.subnet == "255.0.0.0");
        }

        [Fact]
        public void NoMemoryModulesGivesNoModuleSizes()
        {
            // This repository has no Win32_PhysicalMemory or Win32_Processor sections: memory
            // gives zero slots and an empty (not null) module list, and the processor name stays
            // null.
            UseRepository("[Win32_BIOS]\nSerialNumber=X\n");
            HardwareInfo hw = new HardwareInfo();
            hw.GetMemoryInfo();
            Assert.Equal(0, hw.mem.slots);
            Assert.Empty(hw.mem.modules);
            hw.GetProcessorInfo();
            Assert.Null(hw.cpu.type);
        }

        [Fact]
        public void MainWindowOpensMinimizedAndListsTheValues()
        {
            UseRepository(Repository);
            // Passing true opens the window minimized; false opens it in the normal state, as the
            // second block checks.
            using (CalneVik.Main main = new CalneVik.Main(true))
            {
                // Read before Show: Xvfb has no window manager to iconify the window.
                Assert.Equal(FormWindowState.Minimized, main.WindowState);
                main.Show();
                // Lets pending window messages run before the form's single ListBox is read.
                Application.DoEvents();
                string[] lines = main.Controls.OfType<ListBox>().Single().Items.Cast<string>().ToArray();
                Assert.Contains("Processor: Second CPU, 3600 MHz, 8 cores, 2 processors", lines);
                // 4194304 is the middle module, 4294967296 bytes expressed in kilobytes.
                Assert.Contains("Memory module (KB): 4194304", lines);
                Assert.Contains("BIOS serial: SN-42", lines);
                Assert.Contains(lines, l => l.StartsWith("Drive: "));
                Assert.Contains(lines, l => l.StartsWith("Network card: "));
            }
            using (CalneVik.Main main = new CalneVik.Main(false))
            {
                Assert.Equal(FormWindowState.Normal, main.WindowState);
            }
        }
    }
}
