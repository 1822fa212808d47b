/*
 * Three cashier dialogs work on the shared product list in MarketVeritabani.Veri. The first is a
 * price-and-stock lookup that only displays. The second is a searchable product picker that
 * returns a product and a quantity. The third is a price override that returns a new unit price.
 * Each dialog builds its layout in the constructor through the base class helpers Kur, Alan and
 * AltButonlar, and wires local lambdas to keys and buttons. The picker and the override set their
 * public result properties first, then DialogResult.OK, then close, so a caller should read the
 * results only after an OK result; invalid input leaves the dialog open.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace RalroRa
{
    public class FiyatGorKioskForm : MarketDialogBase
    {
        public FiyatGorKioskForm()
        {
            Kur("🔎 Kasada Hızlı Fiyat ve Stok Gör [F5]", "Barkod okutun veya ürün adını yazıp Enter'a basın", 520, 340, Form1.RenkTeal);
            TextBox txtBarkod = Alan("Barkod Okutun veya Ürün Adı Yazın:", 10);
            Label lblSonuc = new Label { Text = "Ürün bekleniyor...", Location = new System.Drawing.Point(20, 75), Size = new System.Drawing.Size(470, 120), Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold), ForeColor = Form1.RenkYaziKoyu };
            PnlGovde.Controls.Add(lblSonuc);

            // Looks up one product and rewrites the result label and its colour. An empty or
            // whitespace-only query returns early without touching the label, so the previous
            // result stays on screen.
            Action bul = () =>
            {
                string q = txtBarkod.Text.Trim();
                if (string.IsNullOrEmpty(q)) return;
                // FirstOrDefault returns the first product in list order that either matches the
                // barcode exactly or contains the text in its name, ignoring case. A name match
                // that sits earlier in the list therefore wins over an exact barcode match later
                // on. For example, typing "çay" shows the first product whose name contains it.
                var urun = MarketVeritabani.Veri.Urunler.FirstOrDefault(x => x.Barkod == q || x.UrunAdi.Contains(q, StringComparison.OrdinalIgnoreCase));
                if (urun != null)
                {
                    lblSonuc.ForeColor = Form1.RenkYesil;
                    lblSonuc.Text = $"📦 {urun.UrunAdi}\n💰 SATIŞ FİYATI: {urun.SatisFiyati:N2} ₺\n📊 KALAN STOK: {urun.StokMiktari:0.##} {urun.Birim}  |  Reyon: {urun.Kategori}";
                }
                else
                {
                    lblSonuc.ForeColor = Form1.RenkKirmizi;
                    lblSonuc.Text = "❌ Bu barkoda veya isme ait ürün bulunamadı!";
                }
                // Selecting the whole text lets the next scan or typed query replace it instead of
                // being appended to it.
                txtBarkod.SelectAll();
            };
            // Enter runs the lookup, and SuppressKeyPress stops the key from also being processed
            // by the text box.
            txtBarkod.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) { e.SuppressKeyPress = true; bul(); } };
            Button btn = AltButonlar("🔎 SORGULA", 0, Form1.RenkTeal);
            btn.Click += (s, e) => bul();
        }
    }

    public class PosUrunBulRehberForm : MarketDialogBase
    {
        /// <summary>
        /// Set by sec. It can be null when the chosen ID is no longer found in the list, and in
        /// that case the dialog does not close with OK.
        /// </summary>
        public MarketUrun SecilenUrun { get; private set; }
        /// <summary>
        /// Copied from the quantity box at the moment of selection, so it always lies within that
        /// box's 0.001 to 5000 range.
        /// </summary>
        public decimal SecilenMiktar { get; private set; }

        public PosUrunBulRehberForm()
        {
            Kur("🔄 Haziran Kıyağı Ürün Rehberi [F3]", "Barkodu olmayan ürünler için Klavyeden 'Yazıp Seçimi'", 760, 480, Form1.RenkTuruncu);
            Label lblAciklama = new Label { Text = "🪄 İpucu: Gramajlı/ambalajlı ürünlerde aşağıdaki kutuya Gramaj/Miktar yazıp [Enter]'a basın, miktar otomatik atansın!", Location = new System.Drawing.Point(15, 55), AutoSize = true, Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold), ForeColor = Form1.RenkTuruncu };
            TextBox txtAra = Alan("🔎 Ürün Adı, Barkod veya Reyon Yazın (Örn: Kıyak, Ekmek, Peynir, Çay...)", 5);
            Label lblMiktar = new Label { Text = "Miktar/Gramaj Belirle (Enter'a basınca atanır):", Location = new System.Drawing.Point(15, 285), AutoSize = true, Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold), ForeColor = Form1.RenkYaziKoyu };
            NumericUpDown nudMiktar = new NumericUpDown { Location = new System.Drawing.Point(15, 310), Width = 160, DecimalPlaces = 3, Minimum = 0.001m, Maximum = 5000m, Value = 1.000m, Font = new System.Drawing.Font("Consolas", 13F, System.Drawing.FontStyle.Bold), BackColor = System.Drawing.Color.FromArgb(254, 249, 195), TextAlign = HorizontalAlignment.Center };
            System.Windows.Forms.DataGridView dgv = new System.Windows.Forms.DataGridView { Location = new System.Drawing.Point(15, 90), Size = new System.Drawing.Size(718, 185), ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false, SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect, MultiSelect = false, BackgroundColor = System.Drawing.Color.White, BorderStyle = BorderStyle.FixedSingle, Font = new System.Drawing.Font("Segoe UI", 9.5F), ForeColor = Form1.RenkYaziKoyu };
            PnlGovde.Controls.AddRange(new System.Windows.Forms.Control[] { lblAciklama, txtAra, lblMiktar, nudMiktar });

            // The hidden ID column carries each row's product ID so sec can find the product
            // again. The visible cells hold formatted strings and are never read back.
            dgv.Columns.Add("ID", "ID"); dgv.Columns["ID"].Visible = false;
            dgv.Columns.Add("Barkod", "BARKOD"); dgv.Columns["Barkod"].Width = 115;
            dgv.Columns.Add("Kategori", "REYON"); dgv.Columns["Kategori"].Width = 140;
            dgv.Columns.Add("UrunAdi", "ÜRÜN İSMİ"); dgv.Columns["UrunAdi"].Width = 280;
            dgv.Columns.Add("Fiyat", "SATIŞ FİYATI"); dgv.Columns["Fiyat"].Width = 120;
            dgv.Columns.Add("Stok", "STOK"); dgv.Columns["Stok"].Width = 80;

            void ara()
            {
                dgv.SuspendLayout(); dgv.Rows.Clear();
                string q = txtAra.Text.Trim();
                // With an empty query every product passes the filter. Otherwise the name, barcode
                // or category must contain the text, ignoring case. Only the first 100 matches in
                // list order are shown.
                var urunler = MarketVeritabani.Veri.Urunler.Where(x => string.IsNullOrEmpty(q) || x.UrunAdi.Contains(q, StringComparison.OrdinalIgnoreCase) || x.Barkod.Contains(q, StringComparison.OrdinalIgnoreCase) || x.Kategori.Contains(q, StringComparison.OrdinalIgnoreCase)).Take(100);
                foreach (var item in urunler)
                {
                    int row = dgv.Rows.Add(item.ID, item.Barkod, item.Kategori, item.UrunAdi, $"{item.SatisFiyati:N2} ₺", $"{item.StokMiktari:0.##} {item.Birim}");
                    // Stock is shown red when it is at or below the critical level, for example 3
                    // units against a critical level of 5, and green otherwise.
                    dgv.Rows[row].Cells["Stok"].Style.ForeColor = item.StokMiktari <= item.KritikStok ? Form1.RenkKirmizi : Form1.RenkYesil;
                }
                dgv.ResumeLayout();
            }
            void sec()
            {
                // Uses the single selected row, since MultiSelect is off, and maps its hidden ID
                // back to the product in the list.
                if (dgv.SelectedRows.Count == 0) return;
                int id = Convert.ToInt32(dgv.SelectedRows[0].Cells["ID"].Value);
                SecilenUrun = MarketVeritabani.Veri.Urunler.FirstOrDefault(x => x.ID == id);
                SecilenMiktar = nudMiktar.Value;
                if (SecilenUrun != null)
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
            txtAra.TextChanged += (s, e) => ara();
            // Down arrow moves focus into the grid so the arrow keys can pick a row. Enter selects
            // only when the grid has at least one row.
            txtAra.KeyDown += (s, e) => { if (e.KeyCode == Keys.Down && dgv.Rows.Count > 0) { dgv.Focus(); e.Handled = true; } else if (e.KeyCode == Keys.Enter && dgv.Rows.Count > 0) { e.SuppressKeyPress = true; sec(); } };
            nudMiktar.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) { e.SuppressKeyPress = true; sec(); } };
            dgv.CellDoubleClick += (s, e) => sec();
            PnlGovde.Controls.Add(dgv);
            Button btn = AltButonlar("✓ SEPETE AKTAR VE DÖN", 0, Form1.RenkYesil);
            btn.Click += (s, e) => sec();
            Shown += (s, e) => txtAra.Focus();
            // Filling the grid once here shows the unfiltered list, up to 100 rows, before
            // anything is typed.
            ara();
        }
    }

    public class OzelFiyatDegistirForm : MarketDialogBase
    {
        public decimal YeniFiyat { get; private set; }
        public OzelFiyatDegistirForm(SepetKalemi kalem)
        {
            Kur("🏷️ Kasada Özel Fiyat Belirle", kalem.UrunAdi + " için yeni satış fiyatını giriniz", 420, 240, Form1.RenkTuruncu);
            TextBox txtFiyat = Alan("Yeni Birim Satış Fiyatı (₺):", 15, kalem.BirimFiyat.ToString("0.##"));
            Button btn = AltButonlar("✓ FİYATI UYGULA", 0, Form1.RenkYesil);
            // Pressing Enter anywhere in the form clicks the apply button.
            AcceptButton = btn;
            btn.Click += (s, e) =>
            {
                // Dots are turned into commas before parsing with the current culture, so "12.50"
                // and "12,50" read the same under a culture whose decimal separator is a comma.
                // Zero is accepted; negative or unparsable text leaves the dialog open with no
                // result.
                if (decimal.TryParse(txtFiyat.Text.Replace(".", ","), out decimal f) && f >= 0m)
                {
                    YeniFiyat = f;
                    DialogResult = DialogResult.OK;
                    Close();
                }
            };
        }
    }
}
