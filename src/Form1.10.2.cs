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

        private sealed class aj
        {
            public Form1 qf;
            public System.Windows.Forms.FlowLayoutPanel flpKategoriler;

            internal void qg(object s, System.EventArgs e)
            {
                qf.PosUrunBulRehberiAc();
            }
            internal void qh(object s, System.EventArgs e)
            {
                qf.FiyatGorAc();
            }
            internal void qi(object s, System.EventArgs e)
            {
                if (!Form1.AktifKullanici.YetkiIadeAlma)
                {
                    Form1.YetkiUyarisi("Satış İade Alma");
                    return;
                }
                qf.posIadeModu = !qf.posIadeModu;
                qf.btnIadeModu.Text = qf.posIadeModu ? "⚠️ İADE: AÇIK" : "↩️ İADE: KAPALI";
                qf.btnIadeModu.BackColor = qf.posIadeModu ? Form1.RenkKirmizi : Color.FromArgb(71, 85, 105);
                qf.PosSepetGuncelle("");
                qf.txtBarkodGiris.Focus();
            }
            internal void qj(object s, System.EventArgs e)
            {
                qf.MusteriBeklet();
            }
            internal void qk(object s, System.EventArgs e)
            {
                qf.BekleyenMusteriCagir();
            }
            internal void ql(object s, System.EventArgs e)
            {
                MarketVeritabani.LogEkle("Çekmece Açıldı", "Kasa para çekmecesi manuel olarak açıldı.", "Uyari");
                Form1.ParaCekmecesiAc();
                qf.txtBarkodGiris.Focus();
            }
            internal void qm(object s, System.Windows.Forms.DataGridViewCellEventArgs e)
            {
                if (e.RowIndex < 0 || e.RowIndex >= qf.aktifSepet.Count) return;
                // Tablo sepeti tersten listeler (en son eklenen üstte): satır numarası sepette sondan sayılır.
                int sira = qf.aktifSepet.Count - 1 - e.RowIndex;
                SepetKalemi kalem = qf.aktifSepet[sira];
                string colName = qf.dgvPosSepet.Columns[e.ColumnIndex].Name;
                if (colName == "Artir") { kalem.Miktar += 1m; }
                else if (colName == "Azalt") { if (kalem.Miktar > 1m) kalem.Miktar -= 1m; else { MarketVeritabani.LogEkle("Sepetten Ürün İptali", $"Sepetteki '{kalem.UrunAdi}' miktar azaltılarak silindi.", "Uyari"); qf.aktifSepet.RemoveAt(sira); } }
                else if (colName == "Fiyat")
                {
                    if (!Form1.AktifKullanici.YetkiFiyatIndirim) { Form1.YetkiUyarisi("Kasada Fiyat Değiştirme"); return; }
                    decimal eski = kalem.BirimFiyat;
                    using OzelFiyatDegistirForm f = new OzelFiyatDegistirForm(kalem);
                    if (f.ShowDialog() == DialogResult.OK) { kalem.BirimFiyat = f.YeniFiyat; MarketVeritabani.LogEkle("Özel Fiyat Değişimi", $"{kalem.UrunAdi} fiyatı kasada {eski:N2} ₺ -> {kalem.BirimFiyat:N2} ₺ yapıldı.", "Uyari"); }
                }
                else if (colName == "Sil") { MarketVeritabani.LogEkle("Sepetten Ürün İptali", $"Sepetteki '{kalem.UrunAdi}' ({kalem.Miktar} {kalem.Birim} - {kalem.Toplam:N2} ₺) silindi!", "Kritik"); qf.aktifSepet.RemoveAt(sira); }
                qf.PosSepetGuncelle(""); qf.txtBarkodGiris.Focus();
            }
            internal void qn(object s, System.Windows.Forms.KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Enter && !string.IsNullOrWhiteSpace(qf.txtBarkodGiris.Text)) { e.SuppressKeyPress = true; qf.BarkodIsleVeSepeteAt(qf.txtBarkodGiris.Text.Trim()); qf.txtBarkodGiris.Clear(); qf.txtBarkodGiris.Focus(); }
            }
            internal void qo(object s, System.EventArgs e)
            {
                qf.ParaUstuHesapla();
            }
            internal void qp(object s, System.EventArgs e)
            {
                qf.PosSepetGuncelle("");
            }
            internal void qq(object s, System.EventArgs e)
            {
                string tutar = Interaction.InputBox("Barkodsuz / Muhtelif satış tutarı (₺):", "Muhtelif Satış", "25");
                if (decimal.TryParse(tutar.Replace(".", ","), out decimal t) && t > 0) { qf.aktifSepet.Add(new SepetKalemi {UrunID=0, Barkod="MUHTELIF", UrunAdi="Muhtelif Reyon Ürünü", Birim="Adet", Miktar=1, AlisFiyati=t*0.75m, BirimFiyat=t, SatisKdvOrani=1}); qf.PosSepetGuncelle(""); }
                qf.txtBarkodGiris.Focus();
            }
            internal System.Windows.Forms.Button qr(string m, decimal t, Color r)
            {
                var b = qf.GridButon(m, r); b.Click += (s, e) => { qf.txtAlinanPara.Text = t == -1 ? qf.NetSepetTutari().ToString("0.##") : t.ToString(); qf.txtBarkodGiris.Focus(); }; return b;
            }
            internal void qs(object s, System.EventArgs e)
            {
                if (qf.aktifSepet.Count > 0) MarketVeritabani.LogEkle("Komple Sepet Temizleme", $"{qf.aktifSepet.Count} çeşit ürün bulunan ({qf.NetSepetTutari():N2} ₺ tutarlı) sepet tamamen silindi!", "Kritik");
                qf.aktifSepet.Clear(); qf.txtIskonto.Text="0"; qf.txtAlinanPara.Text="0"; qf.PosSepetGuncelle(""); qf.txtBarkodGiris.Focus();
            }
            internal void qt(object s, System.EventArgs e)
            {
                MarketVeritabani.Veri.SatisSonrasiOtomatikFisYazdir = qf.chkPosFisYazdir.Checked; MarketVeritabani.Kaydet(); qf.txtBarkodGiris.Focus();
            }
            internal System.Windows.Forms.Button qu(string b, Color r, System.EventHandler t)
            {
                var x = qf.GridButon(b, r); x.Font = new Font("Segoe UI", 9.5f, System.Drawing.FontStyle.Bold); x.Click += t; return x;
            }
            internal void qv(object s, System.EventArgs e)
            {
                qf.PosSatisTamamla("Nakit");
            }
            internal void qw(object s, System.EventArgs e)
            {
                qf.PosSatisTamamla("Kredi Kartı");
            }
            internal void qx(object s, System.EventArgs e)
            {
                qf.PosSatisTamamla("Veresiye");
            }
            internal void qy(object s, System.EventArgs e)
            {
                qf.ParcaliOdemeAc();
            }
        }

        private sealed class ak
        {
            public string c;
            public Form1.aj qz;

            internal void ra(object s, System.EventArgs e)
            {
                qz.qf.txtBarkodGiris.Text = c; qz.qf.txtBarkodGiris.Focus(); qz.qf.txtBarkodGiris.SelectionStart = qz.qf.txtBarkodGiris.Text.Length;
            }
        }

        private sealed class al
        {
            public string kat;
            public Form1.aj rb;

            internal void rc(object s, System.EventArgs e)
            {
                rb.qf.seciliKategori = kat;
                foreach (System.Windows.Forms.Control c in rb.flpKategoriler.Controls) { c.BackColor = c.Text == kat ? Form1.RenkAktifTab : Color.FromArgb(226, 232, 240); c.ForeColor = c.Text == kat ? Color.White : Form1.RenkYaziKoyu; }
                rb.qf.PluVitrinDoldur();
                rb.qf.txtBarkodGiris.Focus();
            }
        }

        private sealed class am
        {
            public decimal t;
            public Form1.aj rd;

            internal void re(object s, System.EventArgs e)
            {
                rd.qf.txtAlinanPara.Text = t == -1 ? rd.qf.NetSepetTutari().ToString("0.##") : t.ToString();
                rd.qf.txtBarkodGiris.Focus();
            }
        }

    }
}
