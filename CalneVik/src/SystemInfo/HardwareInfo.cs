/*
 * Gathers facts about the local machine from WMI, System.IO and System.Net.NetworkInformation into
 * public fields and nested record classes. Each Get method runs its own query and writes its
 * result straight into HardwareInfo's fields, so callers invoke the methods they need and then
 * read the fields. No method depends on another having run first. The Drives and NetworkCards
 * lists are never cleared, so calling GetNumberOfDrives or GetNetworkInfo twice appends a second
 * copy of every entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using WindowsFirewallHelper;

namespace CalneVik.SystemInfo
{
    public class HardwareInfo
    {
        public class Cpu
        {
            public string type { get; set; }
            public string speed { get; set; }
            public string number_of_cores { get; set; }
            public string number_of_processors { get; set; }
        }

        public class Memory
        {
            /// <summary>
            /// Set to the number of Win32_PhysicalMemory instances returned, which counts installed
            /// modules.
            /// </summary>
            public long slots { get; set; }
            /// <summary>
            /// Running sum of every module's Capacity, in bytes; for example, two 8589934592-byte
            /// modules give 17179869184.
            /// </summary>
            public long size { get; set; }
            public IList<long> modules { get; set; }
        }
        
        public class Drive
        {
            public string name { get; set; }
            public string type { get; set; }
            public string serial{ get; set; }

            public string capacity { get; set; }

            public string serial_number { get; set; }

            public string drive { get; set; }

            public string total_size { get; set; }
            public string file_system { get; set; }
            public string free_space { get; set; }
        }

        public class Network
        {
            public string name { get; set; }
            public string mac_address { get; set; }
            public string ip_address { get; set; }
            public string subnet { get; set; }
            public string gateway { get; set; }
            public string primary_dns { get; set; }
            public string secondary_dns { get; set; }
        }
        CalneVik.Utils.LoggerUtil logger = new CalneVik.Utils.LoggerUtil();
        /// <summary>
        /// Filled by GetNumberOfDrives and GetNetworkInfo; both only ever append.
        /// </summary>
        public List<Drive> Drives = new List<Drive>();
        public List<Network> NetworkCards = new List<Network>();
        public string chipset;
        public string gpu_type;
        public string gpu_version;       
        public string primary_screen_resolution;
        public string service_tag;
        public string manufacturer;
        public string model;
        public string gateway;

        public Cpu cpu;
        public Memory mem;
        /// <summary>
        /// After GetNetworkInfo this refers to the same object as the last entry added to
        /// NetworkCards.
        /// </summary>
        public Network network;

        public void GetNumberOfDrives()
        {
            System.IO.DriveInfo[] allDrives = System.IO.DriveInfo.GetDrives();
            foreach (System.IO.DriveInfo d in allDrives)
            {
                // Reading the size or format of a drive that is not ready, such as an empty
                // optical drive, throws, so such drives are skipped.
                if (d.IsReady == true)
                {
                    Drive drive = new Drive();
                    drive.name = d.Name;
                    drive.type = d.DriveType.ToString();
                    // Sizes are stored as raw byte counts turned into strings; TotalFreeSpace
                    // ignores per-user disk quotas.
                    drive.total_size = d.TotalSize.ToString();
                    drive.free_space = d.TotalFreeSpace.ToString();
                    drive.file_system = d.DriveFormat;
                    Drives.Add(drive);
                }
            }
        }
        
        /// <summary>
        /// When several rows come back, each overwrites the previous one, so the fields hold the
        /// values of the last processor WMI enumerates.
        /// </summary>
        public void GetProcessorInfo()
        {
            cpu = new Cpu();
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from Win32_ComputerSystem");
            foreach (ManagementObject queryObj in searcher.Get())
            {
                cpu.number_of_processors = queryObj["NumberOfProcessors"].ToString();
            }

             searcher = new ManagementObjectSearcher("select * from Win32_Processor");

            foreach (ManagementObject queryObj in searcher.Get())
            {
                cpu.speed = queryObj["MaxClockSpeed"].ToString();
                cpu.number_of_cores = queryObj["NumberOfCores"].ToString();
                cpu.type = queryObj["Name"].ToString();
            }
        }


        public void GetMemoryInfo()
        {
            mem = new Memory();

            ManagementObjectSearcher Search = new ManagementObjectSearcher(@"root\CIMV2", "SELECT TotalPhysicalMemory FROM Win32_ComputerSystem");
            ConnectionOptions connectionOptions = new ConnectionOptions();
            // Impersonate makes the WMI call run with the caller's own credentials.
            connectionOptions.Impersonation = ImpersonationLevel.Impersonate;
            ManagementScope scope = new ManagementScope(@"\\.\root\CIMV2", connectionOptions);
            scope.Connect();
            ObjectQuery query = new ObjectQuery("SELECT * FROM Win32_PhysicalMemory");
            Search = new ManagementObjectSearcher(scope, query);
            ManagementObjectCollection installedModules = Search.Get();
            mem.slots = installedModules.Count;
            
            mem.modules = new List<long>();
            foreach (ManagementObject wmi in Search.Get())
            {
                // A Capacity value that is missing or not numeric throws here and aborts the whole
                // method.
                long capacity = Int64.Parse(wmi["Capacity"].ToString());
                mem.size = mem.size + capacity;
                // Each module's own size in KB, in the order WMI returns them.
                mem.modules.Add(capacity / 1024);
            }

            string searchStr = "SELECT MaxCapacity FROM Win32_PhysicalMemoryArray";
            Search = new ManagementObjectSearcher(searchStr);
            foreach (ManagementObject memoryArray in Search.Get())
            {
               UInt32 maxCapacity = Convert.ToUInt32(memoryArray.Properties["MaxCapacity"].Value) / 1024;
           }
        }

        public void GetDisplayDriverName() 
        {
            
            ManagementObjectSearcher vcSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController");
            string vcID = string.Empty;
            try
            {
                foreach (ManagementObject moVC in vcSearcher.Get())
                {
                    // Builds strings such as "1920x1080"; with several video controllers, the last
                    // one enumerated wins.
                    primary_screen_resolution = moVC["CurrentHorizontalResolution"].ToString() + "x" + moVC["CurrentVerticalResolution"].ToString();
                    gpu_type = moVC["Name"].ToString();
                    gpu_version = moVC["DriverVersion"].ToString();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        public void GetBIOSInfo()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_BIOS");
            ManagementObjectCollection collection = searcher.Get();
            foreach (ManagementObject mObject in collection)
            {
               // If WMI returns several BIOS rows, the last SerialNumber is kept; a null value
               // throws on ToString.
               service_tag = mObject.GetPropertyValue("SerialNumber").ToString();
               
            }
        }
        
        public void GetMotherBoardInfo()
        {
            ManagementObjectSearcher mos = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_BaseBoard");
            foreach (ManagementObject mo in mos.Get())
            {
                try
                {
                    // A null Product or Manufacturer throws, and the catch logs it and moves on,
                    // so model can be set while manufacturer is not.
                    model = mo.GetPropertyValue("Product").ToString();
                    manufacturer = mo.GetPropertyValue("Manufacturer").ToString();

                }
                catch (Exception ex)
                {
                    logger.Error(ex.Message);
                }
            }
           
        }

        /// <summary>
        /// Returns the last IPv4 address the host's DNS entry lists, or an empty string if it has
        /// none.
        /// </summary>
        public string GetLocalIPAddress()
        {
            string localIp = string.Empty;
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    localIp = ip.ToString();
                }
            }
            return localIp;
        }
        
        public string GetDefaultGateway()
        {
           // Takes the first gateway of the first interface that is up, in the order the system
           // enumerates interfaces.
           GatewayIPAddressInformation result = NetworkInterface.GetAllNetworkInterfaces()
                 .Where(e => e.OperationalStatus == OperationalStatus.Up)
                 .SelectMany(e => e.GetIPProperties().GatewayAddresses)
                 .FirstOrDefault();
            // Stores the result in the gateway field as well as returning it; an empty string
            // means no up interface had a gateway.
            gateway = result != null ? result.Address.ToString() : string.Empty;
            return gateway;
       }
        
        public void GetNetworkInfo() 
        {
            IPGlobalProperties computerProperties = IPGlobalProperties.GetIPGlobalProperties();
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();

            foreach (NetworkInterface ni in nics)
            {
                // Every interface is recorded, including loopback and ones that are down.
                network = new Network();

                network.mac_address = ni.GetPhysicalAddress().ToString();
                network.name = ni.Description.ToString();

                IPInterfaceProperties properties = ni.GetIPProperties();
                foreach (UnicastIPAddressInformation ip in properties.UnicastAddresses)
                {
                    // The card's own IPv4 address and that address's mask.
                    if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        network.ip_address = ip.Address.ToString();
                        // When a card has several IPv4 addresses, the last one and its mask
                        // overwrite earlier ones; with none, both stay null.
                        network.subnet =  ip.IPv4Mask.ToString();
                    }
                }
                // Null when the card has no DNS servers.
                network.primary_dns = properties.DnsAddresses.Select(a => a.ToString()).FirstOrDefault();
                // Skip(1) picks the second server, which is null when fewer than two are
                // configured.
                network.secondary_dns = properties.DnsAddresses.Select(a => a.ToString()).Skip(1).FirstOrDefault();
                GatewayIPAddressInformation cardGateway = properties.GatewayAddresses.FirstOrDefault();
                // Only the card's first gateway is kept, and an empty string means the card has
                // none.
                network.gateway = cardGateway != null ? cardGateway.Address.ToString() : string.Empty;
                NetworkCards.Add(network);
            }
        }
    }
}
