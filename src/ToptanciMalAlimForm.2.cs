/*
 * Shows a dialog for receiving goods from one supplier: the user searches products, picks one from
 * the grid, and enters quantity, purchase price and sale price. Selecting a row loads that
 * product's prices into the boxes and recalculates the cost total. Saving adds the quantity to the
 * product's stock, updates its prices, adds the rounded cost to the supplier's Borcumuz, and
 * records a supplier movement and a log entry. The local functions share the captured seciliUrun,
 * which stays null until a grid row resolves to a stored product, and the save handler refuses to
 * run without it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RalroRa
{
    public class ToptanciMalAlimForm : MarketDialogBase
    {
        public ToptanciMalAlimForm(Toptanci t)
        {
            // Kur receives the title with the supplier's firm name, a subtitle, a 680 by 620 size
            // and the green accent colour.
            Kur("📦 " + t.FirmaAdi + " - Toptancıdan Mal Alımı", "Ürünü arayıp listeden seçin; stok otomatik artar ve tutar toptancı borcuna eklenir", 680, 620, Form1.RenkYesil);

            // Captured by the local functions and the save handler; it stays null until UrunSec
            // finds a product whose ID matches the selected row.
            MarketUrun seciliUrun = null;

            var txtUrunAra = new TextBox { PlaceholderText = "🔍 Barkod okutun veya ürün adını yazarak arayın...", Location = new Point(20, 12), Width = 620, Font = new Font("Segoe UI", 11f, FontStyle.Bold), BackColor = Color.FromArgb(254, 249, 195) };
            PnlGovde.Controls.Add(txtUrunAra);

            var dgvUrunler = Form1.ModernGrid();
            dgvUrunler.Dock = DockStyle.None;
            dgvUrunler.Location = new Point(20, 48);
            dgvUrunler.Size = new Size(620, 185);
            dgvUrunler.RowTemplate.Height = 32; dgvUrunler.ColumnHeadersHeight = 32;
            dgvUrunler.Columns.Add("ID", "No"); dgvUrunler.Columns["ID"].FillWeight = 35f;
            dgvUrunler.Columns.Add("Barkod", "Barkod"); dgvUrunler.Columns["Barkod"].FillWeight = 90f;
            dgvUrunler.Columns.Add("Ad", "Ürün Adı"); dgvUrunler.Columns["Ad"].FillWeight = 160f;
            dgvUrunler.Columns.Add("Stok", "Mevcut Stok"); dgvUrunler.Columns["Stok"].FillWeight = 75f;
            dgvUrunler.Columns.Add("Alis", "Alış ₺"); dgvUrunler.Columns["Alis"].FillWeight = 65f;
            dgvUrunler.Columns.Add("Satis", "Satış ₺"); dgvUrunler.Columns["Satis"].FillWeight = 65f;
            PnlGovde.Controls.Add(dgvUrunler);

            var lblSecilenBilgi = new Label { Text = "👆 Lütfen yukarıdaki listeden mal alımı yapılacak ürünü seçin...", Location = new Point(20, 242), Size = new Size(620, 26), Font = new Font("Segoe UI", 10f, FontStyle.Bold), ForeColor = Form1.RenkAktifTab };
            PnlGovde.Controls.Add(lblSecilenBilgi);

            var tMiktar = SayiKutusu(20, 295, 190, "20");
            var tAlis = SayiKutusu(235, 295, 190, "0");
            var tSatis = SayiKutusu(450, 295, 190, "0"); tSatis.BackColor = Color.FromArgb(220, 252, 231);
            var tNot = new TextBox { Text = "Mal Alım Faturası", Location = new Point(20, 360), Width = 410, Font = new Font("Segoe UI", 10.5f) };
            var lblToplamMaliyet = new Label { Text = "TOPLAM: 0,00 ₺", Location = new Point(450, 358), Size = new Size(190, 32), Font = new Font("Consolas", 12f, FontStyle.Bold), ForeColor = Form1.RenkKirmizi, TextAlign = ContentAlignment.MiddleRight };

            // Has the event-handler signature so it can be attached to TextChanged directly and
            // also called with nulls from UrunSec; a box that fails to parse counts as 0, so the
            // total then shows 0,00.
            void HesaplaTopla(object s, EventArgs e)
            {
                // Dots become commas before parsing, so in a culture that uses a comma as the
                // decimal separator "20" and "12.5" give a total of 250,00 ₺.
                decimal.TryParse(tMiktar.Text.Replace(".", ","), out decimal m);
                decimal.TryParse(tAlis.Text.Replace(".", ","), out decimal a);
                lblToplamMaliyet.Text = "TOPLAM: " + (m * a).ToString("N2") + " ₺";
            }

            // The labels are created with empty text and placed just above the quantity, purchase,
            // sale and note boxes.
            PnlGovde.Controls.AddRange(new Control[] {
                EtiketOlustur("", 20, 273), tMiktar,
                EtiketOlustur("", 235, 273), tAlis,
                EtiketOlustur("", 450, 273), tSatis,
                EtiketOlustur("", 20, 338), tNot,
                lblToplamMaliyet
            });
            // Only quantity and purchase price feed the cost, so the sale-price box is not wired
            // to the total.
            tMiktar.TextChanged += HesaplaTopla; tAlis.TextChanged += HesaplaTopla;

            // Rebuilds the grid from the search text; an empty query matches every product, and at
            // most the first 80 matches in stored order are listed.
            void FiltreleVeListeyiDoldur()
            {
                dgvUrunler.SuspendLayout();
                dgvUrunler.Rows.Clear();
                string q = txtUrunAra.Text.Trim();
                var urunler = MarketVeritabani.Veri.Urunler
                    .Where(x => string.IsNullOrEmpty(q) || x.UrunAdi.Contains(q, StringComparison.OrdinalIgnoreCase) || x.Barkod.Contains(q, StringComparison.OrdinalIgnoreCase))
                    .Take(80).ToList();
                foreach (var u in urunler) dgvUrunler.Rows.Add(u.ID, u.Barkod, u.UrunAdi, $"{u.StokMiktari:0.##} {u.Birim}", u.AlisFiyati.ToString("N2"), u.SatisFiyati.ToString("N2"));
                dgvUrunler.ResumeLayout();
                // After refilling, the label and price boxes are synced with whatever row the grid
                // now has selected; UrunSec does nothing if none is selected.
                if (dgvUrunler.Rows.Count > 0) UrunSec();
            }

            void UrunSec()
            {
                if (dgvUrunler.SelectedRows.Count == 0) return;
                // The hidden-by-name "ID" cell holds the product ID written in
                // FiltreleVeListeyiDoldur, which is converted back to look the product up in the
                // full list.
                int id = Convert.ToInt32(dgvUrunler.SelectedRows[0].Cells["ID"].Value);
                seciliUrun = MarketVeritabani.Veri.Urunler.FirstOrDefault(x => x.ID == id);
                if (seciliUrun != null)
                {
                    lblSecilenBilgi.Text = $"✓ SEÇİLEN ÜRÜN: [{seciliUrun.Barkod}] {seciliUrun.UrunAdi} (Mevcut Stok: {seciliUrun.StokMiktari:0.##} {seciliUrun.Birim})";
                    lblSecilenBilgi.ForeColor = Form1.RenkYesil;
                    // Loading the stored prices overwrites anything the user typed before picking
                    // a different row.
                    tAlis.Text = seciliUrun.AlisFiyati.ToString("0.##");
                    tSatis.Text = seciliUrun.SatisFiyati.ToString("0.##");
                    HesaplaTopla(null, null);
                }
            }
            txtUrunAra.TextChanged += (s, e) => FiltreleVeListeyiDoldur();
            dgvUrunler.SelectionChanged += (s, e) => UrunSec();

            // Fills the grid once before the dialog appears so products are listed without typing.
            FiltreleVeListeyiDoldur();

            var btnKaydet = AltButonlar("✓ STOĞA EKLE VE TOPTANCI BORCUNA YAZ", 0, Form1.RenkYesil);
            // As the AcceptButton, pressing Enter in the dialog runs the save handler.
            AcceptButton = btnKaydet;
            btnKaydet.Click += (s, e) =>
            {
                if (seciliUrun == null) { MessageBox.Show("Lütfen önce listeden bir ürün seçin!", "Uyarı", MessageBoxButtons.OK, MessageBoxIcon.Warning); return; }
                decimal.TryParse(tMiktar.Text.Replace(".", ","), out decimal miktar);
                decimal.TryParse(tAlis.Text.Replace(".", ","), out decimal alis);
                decimal.TryParse(tSatis.Text.Replace(".", ","), out decimal satis);

                // A quantity that is empty or fails to parse is 0 and is rejected here, before any
                // data changes.
                if (miktar <= 0) { MessageBox.Show("Lütfen geçerli bir gelen miktar girin!", "Uyarı", MessageBoxButtons.OK, MessageBoxIcon.Warning); return; }

                seciliUrun.StokMiktari += miktar;
                // Must run before the next line overwrites AlisFiyati; the old price is kept only
                // when both prices are positive and differ.
                if (alis > 0 && seciliUrun.AlisFiyati > 0 && seciliUrun.AlisFiyati != alis) seciliUrun.EskiAlisFiyati = seciliUrun.AlisFiyati;
                if (alis > 0) seciliUrun.AlisFiyati = alis;
                // A zero or unparsable price leaves the stored price unchanged rather than setting
                // it to 0.
                if (satis > 0) seciliUrun.SatisFiyati = satis;

                // Cost is rounded to two places with Math.Round's default to-even rule, so 3 ×
                // 12.345 = 37.035 becomes 37.04; with a purchase price of 0 the debt grows by
                // nothing.
                decimal toplam = Math.Round(miktar * alis, 2);
                t.Borcumuz += toplam;

                // The movement detail joins the note text with the quantity, unit and product
                // name.
                MarketVeritabani.ToptanciHareketEkle(t.ID, t.FirmaAdi, "Mal Alım Faturası", $"{tNot.Text}: {miktar:0.##} {seciliUrun.Birim} {seciliUrun.UrunAdi}", toplam);
                MarketVeritabani.LogEkle("Toptancı Mal Alımı", $"{t.FirmaAdi} firmasından {miktar:0.##} {seciliUrun.Birim} {seciliUrun.UrunAdi} alındı ({toplam:N2} ₺).", "Normal");

                MessageBox.Show($"✓ {miktar:0.##} {seciliUrun.Birim} {seciliUrun.UrunAdi} stoğa eklendi!\n• Yeni Stok: {seciliUrun.StokMiktari:0.##}\n• Toptancı Borcuna Eklenen: {toplam:N2} ₺", "Mal Alımı Tamamlandı", MessageBoxButtons.OK, MessageBoxIcon.Information);
                DialogResult = DialogResult.OK; Close();
            };

            // Puts the cursor in the search box as soon as the dialog opens, so a barcode scan
            // goes straight into the filter.
            Shown += (s, e) => txtUrunAra.Focus();
        }
        /// <summary>
        /// Builds a bold, auto-sized label at the given position with text m.
        /// </summary>
        internal static Label EtiketOlustur(string m, int x, int y) { return new Label { Text = m, Location = new Point(x, y), AutoSize = true, Font = new Font("Segoe UI", 9f, FontStyle.Bold), ForeColor = Form1.RenkYaziKoyu }; }
        /// <summary>
        /// Builds a text box at the given position and width, pre-filled with d, in a bold
        /// monospaced font.
        /// </summary>
        internal static TextBox SayiKutusu(int x, int y, int w, string d) { return new TextBox { Text = d, Location = new Point(x, y), Width = w, Font = new Font("Consolas", 11.5f, FontStyle.Bold) }; }
    }
}
