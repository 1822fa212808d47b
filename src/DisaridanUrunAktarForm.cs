/*
 * Imports products from a delimited text file into MarketVeritabani.Veri. Choosing a file decodes
 * it, picks a separator and previews the first lines cell by cell with column numbers. The lines
 * and the separator are locals captured by both button handlers, so the import always works on the
 * last file chosen. Six combo boxes map file columns to fields, and the import either updates
 * products by barcode or appends new ones with fresh IDs. A separate button wipes every product
 * and resets the category list.
 */
using System;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

namespace RalroRa
{
    public class DisaridanUrunAktarForm : MarketDialogBase
    {
        public DisaridanUrunAktarForm()
        {
            Kur(va.aff.nF(), va.aff.nf(), 640, 560, Form1.RenkTeal);
            
            var tSecilenDosya = new TextBox { Location = new Point(20, 14), Width = 430, ReadOnly = true, Font = new Font(va.aff.K(), 9.5f), PlaceholderText = va.aff.nG(), BackColor = Color.FromArgb(254,249,195) };
            PnlGovde.Controls.Add(tSecilenDosya);
            
            var btnDosyaSec = new Button { Text = va.aff.ng(), Location = new Point(460, 12), Size = new Size(140, 32), BackColor = Color.FromArgb(37, 99, 235), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font(va.aff.K(), 9, FontStyle.Bold), Cursor = Cursors.Hand };
            btnDosyaSec.FlatAppearance.BorderSize = 0;
            PnlGovde.Controls.Add(btnDosyaSec);

            TextBox txtOnizleme = new TextBox { Location = new Point(20, 52), Size = new Size(580, 145), Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Font = new Font(va.aff.ah(), 9, FontStyle.Bold), BackColor = Color.FromArgb(15,23,42), ForeColor = Color.FromArgb(56,189,248), Text = va.aff.nH() };
            PnlGovde.Controls.Add(txtOnizleme);

            // The defaults map barcode to column 0, name to column 1 and sale price to column 2
            // (combo indices 1, 2 and 3). The other three start on the placeholder, which means no
            // column.
            ComboBox cmbBarkod = Kutu(135, 210, 1), cmbUrunAdi = Kutu(135, 245, 2), cmbKategori = Kutu(135, 280, 0), cmbAlis = Kutu(445, 210, 0), cmbSatis = Kutu(445, 245, 3), cmbStok = Kutu(445, 280, 0);
            PnlGovde.Controls.AddRange(new Control[] { L(va.aff.nh(),20,214), cmbBarkod, L(va.aff.nI(),20,249), cmbUrunAdi, L(va.aff.ni(),20,284), cmbKategori, L(va.aff.nJ(),310,214), cmbAlis, L(va.aff.nj(),310,249,Form1.RenkYesil), cmbSatis, L(va.aff.nK(),310,284), cmbStok });

            Button btnTumunuSil = new Button { Text = va.aff.nk(), Location = new Point(20, 325), Size = new Size(580, 36), BackColor = Form1.RenkKirmizi, ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font(va.aff.K(), 9, FontStyle.Bold), Cursor = Cursors.Hand };
            btnTumunuSil.FlatAppearance.BorderSize = 0;
            // After confirmation, all products are removed and the category list is reset to six
            // fixed entries. The dialog stays open, so a file can still be imported into the
            // emptied list.
            btnTumunuSil.Click += (s,e) => { if(MessageBox.Show(va.aff.tw(),va.aff.tX(),MessageBoxButtons.YesNo,MessageBoxIcon.Warning)==DialogResult.Yes) { MarketVeritabani.Veri.Urunler.Clear(); MarketVeritabani.Veri.Kategoriler.Clear(); MarketVeritabani.Veri.Kategoriler.AddRange(new[]{va.aff.HO(),va.aff.HY(),va.aff.hR(),va.aff.hq(),va.aff.hr(),va.aff.hQ()}); MarketVeritabani.LogEkle(va.aff.tx(),va.aff.tY(),va.aff.Hg()); MessageBox.Show(va.aff.ty(),va.aff.h()); } };
            PnlGovde.Controls.Add(btnTumunuSil);

            string[] okunanSatirlar = Array.Empty<string>();
            char ayirici = ';';

            btnDosyaSec.Click += (s, e) => {
                using var opn = new OpenFileDialog { Filter = va.aff.tZ(), Title = va.aff.tz() };
                if (opn.ShowDialog() == DialogResult.OK) {
                    tSecilenDosya.Text = opn.FileName;
                    
                    // Code page 1254 is not built into .NET, so the code-pages provider must be
                    // registered before GetEncoding(1254) is called.
                    Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                    byte[] ikiliVeri = File.ReadAllBytes(opn.FileName);
                    string okunanMetin = Encoding.UTF8.GetString(ikiliVeri);
                    // Invalid UTF-8 bytes decode to U+FFFD, so any U+FFFD in the text makes the
                    // file be reread with code page 1254. A UTF-8 file that literally contains
                    // U+FFFD is treated the same way.
                    if (okunanMetin.Contains('\uFFFD')) {
                        okunanSatirlar = File.ReadAllLines(opn.FileName, Encoding.GetEncoding(1254));
                    } else {
                        okunanSatirlar = File.ReadAllLines(opn.FileName, Encoding.UTF8);
                    }

                    // The separator comes from the first non-blank line after line one, falling
                    // back to line one. The checks run in the order semicolon, tab, pipe, comma,
                    // so "a;b,c" yields ';'.
                    string okunanBaslikSatiri = okunanSatirlar.Skip(1).FirstOrDefault(x => !string.IsNullOrWhiteSpace(x)) ?? okunanSatirlar.FirstOrDefault() ?? va.aff.h();
                    if (okunanBaslikSatiri.Contains(";")) ayirici = ';';
                    else if (okunanBaslikSatiri.Contains("\t")) ayirici = '\t';
                    else if (okunanBaslikSatiri.Contains("|")) ayirici = '|';
                    else ayirici = ',';

                    StringBuilder sbOnizleme = new StringBuilder();
                    int sira = 1;
                    // Up to six non-blank lines are previewed. Each cell is labelled with its
                    // Split position i, the same number shown in combo item i+1. Empty cells are
                    // not shown but still count toward the numbering.
                    foreach (var satir in okunanSatirlar.Where(x => !string.IsNullOrWhiteSpace(x)).Take(6)) {
                        sbOnizleme.Append(va.aff.UA() + sira++ + va.aff.aB());
                        string[] parcalar = satir.Split(ayirici); 
                        
                        for (int i = 0; i < parcalar.Length; i++) {
                            string degerTemiz = parcalar[i].Trim().Replace(va.aff.nm(), va.aff.h());
                            if (!string.IsNullOrEmpty(degerTemiz)) sbOnizleme.Append(va.aff.Ua() + i + va.aff.aB() + degerTemiz + va.aff.UB());
                        }
                        sbOnizleme.AppendLine(va.aff.Ub());
                    }
                    txtOnizleme.Text = sbOnizleme.ToString();
                }
            };

            Button isle = AltButonlar(va.aff.nL(), 0, Color.FromArgb(16,185,129)); this.AcceptButton = isle;
            isle.Click += (s, e) => {
                if (okunanSatirlar.Length == 0) { MessageBox.Show(va.aff.UC(), va.aff.Uc(), MessageBoxButtons.OK, MessageBoxIcon.Warning); return; }
                
                // Combo item 0 is the placeholder, so subtracting one turns a selection into a
                // zero-based column index and turns the placeholder into -1 (not mapped).
                int idxBarkod = cmbBarkod.SelectedIndex - 1, idxUrunAdi = cmbUrunAdi.SelectedIndex - 1, idxKategori = cmbKategori.SelectedIndex - 1, idxAlis = cmbAlis.SelectedIndex - 1, idxSatis = cmbSatis.SelectedIndex - 1, idxStok = cmbStok.SelectedIndex - 1;

                if (idxBarkod < 0 || idxUrunAdi < 0 || idxSatis < 0) { MessageBox.Show(va.aff.UD(), va.aff.Ud(), MessageBoxButtons.OK, MessageBoxIcon.Warning); return; }

                int yeniEklenen = 0, guncellenen = 0;
                // New IDs continue from the highest existing ID, not from the count: with IDs 3
                // and 9 present, the next new product gets 10.
                int sonIdx = MarketVeritabani.Veri.Urunler.Count > 0 ? MarketVeritabani.Veri.Urunler.Max(x => x.ID) : 0;

                foreach (var satir in okunanSatirlar) {
                    if (string.IsNullOrWhiteSpace(satir)) continue;
                    string[] kolonlar = satir.Split(ayirici);
                    // Lines too short to hold the barcode or name column are skipped. Short
                    // optional columns fall back to defaults instead.
                    if (idxBarkod >= kolonlar.Length || idxUrunAdi >= kolonlar.Length) continue;

                    string barkodVerisi = kolonlar[idxBarkod].Trim().Replace(va.aff.nm(), va.aff.h()); 
                    string urunAdiVerisi = kolonlar[idxUrunAdi].Trim().Replace(va.aff.nm(), va.aff.h());

                    // Empty barcodes are skipped. Rows whose barcode equals bb or UE, or whose
                    // name equals CE, are also skipped; all three comparisons ignore case.
                    if (barkodVerisi.Length < 1 || barkodVerisi.Equals(va.aff.bb(), StringComparison.OrdinalIgnoreCase) || barkodVerisi.Equals(va.aff.UE(), StringComparison.OrdinalIgnoreCase) || urunAdiVerisi.Equals(va.aff.CE(), StringComparison.OrdinalIgnoreCase)) continue; 

                    string kategoriVerisi = (idxKategori >= 0 && idxKategori < kolonlar.Length && !string.IsNullOrWhiteSpace(kolonlar[idxKategori])) ? kolonlar[idxKategori].Trim().ToUpper() : va.aff.HO();
                    decimal satisVerisi = (idxSatis >= 0 && idxSatis < kolonlar.Length) ? FiyatTemizle(kolonlar[idxSatis]) : 0m;
                    // Without a mapped purchase column, the purchase price is 75% of the sale
                    // price rounded to two places: 12.99 gives 9.7425, stored as 9.74. A mapped
                    // cell that cannot be parsed gives 0.
                    decimal alisVerisi = (idxAlis >= 0 && idxAlis < kolonlar.Length) ? FiyatTemizle(kolonlar[idxAlis]) : Math.Round(satisVerisi * 0.75m, 2);
                    decimal stokVerisi = (idxStok >= 0 && idxStok < kolonlar.Length) ? FiyatTemizle(kolonlar[idxStok]) : 100m; 
                    // FiyatTemizle never returns a negative, so only zero reaches this check and
                    // becomes 100.
                    if (stokVerisi <= 0) stokVerisi = 100m;
                    
                    // New categories join the list only while it holds fewer than 15 entries.
                    // Later categories are still stored on their products.
                    if (MarketVeritabani.Veri.Kategoriler.Count < 15 && !MarketVeritabani.Veri.Kategoriler.Contains(kategoriVerisi)) MarketVeritabani.Veri.Kategoriler.Add(kategoriVerisi);

                    // Barcodes match by exact, case-sensitive equality. If a barcode repeats
                    // within the file, its first line adds the product and each later line updates
                    // it, counting as an update.
                    var varOlan = MarketVeritabani.Veri.Urunler.FirstOrDefault(x => x.Barkod == barkodVerisi);
                    if (varOlan != null) {
                        varOlan.UrunAdi = urunAdiVerisi; 
                        varOlan.Kategori = kategoriVerisi;
                        // The previous purchase price goes to EskiAlisFiyati only when both the
                        // old and new prices are positive and differ.
                        if (varOlan.AlisFiyati > 0 && alisVerisi > 0 && varOlan.AlisFiyati != alisVerisi) varOlan.EskiAlisFiyati = varOlan.AlisFiyati;
                        varOlan.AlisFiyati = alisVerisi; 
                        varOlan.SatisFiyati = satisVerisi; 
                        varOlan.StokMiktari = stokVerisi;
                        guncellenen++;
                    } else {
                        sonIdx++;
                        // New products get the Hy unit, tax rate 1 on purchase and sale, and a
                        // critical stock of 10.
                        MarketVeritabani.Veri.Urunler.Add(new MarketUrun { ID = sonIdx, Barkod = barkodVerisi, UrunAdi = urunAdiVerisi, Kategori = kategoriVerisi, Birim = va.aff.Hy(), AlisFiyati = alisVerisi, SatisFiyati = satisVerisi, AlisKdvOrani = 1, SatisKdvOrani = 1, StokMiktari = stokVerisi, KritikStok = 10 });
                        yeniEklenen++;
                    }
                }
                MarketVeritabani.LogEkle(va.aff.Ue(), $"{va.aff.UF()}{yeniEklenen}{va.aff.Uf()}{guncellenen}{va.aff.UG()}", va.aff.BM());
                MessageBox.Show($"{va.aff.Ug()}{yeniEklenen}{va.aff.UH()}{guncellenen}", va.aff.h(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                DialogResult = DialogResult.OK; Close();
            };
        }

        static Label L(string t, int x, int y, Color? r = null) => new Label { Text = t, Location = new Point(x, y), AutoSize = true, Font = new Font(va.aff.K(), 9, FontStyle.Bold), ForeColor = r ?? Color.FromArgb(30,41,59) };
        /// <summary>
        /// Item 0 is the placeholder and items 1 to 20 stand for columns 0 to 19, so only a file's
        /// first 20 columns can be mapped.
        /// </summary>
        static ComboBox Kutu(int x, int y, int varsayilan) { var c = new ComboBox { Location = new Point(x, y), Width = 155, DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font(va.aff.K(), 9, FontStyle.Bold) }; c.Items.Add(va.aff.nl()); for (int i = 0; i < 20; i++) c.Items.Add(va.aff.nM() + i); c.SelectedIndex = varsayilan; return c; }
        static decimal FiyatTemizle(string metin) { 
            if (string.IsNullOrWhiteSpace(metin)) return 0m; 
            // Leading minus signs are trimmed, so a negative amount is read as its absolute value.
            metin = metin.Replace(va.aff.nm(), va.aff.h()).Replace(va.aff.Id(), va.aff.h()).Replace(va.aff.CF(), va.aff.h()).Trim().TrimStart('-'); 
            // Whichever mark comes last decides the branch. In "1.234,50" the comma (index 5)
            // follows the dot (index 1), so the first branch runs; in "1,234.50" the second branch
            // runs. Text with only dots, or with no mark at all, is left unchanged.
            int virgulIdx = metin.LastIndexOf(','); int noktaIdx = metin.LastIndexOf('.'); 
            if (virgulIdx > noktaIdx) metin = metin.Replace(va.aff.Cu(), va.aff.h()).Replace(va.aff.CL(), va.aff.Cu()); 
            else if (noktaIdx > virgulIdx && virgulIdx != -1) metin = metin.Replace(va.aff.CL(), va.aff.h()); 
            // Parsing uses the invariant culture and rounds to two places, so 3.456 becomes 3.46.
            // A failed parse gives 0.
            if (decimal.TryParse(metin, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var v) && v >= 0) return Math.Round(v,2); 
            return 0m; 
        }
    }
}
