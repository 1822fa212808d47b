/*
 * Splits one receipt total across cash, card and credit (veresiye) in a dialog, and keeps the
 * credit box equal to whatever the cash and card boxes leave uncovered. The confirm button only
 * closes with OK when the three parts add up to the total, and it requires a customer when any
 * credit is left. The second dialog edits the category list in the shared database, saving after
 * every add or delete and then rebuilding the visible list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalroRa
{
    // [YENİ v41.10 - PARÇALI ÖDEME (HİBRİT ÖDEME) TERMİNALİ]
    // Tek fişte Nakit + POS + Açık Hesap (Veresiye) böler ve cariye aktarır.
    public class ParcaliOdemeForm : MarketDialogBase
    {
        public decimal NakitTutar { get; private set; }
        public decimal KartTutar { get; private set; }
        public decimal VeresiyeTutar { get; private set; }
        public VeresiyeMusteri SecilenMusteri { get; private set; }

        public ParcaliOdemeForm(decimal toplamTutar)
        {
            Kur("🔀 Parçalı Ödeme Terminali [F4]", $"Toplam {toplamTutar:N2} ₺ tutarı bölüştürün", 500, 460, Form1.RenkMor);

            // The starting split is half and the remainder, so a total of 100 shows 50 in cash and
            // 50 on card.
            TextBox txtNakit = Alan("💵 Nakit Alınan Tutar (₺):", 45, (toplamTutar / 2).ToString("0.##"));
            TextBox txtKart = Alan("💳 Kredi Kartı (POS) Çekilen Tutar (₺):", 105, (toplamTutar - (toplamTutar / 2)).ToString("0.##"));
            // Read-only because its value comes only from Hesapla.
            TextBox txtVeresiye = Alan("📒 Veresiye Kalan Tutar (₺):", 165, "0");
            txtVeresiye.ReadOnly = true;

            ComboBox cmbMusteri = new ComboBox { Location = new Point(20, 250), Width = ClientSize.Width - 45, Font = new Font("Segoe UI", 10f), DropDownStyle = ComboBoxStyle.DropDownList };
            // Items are added in the same order as the customer list, so a selected index maps
            // straight back to the same customer at confirm time.
            foreach (var m in MarketVeritabani.Veri.Musteriler) cmbMusteri.Items.Add($"{m.ID} - {m.AdSoyad} (Borç: {m.Bakiye:N2} ₺)");
            if (cmbMusteri.Items.Count > 0) cmbMusteri.SelectedIndex = 0;

            PnlGovde.Controls.AddRange(new Control[] { new Label { Text = $"ÖDENECEK TOPLAM: {toplamTutar:N2} ₺", Location = new Point(20, 10), AutoSize = true, Font = new Font("Segoe UI", 13f, FontStyle.Bold), ForeColor = Form1.RenkMor }, new Label { Text = "Veresiye Müşterisi:", Location = new Point(20, 228), AutoSize = true, Font = new Font("Segoe UI", 9f, FontStyle.Bold) }, cmbMusteri });

            txtNakit.TextChanged += (s, e) => Hesapla();
            txtKart.TextChanged += (s, e) => Hesapla();
            // This first call fills the credit box from the default cash and card values before
            // the user types anything.
            Hesapla();

            AltButonlar("✓ PARÇALI ÖDEMEYİ TAMAMLA", 0, Form1.RenkYesil).Click += (s, e) => {
                // A dot is turned into a comma before parsing, so "12.5" is read as 12,5. A box
                // that fails to parse counts as 0.
                decimal.TryParse(txtNakit.Text.Replace(".", ","), out decimal n);
                decimal.TryParse(txtKart.Text.Replace(".", ","), out decimal k);
                decimal.TryParse(txtVeresiye.Text.Replace(".", ","), out decimal v);
                // Both sides are rounded to two decimals before comparing. Because the credit box
                // never goes below zero, cash plus card above the total ends here as a mismatch.
                if (Math.Round(n + k + v, 2) != Math.Round(toplamTutar, 2)) { MessageBox.Show("Toplamlar eşleşmiyor!"); return; }
                // A customer is needed only when part of the amount goes to credit, so a purely
                // cash or card split leaves SecilenMusteri unset.
                if (v > 0) { if (cmbMusteri.SelectedIndex < 0) { MessageBox.Show("Lütfen müşteri seçin!"); return; } SecilenMusteri = MarketVeritabani.Veri.Musteriler[cmbMusteri.SelectedIndex]; }
                NakitTutar = n; KartTutar = k; VeresiyeTutar = v; DialogResult = DialogResult.OK; Close();
            };

            // Credit is the total minus cash plus card, floored at zero. For a total of 100 with
            // cash 30 and card 50, the credit box shows 20.
            void Hesapla() { decimal.TryParse(txtNakit.Text.Replace(".", ","), out decimal n); decimal.TryParse(txtKart.Text.Replace(".", ","), out decimal k); txtVeresiye.Text = Math.Max(0, toplamTutar - (n + k)).ToString("0.##"); }
        }
    }

    // [YENİ v41.10 - KATEGORİ (REYON) YÖNETİM TERMİNALİ]
    public class KategoriYonetimForm : MarketDialogBase
    {
        ListBox lst;
        TextBox txtYeni;
        public KategoriYonetimForm()
        {
            Kur("🗂️ Reyon ve Kategori Yönetimi", "Yeni kategori ekleyebilir veya silebilirsiniz", 460, 420, Form1.RenkTeal);
            txtYeni = Alan("Yeni Reyon / Kategori Adı:", 10, "");
            Button btnEkle = new Button { Text = "➕ KATEGORİYİ EKLE", Location = new Point(20, 68), Size = new Size(ClientSize.Width - 45, 36), BackColor = Form1.RenkYesil, ForeColor = Color.White, Font = new Font("Segoe UI", 9f, FontStyle.Bold) };
            // The name is trimmed and upper-cased before the duplicate check, so "meyve " and
            // "MEYVE" count as the same entry. Empty names and existing names are ignored without
            // a message.
            btnEkle.FlatStyle = FlatStyle.Flat; btnEkle.Click += (s, e) => { string kat = txtYeni.Text.Trim().ToUpper(); if (!string.IsNullOrEmpty(kat) && !MarketVeritabani.Veri.Kategoriler.Contains(kat)) { MarketVeritabani.Veri.Kategoriler.Add(kat); MarketVeritabani.Kaydet(); txtYeni.Clear(); Yenile(); } };
            lst = new ListBox { Location = new Point(20, 114), Size = new Size(ClientSize.Width - 45, 150), Font = new Font("Segoe UI", 10.5f, FontStyle.Bold) };
            // Only a selected item is removed. The list is saved and redrawn right away.
            AltButonlar("🗑️ SEÇİLİ KATEGORİYİ SİL", 0, Form1.RenkKirmizi).Click += (s, e) => { if (lst.SelectedItem is string kat) { MarketVeritabani.Veri.Kategoriler.Remove(kat); MarketVeritabani.Kaydet(); Yenile(); } };
            Yenile();
            PnlGovde.Controls.AddRange(new Control[] { btnEkle, lst });
        }
        /// <summary>
        /// Rebuilds the list box from scratch from the shared category list, so it always shows the
        /// stored order.
        /// </summary>
        void Yenile() { lst.Items.Clear(); foreach (string k in MarketVeritabani.Veri.Kategoriler) lst.Items.Add(k); }
    }
}
