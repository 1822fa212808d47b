// E-fatura penceresinin (Form1.EFaturaPenceresi.cs) kurucusunun bağladığı işleyicilerin kapanışı; Form1.HamYaziciVeEFaturaKapsamlari.cs'ten taşındı (kâr sütununun adı pencerenin "Oran" sütununa uyduruldu).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("RalroRa.Tests")]

namespace RalroRa
{
    public partial class Form1 : Form
    {
        public partial class EFaturaEntegrasyonForm : MarketDialogBase
        {
            /// <summary>
            /// Holds the dialog's live controls and the last loaded or saved settings. Its methods
            /// read the controls at call time and keep no values of their own between calls.
            /// </summary>
            internal sealed class EntegrasyonKapsami
            {
                public NumericUpDown nudOran;
                public DataGridView dgv;
                public ComboBox cmbSaglayici;
                public TextBox txtUrl;
                public TextBox txtKullanici;
                public TextBox txtFirma;
                public TextBox txtParola;
                public CheckBox chkKoru;
                public Form1.EFaturaApiAyarlari ayar;
                public Button btnFaturaCek;
                public DateTimePicker dtpBasTarih;
                public DateTimePicker dtpBitTarih;

                /// <summary>
                /// Fills a newly started grid row with quantity 1, zero prices and the spinner's
                /// current markup. The cell names must match the grid's column names.
                /// </summary>
                internal void YeniSatirVarsayilanlari(object s, DataGridViewRowEventArgs e)
                {
                    e.Row.Cells["Miktar"].Value = "1";
                    e.Row.Cells["AlisFiyat"].Value = "0,00";
                    e.Row.Cells["Oran"].Value = nudOran.Value.ToString("0.##");
                    e.Row.Cells["SatisFiyat"].Value = "0,00";
                }

                /// <summary>
                /// Recomputes the sale price of each data row as purchase × (1 + markup/100),
                /// rounded to 2 decimals. For example, 10 at 25 gives 12.50.
                /// </summary>
                internal void FiyatlariHesapla()
                {
                    foreach (DataGridViewRow satir in dgv.Rows)
                    {
                        if (satir.IsNewRow)
                            continue;

                        decimal alis;
                        // Parsing uses the current culture. An empty or unparsable purchase price
                        // counts as 0, which gives a 0.00 sale price.
                        decimal.TryParse(satir.Cells["AlisFiyat"].Value?.ToString(), out alis);
                        decimal oran = nudOran.Value;
                        decimal satirOrani;
                        // A row's own markup wins when it parses and is not negative. Otherwise
                        // the spinner value is used and written back into the cell.
                        if (decimal.TryParse(satir.Cells["Oran"].Value?.ToString(), out satirOrani) && satirOrani >= 0m)
                        {
                            oran = satirOrani;
                        }
                        satir.Cells["Oran"].Value = oran.ToString("0.##");
                        satir.Cells["SatisFiyat"].Value = Math.Round(alis * (1m + oran / 100m), 2).ToString("N2");
                    }
                }

                /// <summary>
                /// Builds settings from the boxes, with Luca as the provider when nothing is
                /// selected, and keeps them as the current settings before saving.
                /// </summary>
                internal void AyarlariKaydet(object s, EventArgs e)
                {
                    Form1.EFaturaApiAyarlari yeniAyar = new Form1.EFaturaApiAyarlari
                    {
                        Saglayici = cmbSaglayici.SelectedItem?.ToString() ?? "Luca",
                        ServisUrl = txtUrl.Text.Trim(),
                        KullaniciAdi = txtKullanici.Text.Trim(),
                        FirmaKodu = txtFirma.Text.Trim(),
                        SifreOrToken = txtParola.Text,
                        VarsayilanKarYuzde = nudOran.Value,
                        ElleFiyatiKoru = chkKoru.Checked
                    };
                    // The in-memory settings are replaced even if AyarKaydet then reports failure,
                    // so a later fetch uses them either way.
                    ayar = yeniAyar;
                    if (AyarKaydet(yeniAyar))
                        MessageBox.Show(yeniAyar.Saglayici + " entegrasyon ayarları kaydedildi.", "Kayıt Tamam", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                /// <summary>
                /// Runs a fetch with the dialog's values, lets the user pick lines and adds them to
                /// the grid. Without an address, with no invoices or after an error, it opens the
                /// receipt/product picker instead.
                /// </summary>
                internal async void FaturaCekTiklandi(object s, EventArgs e)
                {
                    // Each blank box falls back to the stored setting, so a hidden or cleared
                    // field still uses the saved value. Markup and the keep-price flag always come
                    // from the controls.
                    Form1.EFaturaApiAyarlari guncelAyar = new Form1.EFaturaApiAyarlari
                    {
                        Saglayici = cmbSaglayici.SelectedItem?.ToString() ?? ayar.Saglayici,
                        ServisUrl = string.IsNullOrWhiteSpace(txtUrl.Text) ? ayar.ServisUrl : txtUrl.Text.Trim(),
                        KullaniciAdi = string.IsNullOrWhiteSpace(txtKullanici.Text) ? ayar.KullaniciAdi : txtKullanici.Text.Trim(),
                        FirmaKodu = string.IsNullOrWhiteSpace(txtFirma.Text) ? ayar.FirmaKodu : txtFirma.Text.Trim(),
                        SifreOrToken = string.IsNullOrWhiteSpace(txtParola.Text) ? ayar.SifreOrToken : txtParola.Text,
                        VarsayilanKarYuzde = nudOran.Value,
                        ElleFiyatiKoru = chkKoru.Checked
                    };

                    if (!string.IsNullOrWhiteSpace(guncelAyar.ServisUrl))
                    {
                        // Disabling the button during the await blocks a second click from
                        // starting a parallel fetch. The finally block turns it back on on every
                        // path.
                        btnFaturaCek.Enabled = false;
                        try
                        {
                            // The pickers' values are passed with their time part; the fetch
                            // method keeps only the date.
                            List<CekilenFaturaDto> faturalar = await SaglayicidanFaturalariCekAsync(guncelAyar, dtpBasTarih.Value, dtpBitTarih.Value);
                            // An empty result from a successful call skips the return below and
                            // falls through to the manual picker, with no message.
                            if (faturalar.Count > 0)
                            {
                                // Cancelling either picker or ticking nothing yields an empty
                                // list, so no rows are added, but the return below still skips the
                                // manual picker.
                                List<FaturaSatirDto> secilenler = CekilenFaturaSecVeDetayAc(faturalar);
                                if (secilenler.Count > 0)
                                {
                                    foreach (FaturaSatirDto kalem in secilenler)
                                    {
                                        // Every added line gets the spinner's markup and a 0,00
                                        // sale price as placeholders, and the recompute below
                                        // fills the real price.
                                        dgv.Rows.Add(new object[] { kalem.Barkod, kalem.UrunAdi, kalem.Miktar.ToString("0.##"), kalem.AlisFiyat.ToString("N2"), nudOran.Value.ToString("0.##"), "0,00" });
                                    }
                                    FiyatlariHesapla();
                                }
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            // The message says the picker is opening next; control then continues
                            // past the try block to FisVeUrunSecPenceresiAc.
                            MessageBox.Show(guncelAyar.Saglayici + " servisinden fatura çekilirken hata oluştu:\n" + ex.Message + "\n\nFiş/ürün seçme penceresi açılıyor.", "API Bağlantı Bilgisi", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        finally
                        {
                            btnFaturaCek.Enabled = true;
                        }
                    }

                    // Gets the grid, the current markup and FiyatlariHesapla so that rows added
                    // there can be priced the same way.
                    FisVeUrunSecPenceresiAc(dgv, nudOran.Value, FiyatlariHesapla);
                }

                /// <summary>
                /// Overwrites every row's markup with the spinner value, so markups edited per row
                /// are lost, then re-prices all rows.
                /// </summary>
                internal void OranDegisti(object s, EventArgs e)
                {
                    foreach (DataGridViewRow satir in dgv.Rows)
                    {
                        if (!satir.IsNewRow)
                        {
                            satir.Cells["Oran"].Value = nudOran.Value.ToString("0.##");
                        }
                    }
                    FiyatlariHesapla();
                }

                /// <summary>
                /// Header clicks have index -1 and are ignored. For a real cell, it makes that cell
                /// current and opens it for editing with its text selected.
                /// </summary>
                internal void HucreTiklandi(object s, DataGridViewCellEventArgs e)
                {
                    if (e.RowIndex < 0 || e.ColumnIndex < 0)
                        return;

                    dgv.CurrentCell = dgv.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    dgv.BeginEdit(true);
                }

                /// <summary>
                /// Normalises a row after an edit and updates either the sale price or the markup,
                /// depending on which column was edited.
                /// </summary>
                internal void HucreDuzenlemeBitti(object s, DataGridViewCellEventArgs e)
                {
                    if (e.RowIndex < 0)
                        return;

                    DataGridViewRow satir = dgv.Rows[e.RowIndex];
                    if (satir.IsNewRow)
                        return;

                    // A blank quantity becomes 1 and a blank markup takes the spinner value before
                    // any prices are read.
                    if (string.IsNullOrWhiteSpace(satir.Cells["Miktar"].Value?.ToString()))
                    {
                        satir.Cells["Miktar"].Value = "1";
                    }
                    if (string.IsNullOrWhiteSpace(satir.Cells["Oran"].Value?.ToString()))
                    {
                        satir.Cells["Oran"].Value = nudOran.Value.ToString("0.##");
                    }

                    decimal alis;
                    decimal.TryParse(satir.Cells["AlisFiyat"].Value?.ToString(), out alis);
                    decimal oran;
                    // A markup that does not parse is treated as 0 and is written back as 0.
                    decimal.TryParse(satir.Cells["Oran"].Value?.ToString(), out oran);
                    string kolon = dgv.Columns[e.ColumnIndex].Name;

                    // After a purchase-price or markup edit, the sale price follows: 8 at 50 gives
                    // 12.00. Both inputs are rewritten in their display formats.
                    if (kolon == "AlisFiyat" || kolon == "Oran")
                    {
                        satir.Cells["AlisFiyat"].Value = alis.ToString("N2");
                        satir.Cells["Oran"].Value = oran.ToString("0.##");
                        satir.Cells["SatisFiyat"].Value = Math.Round(alis * (1m + oran / 100m), 2).ToString("N2");
                        return;
                    }

                    // After a sale-price edit the markup is derived back. For example, purchase 10
                    // and sale 13 give (13/10 − 1) × 100 = 30.
                    if (kolon == "SatisFiyat")
                    {
                        decimal satis;
                        decimal.TryParse(satir.Cells["SatisFiyat"].Value?.ToString(), out satis);
                        // With a zero purchase price the ratio cannot be formed, so the markup is
                        // left unchanged and only the sale price is reformatted.
                        if (alis > 0m)
                        {
                            decimal yeniOran = (satis / alis - 1m) * 100m;
                            satir.Cells["Oran"].Value = yeniOran.ToString("0.##");
                        }
                        satir.Cells["SatisFiyat"].Value = satis.ToString("N2");
                    }
                }

                /// <summary>
                /// Moves every usable grid row into the product list. It updates a product with the
                /// same barcode or adds a new one, then saves once and clears the grid.
                /// </summary>
                internal void StogaAktar(object s, EventArgs e)
                {
                    int guncellenen = 0;
                    int eklenen = 0;

                    foreach (DataGridViewRow satir in dgv.Rows)
                    {
                        if (satir.IsNewRow)
                            continue;

                        string barkod = satir.Cells["Barkod"].Value?.ToString()?.Trim() ?? "";
                        string urunAdi = satir.Cells["UrunAdi"].Value?.ToString()?.Trim() ?? "";
                        decimal miktar;
                        decimal.TryParse(satir.Cells["Miktar"].Value?.ToString(), out miktar);
                        decimal alis;
                        decimal.TryParse(satir.Cells["AlisFiyat"].Value?.ToString(), out alis);
                        decimal satis;
                        decimal.TryParse(satir.Cells["SatisFiyat"].Value?.ToString(), out satis);

                        // A row with neither barcode nor name is skipped and does not count toward
                        // the numbering below.
                        if (string.IsNullOrEmpty(barkod) && string.IsNullOrEmpty(urunAdi))
                            continue;

                        if (string.IsNullOrEmpty(barkod))
                        {
                            // A missing barcode is made from the time and the row's place among
                            // processed rows; the third such row at 14:05:09 gets EF-140509-3.
                            barkod = $"EF-{DateTime.Now:HHmmss}-{guncellenen + eklenen + 1}";
                        }
                        if (string.IsNullOrEmpty(urunAdi))
                        {
                            urunAdi = "Fatura Ürünü (" + barkod + ")";
                        }

                        // The barcode is matched exactly. A product added by an earlier row in
                        // this loop is found again, so a repeated barcode adds to the same
                        // product's stock.
                        MarketUrun mevcut = MarketVeritabani.Veri.Urunler.FirstOrDefault(u => u.Barkod == barkod);
                        if (mevcut != null)
                        {
                            mevcut.UrunAdi = urunAdi;
                            // The previous purchase price is saved only when both old and new
                            // prices are positive and they differ.
                            if (mevcut.AlisFiyati > 0m && alis > 0m && mevcut.AlisFiyati != alis)
                            {
                                mevcut.EskiAlisFiyati = mevcut.AlisFiyati;
                            }
                            mevcut.AlisFiyati = alis;
                            // A zero sale price or quantity leaves the product's sale price or
                            // stock as it was; a positive quantity is added to the existing stock.
                            if (satis > 0m)
                            {
                                mevcut.SatisFiyati = satis;
                            }
                            if (miktar > 0m)
                            {
                                mevcut.StokMiktari += miktar;
                            }
                            guncellenen++;
                        }
                        else
                        {
                            // The new ID is one above the highest existing ID, or 1 for an empty
                            // list.
                            int yeniId = MarketVeritabani.Veri.Urunler.Any() ? MarketVeritabani.Veri.Urunler.Max(u => u.ID) + 1 : 1;
                            // With no sale price in the row, the spinner markup is applied to the
                            // purchase price; for example, 20 at 15 gives 23.00.
                            decimal satisFiyati = satis > 0m ? satis : Math.Round(alis * (1m + nudOran.Value / 100m), 2);
                            MarketVeritabani.Veri.Urunler.Add(new MarketUrun
                            {
                                ID = yeniId,
                                Barkod = barkod,
                                UrunAdi = urunAdi,
                                Kategori = "Genel",
                                AlisFiyati = alis,
                                SatisFiyati = satisFiyati,
                                StokMiktari = miktar > 0m ? miktar : 0m
                            });
                            eklenen++;
                        }
                    }

                    if (guncellenen > 0 || eklenen > 0)
                    {
                        // Saving happens once for all rows, and only when at least one product
                        // changed.
                        MarketVeritabani.Kaydet();
                        dgv.Rows.Clear(); // aktarılan satırlar ikinci onayda stoğa yeniden eklenmez
                        MessageBox.Show($"Aktarım tamamlandı!\n• Güncellenen ürün: {guncellenen}\n• Yeni açılıp eklenen ürün: {eklenen}", "Aktarım Tamam", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                    // Shown when every row was blank, and then nothing is saved and the grid keeps
                    // its rows.
                    MessageBox.Show("Aktarılacak geçerli satır bulunamadı.", "Uyarı", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }
    }
}
