/*
 * Builds and runs a modal product-card editor that creates a new store product or changes an
 * existing one in place. The constructor fills a 14-row two-column grid, seeding each field from
 * the passed product or from defaults when there is none. Markup buttons compute the sale price
 * from the purchase price. The save handler parses every field, normalises the category, writes to
 * the shared product list and category list, adds a log entry, persists, and closes with OK.
 * Nothing is stored until save succeeds.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RalroRa
{
    public class MarketUrunForm : MarketDialogBase
    {
        // Yazı aileleri: F rakam kutuları (eş aralıklı), FB etiket ve düğmeler.
        private const string F = "Consolas";
        private const string FB = "Segoe UI";

        /// <summary>
        /// A null product means create mode; otherwise the same object is edited in place, so the
        /// caller's reference holds the new values after OK. The scanned barcode is used only when
        /// creating.
        /// </summary>
        public MarketUrunForm(MarketUrun? mevcut = null, string okunanBarkod = "")
        {
            bool duzenleme = mevcut != null;
            Kur(duzenleme ? "ÜRÜN DÜZENLE" : "YENİ ÜRÜN KARTI", "Ürün bilgilerini girin", 660, 680, duzenleme ? Form1.RenkTuruncu : Form1.RenkAktifTab);
            PnlGovde.BackColor = Form1.RenkArkaPlan; PnlGovde.Padding = new Padding(14);
            var pnlKart = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(16, 10, 16, 10) };
            // The rectangle is drawn to Width-1 and Height-1 so the right and bottom edges of the
            // one-pixel border fall inside the panel.
            pnlKart.Paint += (s, e) => { using var pk = new Pen(Color.FromArgb(203, 213, 225), 1f); e.Graphics.DrawRectangle(pk, 0, 0, pnlKart.Width - 1, pnlKart.Height - 1); };
            var tblForm = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 14 };
            tblForm.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 66f));
            tblForm.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 34f));
            // Rows 0–11 alternate a 19-pixel label row (even index) and a 36-pixel input row (odd
            // index); rows 12 and 13 hold the stock strip and the showcase checkbox, giving 6×19 +
            // 6×36 + 36 + 32 = 398 pixels in total.
            for (int i = 0; i < 12; i++) tblForm.RowStyles.Add(new RowStyle(SizeType.Absolute, i % 2 == 0 ? 19f : 36f));
            tblForm.RowStyles.Add(new RowStyle(SizeType.Absolute, 36f));
            tblForm.RowStyles.Add(new RowStyle(SizeType.Absolute, 32f));


            // Row 0: Barkod + Otomatik Üret
            tblForm.Controls.Add(MarketUrunForm.Lbl("Barkod Numarası"), 0, 0);
            tblForm.Controls.Add(MarketUrunForm.Lbl("Ürün Açıklama / Adı *"), 1, 0);

            // Barcode precedence is the existing product's barcode, then a non-empty scanned code,
            // then a generated one. Next(1000000, 9999999) always yields seven digits, so "2222" +
            // 4821937 gives the 11-character "22224821937".
            var tBarkod = new TextBox { Text = mevcut?.Barkod ?? (!string.IsNullOrEmpty(okunanBarkod) ? okunanBarkod : "2222" + new Random().Next(1000000, 9999999)), Dock = DockStyle.Fill, Font = new Font(F, 11.5f, FontStyle.Bold), BackColor = Color.FromArgb(254, 249, 195), Margin = new Padding(3, 2, 8, 4) };
            var btnOtoBarkod = new Button { Text = "⚡ OTOMATİK ÜRET", Dock = DockStyle.Fill, Margin = new Padding(4, 2, 3, 4), BackColor = Color.FromArgb(51, 65, 85), ForeColor = Color.White, Font = new Font(FB, 8.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            btnOtoBarkod.FlatAppearance.BorderSize = 0;
            // Regenerates with the same rule as the initial default, overwriting whatever was
            // typed or scanned.
            btnOtoBarkod.Click += (s, e) => { tBarkod.Text = "2222" + new Random().Next(1000000, 9999999).ToString(); };
            tblForm.Controls.Add(tBarkod, 0, 1); tblForm.Controls.Add(btnOtoBarkod, 1, 1);

            // Row 2: Ürün Adı — tam satır genişliğinde (2 kolon span)
            var lblAd = MarketUrunForm.Lbl("Ürün Açıklama / Adı *");
            tblForm.Controls.Add(lblAd, 0, 2); tblForm.SetColumnSpan(lblAd, 2);
            var tAd = new TextBox { Text = mevcut?.UrunAdi ?? "", Dock = DockStyle.Fill, Font = new Font(FB, 10.5f, FontStyle.Bold), BackColor = Color.FromArgb(248, 250, 252), PlaceholderText = "Açıklayıcı ürün adı...", Margin = new Padding(3, 2, 3, 4) };
            tblForm.Controls.Add(tAd, 0, 3); tblForm.SetColumnSpan(tAd, 2);

            tblForm.Controls.Add(MarketUrunForm.Lbl("Kategori Grubu"), 0, 4); tblForm.Controls.Add(MarketUrunForm.Lbl("Satış Birimi"), 1, 4);

            var cmbKat = new ComboBox { Dock = DockStyle.Fill, Font = new Font(FB, 9.5f, FontStyle.Bold), Margin = new Padding(3, 2, 8, 4) };
            cmbKat.Items.Add("GENEL");
            foreach (var k in MarketVeritabani.Veri.Kategoriler) cmbKat.Items.Add(k);
            // A blank or "KAMPANYA" category is shown as "GENEL", so saving without changing it
            // stores "GENEL" rather than the campaign category.
            cmbKat.Text = string.IsNullOrWhiteSpace(mevcut?.Kategori) || mevcut?.Kategori == "KAMPANYA" ? "GENEL" : mevcut?.Kategori ?? "GENEL";

            var cmbBirim = new ComboBox { Dock = DockStyle.Fill, Font = new Font(FB, 9.5f, FontStyle.Bold), DropDownStyle = ComboBoxStyle.DropDownList, Margin = new Padding(4, 2, 3, 4) };
            cmbBirim.Items.AddRange(new string[] { "ADET", "KOLİ", "PAKET", "KG", "LT" });
            cmbBirim.Text = mevcut?.Birim ?? "ADET";
            tblForm.Controls.Add(cmbKat, 0, 5); tblForm.Controls.Add(cmbBirim, 1, 5);

            // The hint appears only when an earlier purchase price above zero was recorded, i.e.
            // after an edit that changed a positive purchase price (see the save handler).
            string eskiAlisYazisi = (mevcut != null && mevcut.EskiAlisFiyati > 0) ? " (Sistemde: " + mevcut.EskiAlisFiyati.ToString("N2") + " ₺)" : "";
            tblForm.Controls.Add(MarketUrunForm.Lbl("Alış / Maliyet Birim Tutarı (₺)" + eskiAlisYazisi), 0, 6); tblForm.Controls.Add(MarketUrunForm.Lbl("Alış KDV (%)"), 1, 6);

            var tAlis = new TextBox { Text = mevcut != null ? mevcut.AlisFiyati.ToString("N2") : "0", Dock = DockStyle.Fill, Font = new Font(F, 11f, FontStyle.Bold), BackColor = Color.FromArgb(248, 250, 252), Margin = new Padding(3, 2, 8, 4) };
            var cmbAlisKdv = new ComboBox { Dock = DockStyle.Fill, Font = new Font(FB, 9.5f, FontStyle.Bold), DropDownStyle = ComboBoxStyle.DropDownList, Margin = new Padding(4, 2, 3, 4) };
            cmbAlisKdv.Items.AddRange(new string[] { "0", "1", "10", "20" });
            // New products default to 1 for both VAT rates; existing ones show their stored rates.
            cmbAlisKdv.Text = mevcut == null ? "1" : mevcut.AlisKdvOrani.ToString();
            tblForm.Controls.Add(tAlis, 0, 7); tblForm.Controls.Add(cmbAlisKdv, 1, 7);

            tblForm.Controls.Add(MarketUrunForm.Lbl("Satış / Perakende Tutarı (₺) *", Form1.RenkYesil), 0, 8); tblForm.Controls.Add(MarketUrunForm.Lbl("Satış KDV (%)"), 1, 8);

            var tSatis = new TextBox { Text = mevcut != null ? mevcut.SatisFiyati.ToString("N2") : "0", Dock = DockStyle.Fill, Font = new Font(F, 11.5f, FontStyle.Bold), BackColor = Color.FromArgb(220, 252, 231), ForeColor = Form1.RenkYesil, Margin = new Padding(3, 2, 8, 4) };
            var cmbSatisKdv = new ComboBox { Dock = DockStyle.Fill, Font = new Font(FB, 9.5f, FontStyle.Bold), DropDownStyle = ComboBoxStyle.DropDownList, Margin = new Padding(4, 2, 3, 4) };
            cmbSatisKdv.Items.AddRange(new string[] { "0", "1", "10", "20" });
            cmbSatisKdv.Text = mevcut == null ? "1" : mevcut.SatisKdvOrani.ToString();
            tblForm.Controls.Add(tSatis, 0, 9); tblForm.Controls.Add(cmbSatisKdv, 1, 9);

            tblForm.Controls.Add(MarketUrunForm.Lbl("Fiziksel Ürün Resim Dosyası Yolu", Form1.RenkAktifTab), 0, 10); tblForm.Controls.Add(MarketUrunForm.Lbl("VITRIN_GORSEL"), 1, 10);
            var tResimYolu = new TextBox { Text = mevcut?.ResimYolu ?? "", Dock = DockStyle.Fill, Font = new Font(F, 9f, FontStyle.Bold), BackColor = Color.FromArgb(240, 249, 255), PlaceholderText = "C:\\Resimler\\ornek.jpg", Margin = new Padding(3, 2, 8, 4) };
            var btnGoz = new Button { Text = "GÖZAT...", Dock = DockStyle.Fill, Margin = new Padding(4, 2, 3, 4), BackColor = Form1.RenkAktifTab, ForeColor = Color.White, Font = new Font(FB, 8.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            btnGoz.FlatAppearance.BorderSize = 0;
            btnGoz.Click += (s, e) => { using var dlg = new OpenFileDialog { Title = "Ürün Resmi Seçin", Filter = "Resim Dosyaları|*.jpg;*.jpeg;*.png;*.bmp" }; if (dlg.ShowDialog() == DialogResult.OK) tResimYolu.Text = dlg.FileName; };
            tblForm.Controls.Add(tResimYolu, 0, 11); tblForm.Controls.Add(btnGoz, 1, 11);

            var flowStok = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, Padding = new Padding(0, 3, 0, 0) };
            flowStok.Controls.Add(new Label { Text = "📦 GEÇERLİ STOK:", AutoSize = true, Font = new Font(FB, 8.25f, FontStyle.Bold), ForeColor = Form1.RenkMor, Margin = new Padding(0, 5, 2, 0) });
            foreach (int oran in new[] { 15, 25, 35, 50 })
            {
                // Each button captures its own oran. The purchase text has dots turned into
                // commas, and the sale price becomes purchase × (1 + oran/100), rounded to 2
                // places; e.g. 12,40 with +%25 gives 15,50. A non-numeric or non-positive purchase
                // price leaves the sale price unchanged.
                var bt = new Button { Text = "+%" + oran, Size = new Size(44, 26), Margin = new Padding(0, 0, 2, 0), BackColor = Color.FromArgb(237, 233, 254), ForeColor = Form1.RenkMor, Font = new Font(FB, 7.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand }; bt.FlatAppearance.BorderSize = 0; bt.Click += (s, e) => { if (decimal.TryParse(tAlis.Text.Replace(".", ","), out decimal p) && p > 0) tSatis.Text = Math.Round(p * (1 + (oran / 100m)), 2).ToString("N2"); };
                flowStok.Controls.Add(bt);
            }
            flowStok.Controls.Add(new Label { Text = "➔ ANLIK MAĞAZA:", AutoSize = true, Font = new Font(FB, 8.25f, FontStyle.Bold), ForeColor = Form1.RenkYesil, Margin = new Padding(4, 5, 2, 0) });
            var tStok = new TextBox { Text = mevcut != null ? mevcut.StokMiktari.ToString("N2") : "0.00", Width = 56, Font = new Font(F, 9.5f, FontStyle.Bold), BackColor = Color.FromArgb(240, 253, 244) }; flowStok.Controls.Add(tStok);
            flowStok.Controls.Add(new Label { Text = "➔ ANLIK DEPO:", AutoSize = true, Font = new Font(FB, 8.25f, FontStyle.Bold), ForeColor = Color.FromArgb(14, 116, 144), Margin = new Padding(4, 5, 2, 0) });
            var tDepoStok = new TextBox { Text = mevcut != null ? mevcut.DepoStok.ToString("N2") : "0", Width = 56, Font = new Font(F, 9.5f, FontStyle.Bold), BackColor = Color.FromArgb(240, 249, 255), ForeColor = Color.FromArgb(14, 116, 144) }; flowStok.Controls.Add(tDepoStok);
            flowStok.Controls.Add(new Label { Text = "⚠️ KRİTİK:", AutoSize = true, Font = new Font(FB, 8.25f, FontStyle.Bold), Margin = new Padding(4, 5, 2, 0) });
            var tKritik = new TextBox { Text = mevcut != null ? mevcut.KritikStok.ToString("N2") : "10", Width = 46, Font = new Font(F, 9.5f, FontStyle.Bold) }; flowStok.Controls.Add(tKritik);
            tblForm.Controls.Add(flowStok, 0, 12); tblForm.SetColumnSpan(flowStok, 2);
            
            // New products default to checked; an existing one is checked only if its flag is set
            // and its category is neither "KAMPANYA" nor "NORMAL ÜRÜN".
            var chkVitrin = new CheckBox { Text = "📺 Bu ürün anamenüde vitrin sonsuz ticker akışında dönsün", Checked = mevcut != null ? (mevcut.PosVitrindeGoster && mevcut.Kategori != "KAMPANYA" && mevcut.Kategori != "NORMAL ÜRÜN") : true, Dock = DockStyle.Fill, Font = new Font(FB, 9f, FontStyle.Bold), ForeColor = Form1.RenkAktifTab, Cursor = Cursors.Hand };
            // Only list selection raises this event, so typing a campaign name does not uncheck
            // the box; the save handler repeats the rule for that case.
            cmbKat.SelectedIndexChanged += (s, e) => {
                if (cmbKat.Text.StartsWith("KAMPANYA")) chkVitrin.Checked = false;
            };
            tblForm.Controls.Add(chkVitrin, 0, 13); tblForm.SetColumnSpan(chkVitrin, 2);

            pnlKart.Controls.Add(tblForm);
            PnlGovde.Controls.Add(pnlKart);

            var btnKaydet = AltButonlar(duzenleme ? "GÜNCELLE" : "KAYDET", 0, Form1.RenkYesil);
            AcceptButton = btnKaydet; // Enter tuşu kaydeder
            // Only the name is required; an empty name shows a message and keeps the dialog open
            // with nothing saved.
            btnKaydet.Click += (s, e) =>
            {
                if (string.IsNullOrWhiteSpace(tAd.Text)) { MessageBox.Show("Ürün açıklama adı yazılmalıdır."); return; }
                // Each number has dots replaced by commas before TryParse, and any field that
                // fails to parse is stored as 0 with no warning.
                decimal.TryParse(tAlis.Text.Replace(".", ","), out decimal yA); decimal.TryParse(tSatis.Text.Replace(".", ","), out decimal ySa); decimal.TryParse(tStok.Text.Replace(".", ","), out decimal yS);
                decimal.TryParse(tDepoStok.Text.Replace(".", ","), out decimal yDS); decimal.TryParse(tKritik.Text.Replace(".", ","), out decimal yK);
                // A "%" sign and surrounding spaces are stripped from the VAT text before parsing.
                int.TryParse(cmbAlisKdv.Text.Replace("%", "").Trim(), out int yAK); int.TryParse(cmbSatisKdv.Text.Replace("%", "").Trim(), out int ySK);
                string yResimYolu = tResimYolu.Text.Trim(); string yKat = cmbKat.Text.Trim().ToUpper();
                // The category is upper-cased first. A blank one, or any one starting with
                // "KAMPANYA", is forced to "KAMPANYA" and the showcase flag is cleared. Any other
                // name missing from the shared list, except "NORMAL ÜRÜN", is appended there, so
                // it appears in the combo next time.
                if (yKat.StartsWith("KAMPANYA") || string.IsNullOrWhiteSpace(yKat)) {
                    yKat = "KAMPANYA"; chkVitrin.Checked = false; 
                } else if (yKat != "NORMAL ÜRÜN" && !MarketVeritabani.Veri.Kategoriler.Contains(yKat)) { MarketVeritabani.Veri.Kategoriler.Add(yKat); }

                if (mevcut == null)
                {
                    // The ID is one more than the current maximum, or 1 for an empty list; with
                    // IDs 3 and 7 the new product gets 8.
                    int yeniId = MarketVeritabani.Veri.Urunler.Count > 0 ? MarketVeritabani.Veri.Urunler.Max(x => x.ID) + 1 : 1;
                    MarketVeritabani.Veri.Urunler.Add(new MarketUrun { ID = yeniId, Barkod = tBarkod.Text.Trim(), Kategori = yKat, UrunAdi = tAd.Text.Trim(), Birim = cmbBirim.Text, AlisFiyati = yA, SatisFiyati = ySa, AlisKdvOrani = yAK, SatisKdvOrani = ySK, StokMiktari = yS, DepoStok = yDS, KritikStok = yK, PosVitrindeGoster = chkVitrin.Checked, ResimYolu = yResimYolu });
                    MarketVeritabani.LogEkle("YENİ ÜRÜN", tBarkod.Text.Trim() + " - " + tAd.Text.Trim() + " | Satış: " + ySa.ToString("N2") + "₺ | Görünür Mağaza: " + yS.ToString("N2") + " + Depo: " + yDS.ToString("N2"), "MARKET");
                }
                else
                {
                    // The old sale price is captured before the fields are overwritten so the log
                    // can show the old and new sale prices.
                    decimal eskiS = mevcut.SatisFiyati;
                    // The previous purchase price is kept only when both old and new prices are
                    // positive and differ; e.g. 10 → 12 stores 10, which the purchase label then
                    // shows. Setting a price to 0 keeps the prior record.
                    if (mevcut.AlisFiyati > 0 && yA > 0 && mevcut.AlisFiyati != yA) mevcut.EskiAlisFiyati = mevcut.AlisFiyati;

                    mevcut.Barkod = tBarkod.Text.Trim(); mevcut.Kategori = yKat; mevcut.UrunAdi = tAd.Text.Trim(); mevcut.Birim = cmbBirim.Text;
                    mevcut.AlisFiyati = yA; mevcut.SatisFiyati = ySa; mevcut.AlisKdvOrani = yAK; mevcut.SatisKdvOrani = ySK;
                    mevcut.StokMiktari = yS; mevcut.DepoStok = yDS; mevcut.KritikStok = yK; mevcut.PosVitrindeGoster = chkVitrin.Checked; mevcut.ResimYolu = yResimYolu;
                    MarketVeritabani.LogEkle("ÜRÜN DÜZENLEME", mevcut.Barkod + " - " + mevcut.UrunAdi + " | Eski: " + eskiS.ToString("N2") + " -> Yeni: " + ySa.ToString("N2") + " | Rafta: " + yS.ToString("N2") + " + Depo: " + yDS.ToString("N2"), "ADMIN");
                }
                // Persisting happens once for both paths, after the product and category lists are
                // updated, and OK tells the caller a change was written.
                MarketVeritabani.Kaydet(); DialogResult = DialogResult.OK; Close();
            };
        }

        /// <summary>
        /// Builds a bottom-aligned bold caption that fills its cell, using the slate-gray colour
        /// when no colour is given.
        /// </summary>
        internal static Label Lbl(string m, Color? r = null) => new Label { Text = m, Dock = DockStyle.Fill, TextAlign = ContentAlignment.BottomLeft, Font = new Font(FB, 8.5f, FontStyle.Bold), ForeColor = r ?? Color.FromArgb(71, 85, 105) };
    }
}
