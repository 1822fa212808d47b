/*
 * Returns the MAC address of the best-ranked non-loopback, non-tunnel network adapter as six
 * formatted bytes joined by a separator, and throws if no adapter has a usable address.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace RalroRa
{
    public static class HuginDeviceHelper
    {
        public static string GetPrimaryMacAddress()
        {
            // Interfaces that are Up rank first, then Ethernet, then Wi-Fi. For example, a
            // disconnected Ethernet card ranks below a connected Wi-Fi card.
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback
                            && n.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                .OrderByDescending(n => n.OperationalStatus == OperationalStatus.Up)
                .ThenByDescending(n => n.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                .ThenByDescending(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211))
            {
                byte[] mac = nic.GetPhysicalAddress()?.GetAddressBytes();
                // Addresses that are missing, not 6 bytes long, or all zero are skipped, so the
                // next adapter in the ranking is tried.
                if (mac == null || mac.Length != 6 || !mac.Any(b => b != 0)) continue;
                return string.Join(Metinler.Ortak.KAYNAK_MAC_AYRAC, mac.Select(b => b.ToString(Metinler.Ortak.TUMU_U41)));
            }

            throw new InvalidOperationException(Metinler.Hugin.MAC_ADRESI_BULUNAMADI);
        }
    }
}
