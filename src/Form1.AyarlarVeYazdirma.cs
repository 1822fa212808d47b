/*
 * Builds the settings page into pnlContent as a two-column table. It also shows a modal receipt
 * preview for a SatisFisi, forwards shelf-label previews, and draws Code 128 barcodes onto any
 * Graphics. The settings page reads every starting value from MarketVeritabani.Veri. It writes
 * back only through MarketVeritabani.AyarlariKaydet when the save button is clicked, then switches
 * to page 0. The receipt preview paints in a Paint handler, so its item rows are redrawn from
 * f.Kalemler on every repaint. Code128Ciz looks up Code128Desenler by each symbol value it emits,
 * from 0 up to 106.
 */
using SocketIOClient;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text.Json;
using System.Windows.Forms;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Creates a fresh control tree on each call, and every control is a local. The edited
        /// values are read back only through the save handler's closure over tAltNot, tKayan,
        /// cmbKagit, chkFisteKdv and cmbPosModu.
        /// </summary>
        private void SayfaAyarlarCiz()
        {
            // Two columns split 52/48 percent in a single row: shop and receipt settings on the
            // left, tools on the right.
            TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1 };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 52f));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 48f));

            Panel pnlLeft = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Margin = new Padding(0, 0, 10, 0), Padding = new Padding(25) };
            // Everything in the left panel uses absolute Locations, with each label and box pair
            // about 54 px below the previous one, so adding a field means shifting every later Y
            // by hand.
            pnlLeft.Controls.Add(new Label { Text = "🏪 MARKET & FİŞ AYARLARI (SATIŞ ALTINA YANSIR)", Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 12, FontStyle.Bold), Location = new Point(20, 15), AutoSize = true });
            
            // KESİNLİKLE KİLİTLİ, YAZILAMAZ VE DEĞİŞTİRİLEMEZ ARAYÜZ KUTULARI
            pnlLeft.Controls.Add(new Label { Text = "1. MARKET TİCARİ ÜNVANI (Lisans Sabit)", Location = new Point(20, 48), AutoSize = true, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 8.75f, FontStyle.Bold), ForeColor = Color.DimGray });
            // ReadOnly with a grey background, and its Text is never passed to AyarlariKaydet, so
            // the shop name shown here can only come from MarketVeritabani.Veri.
            TextBox tMarketAd = new TextBox { Text = MarketVeritabani.Veri.MarketAdi, Location = new Point(20, 68), Width = 440, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 10, FontStyle.Bold), ReadOnly = true, BackColor = Color.FromArgb(226, 232, 240), ForeColor = Color.FromArgb(30, 41, 59) }; pnlLeft.Controls.Add(tMarketAd);
            
            pnlLeft.Controls.Add(new Label { Text = "2. VERGİ DAİRESİ VE VKN (Lisanstan Geldi)", Location = new Point(20, 102), AutoSize = true, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 8.75f, FontStyle.Bold), ForeColor = Color.DimGray });
            // Same read-only rule as the name box, but drawn in RenkKirmizi and a different font
            // from its neighbours.
            TextBox tMarketVKN = new TextBox { Text = MarketVeritabani.Veri.MarketVergiNo, Location = new Point(20, 122), Width = 440, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.MK(), 10, FontStyle.Bold), ReadOnly = true, BackColor = Color.FromArgb(226, 232, 240), ForeColor = RenkKirmizi }; pnlLeft.Controls.Add(tMarketVKN);
            
            pnlLeft.Controls.Add(new Label { Text = "3. MARKET ADRESİ VE TELEFON NUMARASI", Location = new Point(20, 156), AutoSize = true, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 8.75f, FontStyle.Bold), ForeColor = Color.DimGray });
            TextBox tMarketAdres = new TextBox { Text = MarketVeritabani.Veri.MarketAdresTel, Location = new Point(20, 176), Width = 440, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 10, FontStyle.Bold), ReadOnly = true, BackColor = Color.FromArgb(226, 232, 240), ForeColor = Color.FromArgb(30, 41, 59) }; pnlLeft.Controls.Add(tMarketAdres);

            // SERBEST YAZILABİLEN SADECE 2 ALAN
            pnlLeft.Controls.Add(new Label { Text = "4. Fiş Sonu Teşekkür Notu (Serbest)", Location = new Point(20, 210), AutoSize = true, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 9, FontStyle.Bold) });
            // One of the two free-text fields; its Text at the moment of the save click is what
            // gets stored as the receipt note.
            TextBox tAltNot = new TextBox { Text = MarketVeritabani.Veri.FisAltNotu, Location = new Point(20, 230), Width = 440, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 10) }; pnlLeft.Controls.Add(tAltNot);

            pnlLeft.Controls.Add(new Label { Text = "5. Müşteri Ekranı Kayan Yazı (Serbest)", Location = new Point(20, 264), AutoSize = true, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 9, FontStyle.Bold) });
            // The second free-text field, saved the same way as the receipt note.
            TextBox tKayan = new TextBox { Text = MarketVeritabani.Veri.MusteriEkraniKayanYazi, Location = new Point(20, 284), Width = 440, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 10) }; pnlLeft.Controls.Add(tKayan);

            // KAGIT BOYUTU SEÇİMİ
            pnlLeft.Controls.Add(new Label { Text = "6. FİŞ KAĞIDI GENİŞLİĞİ:", Location = new Point(20, 325), AutoSize = true, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 9.25f, FontStyle.Bold) });
            // DropDownList limits the user to the two item strings below, so the saved paper size
            // is always one of them or empty.
            ComboBox cmbKagit = new ComboBox { Location = new Point(220, 322), Width = 240, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 10), DropDownStyle = ComboBoxStyle.DropDownList };
            cmbKagit.Items.AddRange(new object[] { "80 mm Termal (320 Pikesl - Önerilen)", "58 mm Termal (Küçük Şerit)" });
            // Assigning Text selects the item whose text equals the stored FisKagitBoyutu, so a
            // stored value must match an item string exactly to appear preselected.
            cmbKagit.Text = MarketVeritabani.Veri.FisKagitBoyutu;

            // Starts from FisteKdvGoster and saves its Checked state unchanged; it reaches pnlLeft
            // only through the AddRange call further down.
            CheckBox chkFisteKdv = new CheckBox { Text = "Asla Gönülsüz Fişte %20 KDV Matrah Dökümünü Yazdır", Location = new Point(20, 358), AutoSize = true, Checked = MarketVeritabani.Veri.FisteKdvGoster, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 9, FontStyle.Bold) };

            // POS EKRAN MODU SEÇİMİ (Z-BARKOD / KAMERA)
            pnlLeft.Controls.Add(new Label { Text = "7. POS & CANLI TARAMA MOD:", Location = new Point(20, 389), AutoSize = true, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 9.25f, FontStyle.Bold) });
            ComboBox cmbPosModu = new ComboBox { Location = new Point(220, 386), Width = 240, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 9.5f, FontStyle.Bold), DropDownStyle = ComboBoxStyle.DropDownList };
            cmbPosModu.Items.AddRange(new object[] { "Z-BARKOD MODU (Optik Cihaz Seçili)", "GERÇEK CANLI KAMERA MODU" });
            // Compares the stored mode with "KAMERA" ignoring case: "kamera" selects index 1,
            // while any other value, including null or empty, selects index 0, the optical scanner
            // item.
            cmbPosModu.SelectedIndex = string.Equals(MarketVeritabani.Veri.PosEkranModu, "KAMERA", StringComparison.OrdinalIgnoreCase) ? 1 : 0;

            Button btnKaydetAyar = new Button { Text = "F5 MARKET & FİŞ AYARLARINI KAYDET", Location = new Point(20, 428), Size = new Size(440, 46), BackColor = RenkAktifTab, ForeColor = Color.White, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 10, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            btnKaydetAyar.FlatAppearance.BorderSize = 0;
            btnKaydetAyar.Click += (s, e) => {
                // Maps the selection back to a storage token by looking for "KAMERA" in the item
                // text. The second item gives "KAMERA". The first item, or no selection (where ?.
                // yields null and == true is false), gives "Z-BARKOD". This round-trips with the
                // comparison used when loading.
                string seciliPosMod = cmbPosModu.SelectedItem?.ToString().Contains("KAMERA") == true ? "KAMERA" : "Z-BARKOD";
                // A single call persists the five editable values; the licence-locked name, tax
                // number and address are not part of it.
                MarketVeritabani.AyarlariKaydet(tAltNot.Text, chkFisteKdv.Checked, cmbKagit.Text, tKayan.Text, seciliPosMod);
                MessageBox.Show("Harika! Fiş kağıt boyutu ve tüm market ayarları başarıyla araç çubuklarına yansıyarak kaydedildi!"); 
                // MessageBox.Show blocks, so the page switches to index 0 only after the user
                // closes the message.
                SayfaDegistir(0);
            };

            // Gives cmbKagit, chkFisteKdv, cmbPosModu and btnKaydetAyar their parent; those four
            // were not added individually above.
            pnlLeft.Controls.AddRange(new Control[] { tMarketAd, tMarketVKN, tMarketAdres, tAltNot, tKayan, cmbKagit, chkFisteKdv, cmbPosModu, btnKaydetAyar });

            Panel pnlRight = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(25) };
            // AutoScroll lets the advanced panel, whose bottom edge sits at y 558, be scrolled
            // into view when the column is shorter.
            pnlRight.AutoScroll = true;
            
            // A null licence list counts as zero for the label inside the advanced panel.
            int aktifLisansSayisi = MarketVeritabani.Veri.LisansAnahtarlari?.Count ?? 0;
            // Three status lines. The cloud line includes SonBulutYedekTarihi only when
            // BulutYedekModuluAktif is true.
            Label lblDurum = new Label
            {
                Text = $"🏬 Dükkan Uzaktan Yöneticisi: {MarketVeritabani.DosyaYolu}\n" +
                       $"🛡️ Otonom Bulut Guard: {(MarketVeritabani.Veri.BulutYedekModuluAktif ? "AKTİF (Son Fiş: " + MarketVeritabani.Veri.SonBulutYedekTarihi + ")" : "BÜYÜK GÜNCELLEME MOTORU HAZIR!")}\n" +
                       $"🖨️ Yazar Kasa Entegrasyonu: {(MarketVeritabani.Veri.YazarkasaAktif ? "Seri Port COM AKTİF" : "Mali Kasa HAZIR / EMRE HAZIR")}",
                Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 8.5f, FontStyle.Bold),
                Location = new Point(20, 46), AutoSize = true, ForeColor = Color.FromArgb(71, 85, 105)
            };

            // The on-screen order comes from Location Y, not declaration order: backup at 92,
            // ledger at 142, product import at 192.
            Button btnYedek = new Button { Text = "💾 GÜVENLİ LOKAL YEDEK AL", Location = new Point(20, 92), Size = new Size(430, 42), BackColor = RenkKoyuBar, ForeColor = Color.White, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 9, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            Button btnDisaridanUrunAktarimi = new Button { Text = "📥 EXCEL/AKILLI SİSTEMDEN CSV ÜRÜN AKTAR", Location = new Point(20, 192), Size = new Size(430, 42), BackColor = RenkTeal, ForeColor = Color.White, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 9, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            Button btnKitabi = new Button { Text = "📖 CARİ VERESİYE DEFTERİ VE TAHSİLAT AL", Location = new Point(20, 142), Size = new Size(430, 42), BackColor = RenkTuruncu, ForeColor = Color.White, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 9, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };

            // Visibility reads _teknikAyarlarAcik only while the page is being built, so changing
            // the flag later shows or hides nothing until the page is built again. The 310 px
            // height fits the rows placed from y 8 to y 296.
            Panel pnlIleriTeknik = new Panel { Location = new Point(20, 248), Size = new Size(430, 310), BackColor = Color.FromArgb(248, 250, 252), BorderStyle = BorderStyle.FixedSingle, Visible = _teknikAyarlarAcik };
            // Shows the value returned by MarketLisans.CihazKoduAl and the licence count, in red,
            // at the top of the advanced panel.
            Label lblIletiGizli = new Label { Text = $"🔒 Cihaz Kilit Kodu: {MarketLisans.CihazKoduAl()}\nAktif Lisans Sayısı: {aktifLisansSayisi}", Location = new Point(10, 8), AutoSize = true, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 8.5f, FontStyle.Bold), ForeColor = RenkKirmizi };
            Button btnBulut = new Button { Text = "☁️ GOOGLE DRIVE VE DİSK SENKRONU", Location = new Point(10, 32), Size = new Size(408, 34), BackColor = Color.FromArgb(2, 132, 199), ForeColor = Color.White, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 8.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            Button btnWhatsApp = new Button { Text = "📱 WHATSAPP CLOUD FİŞ & RAPOR PANELİ", Location = new Point(10, 70), Size = new Size(408, 34), BackColor = RenkMor, ForeColor = Color.White, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 8.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            Button btnGelirAnaliz = new Button { Text = "📈 KAR MARJLI GELİR ANALİZLERİ", Location = new Point(10, 108), Size = new Size(408, 34), BackColor = Color.FromArgb(202, 138, 4), ForeColor = Color.White, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 8.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            Button btnSatisDefteri = new Button { Text = "📒 GÜN SONU DEFTERİ", Location = new Point(10, 146), Size = new Size(408, 34), BackColor = Color.FromArgb(30, 58, 138), ForeColor = Color.White, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 8.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            Button btnKullanicilar = new Button { Text = "👥 YETKİ & KULLANICI GRUPLARI", Location = new Point(10, 184), Size = new Size(408, 34), BackColor = RenkAktifTab, ForeColor = Color.White, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 8.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            // Declared before btnEBirfaturaMultiPanel but placed below it, at y 260 rather than
            // 222, and made 2 px taller than the other rows.
            Button btnPersonelPerf = new Button { Text = "👤 PERSONEL OPERASYON RAPORLARI", Location = new Point(10, 260), Size = new Size(408, 36), BackColor = RenkYesil, ForeColor = Color.White, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 8.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            Button btnEBirfaturaMultiPanel = new Button { Text = "🧾 İLERİLİK & YAZAR KASA SOFTWARE PANELİ", Location = new Point(10, 222), Size = new Size(408, 34), BackColor = Color.FromArgb(22, 163, 74), ForeColor = Color.White, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 8.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };

            // Flat buttons still draw a one-pixel border by default; setting BorderSize to 0
            // leaves only the coloured fill.
            foreach(Button x in new[] { btnYedek, btnKitabi, btnDisaridanUrunAktarimi, btnBulut, btnWhatsApp, btnGelirAnaliz, btnSatisDefteri, btnKullanicilar, btnEBirfaturaMultiPanel, btnPersonelPerf }) x.FlatAppearance.BorderSize = 0;

            // Copies the file at DosyaYolu to the chosen path, overwriting any existing file; the
            // default name is Yedek_ plus the date as yyyyMMdd. Cancelling the dialog copies
            // nothing, and exceptions from File.Copy are not caught in this handler.
            btnYedek.Click += (s, e) => { SaveFileDialog sfd = new SaveFileDialog { Filter = "Media_Files_Archive.dat|*.dat", FileName = $"Yedek_{DateTime.Now:yyyyMMdd}.dat" }; if (sfd.ShowDialog() == DialogResult.OK) { File.Copy(MarketVeritabani.DosyaYolu, sfd.FileName, true); MessageBox.Show("Cihaz veri arşivi güvenle lokalize edildi."); } };
            // Opens the import form modally, so the settings page waits until it closes.
            btnDisaridanUrunAktarimi.Click += (s, e) => { using (DisaridanUrunAktarForm frm = new DisaridanUrunAktarForm()) { frm.ShowDialog(); } };
            // Passes UygulamaListesi with the null-forgiving operator; the using block disposes
            // the ledger form once ShowDialog returns.
            btnKitabi.Click += (s, e) => { using (VeresiyeDefteriForm frm = new VeresiyeDefteriForm(UygulamaListesi!)) { frm.ShowDialog(); } };
            // Bilgi is set before ShowDialog to a server entry with Kimlik 1, the loopback
            // address, an http prefix and port 5000, so the form opens already pointed at this
            // machine.
            btnBulut.Click += (s, e) => { using (VeresiyeBulutAyarForm frm = new VeresiyeBulutAyarForm()) { frm.Bilgi = new MusteriServere { Kimlik = 1, ServerAdi = "Bağlı Cihaz Market Veritabanı", YerelIp = "127.0.0.1", OnEki = "http://", Port = 5000 }; frm.ShowDialog(); } };
            // Builds the message text with the daily total from GunlukAnaCiroHesapla formatted N2,
            // then shows whatever string WhatsAppMesajiGonder returns.
            btnWhatsApp.Click += (s, e) => { MessageBox.Show(VeresiyeSoketYoneticisi.WhatsAppMesajiGonder("905000000000", $"🏪 *Örnek Market Finansal Rapor*\nGünlük Ciro: {VeresiyeSoketYoneticisi.GunlukAnaCiroHesapla():N2} ₺\nDükkan Modeli: GARANTİ FABRİKA İÇ UYUM")); };
            btnGelirAnaliz.Click += (s, e) => { using (GelirAnalizForm frm = new GelirAnalizForm()) { frm.ShowDialog(); } };
            btnSatisDefteri.Click += (s, e) => { using (SatislarForm frm = new SatislarForm()) { frm.ShowDialog(); } };
            btnKullanicilar.Click += (s, e) => { using (UsersManagerForm frm = new UsersManagerForm()) { frm.ShowDialog(); } };
            btnPersonelPerf.Click += (s, e) => { using (PersonelDenetimForm frm = new PersonelDenetimForm()) { frm.ShowDialog(); } };
            // Opens the same form type as btnBulut, but without setting Bilgi first.
            btnEBirfaturaMultiPanel.Click += (s, e) => { using (VeresiyeBulutAyarForm frm = new VeresiyeBulutAyarForm()) { frm.ShowDialog(); } };

            // Only these controls live inside the collapsible panel; backup, ledger and import
            // stay visible regardless of _teknikAyarlarAcik.
            pnlIleriTeknik.Controls.AddRange(new Control[] { lblIletiGizli, btnBulut, btnWhatsApp, btnGelirAnaliz, btnSatisDefteri, btnKullanicilar, btnEBirfaturaMultiPanel, btnPersonelPerf });
            pnlRight.Controls.AddRange(new Control[] { new Label { Text = "⚙️ TEKNİK ALTYAPI KONTROLLERİ", Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 12, FontStyle.Bold), Location = new Point(20, 15), AutoSize = true }, lblDurum, btnYedek, btnKitabi, btnDisaridanUrunAktarimi, pnlIleriTeknik });

            layout.Controls.Add(pnlLeft, 0, 0);
            layout.Controls.Add(pnlRight, 1, 0);
            // The finished table is the one control this method adds to pnlContent.
            pnlContent.Controls.Add(layout);
        }
        /// <summary>
        /// Shows a modal preview of receipt f; the using block disposes the dialog and its child
        /// controls when ShowDialog returns.
        /// </summary>
        private void HtmlTermalFisYazdir(SatisFisi f)
        {
            using (Form frm = new Form { Text = "📷 Termal Yazıcı Baskı Kabini: " + f.FisNo, Size = new Size(760, 680), StartPosition = FormStartPosition.CenterParent, BackColor = Color.FromArgb(15, 23, 42), FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false })
            {
                // A 310 px side panel docked left holds the receipt details and the printer
                // controls.
                Panel pnlSag = new Panel { Dock = DockStyle.Left, Width = 310, BackColor = Color.FromArgb(30, 41, 59), Padding = new Padding(20) };
                Label lblBaski = new Label { Text = "🖨️ TERMAL BASKI FABRİKASI", Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 13, FontStyle.Bold), ForeColor = Color.FromArgb(56, 189, 248), Location = new Point(20, 20), AutoSize = true };
                // The total here uses C2, the current culture's currency format, while the painted
                // receipt uses N2 followed by a ₺ sign.
                Label lblDetay = new Label { Text = $"📄 Fiş Numarası: {f.FisNo}\n📅 Tarih Saat: {f.Tarih:dd.MM.yyyy HH:mm}\n👤 Müşteri / Kasiyer: {f.KasiyerAdi}\n💳 Odenecek Tutar: {f.ToplamTutar:C2}", Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 9.5f, FontStyle.Bold), ForeColor = Color.FromArgb(203, 213, 225), Location = new Point(20, 80), AutoSize = true };
                
                ComboBox cmbYazici = new ComboBox { Location = new Point(20, 210), Width = 270, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 10), DropDownStyle = ComboBoxStyle.DropDownList };
                try
                {
                    // InstalledPrinters yields the printer names known to Windows, which fill the
                    // list in enumeration order.
                    foreach (String yazici in PrinterSettings.InstalledPrinters) cmbYazici.Items.Add(yazici);
                    // A new PrinterSettings reports the system default printer. It is selected
                    // when present in the list; otherwise the first entry is selected. If anything
                    // throws, the empty catch leaves the list as far as it was filled, possibly
                    // empty and with no selection.
                    PrinterSettings varsayilan = new PrinterSettings();
                    String gercekYazicikAdi = varsayilan.PrinterName;
                    if (cmbYazici.Items.Contains(gercekYazicikAdi)) cmbYazici.SelectedItem = gercekYazicikAdi;
                    else if (cmbYazici.Items.Count > 0) cmbYazici.SelectedIndex = 0;
                } catch {}

                // Copy count is kept between 1 and 5 by Minimum and Maximum.
                NumericUpDown nudKopya = new NumericUpDown { Location = new Point(20, 280), Width = 120, Minimum = 1, Maximum = 5, Value = 1, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 11, FontStyle.Bold) };
                CheckBox chkCanli = new CheckBox { Text = "🤖 Fiş Fabrikasında Otonom Sihir", Checked = true, ForeColor = Color.FromArgb(74, 222, 128), Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 9, FontStyle.Bold), Location = new Point(20, 325), AutoSize = true };

                Button btnDirektYazdir = new Button { Text = "🖨️ SCREENSHOT OLMADAN DİREKT YAZICIYA BAS", Location = new Point(20, 390), Size = new Size(270, 64), BackColor = RenkYesil, ForeColor = Color.White, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 11, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
                btnDirektYazdir.FlatAppearance.BorderSize = 0;
                Button btnKapat = new Button { Text = "İptal Kapat", Location = new Point(20, 470), Size = new Size(270, 44), BackColor = Color.FromArgb(71, 85, 105), ForeColor = Color.White, Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 10, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
                btnKapat.FlatAppearance.BorderSize = 0;

                pnlSag.Controls.AddRange(new Control[] { lblBaski, lblDetay, new Label { Text = "Aygıt Kabin Seçimi:", Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 9.5f, FontStyle.Bold), ForeColor = Color.White, Location = new Point(20, 185), AutoSize = true }, cmbYazici, new Label { Text = "Çıkarılacak Fiş Adedi:", Font = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 9.5f, FontStyle.Bold), ForeColor = Color.White, Location = new Point(20, 255), AutoSize = true }, nudKopya, chkCanli, btnDirektYazdir, btnKapat });

                // The grey fill area scrolls, so a receipt taller than the dialog can still be
                // viewed.
                Panel pnlMasaustu = new Panel { Dock = DockStyle.Fill, BackColor = Color.FromArgb(203, 213, 225), Padding = new Padding(45, 25, 45, 25) };
                pnlMasaustu.AutoScroll = true;

                // Height grows 42 px per item with a 520 px floor. Two items give 370 + 84 = 454,
                // raised to 520; five items give 370 + 210 = 580.
                int oneriFisBuyuklugu = Math.Max(520, 370 + f.Kalemler.Count * 42);
                // 320 px wide, which matches the pixel width named in the 80 mm paper option.
                Panel pnlFisKagidi = new Panel 
                { 
                    Size = new Size(320, oneriFisBuyuklugu),
                    BackColor = Color.White,
                    Location = new Point(55, 20)
                };
                pnlFisKagidi.Paint += (s, pe) => 
                {
                    Graphics g = pe.Graphics;
                    using Font fBaslik = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.K(), 13.5f, FontStyle.Bold);
                    using Font fAltBaslik = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.MK(), 8.25f, FontStyle.Bold);
                    using Font fM975 = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.M2(), 9.75f, FontStyle.Bold);
                    using Font fM925 = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.M2(), 9.25f, FontStyle.Bold);
                    using Font fM875 = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.M2(), 8.75f, FontStyle.Bold);
                    using Font fMK1125 = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.MK(), 11.25f, FontStyle.Bold);
                    using Font fMK135 = new Font(MarketDugum.AyarlarSayfasının_Fabrika_Ekstra_IYATskin.MK(), 13.5f, FontStyle.Bold);
                    using StringFormat sfOrta = new StringFormat { Alignment = StringAlignment.Center };
                    using StringFormat sfSag = new StringFormat { Alignment = StringAlignment.Far };
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    // The dotted frame is drawn at Width - 1 and Height - 1 so its right and
                    // bottom edges fall inside the panel.
                    using (Pen p = new Pen(Color.FromArgb(180, 180, 180), 1.0f) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot })
                        g.DrawRectangle(p, 0, 0, pnlFisKagidi.Width - 1, pnlFisKagidi.Height - 1);

                    // Header lines are centred inside rectangles with 15 px side margins.
                    g.DrawString("ORNEK MARKET", fBaslik, Brushes.Black, new Rectangle(15, 25, pnlFisKagidi.Width - 30, 30), sfOrta);
                    g.DrawString("SANAL OTONOM ALIŞVERİŞ FİŞİ", fAltBaslik, Brushes.Black, new Rectangle(15, 55, pnlFisKagidi.Width - 30, 20), sfOrta);
                    
                    // Separator rules run from x 25 to Width - 25, which is 270 px on the 320 px
                    // paper.
                    g.FillRectangle(Brushes.Black, 25, 80, pnlFisKagidi.Width - 50, 2);
                    g.DrawString($"Fiş No: {f.FisNo}", fM975, Brushes.Black, 25, 95);
                    g.DrawString($"Tarih: {f.Tarih:dd.MM.yyyy HH:mm}\nKasiyer: {f.KasiyerAdi}", fM925, Brushes.Black, 25, 125);
                    g.FillRectangle(Brushes.Black, 25, 180, pnlFisKagidi.Width - 50, 2);

                    g.DrawString("ÜRÜN AÇIKLAMASI", fM875, Brushes.Black, 25, 195);
                    // Column anchors: names start at x 25, quantities are centred on x 165, and
                    // amounts are right-aligned with Far on Width - 25, which is x 295.
                    g.DrawString("ADT", fM875, Brushes.Black, 165, 195, sfOrta);
                    g.DrawString("TUTAR", fM875, Brushes.Black, pnlFisKagidi.Width - 25, 195, sfSag);
                    g.FillRectangle(Brushes.Black, 25, 215, pnlFisKagidi.Width - 50, 1);

                    // The first item row starts at 230, 15 px below the thin rule at 215.
                    float y = 230;
                    foreach (var k in f.Kalemler)
                    {
                        g.DrawString(k.UrunAdi, fM925, Brushes.Black, 25, y);
                        // The quantity sits 18 px lower than the name and amount, inside the same
                        // 42 px row.
                        g.DrawString($"x{k.Miktar}", fM875, Brushes.Black, 165, y + 18, sfOrta);
                        // Each row's amount is computed here as Miktar times BirimFiyat.
                        g.DrawString($"{(k.Miktar * k.BirimFiyat):N2} ₺", fM925, Brushes.Black, pnlFisKagidi.Width - 25, y, sfSag);
                        // The 42 px step must match the per-item term in the height formula, or
                        // the last rows and the total would run past the paper.
                        y += 42;
                    }
                    
                    // After n rows y is 230 + 42n; for example, three items put this rule at 356.
                    g.FillRectangle(Brushes.Black, 25, y, pnlFisKagidi.Width - 50, 2);
                    float toplamY = y + 12;
                    g.DrawString("GENEL TOPLAM:", fMK1125, Brushes.Black, 25, toplamY + 8);
                    // The grand total prints f.ToplamTutar as stored; it is not summed from the
                    // row amounts drawn above.
                    g.DrawString($"{f.ToplamTutar:N2} ₺", fMK135, Brushes.Black, pnlFisKagidi.Width - 25, toplamY + 4, sfSag);
                    g.FillRectangle(Brushes.Black, 25, toplamY + 48, pnlFisKagidi.Width - 50, 2);
                    // The footer wraps inside a 30 px high box whose bottom edge is at y + 112,
                    // which is 342 + 42n. That stays within the 370 + 42n paper height.
                    g.DrawString("Olumsuz ve Geri Dönüşler İçin Mali Paketlemeniz Korunur Emin Ellersiniz", fM875, Brushes.Black, new RectangleF(15, toplamY + 70, pnlFisKagidi.Width - 30, 30), sfOrta);
                };

                pnlMasaustu.Controls.Add(pnlFisKagidi);
                // The Fill panel is added before the Left panel on purpose. WinForms docks
                // later-added controls first, so the side panel takes its 310 px and the preview
                // fills what remains.
                frm.Controls.Add(pnlMasaustu);
                frm.Controls.Add(pnlSag);
                // Enter presses the print button and Esc presses btnKapat.
                frm.AcceptButton = btnDirektYazdir;
                frm.CancelButton = btnKapat;
                frm.ShowDialog();
            }
        }

        // ==========================================
        // TOPLU RAF ETİKETİ ÖNİZLEME
        // ==========================================
        private void HtmlTopluRafEtiketiBas(List<MarketUrun> urunler, string bgHex)
        {
            // Forwards to GdiEtiketOnizlemeFormAc with the product list, the background hex and
            // fixed values 1, true, true and 2.
            GdiEtiketOnizlemeFormAc(urunler, 1, bgHex, true, true, 2);
        }

        // ==========================================
        // CODE 128 DİGİTAL BARKOD ÇİZER
        // ==========================================
        private void Code128Ciz(Graphics g, string veri, float x, float y, float w, float h)
        {
            // Null, empty or whitespace-only input draws nothing at all.
            if (string.IsNullOrWhiteSpace(veri)) return;
            
            List<int> values = new List<int>();
            // Code Set B starts with value 104, which also seeds the checksum; data characters are
            // then weighted 1, 2, 3 and so on.
            values.Add(104); // Start Code B
            int checksum = 104; 
            int multiplier = 1;

            // Trim drops leading and trailing whitespace, so surrounding spaces never become
            // barcode symbols.
            string cleanData = veri.Trim();
            for (int i = 0; i < cleanData.Length; i++)
            {
                char c = cleanData[i];
                // Only printable ASCII from 32 to 126 is encoded, as code minus 32; 'A' (65)
                // becomes 33. Other characters are skipped and do not use up a weight, so the next
                // kept character keeps the current multiplier.
                if (c >= 32 && c <= 126)
                {
                    int val = c - 32;
                    values.Add(val);
                    // For "AB" the running checksum is 104 + 33 * 1 + 34 * 2 = 205.
                    checksum += val * multiplier;
                    multiplier++;
                }
            }

            // Only the start symbol in the list means no character could be encoded, so nothing is
            // drawn.
            if (values.Count == 1) return;

            // The check symbol is checksum mod 103: 205 % 103 = 102, so "AB" encodes as 104, 33,
            // 34, 102, 106.
            values.Add(checksum % 103);
            values.Add(106); // Stop Code

            // Each pattern is a string of digit widths in modules; summing every digit of every
            // symbol gives the barcode's total width in modules.
            int eningenChar = 0;
            foreach (int v in values) 
            {
                string pattern = Code128Desenler[v];
                foreach (char c in pattern) eningenChar += (c - '0');
            }

            // bw is the width of one module in pixels; for example, 70 modules across w = 140
            // gives 2 px per module.
            float bw = w / eningenChar;
            // A zero or negative w gives bw at or below zero, and the method stops before drawing.
            if (bw <= 0) return;

            var oldSmooth = g.SmoothingMode;
            // Anti-aliasing is turned off so bar edges are not blended with the background; the
            // caller's mode is restored after drawing.
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;

            float currX = x;
            foreach (int v in values)
            {
                string pattern = Code128Desenler[v];
                for (int i = 0; i < pattern.Length; i++)
                {
                    float barW = (pattern[i] - '0') * bw;
                    // Even positions in a pattern are bars and odd positions are spaces; spaces
                    // only move currX forward.
                    if (i % 2 == 0)
                    {
                        // Bars are drawn at least 1 px wide so very narrow modules stay visible,
                        // while currX still advances by the exact barW, keeping the total width at
                        // w.
                        g.FillRectangle(Brushes.Black, currX, y, Math.Max(1f, barW), h);
                    }
                    currX += barW;
                }
            }
            // Puts back the SmoothingMode saved before drawing, so the caller's Graphics is left
            // as it was.
            g.SmoothingMode = oldSmooth;
        }
    }
}
