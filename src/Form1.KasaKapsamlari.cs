/*
 * Handles the point-of-sale screen's button, grid and key events by forwarding them to Form1
 * methods, checking user permissions and writing audit log entries for price changes and removals.
 * KasaKapsami holds the Form1 instance and the category panel and is shared by the small scope
 * classes. Each of those classes carries one captured value (a multiplier text, a category name or
 * a cash amount) for its button's click handler. Most handlers end by returning focus to the
 * barcode box.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Xml.Linq;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using Image = System.Drawing.Image;
using Label = System.Windows.Forms.Label;
using MessageBox = System.Windows.Forms.MessageBox;
using ProgressBar = System.Windows.Forms.ProgressBar;
using SystemIO = System.IO.File;

namespace RalroRa
{
    public partial class Form1 : Form
    {

        private sealed class KasaKapsami
        {
            public Form1 form;
            public System.Windows.Forms.FlowLayoutPanel flpKategoriler;

            internal void UrunBul(object s, System.EventArgs e)
            {
                form.PosUrunBulRehberiAc();
            }
            internal void FiyatGor(object s, System.EventArgs e)
            {
                form.FiyatGorAc();
            }
            /// <summary>
            /// Requires YetkiIadeAlma before flipping posIadeModu. The button text and colour
            /// follow the new mode, and the basket is redrawn so its display matches.
            /// </summary>
            internal void IadeModuDegistir(object s, System.EventArgs e)
            {
                if (!Form1.AktifKullanici.YetkiIadeAlma)
                {
                    Form1.YetkiUyarisi("Satış İade Alma");
                    return;
                }
                form.posIadeModu = !form.posIadeModu;
                form.btnIadeModu.Text = form.posIadeModu ? "⚠️ İADE: AÇIK" : "↩️ İADE: KAPALI";
                form.btnIadeModu.BackColor = form.posIadeModu ? Form1.RenkKirmizi : Color.FromArgb(71, 85, 105);
                form.PosSepetGuncelle("");
                form.txtBarkodGiris.Focus();
            }
            internal void Beklet(object s, System.EventArgs e)
            {
                form.MusteriBeklet();
            }
            internal void BekleyeniCagir(object s, System.EventArgs e)
            {
                form.BekleyenMusteriCagir();
            }
            internal void CekmeceAc(object s, System.EventArgs e)
            {
                // The log entry is written before the drawer command, so a manual opening is
                // recorded even if sending to the printer throws.
                MarketVeritabani.LogEkle("Çekmece Açıldı", "Kasa para çekmecesi manuel olarak açıldı.", "Uyari");
                Form1.ParaCekmecesiAc();
                form.txtBarkodGiris.Focus();
            }
            internal void SepetHucresiTiklandi(object s, System.Windows.Forms.DataGridViewCellEventArgs e)
            {
                // Ignores header clicks (RowIndex -1) and rows past the end of the basket.
                if (e.RowIndex < 0 || e.RowIndex >= form.aktifSepet.Count) return;
                // Tablo sepeti tersten listeler (en son eklenen üstte): satır numarası sepette sondan sayılır.
                int sira = form.aktifSepet.Count - 1 - e.RowIndex;
                // For example, with 5 items, clicking grid row 0 edits aktifSepet[4], the item
                // added last.
                SepetKalemi kalem = form.aktifSepet[sira];
                string colName = form.dgvPosSepet.Columns[e.ColumnIndex].Name;
                // Artir adds one unit. Azalt subtracts one only while the quantity is above 1;
                // otherwise it logs the removal and deletes the item. So 1.5 goes to 0.5, and the
                // next press removes it.
                if (colName == "Artir") { kalem.Miktar += 1m; }
                else if (colName == "Azalt") { if (kalem.Miktar > 1m) kalem.Miktar -= 1m; else { MarketVeritabani.LogEkle("Sepetten Ürün İptali", $"Sepetteki '{kalem.UrunAdi}' miktar azaltılarak silindi.", "Uyari"); form.aktifSepet.RemoveAt(sira); } }
                else if (colName == "Fiyat")
                {
                    // Changing the price needs YetkiFiyatIndirim; without it the method returns
                    // before the basket refresh. The old price is kept only for the log message,
                    // and the price changes only if the dialog returns OK.
                    if (!Form1.AktifKullanici.YetkiFiyatIndirim) { Form1.YetkiUyarisi("Kasada Fiyat Değiştirme"); return; }
                    decimal eski = kalem.BirimFiyat;
                    using OzelFiyatDegistirForm f = new OzelFiyatDegistirForm(kalem);
                    if (f.ShowDialog() == DialogResult.OK) { kalem.BirimFiyat = f.YeniFiyat; MarketVeritabani.LogEkle("Özel Fiyat Değişimi", $"{kalem.UrunAdi} fiyatı kasada {eski:N2} ₺ -> {kalem.BirimFiyat:N2} ₺ yapıldı.", "Uyari"); }
                }
                else if (colName == "Sil") { MarketVeritabani.LogEkle("Sepetten Ürün İptali", $"Sepetteki '{kalem.UrunAdi}' ({kalem.Miktar} {kalem.Birim} - {kalem.Toplam:N2} ₺) silindi!", "Kritik"); form.aktifSepet.RemoveAt(sira); }
                // The redraw and refocus run after every column, including a click on a column
                // none of the branches handle.
                form.PosSepetGuncelle(""); form.txtBarkodGiris.Focus();
            }
            internal void BarkodTusaBasildi(object s, System.Windows.Forms.KeyEventArgs e)
            {
                // Enter with non-blank text submits the trimmed barcode, and SuppressKeyPress
                // stops the Enter key from also reaching the text box. Enter presses on blank text
                // pass through unchanged.
                if (e.KeyCode == Keys.Enter && !string.IsNullOrWhiteSpace(form.txtBarkodGiris.Text)) { e.SuppressKeyPress = true; form.BarkodIsleVeSepeteAt(form.txtBarkodGiris.Text.Trim()); form.txtBarkodGiris.Clear(); form.txtBarkodGiris.Focus(); }
            }
            internal void AlinanParaDegisti(object s, System.EventArgs e)
            {
                form.ParaUstuHesapla();
            }
            internal void SepetiYenile(object s, System.EventArgs e)
            {
                form.PosSepetGuncelle("");
            }
            internal void MuhtelifTutarEkle(object s, System.EventArgs e)
            {
                // Cancelling InputBox returns an empty string, which fails to parse, so nothing is
                // added.
                string tutar = Interaction.InputBox("Barkodsuz / Muhtelif satış tutarı (₺):", "Muhtelif Satış", "25");
                // Dots are turned into commas before parsing with the current culture, so "12.50"
                // and "12,50" are read the same under a comma-decimal culture. The item gets a
                // purchase price of 75% of the entered amount (40 gives 30), the fixed barcode
                // MUHTELIF and UrunID 0.
                if (decimal.TryParse(tutar.Replace(".", ","), out decimal t) && t > 0) { form.aktifSepet.Add(new SepetKalemi {UrunID=0, Barkod="MUHTELIF", UrunAdi="Muhtelif Reyon Ürünü", Birim="Adet", Miktar=1, AlisFiyati=t*0.75m, BirimFiyat=t, SatisKdvOrani=1}); form.PosSepetGuncelle(""); }
                form.txtBarkodGiris.Focus();
            }
            internal System.Windows.Forms.Button HizliNakitDugmesi(string metin, decimal tutar, Color renk)
            {
                // A tutar of -1 means "exact amount": the received-cash box is set to the current
                // net basket total with at most two decimals. Any other value is written as given.
                var b = form.GridButon(metin, renk); b.Click += (s, e) => { form.txtAlinanPara.Text = tutar == -1 ? form.NetSepetTutari().ToString("0.##") : tutar.ToString(); form.txtBarkodGiris.Focus(); }; return b;
            }
            internal void SepetiTemizle(object s, System.EventArgs e)
            {
                // The log is written before clearing because it needs the item count and net total
                // of the basket being discarded; an empty basket is cleared without a log entry.
                if (form.aktifSepet.Count > 0) MarketVeritabani.LogEkle("Komple Sepet Temizleme", $"{form.aktifSepet.Count} çeşit ürün bulunan ({form.NetSepetTutari():N2} ₺ tutarlı) sepet tamamen silindi!", "Kritik");
                // The discount and received amount are reset too, so the next sale starts from
                // zero.
                form.aktifSepet.Clear(); form.txtIskonto.Text="0"; form.txtAlinanPara.Text="0"; form.PosSepetGuncelle(""); form.txtBarkodGiris.Focus();
            }
            internal void FisYazdirDegisti(object s, System.EventArgs e)
            {
                // Stores the auto-print choice in the shared data and calls
                // MarketVeritabani.Kaydet right away on every toggle.
                MarketVeritabani.Veri.SatisSonrasiOtomatikFisYazdir = form.chkPosFisYazdir.Checked; MarketVeritabani.Kaydet(); form.txtBarkodGiris.Focus();
            }
            internal System.Windows.Forms.Button OdemeDugmesi(string metin, Color renk, System.EventHandler tiklaninca)
            {
                var b = form.GridButon(metin, renk); b.Font = new Font("Segoe UI", 9.5f, System.Drawing.FontStyle.Bold); b.Click += tiklaninca; return b;
            }
            /// <summary>
            /// Each direct payment button passes its method name to PosSatisTamamla; split payment
            /// opens its own dialog instead.
            /// </summary>
            internal void NakitOde(object s, System.EventArgs e)
            {
                form.PosSatisTamamla("Nakit");
            }
            internal void KartlaOde(object s, System.EventArgs e)
            {
                form.PosSatisTamamla("Kredi Kartı");
            }
            internal void VeresiyeYaz(object s, System.EventArgs e)
            {
                form.PosSatisTamamla("Veresiye");
            }
            internal void ParcaliOde(object s, System.EventArgs e)
            {
                form.ParcaliOdemeAc();
            }
        }

        private sealed class CarpanKapsami
        {
            public string carpan;
            public Form1.KasaKapsami kasa;

            internal void Tiklandi(object s, System.EventArgs e)
            {
                // Puts the multiplier text in the barcode box and moves the caret to its end, so a
                // following scan or typed barcode is appended after it.
                kasa.form.txtBarkodGiris.Text = carpan; kasa.form.txtBarkodGiris.Focus(); kasa.form.txtBarkodGiris.SelectionStart = kasa.form.txtBarkodGiris.Text.Length;
            }
        }

        private sealed class KategoriKapsami
        {
            public string kat;
            public Form1.KasaKapsami kasa;

            internal void Tiklandi(object s, System.EventArgs e)
            {
                // Button highlighting matches by Text, so each category button's text must equal
                // its category name; every other control in the panel is reset to the idle
                // colours. The PLU display is then refilled for the newly chosen category.
                kasa.form.seciliKategori = kat;
                foreach (System.Windows.Forms.Control c in kasa.flpKategoriler.Controls) { c.BackColor = c.Text == kat ? Form1.RenkAktifTab : Color.FromArgb(226, 232, 240); c.ForeColor = c.Text == kat ? Color.White : Form1.RenkYaziKoyu; }
                kasa.form.PluVitrinDoldur();
                kasa.form.txtBarkodGiris.Focus();
            }
        }

        private sealed class HizliNakitKapsami
        {
            public decimal tutar;
            public Form1.KasaKapsami kasa;

            internal void Tiklandi(object s, System.EventArgs e)
            {
                // Follows the same rule as HizliNakitDugmesi: -1 fills in the net basket total,
                // and any other amount is shown as given.
                kasa.form.txtAlinanPara.Text = tutar == -1 ? kasa.form.NetSepetTutari().ToString("0.##") : tutar.ToString();
                kasa.form.txtBarkodGiris.Focus();
            }
        }

    }
}
