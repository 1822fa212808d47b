/*
 * Yazarkasa/POS cihazının bağlanabileceği seri portları sayar. Veresiye tahsilatının cihaza yazılabilmesi için
 * en az bir port gerekir (Form1.HuginVeresiyeTahsilatYapAsync).
 */
using System.IO.Ports;

namespace RalroRa
{
    internal static class GuardedComPort
    {
        public static Task<int> EnumerateCandidatePorts() => Task.Run(() =>
        {
            try { return SerialPort.GetPortNames().Length; } catch { return 0; }
        });
    }
}
