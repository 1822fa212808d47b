// Form1.KasaSatisi.cs'ten taşındı: ürün sayfasının eski kopyası (Form1.UrunVeEtiketSayfalari.cs kullanılır); derlemeye girmez.
using System;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        private void SayfaUrunStokCiz()
        {
            // Üst Bar
            var pnlTop = new TableLayoutPanel { Dock = DockStyle.Top, Height = 54, BackColor = Color.White, Padding = new Padding(8), ColumnCount = 12, RowCount = 1 };
            // The twelve percentages match ColumnCount and add up to exactly 100, with one column
            // for the search box and one for each button.
            foreach (float w in new float[] { 14, 8.2f, 8.2f, 7.8f, 9.5f, 7.8f, 7.8f, 8.8f, 7.8f, 7.8f, 7.3f, 5 })
                pnlTop.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, w));

            var txtAra = new TextBox { PlaceholderText = " Ürün Adı veya Barkod Ara...", Dock = DockStyle.Fill, Font = new Font(VfpArayuz.VarsayilanFont(), 10f), Margin = new Padding(0, 3, 6, 3) };

            var btnKritik = GridButon("⚠️ Kritik", Color.FromArgb(190, 18, 60));
            var btnGoster = GridButon("Tümünü Dök", RenkAktifTab);
            var btnMinMaks = GridButon("Dizili Doldur", RenkTuruncu);
            var btnStokIslem = GridButon("📦 Girdi / Çıktı", RenkYesil);
            var btnExcel = GridButon("Excel Aktar", RenkTeal);
            var btnOzet = GridButon("İstatistik", RenkMor);
            var btnTarih = GridButon("Hareket", Color.FromArgb(14, 116, 144));
            var btnSayimAc = GridButon("🔍 Sayım Modu", Color.FromArgb(79, 70, 229));
            var btnSayimKaydet = GridButon("💾 Sayımı Kaydet", Color.FromArgb(21, 128, 61));
            var btnSayimSifirla = GridButon("🔄 Sıfırla", Color.FromArgb(51, 65, 85));
            var btnEtiketYazdir = GridButon("🏷️ Etiket Bas", RenkKirmizi);

            // The column index of each control follows the percentage list above, so the search
            // box gets the 14 % column.
            pnlTop.Controls.Add(txtAra, 0, 0);
            pnlTop.Controls.Add(btnKritik, 1, 0);
            pnlTop.Controls.Add(btnGoster, 2, 0);
            pnlTop.Controls.Add(btnMinMaks, 3, 0);
            pnlTop.Controls.Add(btnStokIslem, 4, 0);
            pnlTop.Controls.Add(btnExcel, 5, 0);
            pnlTop.Controls.Add(btnOzet, 6, 0);
            pnlTop.Controls.Add(btnTarih, 7, 0);
            pnlTop.Controls.Add(btnSayimAc, 8, 0);
            pnlTop.Controls.Add(btnSayimKaydet, 9, 0);
            pnlTop.Controls.Add(btnSayimSifirla, 10, 0);
            pnlTop.Controls.Add(btnEtiketYazdir, 11, 0);

            // Tablo
            var pnlTableInner = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(14) };
            // Columns are later read by key, as with "ID" for label printing. FillWeight values
            // are relative: Urun at 150 out of a total of 761 gets about 20 % of the width, and ID
            // at 35 gets about 5 %.
            var dgv = ModernGrid();
            dgv.Columns.Add("ID", "No"); dgv.Columns["ID"].FillWeight = 35;
            dgv.Columns.Add("Batr", "Barkod"); dgv.Columns["Batr"].FillWeight = 85;
            dgv.Columns.Add("Gurp", "Grubu"); dgv.Columns["Gurp"].FillWeight = 95;
            dgv.Columns.Add("Urun", "Tüm Satılan Ürünler / Stoklar"); dgv.Columns["Urun"].FillWeight = 150;
            dgv.Columns.Add("DevrKdv", "% KDV"); dgv.Columns["DevrKdv"].FillWeight = 68;
            dgv.Columns.Add("Devr", "Birim"); dgv.Columns["Devr"].FillWeight = 50;
            dgv.Columns.Add("GrupdaFiyat", "⭐ Rafta Gösteren Fiyat TL"); dgv.Columns["GrupdaFiyat"].FillWeight = 72;
            dgv.Columns.Add("Arttr", "Yakın Stok"); dgv.Columns["Arttr"].FillWeight = 50;
            dgv.Columns.Add("Heps", "⭐ Kasadaki Gerçek Stok"); dgv.Columns["Heps"].FillWeight = 78;
            dgv.Columns.Add("Sayim", "🔍 Sayım / İşlem Oku"); dgv.Columns["Sayim"].FillWeight = 78;

            // BUTON OLAYLARI
            bool sadeceKritik = false;
            // sadeceKritik is a local captured by several handlers, so this toggle also changes
            // what later typing in the search box lists. Each click flips it, relabels the button
            // and re-lists with the current search text.
            btnKritik.Click += (s, e) => { sadeceKritik = !sadeceKritik; btnKritik.Text = sadeceKritik ? "⚠️ Tüm Ürünler" : "Kritik"; UrunleriListele(txtAra.Text, sadeceKritik); };
            // Header double-clicks give RowIndex -1 and are ignored. Only data rows open
            // UrunFormuAc with true.
            dgv.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) UrunFormuAc(true); };

            // Arama Mantığı - Akıllı Filtre ve Otomatik Ekleme (POS'taki gibi)
            txtAra.TextChanged += (s, e) => UrunleriListele(txtAra.Text, sadeceKritik);
            // Enter on a blank box does nothing. Otherwise a text made only of digits is treated
            // as a barcode to register, and any other text simply re-lists.
            txtAra.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter && !string.IsNullOrWhiteSpace(txtAra.Text))
                {
                    // Suppressing the key stops Enter from reaching the TextBox, so it does not
                    // beep or insert anything.
                    e.SuppressKeyPress = true;

                    // Rakam kontrolü
                    bool sadeceSayilar = Regex.IsMatch(txtAra.Text, @"^\d+$");

                    if (sadeceSayilar)
                    {
                        // The barcode comparison is an exact string match, so "0123" and "123" are
                        // different barcodes.
                        var urun = MarketVeritabani.Veri.Urunler.FirstOrDefault(u => u.Barkod == txtAra.Text);
                        if (urun != null)
                        {
                            // Clearing the text fires TextChanged before the message appears, so
                            // the grid goes back to the unfiltered list.
                            txtAra.Text = "";
                            MessageBox.Show($"✅ Ürün zaten kayıtlı:\n\n{urun.Ad}\nBarkod: {urun.Barkod}", "Bilgi", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }

                        // The typed barcode goes to the new-product form before the box is
                        // cleared. The clearing again re-lists the grid.
                        UrunFormuAc(false, txtAra.Text);
                        txtAra.Text = "";
                    }
                    else
                    {
                        UrunleriListele(txtAra.Text, sadeceKritik);
                    }
                }
            };

            // Setting the text to empty already fires TextChanged and re-lists, and the explicit
            // call lists once more with the same filter.
            btnGoster.Click += (s, e) => { txtAra.Text = ""; UrunleriListele("", sadeceKritik); };
            btnExcel.Click += (s, e) => ExcelAktar();
            btnOzet.Click += (s, e) => UrunIstatistikleriniGoster();
            btnTarih.Click += (s, e) => TarihceyiListele();
            // After MinMaksForm closes, the whole page is built again from scratch.
            btnMinMaks.Click += (s, e) => { var f = new MinMaksForm(); f.ShowDialog(); SayfaUrunStokCiz(); };
            btnSayimAc.Click += (s, e) => SayimModunu_Ac();
            btnSayimKaydet.Click += (s, e) => SayimModunu_Kaydet();
            btnSayimSifirla.Click += (s, e) => SayimModunu_Sifirla();
            btnEtiketYazdir.Click += (s, e) => {
                // Label printing needs a selected row. With several rows selected, only the first
                // in SelectedRows is used.
                if (dgv.SelectedRows.Count == 0) { MessageBox.Show("Lütfen önce etiket yazdırmak için ürünü listeden seçin."); return; }
                // An empty ID cell converts to 0, which normally matches no product, so nothing is
                // printed.
                int secilenId = Convert.ToInt32(dgv.SelectedRows[0].Cells["ID"].Value);
                MarketVeritabani.Urun secilenUrun = MarketVeritabani.Veri.Urunler.FirstOrDefault(u => u.Id == secilenId);
                // When no product has that Id, the click does nothing and shows no message.
                if (secilenUrun != null) new BarkodBasmaFormu(secilenUrun).ShowDialog();
            };

            // Doluluk göster
            UrunleriListele();

            // The grid fills the inner panel, whose 14 px padding leaves a white margin around the
            // table.
            pnlTableInner.Controls.Add(dgv);
            // Docking works from the last control added back to the first, so pnlTop, added
            // afterwards, takes its 54 px at the top before the table panel fills the rest of the
            // space.
            pnlContent.Controls.Add(pnlTableInner);
            pnlContent.Controls.Add(pnlTop);
        }
    }
}
