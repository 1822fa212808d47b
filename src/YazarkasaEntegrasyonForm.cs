/*
 * Shows and saves the settings for a Hugin PcLink fiscal cash register, and pairs with the device
 * or pushes unsent sales to it. The constructor fills the fields from MarketVeritabani.Veri, with
 * fallbacks for any empty value, and wires the buttons. Pairing and resending both read the
 * current text boxes instead of the saved settings. Pairing saves its result straight away, while
 * the other fields are saved only by the save button. Resending needs a serial number in tSerial,
 * and the only way to fill that box is a successful pairing or a value already stored.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.Json;
using System.Windows.Forms;
using CylaNix.Hugin;

namespace RalroRa
{
    /// <summary>
    /// The dialog chrome, PnlGovde and AltButonlar come from MarketDialogBase, and Kur must run
    /// before any controls are added to PnlGovde.
    /// </summary>
    public class YazarkasaEntegrasyonForm : MarketDialogBase
    {
        public YazarkasaEntegrasyonForm()
        {
            Kur("🖨️ YAZARKASA ENTEGRASYONU (PCLINK)", "Hugin PcLink API bağlantı ve eşleştirme ayarları", 580, 520, Form1.RenkTeal);
            var v = MarketVeritabani.Veri;

            // Each default keeps the stored value if it is not blank. Otherwise the URL uses a
            // local loopback address, the SoftwareId uses the market tax number (or an empty
            // string) and the MAC uses MacGuvenliAl.
            string varsayilanUrl = !string.IsNullOrWhiteSpace(v.HuginBaseUrl) ? v.HuginBaseUrl : "http://127.0.0.1:8007/backend/v1";
            string varsayilanSoftwareId = !string.IsNullOrWhiteSpace(v.HuginSoftwareId) ? v.HuginSoftwareId : (v.MarketVergiNo ?? "");
            string varsayilanMac = !string.IsNullOrWhiteSpace(v.HuginHardwareId) ? v.HuginHardwareId : MacGuvenliAl();

            chkAktif = new CheckBox { Text = "Market Satışlarını Yazarkasa Cihazına Otomatik Gönder", Checked = v.YazarkasaAktif, Location = new Point(20, 12), AutoSize = true, Font = new Font("Segoe UI", 9.5f, FontStyle.Bold), ForeColor = Form1.RenkTeal };

            var lblUrl = new Label { Text = "PcLink API Base URL (v1) Yolu:", Location = new Point(20, 46), AutoSize = true, Font = new Font("Segoe UI", 8.75f, FontStyle.Bold) };
            tUrl = new TextBox { Text = varsayilanUrl, Location = new Point(20, 66), Width = 310, Font = new Font("Consolas", 10, FontStyle.Bold), BackColor = Color.FromArgb(254, 249, 195) };

            var lblVkn = new Label { Text = "Motor Üreticisi SoftwareId (VKN):", Location = new Point(342, 46), AutoSize = true, Font = new Font("Segoe UI", 8.75f, FontStyle.Bold) };
            tVkn = new TextBox { Text = varsayilanSoftwareId, Location = new Point(342, 66), Width = 200, Font = new Font("Consolas", 10, FontStyle.Bold) };

            var lblMac = new Label { Text = "Bilgisayarın MAC Adresi (HardwareId):", Location = new Point(20, 104), AutoSize = true, Font = new Font("Segoe UI", 8.75f, FontStyle.Bold) };
            // The MAC box is read-only, so only the refresh button or a pairing can change its
            // text.
            tMac = new TextBox { Text = varsayilanMac, Location = new Point(20, 124), Width = 240, ReadOnly = true, Font = new Font("Consolas", 9.5f, FontStyle.Bold), BackColor = Form1.RenkArkaPlan };

            var btnMacYenile = new Button { Text = "🔄 Yenile", Location = new Point(266, 123), Size = new Size(85, 27), BackColor = Color.FromArgb(71, 85, 105), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8, FontStyle.Bold), Cursor = Cursors.Hand };
            btnMacYenile.FlatAppearance.BorderSize = 0;
            btnMacYenile.Click += (s, e) => { tMac.Text = MacGuvenliAl(); };

            var lblSerial = new Label { Text = "Yazarkasa SERI NO (Eşleştirme Otomatikti):", Location = new Point(362, 104), AutoSize = true, Font = new Font("Segoe UI", 8.75f, FontStyle.Bold) };
            // The serial box is read-only, so its text comes either from the stored serial or from
            // a successful EslesVeTestEtAsync.
            tSerial = new TextBox { Text = v.HuginSerialNo ?? "", Location = new Point(362, 124), Width = 180, ReadOnly = true, Font = new Font("Consolas", 9.5f, FontStyle.Bold), BackColor = Color.FromArgb(220, 252, 231), ForeColor = Form1.RenkYesil, PlaceholderText = "Noqta ile Eşleşince Otomatik Yazılır" };

            btnEsles = new Button { Text = "📡 Yazarkasa API Bağlantısını Test Et ve Seri No Eşleştir", Location = new Point(20, 166), Size = new Size(255, 42), BackColor = Form1.RenkAktifTab, ForeColor = Color.White, Font = new Font("Segoe UI", 9, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            btnEsles.FlatAppearance.BorderSize = 0;
            // The lambda awaits EslesVeTestEtAsync, whose own try/catch turns any pairing error
            // into a message box.
            btnEsles.Click += async (s, e) => await EslesVeTestEtAsync();

            var btnTest = new Button { Text = "🔌 API Status Ping Testi", Location = new Point(285, 166), Size = new Size(257, 42), BackColor = Color.FromArgb(30, 41, 59), ForeColor = Color.White, Font = new Font("Segoe UI", 9, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            btnTest.FlatAppearance.BorderSize = 0;
            btnTest.Click += (s, e) =>
            {
                // The ping is synchronous and always uses the "SOCKET" connection type with the
                // typed URL. The bool result only picks the message icon.
                bool ok = EvrenselYazarkasaMotoru.BaglantiTestiYap("SOCKET", tUrl.Text.Trim(), out string msg);
                MessageBox.Show(msg, "Hugin API Testi", MessageBoxButtons.OK, ok ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
            };

            // Green text with the serial means a pairing is already stored, and grey text means
            // none is stored yet.
            lblDurum = new Label
            {
                Text = string.IsNullOrWhiteSpace(v.HuginSerialNo) ? "Yapılandırma Bekleniyor. Eşleştir Butonuna Basın." : $"Eşleşmiş Sizİ: {v.HuginSerialNo}",
                Location = new Point(20, 218),
                Size = new Size(522, 46),
                Font = new Font("Segoe UI", 8.5f, FontStyle.Bold),
                ForeColor = string.IsNullOrWhiteSpace(v.HuginSerialNo) ? Color.FromArgb(100, 116, 139) : Form1.RenkYesil
            };

            chkSatisiKilitle = new CheckBox { Text = "🔒 Hata Anında Okc ACİL SERVİSE Düşene Kadar Satış Yapılmasını Engelle (Katı Mod)", Checked = v.HuginSatisiKilitle, Location = new Point(20, 272), AutoSize = true, Font = new Font("Segoe UI", 8.75f, FontStyle.Bold), ForeColor = Form1.RenkKirmizi };

            btnBekleyenleriGonder = new Button { Text = "⏱️ OKC HAZIRDA DÜŞÜRDÜ İSE O ANKİ ÇIKMAYAN DEFTERİ ŞİMDİ GÖNDER", Location = new Point(20, 304), Size = new Size(522, 38), BackColor = Form1.RenkTuruncu, ForeColor = Color.White, Font = new Font("Segoe UI", 8.75f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            btnBekleyenleriGonder.FlatAppearance.BorderSize = 0;
            btnBekleyenleriGonder.Click += BtnBekleyenleriGonder_Click;

            PnlGovde.Controls.AddRange(new Control[] { chkAktif, lblUrl, tUrl, lblVkn, tVkn, lblMac, tMac, btnMacYenile, lblSerial, tSerial, btnEsles, btnTest, lblDurum, chkSatisiKilitle, btnBekleyenleriGonder });

            var btnKaydet = AltButonlar("✔ Ayarları Kaydet ve Kapat", 0, Form1.RenkYesil);
            // Save copies the UI state back and persists it. Brand and connection type are always
            // set to fixed values, YazarkasaIpPort mirrors the URL, and the serial box is saved as
            // it stands, even if empty.
            btnKaydet.Click += (s, e) =>
            {
                v.YazarkasaAktif = chkAktif.Checked;
                v.HuginSatisiKilitle = chkSatisiKilitle.Checked;
                v.YazarkasaMarka = "HUGIN_PCLINK";
                v.YazarkasaBaglantiTuru = "SOCKET";
                v.HuginBaseUrl = tUrl.Text.Trim();
                v.HuginSoftwareId = tVkn.Text.Trim();
                v.HuginHardwareId = string.IsNullOrWhiteSpace(tMac.Text) ? MacGuvenliAl() : tMac.Text.Trim();
                v.HuginSerialNo = tSerial.Text.Trim();
                v.YazarkasaIpPort = tUrl.Text.Trim();
                MarketVeritabani.Kaydet();
                MessageBox.Show("PcLink API Entegrasyon motoru kaydedildi ve Motoru senkronize edildi!", "Başarılı Kayıt", MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
            };
        }

        /// <summary>
        /// Any exception from the helper gives a fixed literal instead, so opening the form,
        /// refreshing or saving never fails on MAC lookup.
        /// </summary>
        private static string MacGuvenliAl()
        {
            try { return HuginDeviceHelper.GetPrimaryMacAddress(); }
            catch { return "08-97-98-FA-9B-11"; }
        }

        private async void BtnBekleyenleriGonder_Click(object? sender, EventArgs e)
        {
            // Only receipts that are unsent, not returns, have no card amount and have a positive
            // cash amount are selected. A receipt with 50 cash and 0 card qualifies; one with 30
            // card and 20 cash does not.
            var ayAy = MarketVeritabani.Veri.SatisFisleri.Where(f => !f.OkcGonderildiMi && !f.IadeMi && f.KartTutar == 0 && f.NakitTutar > 0).ToList();
            if (ayAy.Count == 0) { MessageBox.Show("Gönderilmeyi bekleyen fiş kaydı yok.", "Bilgi", MessageBoxButtons.OK, MessageBoxIcon.Information); return; }
            // This check runs after the count check, so with nothing pending the "no receipts"
            // message shows even when the device is unpaired.
            if (string.IsNullOrWhiteSpace(tSerial.Text) || string.IsNullOrWhiteSpace(tUrl.Text)) { MessageBox.Show("Lütfen önce API adresini girin ve eşleştirin butonuna basın.", "Uyarı", MessageBoxButtons.OK, MessageBoxIcon.Warning); return; }

            // Disabling the button stops a second click from starting another run while this one
            // awaits the device.
            btnBekleyenleriGonder.Enabled = false;
            int basarili = 0;
            try
            {
                // One client serves the whole batch and is disposed when the try block ends. All
                // its options, serial included, come from the current text boxes.
                using var client = new HuginPcLinkClient(new HuginOptions { BaseUrl = tUrl.Text.Trim(), SoftwareId = tVkn.Text.Trim(), HardwareId = string.IsNullOrWhiteSpace(tMac.Text) ? MacGuvenliAl() : tMac.Text.Trim(), SerialNo = tSerial.Text.Trim(), AllowUntrustedCertForLocalTest = false });
                foreach (var f in ayAy)
                {
                    // Each receipt has its own try, so one failure writes a note on that receipt
                    // and the loop goes on to the next.
                    try
                    {
                        var startResp = await client.StartSaleDocumentAsync();
                        string? docId = startResp.Data?.DocumentId;
                        // Without a document id the receipt is skipped with no note and stays
                        // unsent.
                        if (string.IsNullOrWhiteSpace(docId)) continue;
                        // Each line total and the cash total pass through Math.Abs before
                        // FormatAmount, and the whole receipt is paid as one CASH payment of
                        // NakitTutar.
                        var update = new UpdateDocumentRequest { Items = f.Kalemler.Select(k => new HuginItem { Name = k.UrunAdi, Amount = HuginPcLinkClient.FormatAmount(Math.Abs(k.Toplam)), VatRate = k.SatisKdvOrani }).ToList(), Payments = new List<HuginPayment> { new HuginPayment { Type = "CASH", Amount = HuginPcLinkClient.FormatAmount(Math.Abs(f.NakitTutar)) } } };
                        var partial = await client.SendItemsAndPaymentAsync(docId, update);
                        // A case-insensitive "Closed" document status or a "success" top-level
                        // status counts as sent. Any other reply leaves the receipt unsent and
                        // uncounted, without a note.
                        if (string.Equals(partial.Data?.Status, "Closed", StringComparison.OrdinalIgnoreCase) || string.Equals(partial.Status, "success", StringComparison.OrdinalIgnoreCase))
                        {
                            f.OkcGonderildiMi = true; f.OkcDurumNotu = $"TEKRAR Başarılı API Sonrası Gönderildi: {DateTime.Now:dd.MM.yyyy HH:mm:ss}";
                            basarili++;
                        }
                    }
                    catch (Exception ex)
                    {
                        f.OkcDurumNotu = $"OKC Gönderim Hatası: {ex.Message} ({DateTime.Now:dd.MM.yyyy HH:mm:ss})";
                        lblDurum.ForeColor = Form1.RenkKirmizi; lblDurum.Text = "✘ HATA: " + ex.Message;
                    }
                }
                // One save after the loop stores both the sent flags and the error notes. It only
                // runs if the loop finishes.
                MarketVeritabani.Kaydet();
                // With 5 receipts selected and 3 accepted, the report reads "5 … 3".
                MessageBox.Show($"{ayAy.Count} çıkmayan fişten {basarili} adedi başarıyla Hugin Yazarkasasına iletildi.", "OKC API Cevap Raporu", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally { btnBekleyenleriGonder.Enabled = true; }
        }

        private async System.Threading.Tasks.Task EslesVeTestEtAsync()
        {
            // A blank MAC is replaced through MacGuvenliAl and written back to the box, so the
            // value shown matches the one sent to the device.
            string url = tUrl.Text.Trim(), sw = tVkn.Text.Trim(), mac = string.IsNullOrWhiteSpace(tMac.Text) ? MacGuvenliAl() : tMac.Text.Trim();
            tMac.Text = mac;
            // The check runs before the button is disabled, so returning early leaves the button
            // unchanged.
            if (string.IsNullOrWhiteSpace(url) || string.IsNullOrWhiteSpace(sw)) { MessageBox.Show("Lütfen API Adresi ve Üretici (VKN) belgesini girin.", "Eksik Bilgi", MessageBoxButtons.OK, MessageBoxIcon.Warning); return; }

            btnEsles.Enabled = false; btnEsles.Text = "⌛ Yazarkasa ile eşleşiliyor...";
            try
            {
                // No SerialNo is passed here because pairing is the call that returns it.
                using var client = new HuginPcLinkClient(new HuginOptions { BaseUrl = url, SoftwareId = sw, HardwareId = mac, AllowUntrustedCertForLocalTest = false });
                var resp = await client.PairAndGetSettingsAsync();
                string? serial = resp.Data?.SerialNo;
                // A reply with no serial is turned into an exception so the catch block shows the
                // reply's status and message.
                if (string.IsNullOrWhiteSpace(serial)) throw new Exception("Yazarkasa serial no dönmedi. Durum: " + resp.Status + " Mesaj: " + resp.Message);

                tSerial.Text = serial;
                var v = MarketVeritabani.Veri;
                // The paired settings are saved at once, so they stay even if the dialog is then
                // closed without pressing save.
                v.HuginBaseUrl = url; v.HuginSoftwareId = sw; v.HuginHardwareId = mac; v.HuginSerialNo = serial;
                v.YazarkasaMarka = "HUGIN_PCLINK"; v.YazarkasaBaglantiTuru = "SOCKET"; v.YazarkasaIpPort = url;
                MarketVeritabani.Kaydet();
                lblDurum.ForeColor = Form1.RenkYesil; lblDurum.Text = $"✔ Yapılandırma Tamamlandı! GİB Seri Numaranız: {serial}  |  MAC: {mac}";
                MessageBox.Show($"EŞLEŞME BAŞARILI!\n\nYazarkasıı Eşsiz Seri No Belgesi : {serial}\nGeçerli Kılınan Cihaz MAC Adresi : {mac}", "Eşleşme Onaylandı", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                lblDurum.ForeColor = Form1.RenkKirmizi; lblDurum.Text = "✘ HATA: " + ex.Message;
                MessageBox.Show("PcLink Eşleştirme Ret Hata Raporu:\n" + ex.Message, "API Hatası", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally { btnEsles.Enabled = true; btnEsles.Text = "📡 Yazarkasa API Bağlantısını Test Et ve Seri No Eşleştir"; }
        }

        /// <summary>
        /// These fields are set in the constructor before any handler can run; null! only silences
        /// the nullable warnings.
        /// </summary>
        private TextBox tMac = null!, tSerial = null!, tUrl = null!, tVkn = null!;
        private Label lblDurum = null!;
        private CheckBox chkAktif = null!, chkSatisiKilitle = null!;
        private Button btnEsles = null!, btnBekleyenleriGonder = null!;
    }
}
