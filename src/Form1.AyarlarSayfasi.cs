/*
 * Builds the settings page into pnlContent as a two-column table. The left column shows the shop
 * name, tax number and address read-only and lets the receipt note, customer-display text, paper
 * width and VAT option be edited. Its save button writes those four values into
 * MarketVeritabani.Veri and then calls MarketVeritabani.Kaydet. The right column shows a status
 * line built once from Veri, plus buttons for backup, restore, the shared database path, import
 * and device dialogs. Several buttons need the matching module flag or approval from
 * ServisModulKilitForm, and most rebuild the page with SayfaGoster("Ayarlar") afterwards so the
 * status line is current.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Windows.Forms;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Creates a fresh set of controls on every call. All of them are locals, reached later
        /// only through the handler closures.
        /// </summary>
        private void SayfaAyarlarCiz()
        {
            TableLayoutPanel tlp = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1 };
            tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 52f));
            tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 48f));

            // The 10 px right margin separates the two columns.
            Panel pnlFis = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Margin = new Padding(0, 0, 10, 0), Padding = new Padding(25) };
            // The three grey boxes are ReadOnly and the save handler never reads them, so this
            // page cannot change the shop name, tax number or address.
            TextBox tFirma = new TextBox { Text = MarketVeritabani.Veri.MarketAdi, Location = new Point(20, 68), Width = 440, Font = new Font("Segoe UI", 10f, FontStyle.Bold), ReadOnly = true, BackColor = Color.FromArgb(226, 232, 240), ForeColor = Color.FromArgb(30, 41, 59) };
            TextBox tVergi = new TextBox { Text = MarketVeritabani.Veri.MarketVergiNo, Location = new Point(20, 122), Width = 440, Font = new Font("Consolas", 10f, FontStyle.Bold), ReadOnly = true, BackColor = Color.FromArgb(226, 232, 240), ForeColor = RenkKirmizi };
            TextBox tAdres = new TextBox { Text = MarketVeritabani.Veri.MarketAdresTel, Location = new Point(20, 176), Width = 440, Font = new Font("Segoe UI", 10f, FontStyle.Bold), ReadOnly = true, BackColor = Color.FromArgb(226, 232, 240), ForeColor = Color.FromArgb(30, 41, 59) };
            
            TextBox tAltNot = new TextBox { Text = MarketVeritabani.Veri.FisAltNotu, Location = new Point(20, 230), Width = 440, Font = new Font("Segoe UI", 10f) };
            TextBox tKayan = new TextBox { Text = MarketVeritabani.Veri.MusteriEkraniKayanYazi, Location = new Point(20, 284), Width = 440, Font = new Font("Segoe UI", 10f) };
            // DropDownList limits the choice to the two items. Assigning Text selects the item
            // whose text matches the stored FisKagitBoyutu, and a stored value that matches
            // neither leaves nothing selected.
            ComboBox cmbKagit = new ComboBox { Location = new Point(220, 322), Width = 240, Font = new Font("Segoe UI", 10f), DropDownStyle = ComboBoxStyle.DropDownList };
            cmbKagit.Items.AddRange(new object[] { "80mm Standart Termal Fiş", "58mm Dar Termal Fiş" }); 
            cmbKagit.Text = MarketVeritabani.Veri.FisKagitBoyutu;
            CheckBox chkFisteKdv = new CheckBox { Text = "Bilgi fişinde ürünlerin yanında KDV oranını göster", Location = new Point(20, 358), AutoSize = true, Checked = MarketVeritabani.Veri.FisteKdvGoster, Font = new Font("Segoe UI", 9f, FontStyle.Bold) };

            Button btnKaydet = new Button { Text = "✓ FİŞ VE MAĞAZA AYARLARINI KAYDET", Location = new Point(20, 392), Size = new Size(440, 46), BackColor = RenkAktifTab, ForeColor = Color.White, Font = new Font("Segoe UI", 10f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            btnKaydet.FlatAppearance.BorderSize = 0;
            // Copies the editable fields into Veri, trimming the two text boxes, then persists
            // everything with a single Kaydet call. The page is not rebuilt afterwards.
            btnKaydet.Click += (s, e) => 
            {
                MarketVeritabani.Veri.FisAltNotu = tAltNot.Text.Trim();
                MarketVeritabani.Veri.MusteriEkraniKayanYazi = tKayan.Text.Trim();
                // With DropDownList, Text is the selected item's text, or empty when nothing is
                // selected.
                MarketVeritabani.Veri.FisKagitBoyutu = cmbKagit.Text;
                MarketVeritabani.Veri.FisteKdvGoster = chkFisteKdv.Checked;
                MarketVeritabani.Kaydet();
                MessageBox.Show("Ayarlar kaydedildi!\n(Firma Ünvanı, Vergi No ve Adres bilgileri Mavi Bilişim Lisansına gömülüdür.)", "Mavi Bilişim");
            };
            // Every control uses an absolute Location, with rows about 54 px apart, so inserting a
            // row means shifting every later Y by hand.
            pnlFis.Controls.AddRange(new Control[] { new Label { Text = "🧾 Fiş Tasarımı ve Mağaza Bilgileri", Font = new Font("Segoe UI", 12f, FontStyle.Bold), Location = new Point(20, 15), AutoSize = true }, 
                new Label { Text = "🔒 Lisanslı Firma / Market Adı (Değiştirilemez):", Location = new Point(20, 48), AutoSize = true, Font = new Font("Segoe UI", 8.75f, FontStyle.Bold), ForeColor = Color.DimGray }, tFirma, 
                new Label { Text = "🔒 Vergi Dairesi ve Vergi No (Değiştirilemez):", Location = new Point(20, 102), AutoSize = true, Font = new Font("Segoe UI", 8.75f, FontStyle.Bold), ForeColor = Color.DimGray }, tVergi, 
                new Label { Text = "🔒 Adres ve Telefon (Değiştirilemez):", Location = new Point(20, 156), AutoSize = true, Font = new Font("Segoe UI", 8.75f, FontStyle.Bold), ForeColor = Color.DimGray }, tAdres, 
                new Label { Text = "Fiş Alt Teşekkür Notu:", Location = new Point(20, 210), AutoSize = true, Font = new Font("Segoe UI", 9f, FontStyle.Bold) }, tAltNot, 
                new Label { Text = "Müşteri Ekranı Kayan Yazı:", Location = new Point(20, 264), AutoSize = true, Font = new Font("Segoe UI", 9f, FontStyle.Bold) }, tKayan, 
                new Label { Text = "Termal Fiş Genişliği:", Location = new Point(20, 325), AutoSize = true, Font = new Font("Segoe UI", 9.25f, FontStyle.Bold) }, cmbKagit, chkFisteKdv, btnKaydet });

            // AutoScroll lets the column scroll when the window is shorter than the lowest button,
            // which ends at y 420.
            Panel pnlAyarlar = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(25), AutoScroll = true };
            // A null licence list is shown as 0 PC.
            int limit = MarketVeritabani.Veri.LisansAnahtarlari?.Count ?? 0;
            
            // This local shares its name with the top-bar badge field, so within this method
            // lblBulutDurum means the local and the top-bar badge is not touched. The text is
            // built once, and the last cloud backup time appears only when BulutYedekModuluAktif
            // is true.
            Label lblBulutDurum = new Label { Text = $"• Veritabanı: {MarketVeritabani.DosyaYolu}  |  Donanım ID: {MarketLisans.CihazKoduAl()} ({limit} PC)\n• Mavi Bulut: {(MarketVeritabani.Veri.BulutYedekModuluAktif ? "Aktif (Son: " + MarketVeritabani.Veri.SonBulutYedekTarihi + ")" : "Kapalı")}  |  ÖKC: {(MarketVeritabani.Veri.YazarkasaAktif ? "Aktif" : "Pasif")}", Location = new Point(20, 46), AutoSize = true, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), ForeColor = Color.FromArgb(71, 85, 105) };
            
            Button btnBulut = new Button 
            { 
                Text = "☁️ DRATERA BULUT (OTOMATİK YEDEKLEME) MERKEZİ", 
                Location = new Point(20, 88), 
                Size = new Size(430, 34), 
                BackColor = Color.FromArgb(2, 132, 199), 
                ForeColor = Color.White, 
                Font = new Font("Segoe UI", 8.75f, FontStyle.Bold), 
                FlatStyle = FlatStyle.Flat, 
                Cursor = Cursors.Hand 
            };
            btnBulut.FlatAppearance.BorderSize = 0;
            // Follows the same flow as the top-bar cloud badge. The button is disabled during the
            // subscription query, a cancelled status shows the message, and any status other than
            // "AKTIF" needs the module flag or lock-form approval.
            btnBulut.Click += async (s, e) => 
            {
                btnBulut.Enabled = false;
                var (durum, mesaj) = await MaviBulutYedekMotoru.AbonelikDurumuSorgulaAsync();
                btnBulut.Enabled = true;

                if (durum == "IPTAL")
                {
                    MessageBox.Show(mesaj, "SelbeRel Bulut Abonelik Uyarısı | MAVİ BİLİŞİM", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Rebuilds the page so the status line reflects the current state.
                    SayfaGoster("Ayarlar");
                    return;
                }

                if (durum != "AKTIF" && !MarketVeritabani.Veri.BulutYedekModuluAktif)
                {
                    ServisModulKilitForm servisForm = new ServisModulKilitForm("SelbeRel Bulut Online Yedekleme Aboneliği", "CLD");
                    if (servisForm.ShowDialog() != DialogResult.OK || !servisForm.Onaylandi) return;
                }

                using BulutYedekMerkeziForm bulutForm = new BulutYedekMerkeziForm();
                bulutForm.ShowDialog();
                SayfaGoster("Ayarlar");
            };

            Button btnYedekle = new Button { Text = "💾 VERİTABANINI (.BAK) BİLGİSAYARA YEDEKLE", Location = new Point(20, 126), Size = new Size(430, 33), BackColor = RenkKoyuBar, ForeColor = Color.White, Font = new Font("Segoe UI", 8.75f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand }; btnYedekle.FlatAppearance.BorderSize = 0;
            // Copies the live database file to the chosen path, overwriting any existing file. The
            // default name carries the date and time as yyyyMMdd_HHmm, and cancelling copies
            // nothing.
            btnYedekle.Click += (s, e) => { using SaveFileDialog sf = new SaveFileDialog { Filter = "Yedek (*.bak)|*.bak", FileName = $"SolteTec_Market_{DateTime.Now:yyyyMMdd_HHmm}.bak" }; if (sf.ShowDialog() == DialogResult.OK) { File.Copy(MarketVeritabani.DosyaYolu, sf.FileName, true); MessageBox.Show("Yedek alındı!"); } };
            
            Button btnGeriYukle = new Button { Text = "📂 .BAK YEDEK DOSYASINDAN GERİ YÜKLE", Location = new Point(20, 163), Size = new Size(430, 33), BackColor = RenkTuruncu, ForeColor = Color.White, Font = new Font("Segoe UI", 8.75f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand }; btnGeriYukle.FlatAppearance.BorderSize = 0;
            // Overwrites the live database file with the chosen backup without asking for
            // confirmation. It then reloads the data, repeats the product-limit licence check
            // against it and returns to the POS page.
            btnGeriYukle.Click += (s, e) => { using OpenFileDialog of = new OpenFileDialog { Filter = "Yedek (*.bak)|*.bak" }; if (of.ShowDialog() == DialogResult.OK) { File.Copy(of.FileName, MarketVeritabani.DosyaYolu, true); MarketVeritabani.Yukle(); KopyaKorumaKontrol(); SayfaGoster("POS"); } };
            
            Button btnPaylasimliBak = new Button { Text = "🔗 ORTAK AĞ / 2. KASA VERİTABANI YOLU SEÇ", Location = new Point(20, 200), Size = new Size(430, 33), BackColor = RenkMor, ForeColor = Color.White, Font = new Font("Segoe UI", 8.75f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand }; btnPaylasimliBak.FlatAppearance.BorderSize = 0;
            // Gated by CokluKasaModuluAktif; the lock form must return OK and report Onaylandi
            // before the file dialog opens.
            btnPaylasimliBak.Click += (s, e) => 
            { 
                if (!MarketVeritabani.Veri.CokluKasaModuluAktif)
                {
                    ServisModulKilitForm servisForm = new ServisModulKilitForm("Ortak Ağ & 2. Kasa (Çoklu Terminal)", "NET");
                    if (servisForm.ShowDialog() != DialogResult.OK || !servisForm.Onaylandi) return;
                }
                using OpenFileDialog of = new OpenFileDialog { Filter = "Market Veritabanı (*.bak)|*.bak", CheckFileExists = false, FileName = "SolteTec_Market.bak" }; 
                // CheckFileExists is false, so a path to a file that does not exist yet can be
                // chosen. After the path change, the licence check and the badge refresh run again
                // before the page is rebuilt.
                if (of.ShowDialog() == DialogResult.OK) { MarketVeritabani.VeritabaniYolunuDegistir(of.FileName); KopyaKorumaKontrol(); LisansRozetGuncelle(); SayfaGoster("Ayarlar"); MessageBox.Show("Ortak veritabanı yolu güncellendi!"); } 
            };

            Button btnDisaridanAktar = new Button { Text = "📥 BAŞKA PROGRAMDAN ÜRÜNLERİ ÇEK (CSV/EXCEL)", Location = new Point(20, 237), Size = new Size(430, 33), BackColor = RenkTeal, ForeColor = Color.White, Font = new Font("Segoe UI", 8.75f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand }; btnDisaridanAktar.FlatAppearance.BorderSize = 0;
            // Opens the import form modally; the page is not rebuilt afterwards.
            btnDisaridanAktar.Click += (s, e) => { using (var f = new DisaridanUrunAktarForm()) f.ShowDialog(); };

            Button btnTerazi = new Button { Text = "⚖️ DİJİTAL TERAZİ (COM PORT & BARKODLU TERAZİ) AYARLARI", Location = new Point(20, 274), Size = new Size(430, 33), BackColor = Color.FromArgb(202, 138, 4), ForeColor = Color.White, Font = new Font("Segoe UI", 8.75f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand }; btnTerazi.FlatAppearance.BorderSize = 0;
            // Gated by TeraziModuluAktif under the same lock-form rule, and rebuilds the page once
            // the dialog closes.
            btnTerazi.Click += (s, e) => 
            { 
                if (!MarketVeritabani.Veri.TeraziModuluAktif)
                {
                    ServisModulKilitForm servisForm = new ServisModulKilitForm("Dijital Terazi (RS232 / Barkodlu Terazi) Modülü", "TRZ");
                    if (servisForm.ShowDialog() != DialogResult.OK || !servisForm.Onaylandi) return;
                }
                using (var f = new TeraziAyarlariForm()) f.ShowDialog(); 
                SayfaGoster("Ayarlar"); 
            };

            Button btnYazarkasa = new Button { Text = "🏧 YAZARKASA POS (ÖKC / GMP3) ENTEGRASYON AYARLARI", Location = new Point(20, 311), Size = new Size(430, 33), BackColor = Color.FromArgb(30, 58, 138), ForeColor = Color.White, Font = new Font("Segoe UI", 8.75f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand }; btnYazarkasa.FlatAppearance.BorderSize = 0;
            // Checks YazarkasaModuluAktif, which is a separate Veri flag from the YazarkasaAktif
            // value shown in the status line.
            btnYazarkasa.Click += (s, e) => 
            { 
                if (!MarketVeritabani.Veri.YazarkasaModuluAktif)
                {
                    ServisModulKilitForm servisForm = new ServisModulKilitForm("Yazarkasa POS (ÖKC / GMP3) Entegrasyonu", "OKC");
                    if (servisForm.ShowDialog() != DialogResult.OK || !servisForm.Onaylandi) return;
                }
                using (var f = new YazarkasaEntegrasyonForm()) f.ShowDialog(); 
                SayfaGoster("Ayarlar"); 
            };

            Button btnEFaturaAPI = new Button { Text = "🔌 LUCA / EDM / UYUMSOFT E-FATURA & GENEL API", Location = new Point(20, 348), Size = new Size(430, 33), BackColor = RenkAktifTab, ForeColor = Color.White, Font = new Font("Segoe UI", 8.75f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand }; btnEFaturaAPI.FlatAppearance.BorderSize = 0;
            // Opens with no module check, then rebuilds the page.
            btnEFaturaAPI.Click += (s, e) => { using (var f = new EFaturaEntegrasyonForm()) f.ShowDialog(); SayfaGoster("Ayarlar"); };

            Button btnLisans = new Button { Text = "🔑 MAVİ BİLİŞİM DONANIM & FİRMA MÜHÜR EKRANI", Location = new Point(20, 385), Size = new Size(430, 35), BackColor = RenkYesil, ForeColor = Color.White, Font = new Font("Segoe UI", 8.75f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand }; btnLisans.FlatAppearance.BorderSize = 0;
            // After the licence dialog closes, the badge is refreshed and the title is rebuilt
            // from the shop name and tax number in Veri, before the page is rebuilt.
            btnLisans.Click += (s, e) => { new MarketLisansForm().ShowDialog(); LisansRozetGuncelle(); this.Text = $"SelbeRel v2.0 | {MarketVeritabani.Veri.MarketAdi} ({MarketVeritabani.Veri.MarketVergiNo}) | Kasiyer: {AktifKullanici!.AdSoyad} | MAVİ BİLİŞİM"; SayfaGoster("Ayarlar"); };

            pnlAyarlar.Controls.AddRange(new Control[] { new Label { Text = "💾 Bulut Yedek, Veritabanı, Terazi ve Yazarkasa Merkezi", Font = new Font("Segoe UI", 12f, FontStyle.Bold), Location = new Point(20, 15), AutoSize = true }, lblBulutDurum, btnBulut, btnYedekle, btnGeriYukle, btnPaylasimliBak, btnDisaridanAktar, btnTerazi, btnYazarkasa, btnEFaturaAPI, btnLisans });

            tlp.Controls.Add(pnlFis, 0, 0);
            tlp.Controls.Add(pnlAyarlar, 1, 0);
            // The finished table is the only control this method adds to pnlContent.
            pnlContent.Controls.Add(tlp);
        }
    }
}
