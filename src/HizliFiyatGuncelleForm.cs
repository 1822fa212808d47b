/*
 * Edits the purchase price, sale price and stock of one product, the one held in _aktifUrun.
 * Scanning a barcode and pressing Enter swaps in another product. FormuYukle refills the boxes
 * from whichever product is active, and the save button writes the boxes back to it. Each save
 * saves the data and logs the old and new values. It then clears and refocuses the barcode box for
 * the next scan.
 */
namespace RalroRa
{
    public class HizliFiyatGuncelleForm : MarketDialogBase
    {
        /// <summary>
        /// The save handler writes to this product. A barcode scan replaces it, so a save always
        /// targets the most recently loaded product.
        /// </summary>
        private MarketUrun _aktifUrun;

        public HizliFiyatGuncelleForm(MarketUrun urun)
        {
            _aktifUrun = urun;
            Kur("⚡ HIZLI FİYAT & STOK GÜNCELLEME", $"#{_aktifUrun.Barkod} - {_aktifUrun.UrunAdi}", 520, 430, Form1.RenkYesil);
            Label lblBilgi = new Label { Text = "Barkod Okutarak Anlık Fiyat / Stok Düzelt:", Location = new Point(20, 8), Size = new Size(475, 18), Font = new Font("Segoe UI", 8.75f, System.Drawing.FontStyle.Bold), ForeColor = Form1.RenkYaziKoyu }; 
            TextBox txtBarkod = new TextBox { Location = new Point(20, 28), Width = 475, Font = new Font("Consolas", 11f, System.Drawing.FontStyle.Bold), BackColor = Color.FromArgb(254, 249, 195), PlaceholderText = "BARKOD OKUT (ENTER)" };
            // These are declared before FormuYukle so the local function can capture them. They
            // must be assigned before its first call, so the controls are created before the
            // FormuYukle call.
            Label lblMevcut; TextBox tAlis; TextBox tSatis; TextBox tStok;

            // Loads a product into the form. The boxes show values with 2 decimals, and focus goes
            // to the sale price with its text selected so a new value overwrites it directly.
            void FormuYukle(MarketUrun hedef)
            {
                _aktifUrun = hedef; this.Text = $"⚡ DÜZENLENİYOR: #{_aktifUrun.Barkod} - {_aktifUrun.UrunAdi}";
                lblMevcut.Text = $"📦 {_aktifUrun.UrunAdi} | #{_aktifUrun.Barkod} | Alış: {_aktifUrun.AlisFiyati:C2} → Satış: {_aktifUrun.SatisFiyati:C2} | Stok: {_aktifUrun.StokMiktari:F2}";
                lblMevcut.ForeColor = Form1.RenkYesil; tAlis.Text = _aktifUrun.AlisFiyati.ToString("F2"); tSatis.Text = _aktifUrun.SatisFiyati.ToString("F2"); tStok.Text = _aktifUrun.StokMiktari.ToString("F2");
                tSatis.Focus(); tSatis.SelectAll();
            }

            // FormuYukle overwrites this text right away.
            lblMevcut = new Label { Text = $"📦 {_aktifUrun.UrunAdi} | Alış: {_aktifUrun.AlisFiyati:C2} → Satış: {_aktifUrun.SatisFiyati:C2} | Stok: {_aktifUrun.StokMiktari:F2} {_aktifUrun.Birim}", Location = new Point(20, 62), Size = new Size(475, 22), Font = new Font("Segoe UI", 8.75f, System.Drawing.FontStyle.Bold), ForeColor = Form1.RenkYaziKoyu };
            
            Label lblAlis = new Label { Text = "📉 YENİ ALIŞ (₺):", Location = new Point(20, 92), Size = new Size(150, 20), Font = new Font("Segoe UI", 9f, System.Drawing.FontStyle.Bold), ForeColor = Form1.RenkYaziKoyu };
            tAlis = new TextBox { Location = new Point(20, 114), Size = new Size(150, 34), Font = new Font("Consolas", 12f, System.Drawing.FontStyle.Bold), BackColor = Color.FromArgb(248, 250, 252), ForeColor = Form1.RenkYaziKoyu };
            Label lblSatisKuc = new Label { Text = "📈 YENİ SATIŞ (₺):", Location = new Point(185, 92), Size = new Size(155, 20), Font = new Font("Segoe UI", 9f, System.Drawing.FontStyle.Bold), ForeColor = Form1.RenkYesil };
            tSatis = new TextBox { Location = new Point(185, 114), Size = new Size(155, 34), Font = new Font("Consolas", 12.5f, System.Drawing.FontStyle.Bold), BackColor = Color.FromArgb(220, 252, 231), ForeColor = Form1.RenkYesil };
            Label lblStokK = new Label { Text = "🔢 SAYIM / EKLE STOK (SAYI):", Location = new Point(355, 92), Size = new Size(140, 20), Font = new Font("Segoe UI", 9f, System.Drawing.FontStyle.Bold), ForeColor = Form1.RenkAktifTab };
            tStok = new TextBox { Location = new Point(355, 114), Size = new Size(140, 34), Font = new Font("Consolas", 12f, System.Drawing.FontStyle.Bold), BackColor = Color.FromArgb(239, 246, 255), ForeColor = Form1.RenkAktifTab };
            PnlGovde.Controls.AddRange(new Control[] { lblBilgi, txtBarkod, lblMevcut, lblAlis, tAlis, lblSatisKuc, tSatis, lblStokK, tStok });
            
            FormuYukle(_aktifUrun); 

            txtBarkod.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    // Suppressing the key press keeps Enter from also reaching the form.
                    e.Handled = true; e.SuppressKeyPress = true;
                    string aranan = txtBarkod.Text.Trim(); if (string.IsNullOrEmpty(aranan)) return;
                    // The barcode is matched after trimming and without regard to case; the first
                    // matching product wins.
                    var hedef = MarketVeritabani.Veri.Urunler.FirstOrDefault(x => string.Equals(x.Barkod?.Trim(), aranan, StringComparison.OrdinalIgnoreCase));
                    // On a miss, the current product stays loaded and only the label reports the
                    // error.
                    if (hedef != null) FormuYukle(hedef);
                    else { lblMevcut.Text = $"❌ Barkod Bulunamadı: '{aranan}' (Sistemde Tanımlı Değil)"; lblMevcut.ForeColor = Form1.RenkKirmizi; txtBarkod.Focus(); txtBarkod.SelectAll(); }
                }
            };
            
            bool kaydedildi = false;
            AltButonlar("✅ GÜNCELLE VE KALDIĞIM YERDEN DEVAM ET", 0, Form1.RenkYesil).Click += (s, e) =>
            {
                decimal yAlis = MarketVeritabani.GuvenliTutarOku(tAlis.Text); decimal ySatis = MarketVeritabani.GuvenliTutarOku(tSatis.Text); decimal yStok = MarketVeritabani.GuvenliTutarOku(tStok.Text);
                // Nothing is changed unless the sale price is above zero.
                if (ySatis <= 0) { MessageBox.Show("Satış fiyatı sıfırdan büyük olmalı!", "Hata", MessageBoxButtons.OK, MessageBoxIcon.Warning); tSatis.Focus(); tSatis.SelectAll(); return; }
                // A negative purchase price or stock is saved as zero.
                if (yAlis < 0) yAlis = 0; if (yStok < 0) yStok = 0;
                // The old values are kept for the log line.
                decimal eAlis = _aktifUrun.AlisFiyati; decimal eSatis = _aktifUrun.SatisFiyati; decimal eStok = _aktifUrun.StokMiktari;
                // The old purchase price is recorded only when both prices are nonzero and differ.
                // For example, 10 to 12 stores 10, while 0 to 12 leaves EskiAlisFiyati as it was.
                if (eAlis > 0 && yAlis > 0 && eAlis != yAlis) _aktifUrun.EskiAlisFiyati = eAlis;
                // The entered stock replaces the current amount; it is not added to it.
                _aktifUrun.AlisFiyati = yAlis; _aktifUrun.SatisFiyati = ySatis; _aktifUrun.StokMiktari = yStok;
                MarketVeritabani.Kaydet(); 
                MarketVeritabani.LogEkle("HIZLI_FIYAT", $"Barkod: {_aktifUrun.Barkod} | {_aktifUrun.UrunAdi} | Alış: {eAlis:C2} → {yAlis:C2} | Satış: {eSatis:C2} → {ySatis:C2} | Stok: {eStok:F2} → {yStok:F2}");
                kaydedildi = true;
                lblMevcut.Text = $"✅ GÜNCELLENDİ: {_aktifUrun.UrunAdi} | Alış: {yAlis:C2} → Satış: {ySatis:C2} | Stok: {yStok:F2}"; lblMevcut.ForeColor = Form1.RenkYesil;
                txtBarkod.Clear(); txtBarkod.Focus();
            };
            this.Shown += (s, e) => { txtBarkod.Clear(); txtBarkod.Focus(); };
            this.FormClosing += (s, e) => { if (kaydedildi) DialogResult = DialogResult.OK; };
        }
    }
}
