/*
 * Builds the cash-register (POS) page and hosts a small helper that adds products chosen from a
 * finder dialog. One KasaKapsami object, created first and given the form through `form = this`,
 * receives most button, grid and text-box events; a few controls call form methods directly from
 * lambdas. The builder stores controls in form fields such as dgvPosSepet, txtBarkodGiris,
 * lblDevToplam, txtAlinanPara, txtIskonto and flpPluTuslari. It then calls PluVitrinDoldur and
 * PosSepetGuncelle, which run only after all of those fields are assigned. The layout is split
 * 55/45: the basket and barcode entry are on the left, and the category and PLU buttons and the
 * payment area are on the right.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using static RalroRa.MarketVeritabani;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Builds every control fresh and appends the result to pnlContent, replacing the form's
        /// control fields with the new instances each time it runs.
        /// </summary>
        private void SayfaPosTerminalCiz()
        {
            // Sayfanın düğme ve tablo olayları kasa kapanışında (KasaKapsami) toplanır.
            KasaKapsami kapsam = new KasaKapsami { form = this };
            // One row with two percentage columns, so the left (55) and right (45) halves keep
            // their ratio when the window resizes.
            TableLayoutPanel ana = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1, BackColor = Color.FromArgb(226, 232, 240), Padding = new Padding(4) };
            ana.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 55));
            ana.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 45));

            // === SOL PANEL: BARKOD & FİŞ TABLOSU ===
            Panel pnlSol = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Margin = new Padding(0, 0, 6, 0), Padding = new Padding(10) };

            // 1. SEPET TABLOSU
            dgvPosSepet = ModernGrid();
            // FillWeight values are relative shares, not pixels. The nine weights total 597, so
            // the product-name column (160) gets about 27% of the width when columns fill the
            // grid.
            dgvPosSepet.RowTemplate.Height = 42;
            dgvPosSepet.Columns.Add("Barkod", "Barkod"); dgvPosSepet.Columns["Barkod"].FillWeight = 75;
            dgvPosSepet.Columns.Add("UrunAdi", "Satılan Ürün Adı"); dgvPosSepet.Columns["UrunAdi"].FillWeight = 160;
            dgvPosSepet.Columns.Add("Miktar", "Miktar"); dgvPosSepet.Columns["Miktar"].FillWeight = 60;
            dgvPosSepet.Columns.Add("Fiyat", "Birim ₺"); dgvPosSepet.Columns["Fiyat"].FillWeight = 65;
            dgvPosSepet.Columns.Add("Toplam", "Tutar ₺"); dgvPosSepet.Columns["Toplam"].FillWeight = 80;
            // With UseColumnTextForButtonValue every row shows the same caption, so the clicked
            // button is identified by its column, not by the cell value.
            dgvPosSepet.Columns.AddRange(new DataGridViewButtonColumn { Name = "Artir", HeaderText = "+", Text = "➕", UseColumnTextForButtonValue = true, FillWeight = 32, FlatStyle = FlatStyle.Flat },
                                       new DataGridViewButtonColumn { Name = "Azalt", HeaderText = "-", Text = "➖", UseColumnTextForButtonValue = true, FillWeight = 32, FlatStyle = FlatStyle.Flat },
                                       new DataGridViewButtonColumn { Name = "Fiyat", HeaderText = "Özel Fiyat", Text = "🏷️ Fiyat", UseColumnTextForButtonValue = true, FillWeight = 55, FlatStyle = FlatStyle.Flat },
                                       new DataGridViewButtonColumn { Name = "Sil", HeaderText = "İptal", Text = "🗑️", UseColumnTextForButtonValue = true, FillWeight = 38, FlatStyle = FlatStyle.Flat });
            // CellContentClick fires for clicks on button content in any row, so the four button
            // columns all share this one handler.
            dgvPosSepet.CellContentClick += kapsam.SepetHucresiTiklandi;

            // 2. ALTTAKİ ÖZET & TOPLAM TUTAR PANELİ (EN SONRA EKLENİYOR)
            TableLayoutPanel pnlOzet = new TableLayoutPanel { Dock = DockStyle.Bottom, Height = 96, BackColor = Color.FromArgb(15, 23, 42), ColumnCount = 3, RowCount = 1, Padding = new Padding(12, 8, 12, 8) };
            pnlOzet.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 32));
            pnlOzet.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 28));
            pnlOzet.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40));

            Panel pnlSayacVe = new Panel { Dock = DockStyle.Fill, Padding = new Padding(8, 0, 8, 0) };
            Label lblTanim1 = new Label { Text = "AKTİF SEPET DURUMU", Font = new Font("Segoe UI", 8, FontStyle.Bold), ForeColor = Color.FromArgb(148, 163, 184), Location = new Point(8, 4), AutoSize = true };
            // UseMnemonic is off so an '&' in the text is shown literally rather than as an
            // access-key underline; the same applies to the other value labels below.
            lblKalemSayisi = new Label { Text = "Sepet: 0 Ürün (0 Çeşit)", Font = new Font("Segoe UI", 10.5f, FontStyle.Bold), ForeColor = Color.FromArgb(56, 189, 248), Location = new Point(8, 26), AutoSize = true, UseMnemonic = false };
            Label lblKisayol = new Label { Text = "[F1] Nakit  [F2] Kart  [F3] Cari  [F7] Terazi", Font = new Font("Segoe UI", 7.5f, FontStyle.Bold), ForeColor = Color.FromArgb(100, 116, 139), Location = new Point(8, 56), AutoSize = true };
            pnlSayacVe.Controls.AddRange(new Control[] { lblTanim1, lblKalemSayisi, lblKisayol });

            Panel pnlParaUstu = new Panel { Dock = DockStyle.Fill, BackColor = Color.FromArgb(30, 41, 59), Margin = new Padding(0, 2, 8, 2), Padding = new Padding(10, 6, 10, 6) };
            Label lblTanim2 = new Label { Text = "PARA ÜSTÜ HESABI", Font = new Font("Segoe UI", 8, FontStyle.Bold), ForeColor = Color.FromArgb(148, 163, 184), Location = new Point(10, 6), AutoSize = true };
            lblParaUstu = new Label { Text = "PARA ÜSTÜ: 0,00 ₺", Font = new Font("Consolas", 14, FontStyle.Bold), ForeColor = Color.FromArgb(250, 204, 21), Location = new Point(8, 34), AutoSize = true, UseMnemonic = false };
            pnlParaUstu.Controls.AddRange(new Control[] { lblTanim2, lblParaUstu });

            Panel pnlToplamMain = new Panel { Dock = DockStyle.Fill };
            Label lblTanim3 = new Label { Text = "ÖDENECEK NET TUTAR", Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), ForeColor = Color.FromArgb(148, 163, 184), Dock = DockStyle.Top, TextAlign = ContentAlignment.MiddleRight, Height = 20 };
            lblDevToplam = new Label { Text = "0,00 ₺", Font = new Font("Consolas", 34, FontStyle.Bold), ForeColor = Color.FromArgb(74, 222, 128), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleRight, UseMnemonic = false };

            // The Fill label goes in first and the Top caption second. The later-added control
            // docks first, so the caption takes the top 20 px and the large total fills what
            // remains.
            pnlToplamMain.Controls.Add(lblDevToplam); pnlToplamMain.Controls.Add(lblTanim3);
            // Change is placed in the first column (32%), the counter in the middle (28%) and the
            // net total in the widest column (40%).
            pnlOzet.Controls.Add(pnlParaUstu, 0, 0); pnlOzet.Controls.Add(pnlSayacVe, 1, 0); pnlOzet.Controls.Add(pnlToplamMain, 2, 0);

            // 3. ÜSTTEKİ BARKOD & HIZLI İŞLEMLER ŞERİDİ
            Panel pnlBarkodSira = new Panel { Dock = DockStyle.Top, Height = 94, BackColor = Color.FromArgb(248, 250, 252), Padding = new Padding(4) };

            // Fixed widths are used for the caption (95 px) and the multiplier buttons (205 px),
            // and the barcode box takes the rest. Four buttons of 46 px plus 4 px horizontal
            // margin each need 200 px, which fits.
            TableLayoutPanel tblGiris = new TableLayoutPanel { Dock = DockStyle.Top, Height = 44, ColumnCount = 3, RowCount = 1 };
            tblGiris.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 95));
            tblGiris.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            tblGiris.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 205));

            tblGiris.Controls.Add(new Label { Text = "🔍 BARKOD:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font("Segoe UI", 9.5f, FontStyle.Bold), ForeColor = RenkKoyuBar }, 0, 0);
            txtBarkodGiris = new TextBox { Dock = DockStyle.Fill, PlaceholderText = "Barkod okutun veya 5*Barkod yazıp Enter'a basın...", Font = new Font("Consolas", 13, FontStyle.Bold), BackColor = Color.FromArgb(254, 249, 195), ForeColor = Color.Black, Margin = new Padding(0, 4, 6, 4) };
            // Enter handling and any "quantity*barcode" parsing happen in the shared handler; this
            // box only collects the text.
            txtBarkodGiris.KeyDown += kapsam.BarkodTusaBasildi;

            FlowLayoutPanel flpCarpanlar = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, Padding = new Padding(0, 3, 0, 0) };
            foreach (var carpan in new string[] { "2*", "3*", "5*", "10*" })
            {
                Button btnCrp = new Button { Text = carpan.Replace("*", "x"), Size = new Size(46, 34), Margin = new Padding(2, 0, 2, 0), BackColor = Color.FromArgb(226, 232, 240), ForeColor = RenkKoyuBar, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
                btnCrp.FlatAppearance.BorderSize = 0;
                // Each iteration has its own `carpan`, so every button writes its own prefix. For
                // example, "3x" replaces the box text with "3*", focuses it and puts the caret at
                // the end so the scanned barcode is appended after the prefix.
                btnCrp.Click += (s, e) => { txtBarkodGiris.Text = carpan; txtBarkodGiris.Focus(); txtBarkodGiris.SelectionStart = txtBarkodGiris.Text.Length; };
                flpCarpanlar.Controls.Add(btnCrp);
            }
            tblGiris.Controls.Add(txtBarkodGiris, 1, 0);
            tblGiris.Controls.Add(flpCarpanlar, 2, 0);

            TableLayoutPanel tblButonlar = new TableLayoutPanel { Dock = DockStyle.Bottom, Height = 38, ColumnCount = 6, RowCount = 1 };
            // Six equal columns of 16.66% sum to 99.96%, which is close enough for the table to
            // spread the buttons evenly.
            for (int c = 0; c < 6; c++) tblButonlar.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 16.66f));

            var btnUrunBul = GridButon("📋 Ürün Bul [F10]", RenkAktifTab); btnUrunBul.Click += kapsam.UrunBul;
            var btnFiyat = GridButon("🔎 Fiyat Gör [F5]", RenkTeal); btnFiyat.Click += (s, e) => FiyatGorAc();
            btnIadeModu = GridButon("↩️ İADE: KAPALI", Color.FromArgb(71, 85, 105)); btnIadeModu.Click += kapsam.IadeModuDegistir;
            var btnBeklet = GridButon("⏸️ Beklet [F6]", RenkTuruncu); btnBeklet.Click += kapsam.Beklet;
            // The held-basket count is read once here. The button is kept in a field so its
            // caption can be changed after baskets are held or recalled.
            btnBekleyenCagir = GridButon($"▶️ Çağır ({bekleyenSepetler.Count})", RenkMor); btnBekleyenCagir.Click += kapsam.BekleyeniCagir;
            var btnCekmece = GridButon("🔓 Çekmece [F8]", Color.FromArgb(15, 23, 42)); btnCekmece.Click += kapsam.CekmeceAc;
            tblButonlar.Controls.Add(btnUrunBul, 0, 0); tblButonlar.Controls.Add(btnFiyat, 1, 0); tblButonlar.Controls.Add(btnIadeModu, 2, 0); tblButonlar.Controls.Add(btnBeklet, 3, 0); tblButonlar.Controls.Add(btnBekleyenCagir, 4, 0); tblButonlar.Controls.Add(btnCekmece, 5, 0);

            // Bottom row added before the Top row. Both fit inside the 94 px strip: 44 + 38 + 8 px
            // padding = 90.
            pnlBarkodSira.Controls.Add(tblButonlar);
            pnlBarkodSira.Controls.Add(tblGiris);

            // Fill grid first, then the Top and Bottom panels. Controls added later dock first, so
            // the barcode strip and summary claim their edges before the grid takes the middle.
            pnlSol.Controls.Add(dgvPosSepet);
            pnlSol.Controls.Add(pnlBarkodSira);
            pnlSol.Controls.Add(pnlOzet);

            // === SAĞ PANEL: DOKUNMATİK PLU & REYON ÜRÜN VİTRİNİ ===
            Panel pnlSag = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(10) };

            // Category buttons wrap and scroll inside this fixed 96 px band instead of pushing the
            // PLU area down.
            Panel pnlKategorilerAlani = new Panel { Dock = DockStyle.Top, Height = 96, BackColor = Color.FromArgb(248, 250, 252), Padding = new Padding(6) };
            Label lblKatTanim = new Label { Text = "🗂️ HIZLI REYON & DOKUNMATİK FAVORİ ÜRÜNLER (KG ÜRÜNLERDE TERAZİ AÇILIR)", Font = new Font("Segoe UI", 8, FontStyle.Bold), ForeColor = Color.FromArgb(100, 116, 139), Dock = DockStyle.Top, Height = 18 };
            FlowLayoutPanel flpKategoriler = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, WrapContents = true, Padding = new Padding(0, 4, 0, 0) };

            List<string> reyonlar = new List<string> { "TÜMÜ" };
            // "TÜMÜ" always comes first, followed by at most 12 categories in their stored order,
            // leaving out GENEL and REYONSUZ, so there are never more than 13 buttons.
            reyonlar.AddRange(Veri.Kategoriler.Where(k => k != "GENEL" && k != "REYONSUZ").Take(12));
            foreach (var kat in reyonlar)
            {
                // The highlight is decided against seciliKategori at build time, so a category
                // chosen before the page was rebuilt stays marked.
                var btnKat = new Button { Text = kat, AutoSize = true, MinimumSize = new Size(82, 30), Margin = new Padding(0, 0, 6, 5), BackColor = kat == seciliKategori ? RenkAktifTab : Color.FromArgb(226, 232, 240), ForeColor = kat == seciliKategori ? Color.White : RenkYaziKoyu, Font = new Font("Segoe UI", 8, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand, UseMnemonic = false };
                btnKat.FlatAppearance.BorderSize = 0;
                // The click stores the category, refills the PLU buttons, then recolours every
                // button by comparing its Text with the new selection. This relies on each
                // button's Text being the exact category name and on flpKategoriler holding only
                // Buttons.
                btnKat.Click += (s, e) => { seciliKategori = kat; PluVitrinDoldur(); foreach (Button b in flpKategoriler.Controls) { b.BackColor = b.Text == seciliKategori ? RenkAktifTab : Color.FromArgb(226, 232, 240); b.ForeColor = b.Text == seciliKategori ? Color.White : RenkYaziKoyu; } };
                flpKategoriler.Controls.Add(btnKat);
            }
            pnlKategorilerAlani.Controls.Add(flpKategoriler);
            pnlKategorilerAlani.Controls.Add(lblKatTanim);

            // Left empty here; PluVitrinDoldur fills it at the end of the builder and again on
            // each category click.
            flpPluTuslari = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = RenkArkaPlan, Padding = new Padding(8) };

            // Alt Fatura Çekmecesi Kasası
            Panel pnlAltFatura = new Panel { Dock = DockStyle.Bottom, Height = 260, BackColor = Color.FromArgb(15, 23, 42), Padding = new Padding(12) };

            // 1. Para Üstü Hesap Girişi
            TableLayoutPanel tblPara = new TableLayoutPanel { Dock = DockStyle.Top, Height = 38, ColumnCount = 5, RowCount = 1 };
            // The AutoSize columns fit the two captions, the two 50% columns share the remaining
            // width between the text boxes, and a fixed 130 px column holds the
            // miscellaneous-amount button.
            tblPara.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            tblPara.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            tblPara.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            tblPara.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            tblPara.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 130));

            tblPara.Controls.Add(new Label { Text = "💵 Alınan:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font("Segoe UI", 9, FontStyle.Bold), ForeColor = Color.White, AutoSize = true }, 0, 0);
            txtAlinanPara = new TextBox { Text = "0", Dock = DockStyle.Fill, Font = new Font("Consolas", 12, FontStyle.Bold), BackColor = Color.FromArgb(30, 41, 59), ForeColor = Color.FromArgb(74, 222, 128), BorderStyle = BorderStyle.FixedSingle, Margin = new Padding(4, 4, 10, 4) };
            // Starts at "0". Every edit goes to the shared handler, which recalculates from the
            // typed text.
            txtAlinanPara.TextChanged += kapsam.AlinanParaDegisti;
            tblPara.Controls.Add(txtAlinanPara, 1, 0);

            tblPara.Controls.Add(new Label { Text = "🏷️ İskonto:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font("Segoe UI", 9, FontStyle.Bold), ForeColor = Color.White, AutoSize = true }, 2, 0);
            // The permission is read once while building. A user without YetkiFiyatIndirim gets a
            // read-only discount box until the page is rebuilt for someone else.
            txtIskonto = new TextBox { Text = "0", Dock = DockStyle.Fill, Font = new Font("Consolas", 12, FontStyle.Bold), BackColor = Color.FromArgb(30, 41, 59), ForeColor = Color.FromArgb(250, 204, 21), BorderStyle = BorderStyle.FixedSingle, Margin = new Padding(4, 4, 10, 4), ReadOnly = !AktifKullanici.YetkiFiyatIndirim };
            // Any discount edit, including each typed character, re-runs the basket refresh so the
            // net total follows the box immediately.
            txtIskonto.TextChanged += (s, e) => PosSepetGuncelle();
            tblPara.Controls.Add(txtIskonto, 3, 0);

            var btnMuhtelif = GridButon("➕ Muhtelif Tutar", RenkTuruncu);
            btnMuhtelif.Click += kapsam.MuhtelifTutarEkle;
            tblPara.Controls.Add(btnMuhtelif, 4, 0);

            // 2. Hızlı Nakit Para Şeriti
            TableLayoutPanel tblHizliNakit = new TableLayoutPanel { Dock = DockStyle.Top, Height = 38, ColumnCount = 6, RowCount = 1, Padding = new Padding(0, 4, 0, 2) };
            for (int c = 0; c < 6; c++) tblHizliNakit.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 16.66f));

            tblHizliNakit.Controls.Add(kapsam.HizliNakitDugmesi("20 ₺", 20, Color.FromArgb(51, 65, 85)), 0, 0);
            tblHizliNakit.Controls.Add(kapsam.HizliNakitDugmesi("50 ₺", 50, Color.FromArgb(51, 65, 85)), 1, 0);
            tblHizliNakit.Controls.Add(kapsam.HizliNakitDugmesi("100 ₺", 100, Color.FromArgb(51, 65, 85)), 2, 0);
            tblHizliNakit.Controls.Add(kapsam.HizliNakitDugmesi("200 ₺", 200, Color.FromArgb(51, 65, 85)), 3, 0);
            // The exact-cash button is created through the same helper but receives -1 instead of
            // a note value.
            tblHizliNakit.Controls.Add(kapsam.HizliNakitDugmesi("✓ Tam Para", -1, RenkTeal), 4, 0);
            var btnTemizle = GridButon("🗑️ Temizle", RenkKirmizi); btnTemizle.Click += kapsam.SepetiTemizle;
            tblHizliNakit.Controls.Add(btnTemizle, 5, 0);

            // 2.5 Termal Fiş Seçeneği
            Panel pnlAltSecenekler = new Panel { Dock = DockStyle.Top, Height = 30, Padding = new Padding(4, 4, 4, 0) };
            chkPosFisYazdir = new CheckBox { Text = "🖨️ Satış Sonunda Termal Bilgi Fişi Ekranını Otomatik Aç", Checked = Veri.SatisSonrasiOtomatikFisYazdir, AutoSize = true, Location = new Point(4, 4), Font = new Font("Segoe UI", 8.75f, FontStyle.Bold), ForeColor = Color.FromArgb(148, 163, 184), Cursor = Cursors.Hand };
            // The checkbox starts from the stored setting and writes every change straight back to
            // Veri, so other code reading that setting sees the cashier's choice at once.
            chkPosFisYazdir.CheckedChanged += (s, e) => Veri.SatisSonrasiOtomatikFisYazdir = chkPosFisYazdir.Checked;
            pnlAltSecenekler.Controls.Add(chkPosFisYazdir);

            // 3. Ödeme Seçenekleri
            TableLayoutPanel tblOdem = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 4, RowCount = 1, Padding = new Padding(0, 6, 0, 0) };
            for (int c = 0; c < 4; c++) tblOdem.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25));

            // Each payment button gets its three-line caption and the handler to run; the F1–F4
            // keys shown are only text on the buttons.
            tblOdem.Controls.Add(kapsam.OdemeDugmesi("💵 NAKİT BİTİR\n[ F1 ]\nKasaya İşle", RenkYesil, kapsam.NakitOde), 0, 0);
            tblOdem.Controls.Add(kapsam.OdemeDugmesi("💳 KREDİ KARTI\n[ F2 ]\nPOS Tek Çekim", RenkAktifTab, kapsam.KartlaOde), 1, 0);
            tblOdem.Controls.Add(kapsam.OdemeDugmesi("📒 VERESİYE YAZ\n[ F3 ]\nCariye Ekle", RenkTuruncu, kapsam.VeresiyeYaz), 2, 0);
            tblOdem.Controls.Add(kapsam.OdemeDugmesi("🔀 PARÇALI ÖDE\n[ F4 ]\nNakit + Kart", RenkMor, kapsam.ParcaliOde), 3, 0);

            // Fill area first, then three Top bands in reverse order. The last-added tblPara ends
            // up at the very top, with the quick-cash row and the receipt option below it. That is
            // 38 + 38 + 30 = 106 px of the 236 px inside the padding, leaving about 130 px for the
            // payment buttons.
            pnlAltFatura.Controls.Add(tblOdem);
            pnlAltFatura.Controls.Add(pnlAltSecenekler);
            pnlAltFatura.Controls.Add(tblHizliNakit);
            pnlAltFatura.Controls.Add(tblPara);

            // SAĞ PANELİ BİRLEŞTİR
            pnlSag.Controls.Add(flpPluTuslari);
            // Same docking rule: the payment panel and category band are added after the PLU area,
            // so they take the bottom and top and the PLU buttons fill the middle.
            pnlSag.Controls.Add(pnlAltFatura);
            pnlSag.Controls.Add(pnlKategorilerAlani);

            ana.Controls.Add(pnlSol, 0, 0);
            ana.Controls.Add(pnlSag, 1, 0);
            // The page is appended to pnlContent without removing what is already there.
            pnlContent.Controls.Add(ana);

            // These run last because both use fields assigned above. The barcode box gets focus so
            // scanner input lands there straight away.
            PluVitrinDoldur();
            PosSepetGuncelle("");
            txtBarkodGiris.Focus();
        }

        // Kasanın okunan ama hiçbir yerde tanımlanmamış alanları
        private DateTime _sonEtkilesim = DateTime.Now;   // son kasiyer etkileşimi (kasa yazar; okuyan boşta yedek denetimi Form1.StokSayimVeBulutRutinleri.cs derlenmez)
        /// <summary>
        /// The `null!` initialiser only silences nullable warnings; the field holds null until some
        /// other code assigns a real control.
        /// </summary>
        private CheckBox chkPosKarGoster = null!;        // kâr satırı (bu sayfa kurmaz; PosKarBilgisiniGuncelle boşsa atlar)
        private Label lblPosKarBilgi = null!;

        // F10 ve "Ürün Bul": barkodsuz ürünü rehberden seçip istenen miktarla sepete ekler.
        private void PosUrunBulRehberiAc()
        {
            // The dialog is disposed when the using block ends, whether it was confirmed or
            // cancelled.
            using (var rehber = new PosUrunBulRehberForm())
            {
                // Nothing is added on Cancel, or on OK without a chosen product.
                if (rehber.ShowDialog() == DialogResult.OK && rehber.SecilenUrun != null)
                {
                    // The quantity entered in the dialog is passed through unchanged.
                    SepeteUrunEkle(rehber.SecilenUrun, rehber.SecilenMiktar);
                }
            }
            // Focus returns to the barcode box in every case; the null-conditional call does
            // nothing if the POS page has not assigned that field.
            txtBarkodGiris?.Focus();
        }
    }
}
