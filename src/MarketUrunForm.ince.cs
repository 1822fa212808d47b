// RalroRa_Pos_Vitrin_Editor.cs'ten taşındı: MarketUrunForm'un ince kopyası (MarketUrunForm.cs daha dolu); derlemeye girmez.
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace RalroRa
{
    /// <summary>
    /// The form creates a product when mevcut is null; otherwise it edits that product in place.
    /// Both paths save the shared data and return OK.
    /// </summary>
    public class MarketUrunForm : MarketDialogBase
    {
        /// <summary>
        /// okunanBarkod is used as the barcode only when there is no existing product and it is not
        /// empty.
        /// </summary>
        public MarketUrunForm(MarketUrun mevcut = null, string okunanBarkod = "")
        {
            bool duzenle = mevcut != null;
            // The title and accent colour depend on whether the form is in edit mode.
            Kur(duzenle ? "✏️ Ürün ve Stok Kartını Düzenle" : "📦 Yeni Ürün ve Stok Kartı Aç", "Barkod, reyon, alış/satış fiyatı ve POS vitrin görünürlüğünü tanımlayın", 650, 610, duzenle ? Form1.RenkTuruncu : Form1.RenkAktifTab);

            PnlGovde.BackColor = Color.FromArgb(241, 245, 249);
            PnlGovde.Padding = new Padding(14);

            Panel pnlKart = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(16, 12, 16, 12) };
            // A 1-pixel slate border is drawn around the white card on every repaint.
            pnlKart.Paint += (s, e) => { using (Pen p = new Pen(Color.FromArgb(203, 213, 225), 1)) e.Graphics.DrawRectangle(p, 0, 0, pnlKart.Width - 1, pnlKart.Height - 1); };
            TableLayoutPanel tlp = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 12 };
            tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 54F));
            tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 46F));
            // Rows 0 to 9 alternate between label rows (21%) and input rows (40%); rows 10 and 11
            // hold the stock strip and the showcase checkbox.
            for (int i = 0; i < 10; i++) tlp.RowStyles.Add(new RowStyle(SizeType.Percent, i % 2 == 0 ? 21f : 40f));
            tlp.RowStyles.Add(new RowStyle(SizeType.Percent, 36f));
            tlp.RowStyles.Add(new RowStyle(SizeType.Percent, 34f));

            // --- BARKOD ROW ---
            tlp.Controls.Add(Lbl("BARKOD NUMARASI (EAN-13 / TERAZİ KODU):"), 0, 0);
            tlp.Controls.Add(Lbl("HIZLI BARKOD ÜRETİCİ:"), 1, 0);
            // The barcode is chosen in this order: the existing product's barcode, then the
            // scanned one, then "869" plus Next(1000000, 9999999). The upper bound is exclusive,
            // so the result is a 10-character code from 8691000000 to 8699999998.
            TextBox tBarkod = new TextBox { Text = mevcut?.Barkod ?? (!string.IsNullOrEmpty(okunanBarkod) ? okunanBarkod : "869" + new Random().Next(1000000, 9999999).ToString()), Dock = DockStyle.Fill, Font = new Font("Consolas", 12, FontStyle.Bold), BackColor = Color.FromArgb(254, 249, 195), Margin = new Padding(3, 3, 8, 5) };
            Button btnBarkodUret = new Button { Text = "🎲 Yeni Barkod Üret", Dock = DockStyle.Fill, Margin = new Padding(4, 3, 3, 5), BackColor = Color.FromArgb(51, 65, 85), ForeColor = Color.White, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            btnBarkodUret.FlatAppearance.BorderSize = 0;
            // A new random code is made the same way, replacing whatever is in the box.
            btnBarkodUret.Click += (s, e) => { tBarkod.Text = "869" + new Random().Next(1000000, 9999999).ToString(); };
            tlp.Controls.Add(tBarkod, 0, 1);
            tlp.Controls.Add(btnBarkodUret, 1, 1);

            // --- AD ROW ---
            Label lblAdBaslik = Lbl("ÜRÜN TAM ADI (ZORUNLU):"); tlp.Controls.Add(lblAdBaslik, 0, 2); tlp.SetColumnSpan(lblAdBaslik, 2);
            TextBox tAd = new TextBox { Text = mevcut?.UrunAdi ?? "", Dock = DockStyle.Fill, Font = new Font("Segoe UI", 11, FontStyle.Bold), BackColor = Color.FromArgb(248, 250, 252), PlaceholderText = "Örn: Çaykur Tiryaki Çayı 1 Kg...", Margin = new Padding(3, 3, 3, 5) };
            tlp.Controls.Add(tAd, 0, 3); tlp.SetColumnSpan(tAd, 2);

            // --- KATEGORI & BIRIM ---
            tlp.Controls.Add(Lbl("REYON / KATEGORİ (İSTEĞE BAĞLI):"), 0, 4);
            tlp.Controls.Add(Lbl("SATIŞ BİRİMİ (ADET / KG):"), 1, 4);
            ComboBox cmbKat = new ComboBox { Dock = DockStyle.Fill, Font = new Font("Segoe UI", 10, FontStyle.Bold), Margin = new Padding(3, 3, 8, 5) };
            // The first item is a label for "no aisle"; on save, any text starting with "REYONSUZ"
            // is stored as plain "REYONSUZ".
            cmbKat.Items.Add("REYONSUZ (Sadece Barkod)");
            foreach (var k in MarketVeritabani.Veri.Kategoriler) cmbKat.Items.Add(k);
            // A new product, or one with an empty or "REYONSUZ" category, shows the no-aisle item;
            // otherwise the stored category appears as text. The combo stays editable, so a new
            // category can be typed in.
            cmbKat.Text = string.IsNullOrWhiteSpace(mevcut?.Kategori) || mevcut?.Kategori == "REYONSUZ" ? "REYONSUZ (Sadece Barkod)" : (mevcut?.Kategori ?? "TEMEL GIDA");
            ComboBox cmbBirim = new ComboBox { Dock = DockStyle.Fill, Font = new Font("Segoe UI", 10, FontStyle.Bold), DropDownStyle = ComboBoxStyle.DropDownList, Margin = new Padding(4, 3, 3, 5) };
            cmbBirim.Items.AddRange(new object[] { "Adet", "Kg", "Lt", "Paket", "Koli" });
            cmbBirim.Text = mevcut?.Birim ?? "Adet";
            tlp.Controls.Add(cmbKat, 0, 5);
            tlp.Controls.Add(cmbBirim, 1, 5);

            // --- FİYATLAR ---
            string eskiAlis = (mevcut != null && mevcut.EskiAlisFiyati > 0) ? $"   • Eski: {mevcut.EskiAlisFiyati:N2} ₺" : "";
            tlp.Controls.Add(Lbl("ALIŞ MALİYET FİYATI (₺):" + eskiAlis), 0, 6);
            tlp.Controls.Add(Lbl("ALIŞ KDV ORANI (%):"), 1, 6);
            // "0.##" shows up to two decimals with no trailing zeros, so 12.50 appears as "12.5".
            TextBox tAlis = new TextBox { Text = mevcut != null ? mevcut.AlisFiyati.ToString("0.##") : "0", Dock = DockStyle.Fill, Font = new Font("Consolas", 11.5f, FontStyle.Bold), BackColor = Color.FromArgb(248, 250, 252), Margin = new Padding(3, 3, 8, 5) };
            ComboBox cmbAlisKdv = new ComboBox { Dock = DockStyle.Fill, Font = new Font("Segoe UI", 10, FontStyle.Bold), DropDownStyle = ComboBoxStyle.DropDownList, Margin = new Padding(4, 3, 3, 5) };
            cmbAlisKdv.Items.AddRange(new object[] { "0", "1", "10", "20" });
            // A new product starts with the purchase and sale tax rates at 1.
            cmbAlisKdv.Text = mevcut != null ? mevcut.AlisKdvOrani.ToString() : "1";
            tlp.Controls.Add(tAlis, 0, 7);
            tlp.Controls.Add(cmbAlisKdv, 1, 7);

            tlp.Controls.Add(Lbl("PERAKENDE SATIŞ FİYATI (₺):", Form1.RenkYesil), 0, 8);
            tlp.Controls.Add(Lbl("SATIŞ KDV ORANI (%):"), 1, 8);
            TextBox tSatis = new TextBox { Text = mevcut != null ? mevcut.SatisFiyati.ToString("0.##") : "0", Dock = DockStyle.Fill, Font = new Font("Consolas", 12, FontStyle.Bold), BackColor = Color.FromArgb(220, 252, 231), ForeColor = Form1.RenkYesil, Margin = new Padding(3, 3, 8, 5) };
            ComboBox cmbSatisKdv = new ComboBox { Dock = DockStyle.Fill, Font = new Font("Segoe UI", 10, FontStyle.Bold), DropDownStyle = ComboBoxStyle.DropDownList, Margin = new Padding(4, 3, 3, 5) };
            cmbSatisKdv.Items.AddRange(new object[] { "0", "1", "10", "20" });
            cmbSatisKdv.Text = mevcut != null ? mevcut.SatisKdvOrani.ToString() : "1";
            tlp.Controls.Add(tSatis, 0, 9);
            tlp.Controls.Add(cmbSatisKdv, 1, 9);

            // --- KAR MARJI & STOK ---
            FlowLayoutPanel flpSet = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, Padding = new Padding(0, 3, 0, 0) };
            flpSet.Controls.Add(new Label { Text = "⚡ Kâr:", AutoSize = true, Font = new Font("Segoe UI", 8.25f, FontStyle.Bold), ForeColor = Form1.RenkMor, Margin = new Padding(0, 5, 2, 0) });
            int[] markajlar = { 15, 25, 35, 50 };
            foreach (int oran in markajlar)
            {
                Button btnMarj = new Button { Text = $"+%{oran}", Size = new Size(48, 26), Margin = new Padding(0, 0, 3, 0), BackColor = Color.FromArgb(237, 233, 254), ForeColor = Form1.RenkMor, Font = new Font("Segoe UI", 7.75f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
                btnMarj.FlatAppearance.BorderSize = 0;
                // Each handler captures its own oran from the loop, and the sale price becomes
                // cost × (1 + oran/100) rounded to two decimals. For example, a cost of 12,40 with
                // +%25 gives 15,50, shown as "15,5". An unparsable or non-positive cost leaves the
                // sale price unchanged.
                btnMarj.Click += (s, e) =>
                {
                    // Dots are replaced with commas before parsing, so "12.40" becomes "12,40",
                    // which reads as 12.40 under a comma-decimal culture.
                    if (decimal.TryParse(tAlis.Text.Replace(".", ","), out decimal maliyet) && maliyet > 0)
                    {
                        tSatis.Text = Math.Round(maliyet * (1 + (oran / 100m)), 2).ToString("0.##");
                    }
                };
                flpSet.Controls.Add(btnMarj);
            }
            flpSet.Controls.Add(new Label { Text = " 📊 Stok:", AutoSize = true, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), Margin = new Padding(6, 5, 2, 0) });
            // A new product starts with a stock of 50 and a critical level of 10.
            TextBox tStok = new TextBox { Text = mevcut != null ? mevcut.StokMiktari.ToString("0.##") : "50", Width = 68, Font = new Font("Consolas", 10, FontStyle.Bold) };
            flpSet.Controls.Add(tStok);
            flpSet.Controls.Add(new Label { Text = "Kritik:", AutoSize = true, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), Margin = new Padding(6, 5, 2, 0) });
            TextBox tKritik = new TextBox { Text = mevcut != null ? mevcut.KritikStok.ToString("0.##") : "10", Width = 55, Font = new Font("Consolas", 10, FontStyle.Bold) };
            flpSet.Controls.Add(tKritik);
            tlp.Controls.Add(flpSet, 0, 10); tlp.SetColumnSpan(flpSet, 2);

            // --- POS VİTRİN CHECKBOX ---
            CheckBox chkVitrin = new CheckBox
            {
                Text = "⚡ Bu Ürünü POS Ekranının Sağındaki Hızlı Dokunmatik Vitrinde (PLU) Göster",
                Checked = mevcut != null ? (mevcut.PosVitrindeGoster && mevcut.Kategori != "REYONSUZ" && mevcut.Kategori != "GENEL") : true,
                Dock = DockStyle.Fill,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                ForeColor = Form1.RenkAktifTab,
                Cursor = Cursors.Hand
            };
            // Picking the no-aisle item clears the checkbox; picking another category does not
            // check it again.
            cmbKat.SelectedIndexChanged += (s, e) =>
            {
                if (cmbKat.Text.StartsWith("REYONSUZ")) chkVitrin.Checked = false;
            };
            tlp.Controls.Add(chkVitrin, 0, 11); tlp.SetColumnSpan(chkVitrin, 2);

            pnlKart.Controls.Add(tlp);
            PnlGovde.Controls.Add(pnlKart);

            // --- ACTION BUTONLAR ---
            Button btnSave = AltButonlar(duzenle ? "✓ ÜRÜN DEĞİŞİKLİKLERİNİ KAYDET" : "✓ YENİ ÜRÜN KARTINI KAYDET", 0, Form1.RenkYesil);
            AcceptButton = btnSave;
            btnSave.Click += (s, e) =>
            {
                if (string.IsNullOrWhiteSpace(tAd.Text))
                {
                    MessageBox.Show("Ürün adını giriniz!");
                    return;
                }
                // The results of TryParse are not checked, so text that fails to parse is saved as
                // 0.
                decimal.TryParse(tAlis.Text.Replace(".", ","), out decimal alis);
                decimal.TryParse(tSatis.Text.Replace(".", ","), out decimal satis);
                decimal.TryParse(tStok.Text.Replace(".", ","), out decimal stok);
                decimal.TryParse(tKritik.Text.Replace(".", ","), out decimal kritik);
                int.TryParse(cmbAlisKdv.Text.Replace("%", "").Trim(), out int alisKdv);
                int.TryParse(cmbSatisKdv.Text.Replace("%", "").Trim(), out int satisKdv);

                // ToUpper uses the current culture, so under Turkish rules a typed "i" becomes
                // "İ". An empty or no-aisle choice forces the showcase flag off, even if the user
                // checked it.
                string secilenKat = cmbKat.Text.Trim().ToUpper();
                if (secilenKat.StartsWith("REYONSUZ") || string.IsNullOrWhiteSpace(secilenKat))
                {
                    secilenKat = "REYONSUZ";
                    chkVitrin.Checked = false;
                }
                else if (secilenKat != "GENEL" && !MarketVeritabani.Veri.Kategoriler.Contains(secilenKat))
                {
                    MarketVeritabani.Veri.Kategoriler.Add(secilenKat);
                }

                if (mevcut == null)
                {
                    // The new ID is the highest existing ID plus one, or 1 for an empty list; IDs
                    // 3 and 7 give 8.
                    int yeniId = MarketVeritabani.Veri.Urunler.Count > 0 ? MarketVeritabani.Veri.Urunler.Max(x => x.ID) + 1 : 1;
                    MarketVeritabani.Veri.Urunler.Add(new MarketUrun
                    {
                        ID = yeniId,
                        Barkod = tBarkod.Text.Trim(),
                        Kategori = secilenKat,
                        UrunAdi = tAd.Text.Trim(),
                        Birim = cmbBirim.Text,
                        AlisFiyati = alis,
                        SatisFiyati = satis,
                        AlisKdvOrani = alisKdv,
                        SatisKdvOrani = satisKdv,
                        StokMiktari = stok,
                        KritikStok = kritik,
                        PosVitrindeGoster = chkVitrin.Checked
                    });
                    MarketVeritabani.LogEkle("Yeni Ürün Eklendi", $"[{tBarkod.Text.Trim()}] {tAd.Text.Trim()} ({satis:N2} ₺) stoğa eklendi.", "Normal");
                }
                else
                {
                    decimal eskiFiyat = mevcut.SatisFiyati;
                    // The old purchase price is kept only when both the old and new prices are
                    // positive and different, so clearing a price to 0 keeps the earlier record.
                    if (mevcut.AlisFiyati > 0 && alis > 0 && mevcut.AlisFiyati != alis) mevcut.EskiAlisFiyati = mevcut.AlisFiyati;
                    mevcut.Barkod = tBarkod.Text.Trim();
                    mevcut.Kategori = secilenKat;
                    mevcut.UrunAdi = tAd.Text.Trim();
                    mevcut.Birim = cmbBirim.Text;
                    mevcut.AlisFiyati = alis;
                    mevcut.SatisFiyati = satis;
                    mevcut.AlisKdvOrani = alisKdv;
                    mevcut.SatisKdvOrani = satisKdv;
                    mevcut.StokMiktari = stok;
                    mevcut.KritikStok = kritik;
                    mevcut.PosVitrindeGoster = chkVitrin.Checked;
                    // The log records the sale price before and after the edit, which is why it
                    // was read before the fields were overwritten.
                    MarketVeritabani.LogEkle("Ürün Güncellendi", $"[{mevcut.Barkod}] {mevcut.UrunAdi} güncellendi (Fiyat: {eskiFiyat:N2} ₺ -> {satis:N2} ₺).", "Uyari");
                }
                // Changes are saved before the dialog closes with OK.
                MarketVeritabani.Kaydet();
                DialogResult = DialogResult.OK;
                Close();
            };
        }

        /// <summary>
        /// Lbl builds a label that fills its cell, with left-middle alignment and bold 8.5 pt text;
        /// its colour defaults to slate grey when none is given.
        /// </summary>
        internal static Label Lbl(string m, Color? r = null) => new Label { Text = m, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, ForeColor = r ?? Color.FromArgb(71, 85, 105), Font = new Font("Segoe UI", 8.5f, FontStyle.Bold) };
    }
}
