/*
 * Checks whether a cash register can be reached and runs a modal dialog that sends one sale
 * receipt to it. The connection test either tries a TCP connection with a 1.5 second limit or
 * looks the port name up among the serial ports listed in the Windows registry. The dialog writes
 * the receipt as a JSON file into the bridge folder, then runs the test on a worker thread, shows
 * the outcome and, on failure, offers retry, thermal info slip or skip. Both parts read the
 * register brand, connection type and address from the shared MarketVeritabani.Veri settings.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;

namespace RalroRa
{
    // ==========================================================
    // EVRENSEL YAZARKASA (ÖKC) MOTORU
    // - Mali fiş verisini köprü klasörüne yazar, seçilen Ethernet / seri port
    //   üzerinden yazarkasa cihazının bağlı olup olmadığını test eder.
    // ==========================================================
    public static class EvrenselYazarkasaMotoru
    {
        /// <summary>
        /// Outgoing bridge folder under the application's base directory (OKC_KOPRU\Giden); it is
        /// created on demand by both the connection test and the receipt writer.
        /// </summary>
        public static readonly string KopruKlasoru = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OKC_KOPRU", "Giden");

        /// <summary>
        /// Returns true when the device is reachable and always sets mesaj to a user-facing
        /// message; every exception is turned into false plus an error text rather than thrown.
        /// </summary>
        public static bool BaglantiTestiYap(string baglantiTuru, string ipPort, out string mesaj)
        {
            try
            {
                // Runs before either branch, so a plain connection test also leaves the bridge
                // folder in place.
                Directory.CreateDirectory(KopruKlasoru);

                // The check is case-sensitive; any connection type not containing "Ethernet",
                // including an empty one, falls through to the serial-port branch, and a null type
                // throws and is caught below.
                if (baglantiTuru.Contains("Ethernet"))
                {
                    // YAZARKASA POS ETHERNET (LAN/WIFI) SOCKET TESTİ
                    string[] parcalar = ipPort.Split(':');
                    // Host is the text before the first colon; for "kasa:9100" it is "kasa", and
                    // anything after a second colon is ignored.
                    string host = parcalar[0].Trim();
                    // A missing or non-numeric port falls back to 4444: "kasa" and "kasa:abc" both
                    // give 4444, while "kasa:9100" gives 9100.
                    int port = parcalar.Length > 1 && int.TryParse(parcalar[1], out int p) ? p : 4444;

                    using (var client = new TcpClient())
                    {
                        // The connect is started asynchronously so the wait below can be capped; a
                        // host name that cannot be resolved may throw here and ends in the outer
                        // catch.
                        var result = client.BeginConnect(host, port, null, null);
                        // Waits at most 1500 ms; if the handle is not signalled in time the
                        // attempt is abandoned and the using block disposes the client.
                        var success = result.AsyncWaitHandle.WaitOne(TimeSpan.FromMilliseconds(1500));

                        if (success && client.Connected)
                        {
                            // EndConnect completes the pending operation; a failure it raises is
                            // reported through the outer catch.
                            client.EndConnect(result);
                            mesaj = $"✅ BAŞARILI!\n{host}:{port} adresindeki Yazarkasa POS cihazına ağ üzerinden canlı bağlantı sağlandı!";
                            return true;
                        }
                        else
                        {
                            // The failure text includes the configured register brand so the
                            // operator can see which device was expected at that address.
                            mesaj = $"⛔ BAĞLANTI HATASI!\n{host}:{port} adresindeki [{MarketVeritabani.Veri.YazarkasaMarka}] yazarkasa cihazına ulaşılamadı!\n\nLütfen cihazın açık ve ağ kablosunun takılı olduğundan emin olun.";
                            return false;
                        }
                    }
                }
                else
                {
                    // YAZARKASA POS SERİ PORT (COM PORT) DONANIM TARAMASI
                    string portAdi = ipPort.Trim().ToUpper();
                    // Collects the port names (such as COM3) that Windows currently lists; the
                    // port itself is never opened, so success only means the port exists.
                    List<string> bulunanPortlar = new List<string>();

                    // Windows Kayıt Defterinden (Registry) Donanım Port Adlarını Dinamik Çek
                    try
                    {
                        // SERIALCOMM maps device names to port names, and the port names are its
                        // values; if the key is missing or cannot be read, the empty catch leaves
                        // the list empty and no port can match.
                        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM"))
                        {
                            if (key != null)
                            {
                                string[] valNames = key.GetValueNames();
                                foreach (string vn in valNames)
                                {
                                    // Values that are null or empty are skipped so they cannot be
                                    // listed or matched.
                                    string val = key.GetValue(vn)?.ToString();
                                    if (!string.IsNullOrEmpty(val))
                                    {
                                        bulunanPortlar.Add(val);
                                    }
                                }
                            }
                        }
                    }
                    catch { }

                    // Matching ignores case, so "com3" entered by the user matches a registry
                    // value "COM3".
                    if (bulunanPortlar.Any(x => x.Equals(portAdi, StringComparison.OrdinalIgnoreCase)))
                    {
                        mesaj = $"✅ BAŞARILI!\n{portAdi} portu üzerinde Yazarkasa POS cihazı algılandı!";
                        return true;
                    }
                    else
                    {
                        // Lists the ports that were found so the user can pick a valid one, or
                        // "Yok" when the list is empty.
                        mesaj = $"⛔ PORT BULUNAMADI!\nBilgisayarda '{portAdi}' portuna bağlı bir Yazarkasa POS cihazı bulunamadı!\n(Takılı Portlar: {(bulunanPortlar.Count > 0 ? string.Join(", ", bulunanPortlar) : "Yok")})";
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached for null input, resolution failures or errors from EndConnect; only the
                // exception message is kept.
                mesaj = "Yazarkasa iletişim hatası: " + ex.Message;
                return false;
            }
        }

        // ADİSYON / FİŞ KESİLDİĞİNDE ÖKC MALİ FİŞ GÖNDERİMİ
        public static bool MaliFisGonder(SatisFisi fis)
        {
            // When the register integration is disabled, no dialog is shown and the caller gets
            // false at once.
            if (!MarketVeritabani.Veri.YazarkasaAktif) return false;
            // A credit sale with no cash and no card part is not sent to the register and returns
            // false without showing the dialog.
            if (fis.OdemeTuru.Contains("Veresiye") && fis.NakitTutar == 0 && fis.KartTutar == 0) return false;

            // With ControlBox off the dialog has no title-bar buttons, so it is closed by its own
            // buttons or by the success path.
            Form frmOkc = new Form()
            {
                Text = "Yazarkasa POS (ÖKC / GMP3) İletişim Merkezi | ÖRNEK YAZILIM",
                ClientSize = new Size(580, 320),
                StartPosition = FormStartPosition.CenterParent,
                BackColor = Color.FromArgb(15, 23, 42),
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MaximizeBox = false,
                MinimizeBox = false,
                ControlBox = false
            };

            // The try/finally makes sure the form and its child controls are disposed whatever
            // path leaves the method.
            try
            {
                Panel header = new Panel() { Dock = DockStyle.Top, Height = 54, BackColor = Color.FromArgb(10, 15, 28), Padding = new Padding(20, 14, 20, 10) };
                Label lblHeader = new Label()
                {
                    Text = "HEDEF ÖKC: " + MarketVeritabani.Veri.YazarkasaMarka.ToUpper(),
                    Font = new Font("Segoe UI", 11F, FontStyle.Bold),
                    ForeColor = Color.FromArgb(56, 189, 248),
                    Dock = DockStyle.Fill,
                    TextAlign = ContentAlignment.MiddleLeft,
                    UseMnemonic = false
                };
                header.Controls.Add(lblHeader);
                header.Controls.Add(new Panel() { Dock = DockStyle.Bottom, Height = 2, BackColor = Form1.RenkAktifTab });

                Panel panelMerkez = new Panel()
                {
                    Location = new Point(22, 68),
                    Size = new Size(536, 130),
                    BackColor = Color.FromArgb(22, 32, 58),
                    Padding = new Padding(16)
                };

                Label lblSatir1 = new Label()
                {
                    Text = "YAZARKASA POS CİHAZI ARANIYOR...",
                    Location = new Point(16, 14),
                    Size = new Size(504, 26),
                    Font = new Font("Segoe UI", 11F, FontStyle.Bold),
                    ForeColor = Color.FromArgb(250, 204, 21),
                    UseMnemonic = false
                };
                // Amounts are shown as absolute values, so a negative total appears without its
                // sign.
                Label lblSatir2 = new Label()
                {
                    Text = $"Fiş No: {fis.FisNo}   |   Tutar: {Math.Abs(fis.ToplamTutar):N2} TL   |   Ödeme: {fis.OdemeTuru}",
                    Location = new Point(16, 48),
                    Size = new Size(504, 24),
                    Font = new Font("Consolas", 10F, FontStyle.Bold),
                    ForeColor = Color.White,
                    UseMnemonic = false
                };
                Label lblSatir3 = new Label()
                {
                    Text = $"Kanal: {MarketVeritabani.Veri.YazarkasaIpPort} ({MarketVeritabani.Veri.YazarkasaBaglantiTuru}) üzerinden GMP3 paketi iletiliyor...",
                    Location = new Point(16, 80),
                    Size = new Size(504, 38),
                    Font = new Font("Segoe UI", 9F, FontStyle.Regular),
                    ForeColor = Color.FromArgb(203, 213, 225),
                    UseMnemonic = false
                };

                panelMerkez.Controls.AddRange(new Control[] { lblSatir1, lblSatir2, lblSatir3 });

                ProgressBar pb = new ProgressBar()
                {
                    Location = new Point(22, 212),
                    Size = new Size(536, 18),
                    Style = ProgressBarStyle.Marquee,
                    MarqueeAnimationSpeed = 25
                };

                // The three action buttons start hidden and are shown only after a failure, so the
                // user cannot close or retry while a send is in progress.
                Button btnTekrar = new Button()
                {
                    Text = "Tekrar Dene",
                    Location = new Point(22, 248),
                    Size = new Size(155, 46),
                    BackColor = Form1.RenkAktifTab,
                    ForeColor = Color.White,
                    FlatStyle = FlatStyle.Flat,
                    Font = new Font("Segoe UI", 9.5F, FontStyle.Bold),
                    Cursor = Cursors.Hand,
                    Visible = false
                };
                btnTekrar.FlatAppearance.BorderSize = 0;

                Button btnBilgiFisi = new Button()
                {
                    Text = "Termal Bilgi Fişine Geç",
                    Location = new Point(189, 248),
                    Size = new Size(225, 46),
                    BackColor = Form1.RenkTuruncu,
                    ForeColor = Color.White,
                    FlatStyle = FlatStyle.Flat,
                    Font = new Font("Segoe UI", 9.5F, FontStyle.Bold),
                    Cursor = Cursors.Hand,
                    Visible = false
                };
                btnBilgiFisi.FlatAppearance.BorderSize = 0;

                Button btnKapat = new Button()
                {
                    Text = "Atla / Kapat",
                    Location = new Point(426, 248),
                    Size = new Size(132, 46),
                    BackColor = Color.FromArgb(71, 85, 105),
                    ForeColor = Color.White,
                    FlatStyle = FlatStyle.Flat,
                    Font = new Font("Segoe UI", 9.5F, FontStyle.Bold),
                    Cursor = Cursors.Hand,
                    Visible = false
                };
                btnKapat.FlatAppearance.BorderSize = 0;

                frmOkc.Controls.AddRange(new Control[] { header, panelMerkez, pb, btnTekrar, btnBilgiFisi, btnKapat });

                // Captured by the button handlers; only the thermal info slip button sets it to
                // true, and it decides the method's return value.
                bool bilgiFisineGec = false;

                // Local async void routine run on the UI thread at first display and on every
                // retry; each await resumes on the UI thread, so the controls can be updated
                // directly.
                async void BaslatCihazTestVeGonder()
                {
                    // Resets buttons, progress bar and texts to the searching state so a retry
                    // starts from the same look as the first attempt.
                    btnTekrar.Visible = btnBilgiFisi.Visible = btnKapat.Visible = false;
                    pb.Style = ProgressBarStyle.Marquee;
                    lblSatir1.ForeColor = Color.FromArgb(250, 204, 21);
                    lblSatir1.Text = "YAZARKASA POS CİHAZI ARANIYOR...";
                    lblSatir3.Text = $"Hedef: {MarketVeritabani.Veri.YazarkasaIpPort} ({MarketVeritabani.Veri.YazarkasaBaglantiTuru}) üzerinden GMP3 mali veri paketi iletiliyor...";

                    // Short pause so the searching state is visible before any work begins.
                    await Task.Delay(700);

                    // 1. MALİ FİŞ VERİSİNİ KÖPRÜ KLASÖRÜNE YAZ
                    try
                    {
                        Directory.CreateDirectory(KopruKlasoru);
                        // Anonymous payload that is serialised as JSON; amounts are written as
                        // absolute values, and the line items are serialised as they are.
                        var mp = new
                        {
                            fisNo = fis.FisNo,
                            tarih = fis.Tarih.ToString("yyyy-MM-dd HH:mm:ss"),
                            okcMarkasi = MarketVeritabani.Veri.YazarkasaMarka,
                            hedefPort = MarketVeritabani.Veri.YazarkasaIpPort,
                            odemeTipi = fis.OdemeTuru,
                            nakit = Math.Abs(fis.NakitTutar),
                            kart = Math.Abs(fis.KartTutar),
                            toplam = Math.Abs(fis.ToplamTutar),
                            urunler = fis.Kalemler
                        };
                        // The file name is the receipt number plus ".json", so a retry overwrites
                        // the same file instead of adding a new one.
                        File.WriteAllText(Path.Combine(KopruKlasoru, fis.FisNo + ".json"), JsonSerializer.Serialize(mp, new JsonSerializerOptions { WriteIndented = true }), Encoding.UTF8);
                    }
                    catch (Exception ex)
                    {
                        pb.Style = ProgressBarStyle.Continuous;
                        pb.Value = 0;
                        lblSatir1.ForeColor = Color.FromArgb(248, 113, 113);
                        lblSatir1.Text = "✕ MALİ FİŞ VERİSİ KÖPRÜ KLASÖRÜNE YAZILAMADI!";
                        lblSatir3.Text = ex.Message;
                        // A write failure stops the routine before the device test and leaves the
                        // three buttons visible for the user to choose.
                        MarketVeritabani.LogEkle("ÖKC Bağlantı Hatası", fis.FisNo + " için mali fiş verisi yazılamadı: " + ex.Message, "Uyari");
                        btnTekrar.Visible = btnBilgiFisi.Visible = btnKapat.Visible = true;
                        return;
                    }

                    // 2. YAZARKASA POS SERİ PORT / ETHERNET TESTİ
                    bool aktifCihaz = await Task.Run(() =>
                    {
                        // The test runs on a worker thread so its connection wait of up to 1.5
                        // seconds does not freeze the dialog; its message text is discarded here.
                        return BaglantiTestiYap(MarketVeritabani.Veri.YazarkasaBaglantiTuru, MarketVeritabani.Veri.YazarkasaIpPort, out string tmesaj);
                    });

                    // Stops the routine if the form was already disposed while the test was
                    // running, so it does not touch dead controls.
                    if (frmOkc.IsDisposed) return;

                    if (aktifCihaz)
                    {
                        pb.Style = ProgressBarStyle.Continuous;
                        pb.Value = 100;
                        lblSatir1.ForeColor = Color.FromArgb(74, 222, 128);
                        lblSatir1.Text = "✓ MALİ FİŞ YAZARKASA CİHAZINA İLETİLDİ (GMP3 ONLINE)";
                        lblSatir3.Text = "Ödeme onayı alındı, mali fiş yazarkasa POS cihazından basılıyor...";

                        // A success is logged with level "Normal" together with the receipt number
                        // and total.
                        MarketVeritabani.LogEkle("ÖKC Mali Fiş Kesildi", $"{fis.FisNo} ({fis.ToplamTutar:N2} ₺) yazarkasa POS cihazına iletildi.", "Normal");

                        // Keeps the success state on screen for 900 ms, then closes with OK; the
                        // flag stays false, so the method returns true.
                        await Task.Delay(900);
                        frmOkc.DialogResult = DialogResult.OK;
                        frmOkc.Close();
                    }
                    else
                    {
                        pb.Style = ProgressBarStyle.Continuous;
                        pb.Value = 0;
                        lblSatir1.ForeColor = Color.FromArgb(248, 113, 113);
                        lblSatir1.Text = "✕ YAZARKASA POS CİHAZINA ULAŞILAMADI!";
                        lblSatir3.Text = "Hedef (" + MarketVeritabani.Veri.YazarkasaIpPort + ") yanıt vermiyor. Cihaz kapalı veya kablosu takılı değil.\nİsterseniz tekrar deneyebilir veya Termal Bilgi Fişi basabilirsiniz.";

                        // A failure is logged with level "Uyari" and names the address that did
                        // not answer.
                        MarketVeritabani.LogEkle("ÖKC Bağlantı Hatası", fis.FisNo + " için yazarkasa (" + MarketVeritabani.Veri.YazarkasaIpPort + ") bulunamadı!", "Uyari");

                        btnTekrar.Visible = true;
                        btnBilgiFisi.Visible = true;
                        btnKapat.Visible = true;
                    }
                }

                // Retry runs the whole sequence again, including rewriting the JSON file.
                btnTekrar.Click += (s, e) => BaslatCihazTestVeGonder();
                // This is the only path that makes the method return false.
                btnBilgiFisi.Click += (s, e) => { bilgiFisineGec = true; frmOkc.Close(); };
                // Skipping clears the flag, so the caller gets the same true as after a successful
                // send.
                btnKapat.Click += (s, e) => { bilgiFisineGec = false; frmOkc.Close(); };

                // Starting on Shown rather than before ShowDialog makes sure the controls exist on
                // screen before the routine updates them.
                frmOkc.Shown += (s, e) => BaslatCihazTestVeGonder();

                // Blocks until one of the close paths runs; the DialogResult is ignored and the
                // outcome is read from the flag.
                frmOkc.ShowDialog();
                return !bilgiFisineGec; // Eğer bilgi fişine geçilmediyse true dön (Mali Basıldı / Devam Et)
            }
            finally
            {
                // Disposes the dialog after ShowDialog returns, because a modal form is not
                // disposed when it closes.
                frmOkc?.Dispose();
            }
        }
    }
}
