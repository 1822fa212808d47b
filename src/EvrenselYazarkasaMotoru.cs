/*
 * Builds a receipt-printing step for a fiscal cash register from the shared settings in
 * MarketVeritabani.Veri. MaliFisGonder writes each receipt as an indented JSON file named after
 * its receipt number into the bridge folder. It then calls BaglantiTestiYap on a worker thread to
 * decide whether the device counts as reached. A modal window runs this on Shown and again on
 * every retry. On failure it offers a retry, a switch to an information slip or a plain close, and
 * the caller learns through the boolean result which of these ended it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Drawing;

namespace RalroRa
{
    public static class EvrenselYazarkasaMotoru
    {
        /// <summary>
        /// Bridge folder beside the executable; both methods create it on demand, so nothing has to
        /// exist beforehand.
        /// </summary>
        public static readonly string KopruKlasoru = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WinKasa_Kopri");

        /// <summary>
        /// TCP-IP bağlantısında belirtilen OKC adresine bağlantı denemesi yapar,
        /// seri bağlantıda ise portun sistemde kayıtlı olup olmadığını denetler.
        /// </summary>
        public static bool BaglantiTestiYap(string baglantiTuru, string ipPort, out string mesaj)
        {
            try
            {
                Directory.CreateDirectory(KopruKlasoru);

                // The match is case-sensitive: any connection type whose text contains "TCP", or the
                // "SOCKET" type that the PC-Link settings form stores with its URL, takes the network
                // path, and everything else is treated as a serial port name.
                if (baglantiTuru.Contains("TCP") || baglantiTuru == "SOCKET")
                {
                    string tcpHedef = (ipPort ?? "192.168.1.245:4443").Trim();
                    if (!tcpHedef.Contains("://"))
                        tcpHedef = "tcp://" + tcpHedef;

                    if (!Uri.TryCreate(tcpHedef, UriKind.Absolute, out Uri? uri) || string.IsNullOrWhiteSpace(uri.Host))
                    {
                        mesaj = "Hatalı IP:Port biçimi: " + ipPort + " (örnek: 192.168.1.245:4443)";
                        return false;
                    }

                    string host = uri.Host;
                    // Uri reports -1 for a scheme with no known default, so "kasa" alone yields
                    // port 4444; the 4443 fallback applies only to an https scheme with no
                    // positive port.
                    int port = uri.Port > 0 ? uri.Port : (uri.Scheme.Equals("https", StringComparison.OrdinalIgnoreCase) ? 4443 : 4444);

                    using var tcpClient = new System.Net.Sockets.TcpClient();
                    // BeginConnect with a bounded wait keeps an unreachable host from blocking for
                    // the full socket timeout; after 1500 ms the attempt is abandoned and the
                    // client is disposed by the using.
                    var asyncResult = tcpClient.BeginConnect(host, port, null, null);
                    bool baglandiMi = asyncResult.AsyncWaitHandle.WaitOne(TimeSpan.FromMilliseconds(1500));
                    // A signalled handle alone can also mean a refused connection, so Connected
                    // must be true too; EndConnect then completes the pending operation.
                    if (baglandiMi && tcpClient.Connected)
                    {
                        tcpClient.EndConnect(asyncResult);
                        mesaj = "TCP-IP Ping BAŞARILI: Cihaz " + host + ":" + port + " üzerinden yanıt verdi.";
                        return true;
                    }
                    else
                    {
                        mesaj = "TCP-IP Ping başarısız: Cihaz " + host + ":" + port + " adresine ulaşılamadı! " + MarketVeritabani.Veri.YazarkasaMarka + " cihazının ağ bağlantısını kontrol edin.";
                        return false;
                    }
                }
                else
                {
                    // A null ipPort throws here; the outer catch turns that into a failure message
                    // instead of an exception.
                    string portAdi = ipPort.Trim().ToUpper();
                    List<string> portlarSistemde = new List<string>();
                    try
                    {
                        // Windows lists active serial ports as the values under this key, one
                        // value per port, such as COM3; reading it needs no device handle.
                        using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM"))
                        {
                            if (key != null)
                            {
                                foreach (string valueName in key.GetValueNames())
                                {
                                    string? str = key.GetValue(valueName)?.ToString();
                                    if (!string.IsNullOrEmpty(str))
                                        portlarSistemde.Add(str);
                                }
                            }
                        }
                    }
                    catch { }

                    // Names are compared without regard to case after trimming, so " com3" matches
                    // a registry entry COM3.
                    if (portlarSistemde.Any(x => x.Equals(portAdi, StringComparison.OrdinalIgnoreCase)))
                    {
                        mesaj = "Seri Port (COM) BAŞARILI: " + portAdi + " sistemde hazır ve algılanıyor.";
                        return true;
                    }
                    else
                    {
                        mesaj = "Seri Port (COM) UYARI: " + portAdi + " cihaz yöneticisinde tespit edilemedi! Mevcut COM portlar: " +
                                (portlarSistemde.Count > 0 ? string.Join(", ", portlarSistemde) : "Hiçbiri bulunamadı");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                mesaj = "Yazarkasa Bağlantı Hatası: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Fişi köprü klasörüne yazar, cihaz bağlantısını test eder ve durumu marka isimli bir pencerede gösterir.
        /// Cihaza ulaşılamazsa tekrar deneme veya "Bilgi Fişine Geç" seçeneği sunar.
        /// </summary>
        public static bool MaliFisGonder(SatisFisi fis)
        {
            // Disabled registers get false at once and no window is shown.
            if (!MarketVeritabani.Veri.YazarkasaAktif)
                return false;

            // Negative amounts, as on a refund, are shown and exported as positive values.
            decimal nakit = Math.Abs(fis.NakitTutar);
            decimal kart = Math.Abs(fis.KartTutar);

            // A cash sale with neither a cash nor a card amount is refused before any window
            // opens.
            if (fis.OdemeTuru.Contains("Nakit") && nakit == 0 && kart == 0)
                return false;

            using Form frmOkc = new Form();
            frmOkc.Text = "Yazarkasa Matik Bağlantı ve Fiş Kesim Merkezi";
            frmOkc.ClientSize = new Size(580, 320);
            frmOkc.StartPosition = FormStartPosition.CenterParent;
            frmOkc.BackColor = Color.FromArgb(15, 23, 42);
            frmOkc.FormBorderStyle = FormBorderStyle.FixedDialog;
            frmOkc.MaximizeBox = false;
            frmOkc.MinimizeBox = false;
            // Without a control box the window can only be closed by the buttons or by the success
            // path, so bilgiFisineGec always reflects a button choice or stays false.
            frmOkc.ControlBox = false;

            Panel pnlUstBaslik = new Panel() { Dock = DockStyle.Top, Height = 54, BackColor = Color.FromArgb(10, 15, 28), Padding = new Padding(20, 14, 20, 10) };
            Label lblBaslik = new Label()
            {
                Text = "🖨️ OKC MATİK FİŞ KESİM ve HAL KAYIT ÜNİTESİ: " + MarketVeritabani.Veri.YazarkasaMarka.ToUpper(),
                Font = new Font("Segoe UI", 11f, FontStyle.Bold),
                ForeColor = Color.FromArgb(56, 189, 248),
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleLeft,
                UseMnemonic = false
            };
            pnlUstBaslik.Controls.Add(lblBaslik);
            pnlUstBaslik.Controls.Add(new Panel() { Dock = DockStyle.Bottom, Height = 2, BackColor = Form1.RenkAktifTab });

            Panel pnlHudContainer = new Panel() { Location = new Point(22, 68), Size = new Size(536, 130), BackColor = Color.FromArgb(22, 32, 58), Padding = new Padding(16) };

            Label lblSatir1 = new Label() { Text = "📡 Donanıma bağlantı sürülüyor, fiş verisi karakterler aktarılıyor...", Location = new Point(16, 14), Size = new Size(504, 26), Font = new Font("Segoe UI", 11f, FontStyle.Bold), ForeColor = Color.FromArgb(250, 204, 21), UseMnemonic = false };
            Label lblSatir2 = new Label() { Text = $"🧾 Fiş No: {fis.FisNo}  |  Tahsilat: {Math.Abs(fis.ToplamTutar):N2} ₺ - {fis.OdemeTuru}", Location = new Point(16, 48), Size = new Size(504, 24), Font = new Font("Segoe UI", 10f, FontStyle.Bold), ForeColor = Color.White, UseMnemonic = false };
            Label lblSatir3 = new Label() { Text = $"🔌 Çıkış Kablosu: {MarketVeritabani.Veri.YazarkasaIpPort} ({MarketVeritabani.Veri.YazarkasaBaglantiTuru})", Location = new Point(16, 80), Size = new Size(504, 38), Font = new Font("Segoe UI", 9f, FontStyle.Regular), ForeColor = Color.FromArgb(203, 213, 225), UseMnemonic = false };
            pnlHudContainer.Controls.AddRange(new Control[] { lblSatir1, lblSatir2, lblSatir3 });

            ProgressBar pb = new ProgressBar() { Location = new Point(22, 212), Size = new Size(536, 18), Style = ProgressBarStyle.Marquee, MarqueeAnimationSpeed = 25 };

            Button btnTekrar = new Button() { Text = "🔄 FİŞİ TEKRAR YAZDIR", Location = new Point(22, 248), Size = new Size(155, 46), BackColor = Form1.RenkAktifTab, ForeColor = Color.White, Font = new Font("Segoe UI", 9.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand, Visible = false };
            btnTekrar.FlatAppearance.BorderSize = 0;

            Button btnBilgiFisi = new Button() { Text = "📜 YAZDIRMAYI İPTAL ET VE BİLGİ FİŞİ BAS", Location = new Point(189, 248), Size = new Size(225, 46), BackColor = Form1.RenkTuruncu, ForeColor = Color.White, Font = new Font("Segoe UI", 9.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand, Visible = false };
            btnBilgiFisi.FlatAppearance.BorderSize = 0;

            Button btnKapat = new Button() { Text = "❌ TAMAM / KAPAT", Location = new Point(426, 248), Size = new Size(132, 46), BackColor = Color.FromArgb(71, 85, 105), ForeColor = Color.White, Font = new Font("Segoe UI", 9.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand, Visible = false };
            btnKapat.FlatAppearance.BorderSize = 0;

            frmOkc.Controls.AddRange(new Control[] { pnlUstBaslik, pnlHudContainer, pb, btnTekrar, btnBilgiFisi, btnKapat });

            // Set only by the information-slip button; it decides the return value after
            // ShowDialog ends.
            bool bilgiFisineGec = false;

            // Runs on the UI thread each time the window is shown and on every retry. Awaits
            // return to the UI thread, so labels can be updated directly.
            async void YaziciyaFisiGonder()
            {
                // Hiding all buttons first prevents a second retry from starting while this run is
                // still pending.
                btnTekrar.Visible = btnBilgiFisi.Visible = btnKapat.Visible = false;
                pb.Style = ProgressBarStyle.Marquee;

                lblSatir1.ForeColor = Color.FromArgb(250, 204, 21);
                lblSatir1.Text = "📡 Donanıma bağlantı sürülüyor, fiş verisi karakterler aktarılıyor...";
                lblSatir3.Text = $"🔌 Çıkış Kablosu: {MarketVeritabani.Veri.YazarkasaIpPort} ({MarketVeritabani.Veri.YazarkasaBaglantiTuru})";

                // Short pause so the in-progress state is visible before the work begins.
                await Task.Delay(700);
                bool fisYazildi = false;

                try
                {
                    Directory.CreateDirectory(KopruKlasoru);
                    // Anonymous projection keeps the file limited to these fields; the date uses
                    // the round-trip "O" format so it parses back without loss.
                    var obj = new
                    {
                        FisNo = fis.FisNo,
                        Tarih = fis.Tarih.ToString("O"),
                        CihazMarkasi = MarketVeritabani.Veri.YazarkasaMarka,
                        PortAdi = MarketVeritabani.Veri.YazarkasaIpPort,
                        OdemeTuru = fis.OdemeTuru,
                        Nakit = Math.Abs(fis.NakitTutar),
                        Kart = Math.Abs(fis.KartTutar),
                        Toplam = Math.Abs(fis.ToplamTutar),
                        Kalemler = fis.Kalemler
                    };
                    // WriteAllText overwrites, so a retry replaces the earlier file for the same
                    // receipt number instead of adding another.
                    File.WriteAllText(Path.Combine(KopruKlasoru, fis.FisNo + ".json"), JsonSerializer.Serialize(obj, new JsonSerializerOptions() { WriteIndented = true }), System.Text.Encoding.UTF8);
                    fisYazildi = true;
                }
                catch { }

                // The connection test blocks for up to 1.5 seconds, so it runs on the thread pool
                // to keep the window painting; its message is discarded.
                bool donanimBasariliMi = fisYazildi && await Task.Run(() =>
                {
                    string asimHata;
                    return BaglantiTestiYap(MarketVeritabani.Veri.YazarkasaBaglantiTuru, MarketVeritabani.Veri.YazarkasaIpPort, out asimHata);
                });

                // The window may have been closed while the test ran; touching its disposed
                // controls would throw.
                if (frmOkc.IsDisposed) return;

                if (donanimBasariliMi)
                {
                    pb.Style = ProgressBarStyle.Continuous;
                    pb.Value = 100;
                    lblSatir1.ForeColor = Color.FromArgb(74, 222, 128);
                    lblSatir1.Text = "✅ FİŞ BAŞARIYLA BASILDI ve TAMAMLANDI!";
                    lblSatir3.Text = "🔄 Kasa ekranına yazdırma onayı geri gönderiliyor, uygulamaya dönülüyor...";
                    // Success is logged with the receipt number and total before the short delay
                    // and automatic close.
                    MarketVeritabani.LogEkle("Yazarkasa Matik Mali Fiş", $"{fis.FisNo} ({fis.ToplamTutar:N2} ₺)", "Mali Fiş");

                    await Task.Delay(900);
                    frmOkc.DialogResult = DialogResult.OK;
                    frmOkc.Close();
                }
                else
                {
                    pb.Style = ProgressBarStyle.Continuous;
                    pb.Value = 0;
                    lblSatir1.ForeColor = Color.FromArgb(248, 113, 113);
                    lblSatir1.Text = "❌ CİHAZA ULAŞILAMADI VEYA FİŞ YAZDIRILAMADI!";
                    lblSatir3.Text = $"⚠️ Cihaz {MarketVeritabani.Veri.YazarkasaIpPort} portundan yanıt vermedi (Elektrik, kablo bağlantısı, prog. durumu)! Otomatik fiş kesimi Windows Darbe motoru üzerinden atlandı, kasa kuyruğuna B-Memo fişi devam ediyor.";
                    MarketVeritabani.LogEkle("Yazarkasa Matik Mali Fiş", fis.FisNo + " no'lu fiş cihaza basılamadı(" + MarketVeritabani.Veri.YazarkasaIpPort + "). Bilgi Fişi olarak atlandı.", "Hata");

                    // All three choices appear only after a failure; the retry button calls this
                    // same local function again.
                    btnTekrar.Visible = btnBilgiFisi.Visible = btnKapat.Visible = true;
                }
            }

            // Event handlers cannot await an async void, so each click starts an independent run.
            btnTekrar.Click += (s, e) => YaziciyaFisiGonder();
            btnBilgiFisi.Click += (s, e) =>
            {
                bilgiFisineGec = true;
                frmOkc.Close();
            };
            btnKapat.Click += (s, e) =>
            {
                // Closing after a failure still makes the method return true; only the
                // information-slip button yields false.
                bilgiFisineGec = false;
                frmOkc.Close();
            };

            // Penceresi tam yüklendikten sonra Shown eventi ile HUD ve cihaz testini zincirleme başlatıyoruz
            frmOkc.Shown += (s, e) => YaziciyaFisiGonder();

            // Blocks until one of the paths above closes the window, after which the using
            // disposes it.
            frmOkc.ShowDialog();

            // Kasaya B-Memo fişi dönüşü yaptır
            return !bilgiFisineGec;
        }
    }
}
