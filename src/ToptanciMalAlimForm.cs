/*
 * Records a purchase of goods on credit from one supplier. The user searches the product list,
 * picks a row, and enters a quantity, a target stock (shelf or warehouse), new buy and sell prices
 * and a note. On confirm, the quantity is added to the chosen stock, the prices are updated, and
 * the supplier's Borcumuz grows by quantity times the new buy price. A supplier movement and a log
 * entry are then written. The local functions share the captured seciliUrun: filtering selects a
 * row, selecting fills the price boxes, and each price change recalculates the total label.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

namespace RalroRa
{
    public class ToptanciMalAlimForm : MarketDialogBase
    {
        /// <summary>
        /// Builds the whole dialog inside PnlGovde through the base class's Kur and AltButonlar.
        /// Nothing is written until the confirm button is clicked, so closing the dialog any other
        /// way leaves the product and the supplier untouched.
        /// </summary>
        public ToptanciMalAlimForm(Toptanci t)
        {
            Kur(t.FirmaAdi + " Toptancısından Mal Alım Faturası Kaydet", "Not: Girdiğiniz miktar depo mu yoksa raf stoğa mı girileceği aşağıdan seçilebilir.", 680, 640, Form1.RenkYesil);
            // Holds the product picked in the grid and is shared by the selection, total and
            // confirm code. It stays null until a row resolves to a product, and confirm refuses
            // to run while it is null.
            MarketUrun seciliUrun = null;

            TextBox txtUrunAra = new TextBox() { Location = new Point(20, 12), Width = 620, Font = new Font("Segoe UI", 11F, FontStyle.Bold), BackColor = Color.FromArgb(254, 249, 195) };
            PnlGovde.Controls.Add(txtUrunAra);

            DataGridView dgvUrunler = Form1.ModernGrid();
            dgvUrunler.Dock = DockStyle.None;
            dgvUrunler.Location = new Point(20, 48);
            dgvUrunler.Size = new Size(620, 175);
            dgvUrunler.RowTemplate.Height = 32;
            dgvUrunler.ColumnHeadersHeight = 32;
            dgvUrunler.Columns.Add("ID", "ID"); dgvUrunler.Columns["ID"].FillWeight = 35;
            dgvUrunler.Columns.Add("Barkod", "Barkod"); dgvUrunler.Columns["Barkod"].FillWeight = 85;
            dgvUrunler.Columns.Add("Ad", "Ürün Adı / Markası"); dgvUrunler.Columns["Ad"].FillWeight = 155;
            dgvUrunler.Columns.Add("Stok", "Raf"); dgvUrunler.Columns["Stok"].FillWeight = 65;
            dgvUrunler.Columns.Add("Depo", "Depo"); dgvUrunler.Columns["Depo"].FillWeight = 65;
            dgvUrunler.Columns.Add("Alis", "Alış"); dgvUrunler.Columns["Alis"].FillWeight = 60;
            dgvUrunler.Columns.Add("Satis", "Satış"); dgvUrunler.Columns["Satis"].FillWeight = 60;
            PnlGovde.Controls.Add(dgvUrunler);

            Label lblSecilenBilgi = new Label() { Text = "Mal alımına ürün seçin...", Location = new Point(20, 230), Size = new Size(620, 24), Font = new Font("Segoe UI", 9.75F, FontStyle.Bold), ForeColor = Form1.RenkAktifTab };
            PnlGovde.Controls.Add(lblSecilenBilgi);

            Label l1 = bri("Miktar:", 20, 260); TextBox tMiktar = brj(20, 282, 130, "1");
            Label lHedef = bri("Eklenecek Stok:", 164, 260);
            ComboBox cmbHedefStok = new ComboBox() { Location = new Point(164, 282), Width = 185, Font = new Font("Segoe UI", 10F, FontStyle.Bold), DropDownStyle = ComboBoxStyle.DropDownList, BackColor = Color.FromArgb(240, 249, 255) };
            cmbHedefStok.Items.AddRange(new object[] { "📦 Rafa Salt (Stok)", "🏭 Depoya Sakla (Depo)" });
            cmbHedefStok.SelectedIndex = 0;
            Label l2 = bri("Yeni Alış:", 363, 260); TextBox tAlis = brj(363, 282, 132, "0.00");
            Label l3 = bri("Yeni Satış:", 509, 260); TextBox tSatis = brj(509, 282, 131, "0.00");
            tSatis.BackColor = Color.FromArgb(220, 252, 231);

            Label lNot = bri("Fatura No / Belge / Açıklama:", 20, 322);
            TextBox tNot = new TextBox() { Text = "Borca Mal Alındı", Location = new Point(20, 344), Width = 410, Font = new Font("Segoe UI", 10.5F) };
            Label lblToplamMaliyet = new Label() { Text = "₺ 0.00", Location = new Point(450, 342), Size = new Size(190, 32), Font = new Font("Consolas", 12F, FontStyle.Bold), ForeColor = Form1.RenkKirmizi, TextAlign = ContentAlignment.MiddleRight };
            PnlGovde.Controls.AddRange(new Control[] { l1, tMiktar, lHedef, cmbHedefStok, l2, tAlis, l3, tSatis, lNot, tNot, lblToplamMaliyet });

            // Shows quantity times buy price as a preview only. Confirm parses the boxes again and
            // does not read this label.
            void TopluHesap()
            {
                // Dots are turned into commas before parsing the quantity; the price is read with
                // GuvenliTutarOku, which also takes the N2 text "1.234,50". When a parse fails, the
                // value is zero, so the preview shows ₺ 0.00 instead of throwing.
                decimal.TryParse(tMiktar.Text.Replace(".", ","), out decimal m);
                decimal a = MarketVeritabani.GuvenliTutarOku(tAlis.Text);
                lblToplamMaliyet.Text = "₺ " + (m * a).ToString("N2");
            }
            tMiktar.TextChanged += (s, e) => TopluHesap();
            tAlis.TextChanged += (s, e) => TopluHesap();

            // Rebuilds the grid from the product list, matching the trimmed search text
            // case-insensitively against the name or the barcode. An empty search lists every
            // product.
            void UrunFiltrele()
            {
                dgvUrunler.SuspendLayout();
                dgvUrunler.Rows.Clear();
                string q = txtUrunAra.Text.Trim();
                // Shows at most 80 matches, which keeps each keystroke's redraw small. A product
                // past that cap can only be reached by narrowing the search.
                foreach (var x in MarketVeritabani.Veri.Urunler.Where(x => string.IsNullOrEmpty(q) || x.UrunAdi.Contains(q, StringComparison.OrdinalIgnoreCase) || x.Barkod.Contains(q, StringComparison.OrdinalIgnoreCase)).Take(80))
                    dgvUrunler.Rows.Add(x.ID, x.Barkod, x.UrunAdi, $"{x.StokMiktari:N2} {x.Birim}", $"{x.DepoStok:N2} {x.Birim}", x.AlisFiyati.ToString("N2"), x.SatisFiyati.ToString("N2"));
                dgvUrunler.ResumeLayout();
                if (dgvUrunler.Rows.Count > 0) UrunTerciSecSatir();
            }

            // Resolves the selected row back to a product through the ID column. The form's price
            // boxes are then overwritten with that product's current buy and sell prices, so any
            // prices typed before a selection change are lost.
            void UrunTerciSecSatir()
            {
                if (dgvUrunler.SelectedRows.Count == 0) return;
                int id = Convert.ToInt32(dgvUrunler.SelectedRows[0].Cells["ID"].Value);
                seciliUrun = MarketVeritabani.Veri.Urunler.FirstOrDefault(x => x.ID == id);
                if (seciliUrun != null)
                {
                    lblSecilenBilgi.Text = $"Seçili: {seciliUrun.Barkod} — {seciliUrun.UrunAdi} | Raf: {seciliUrun.StokMiktari:N2} | Depo: {seciliUrun.DepoStok:N2} {seciliUrun.Birim}";
                    lblSecilenBilgi.ForeColor = Form1.RenkYesil;
                    tAlis.Text = seciliUrun.AlisFiyati.ToString("N2");
                    tSatis.Text = seciliUrun.SatisFiyati.ToString("N2");
                    TopluHesap();
                }
            }

            txtUrunAra.TextChanged += (s, e) => UrunFiltrele();
            dgvUrunler.SelectionChanged += (s, e) => UrunTerciSecSatir();
            // Fills the grid once with all products before the dialog is shown, so the list is not
            // empty at start.
            UrunFiltrele();

            // Being the AcceptButton, this button is also fired by pressing Enter anywhere in the
            // dialog.
            Button btnOnay = AltButonlar("Faturayı Kaydet ve Raf Stoğu/Depo Artır", 0, Form1.RenkYesil);
            this.AcceptButton = btnOnay;
            btnOnay.Click += (s, e) =>
            {
                if (seciliUrun == null) { MessageBox.Show("Lütfen alınan malı listeden seçin!", "Uyarı", MessageBoxButtons.OK, MessageBoxIcon.Warning); return; }
                decimal.TryParse(tMiktar.Text.Replace(".", ","), out decimal girilenMiktar);
                // The price boxes are pre-filled with N2 text ("1.234,50"), so they are read with
                // GuvenliTutarOku.
                decimal yeniAlis = MarketVeritabani.GuvenliTutarOku(tAlis.Text);
                decimal yeniSatis = MarketVeritabani.GuvenliTutarOku(tSatis.Text);
                // A quantity that fails to parse becomes zero and is rejected here together with
                // negative values. The prices have no such check: zero or invalid prices simply
                // leave the stored prices unchanged.
                if (girilenMiktar <= 0) { MessageBox.Show("Lütfen Rafa Salt (Stok) veya Depoya Sakla bölümüne alınan miktarını hatasız yaz!", "Uyarı", MessageBoxButtons.OK, MessageBoxIcon.Warning); return; }

                // Index 0 is the shelf (StokMiktari) and index 1 is the warehouse (DepoStok). The
                // list style allows no other value.
                bool isDepoyaSakla = cmbHedefStok.SelectedIndex == 1;

                if (isDepoyaSakla) seciliUrun.DepoStok += girilenMiktar;
                else seciliUrun.StokMiktari += girilenMiktar;

                // The previous buy price is kept only when a real change happens. For example, an
                // old price of 10 and a new price of 12 store EskiAlisFiyati = 10 and AlisFiyati =
                // 12. A new price of 0 leaves both fields alone, and an old price of 0 records no
                // history.
                if (yeniAlis > 0 && seciliUrun.AlisFiyati > 0 && seciliUrun.AlisFiyati != yeniAlis) seciliUrun.EskiAlisFiyati = seciliUrun.AlisFiyati;
                if (yeniAlis > 0) seciliUrun.AlisFiyati = yeniAlis;
                if (yeniSatis > 0) seciliUrun.SatisFiyati = yeniSatis;

                // The debt uses the typed buy price, not the stored one. For example, 3.5 units at
                // 12.35 give 43.225, which rounds to 43.22.
                decimal toplamAlisDebt = Math.Round(girilenMiktar * yeniAlis, 2);
                string lokasyonText = isDepoyaSakla ? "Depo" : "Stok";

                t.Borcumuz += toplamAlisDebt; // Toptancı borcumuz artar, defterimize yazılır
                // The movement text joins the note with the target, quantity, unit and product
                // name, and the stored amount is the rounded debt.
                MarketVeritabani.ToptanciHareketEkle(t.ID, t.FirmaAdi, "Borca Mal Alındı", tNot.Text + $" | {lokasyonText}: {girilenMiktar:N2} {seciliUrun.Birim} {seciliUrun.UrunAdi}", toplamAlisDebt);
                MarketVeritabani.LogEkle("Mal Alım Faturası", $"{t.FirmaAdi} firmasından {lokasyonText} alanına {girilenMiktar:N2} {seciliUrun.Birim} {seciliUrun.UrunAdi} alındı. Toplam Borç: ₺{toplamAlisDebt:N2}", "Sistem");
                
                MessageBox.Show($"Mal alımı, borç hark etti başarıyla işlendi!\n\n➕ Girdi: {girilenMiktar:N2} {seciliUrun.Birim} {seciliUrun.UrunAdi} | {lokasyonText}\n⚡ Yeni Raf Stoğu: {seciliUrun.StokMiktari:N2}\n🏭 Yeni Depo Stoğu: {seciliUrun.DepoStok:N2}\n💸 Yaratılan Borç: ₺{toplamAlisDebt:N2}", "✅ Alım Tamamlandı", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Returning OK lets the caller know that the product and the supplier were
                // changed.
                DialogResult = DialogResult.OK; Close();
            };

            // Puts the cursor in the search box so the user can type a barcode or name at once.
            Shown += (s, e) => txtUrunAra.Focus();
        }

        /// <summary>
        /// Creates a bold, auto-sized caption label at the given position.
        /// </summary>
        internal static Label bri(string m, int x, int y) { return new Label() { Text = m, Location = new Point(x, y), AutoSize = true, Font = new Font("Segoe UI", 9F, FontStyle.Bold), ForeColor = Form1.RenkYaziKoyu }; }
        /// <summary>
        /// Creates a monospace input box with position, width and starting text, used for the
        /// number fields.
        /// </summary>
        internal static TextBox brj(int x, int y, int w, string d) { return new TextBox() { Text = d, Location = new Point(x, y), Width = w, Font = new Font("Consolas", 11.5F, FontStyle.Bold) }; }
    }
}
