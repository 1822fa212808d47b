// Form1.Yazarkasa.cs'in uzak destek metotları: hiçbir yerden çağrılmaz ve programda olmayan röle istemcisi MaviDeskClient'a dayanır; derlemeye girmez.
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Text;       // Metin netleştirme için gerekli
using System.Drawing.Printing;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using CylaNix.Hugin;
using static System.ComponentModel.Design.ObjectSelectorEditor;
using static System.Net.WebRequestMethods;
using Timer = System.Windows.Forms.Timer;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// GetInt32 excludes its upper bound, so the code is always six digits, from 100000 to
        /// 999998.
        /// </summary>
        private async void UzakDestekOturumuBaslat()
        {
            int rastgeleKod = RandomNumberGenerator.GetInt32(100000, 999999);
            string donanimKodu = rastgeleKod.ToString();
            await DestekOdasiniBaslatCoreAsync(donanimKodu, true);
        }

        /// <summary>
        /// A blank code returns without touching the current client. Any other code replaces the
        /// previous client before starting again.
        /// </summary>
        private async Task DestekOdasiniBaslatCoreAsync(string donanimKodu, bool sessiz)
        {
            if (string.IsNullOrWhiteSpace(donanimKodu)) return;
            var normalizedCode = donanimKodu.Trim().ToUpperInvariant();
            try
            {
                // Errors while disposing the old client are swallowed, so a broken earlier session
                // cannot stop a new one from starting.
                _sabitDeskClient?.Dispose();
            }
            catch { }
            _sabitDeskClient = null;
            _sabitDeskClient = new MaviDeskClient("https://relay.example");
            // The client starts with the trimmed, upper-cased code. Digits pass through that
            // change unaltered.
            await _sabitDeskClient.StartAsync(normalizedCode, 140, 38);
        }
    }
}
