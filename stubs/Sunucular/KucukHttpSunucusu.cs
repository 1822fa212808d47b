// YER TUTUCU (stand-in) sunucuların ortak küçük HTTP/1.1 çekirdeği (BulutSunucusu, EFaturaSunucusu, PcLinkSunucusu).
// HttpListener yerine düz TcpListener: Mono'da süreçte CodePagesEncodingProvider kayıtlıyken (program bunu açılışta
// yapar) HttpListener istek almaz; testler sunucuları süreç içinde başlatır. Her bağlantıda bir istek okunur
// (istek satırı, başlıklar, Content-Length kadar UTF-8 gövde), işleyicinin yanıtı yazılır ve bağlantı kapatılır.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Sunucular
{
    /// <summary>Tek bir istek ve ona verilecek yanıt.</summary>
    public sealed class KucukHttpIstegi
    {
        public string Yontem = "", Yol = "/", Govde = "";
        public readonly NameValueCollection Basliklar = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
        public readonly NameValueCollection Sorgu = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
        public int Kod = 500;
        public string Tur = "text/plain", Yanit = "";

        public void Yanitla(int kod, string tur, string govde) { Kod = kod; Tur = tur; Yanit = govde ?? ""; }
    }

    public sealed class KucukHttpSunucusu : IDisposable
    {
        private readonly TcpListener _dinleyici;
        private readonly Action<KucukHttpIstegi> _isle;
        private readonly Action<KucukHttpIstegi, Exception> _hata;
        private volatile bool _calisiyor = true;

        /// <param name="isle">İsteği işler ve Yanitla ile yanıtı verir.</param>
        /// <param name="hata">Okuma ya da işleme sırasında çıkan hatanın yanıtını verir.</param>
        public KucukHttpSunucusu(int port, string ad, Action<KucukHttpIstegi> isle, Action<KucukHttpIstegi, Exception> hata)
        {
            _isle = isle;
            _hata = hata;
            _dinleyici = new TcpListener(IPAddress.Loopback, port);
            _dinleyici.Start();
            new Thread(Dinle) { IsBackground = true, Name = ad }.Start();
        }

        private void Dinle()
        {
            while (_calisiyor)
            {
                TcpClient baglanti;
                try { baglanti = _dinleyici.AcceptTcpClient(); }
                catch { return; }
                new Thread(() => Isle(baglanti)) { IsBackground = true }.Start();
            }
        }

        private void Isle(TcpClient baglanti)
        {
            using (baglanti)
            {
                var istek = new KucukHttpIstegi();
                NetworkStream akis = baglanti.GetStream();
                try
                {
                    akis.ReadTimeout = 10000;
                    // İstek satırı ve başlıklar (ASCII), ardından Content-Length kadar gövde (UTF-8)
                    string[] satir1 = SatirOku(akis).Split(' ');
                    for (string satir = SatirOku(akis); satir.Length > 0; satir = SatirOku(akis))
                    {
                        int i = satir.IndexOf(':');
                        if (i > 0) istek.Basliklar[satir.Substring(0, i).Trim()] = satir.Substring(i + 1).Trim();
                    }
                    if (string.Equals(istek.Basliklar["Expect"], "100-continue", StringComparison.OrdinalIgnoreCase))
                    {
                        byte[] devam = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                        akis.Write(devam, 0, devam.Length);
                    }
                    // Only Content-Length sets how many body bytes are read. A request sent with
                    // Transfer-Encoding: chunked, which an HTTP/1.1 server such as HttpListener
                    // accepts, reaches the handler here with an empty body, because its chunks are
                    // never read.
                    int uzunluk = int.TryParse(istek.Basliklar["Content-Length"], out int u) ? u : 0;
                    byte[] govde = new byte[uzunluk];
                    for (int okunan = 0; okunan < uzunluk;)
                    {
                        int n = akis.Read(govde, okunan, uzunluk - okunan);
                        if (n <= 0) break;
                        okunan += n;
                    }
                    istek.Yontem = satir1[0];
                    istek.Govde = Encoding.UTF8.GetString(govde);
                    string adres = satir1.Length > 1 ? satir1[1] : "/";
                    int s = adres.IndexOf('?');
                    istek.Yol = s < 0 ? adres : adres.Substring(0, s);
                    if (s >= 0)
                        foreach (string parca in adres.Substring(s + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            int e = parca.IndexOf('=');
                            istek.Sorgu[Coz(e < 0 ? parca : parca.Substring(0, e))] = e < 0 ? "" : Coz(parca.Substring(e + 1));
                        }
                    _isle(istek);
                }
                catch (Exception ex) { try { _hata(istek, ex); } catch { } }

                try
                {
                    byte[] cikti = Encoding.UTF8.GetBytes(istek.Yanit);
                    byte[] bas = Encoding.ASCII.GetBytes($"HTTP/1.1 {istek.Kod} {System.Web.HttpWorkerRequest.GetStatusDescription(istek.Kod)}\r\nContent-Type: {istek.Tur}; charset=utf-8\r\nContent-Length: {cikti.Length}\r\nConnection: close\r\n\r\n");
                    akis.Write(bas, 0, bas.Length);
                    akis.Write(cikti, 0, cikti.Length);
                    akis.Flush();
                }
                catch { }
            }
        }

        private static string Coz(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

        private static string SatirOku(Stream akis)
        {
            var sb = new StringBuilder();
            for (int b = akis.ReadByte(); b >= 0 && b != '\n'; b = akis.ReadByte())
                if (b != '\r') sb.Append((char)b);
            return sb.ToString();
        }

        public void Dispose()
        {
            _calisiyor = false;
            try { _dinleyici.Stop(); } catch { }
        }
    }
}
