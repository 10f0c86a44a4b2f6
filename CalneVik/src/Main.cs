/*
 * Builds a fixed-size window holding one docked ListBox and fills it while the form is still being
 * constructed. ShowHardware first makes every HardwareInfo call, then reads that object's fields
 * and the two returned strings, and adds one "label: value" line per item. The list keeps that
 * insertion order: drives, processor, memory, display, BIOS, motherboard, addresses, then network
 * cards.
 */
using System.Windows.Forms;
using CalneVik.SystemInfo;

namespace CalneVik
{
    /// <summary>
    /// The main window: lists what HardwareInfo finds on this machine.
    /// </summary>
    public class Main : Form
    {
        private readonly ListBox listInfo = new ListBox();

        public Main(bool minimized)
        {
            Text = "CalneVik - Hardware Inventory";
            Width = 700;
            Height = 500;
            if (minimized)
            {
                WindowState = FormWindowState.Minimized;
            }
            listInfo.Dock = DockStyle.Fill;
            Controls.Add(listInfo);
            // Runs inside the constructor on the UI thread, so the form is not shown until every
            // query has returned and the list is full.
            ShowHardware(new HardwareInfo());
        }

        private void ShowHardware(HardwareInfo hw)
        {
            // All calls come before any field is read, so each line below shows the fields as
            // these calls left them. Moving a read above its call would list whatever the field
            // held before.
            hw.GetNumberOfDrives();
            hw.GetProcessorInfo();
            hw.GetMemoryInfo();
            hw.GetDisplayDriverName();
            hw.GetBIOSInfo();
            hw.GetMotherBoardInfo();
            // These two results are kept in locals because they are returned, not read back from
            // hw later.
            string localIp = hw.GetLocalIPAddress();
            string gateway = hw.GetDefaultGateway();
            hw.GetNetworkInfo();

            foreach (HardwareInfo.Drive d in hw.Drives)
            {
                Add("Drive", d.name + "  " + d.type + "  " + d.file_system + "  total " + d.total_size + "  free " + d.free_space);
            }
            Add("Processor", hw.cpu.type + ", " + hw.cpu.speed + " MHz, " + hw.cpu.number_of_cores + " cores, " + hw.cpu.number_of_processors + " processors");
            Add("Memory modules", hw.mem.slots.ToString());
            Add("Memory total", hw.mem.size.ToString());
            foreach (long module in hw.mem.modules)
            {
                Add("Memory module (KB)", module.ToString());
            }
            Add("Display", hw.primary_screen_resolution + ", " + hw.gpu_type + ", driver " + hw.gpu_version);
            Add("BIOS serial", hw.service_tag);
            Add("Motherboard", hw.manufacturer + " " + hw.model);
            Add("Local IPv4", localIp);
            Add("Default gateway", gateway);
            foreach (HardwareInfo.Network n in hw.NetworkCards)
            {
                Add("Network card", n.name + "  MAC " + n.mac_address + "  IP " + n.ip_address + "  mask " + n.subnet + "  gateway " + n.gateway + "  DNS " + n.primary_dns + " " + n.secondary_dns);
            }
        }

        /// <summary>
        /// String concatenation treats null as empty, so a null value gives "label: " rather than
        /// an exception.
        /// </summary>
        private void Add(string label, string value)
        {
            listInfo.Items.Add(label + ": " + value);
        }
    }
}
