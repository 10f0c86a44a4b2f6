// Stand-in for the WindowsFirewallHelper NuGet package, which is not served here. HardwareInfo.cs
// only imports the namespace and calls nothing of it, so the namespace alone is declared.
namespace WindowsFirewallHelper
{
}
