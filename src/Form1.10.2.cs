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
        private sealed partial class af
        {
            internal n<string, string, decimal, decimal, decimal, int, System.DateTime> ov(System.Linq.IGrouping<l<string, string>, j<System.DateTime, string, string, string, decimal, decimal, decimal, string>> g)
            {
                return new n<string, string, decimal, decimal, decimal, int, System.DateTime>(
                    g.Key.UrunAdi,
                    g.Key.Birim, 
                    System.Linq.Enumerable.Sum(g, x => x.NetMiktar), 
                    System.Linq.Enumerable.Sum(g, x => x.Toplam), 
                    System.Linq.Enumerable.Sum(g, x => x.Kar), 
                    System.Linq.Enumerable.Count(g), 
                    System.Linq.Enumerable.Max(g, x => x.Tarih));
            }
            internal decimal pa(n<string, string, decimal, decimal, decimal, int, System.DateTime> x)
            {
                return x.ToplamMiktar;
            }
            internal bool pc(j<System.DateTime, string, string, string, decimal, decimal, decimal, string> x)
            {
                return !x.Birim.Equals("Kg", System.StringComparison.OrdinalIgnoreCase);
            }
            internal decimal pe(j<System.DateTime, string, string, string, decimal, decimal, decimal, string> x)
            {
                return x.NetMiktar;
            }
            internal bool pf(j<System.DateTime, string, string, string, decimal, decimal, decimal, string> x)
            {
                return x.Birim.Equals("Kg", System.StringComparison.OrdinalIgnoreCase);
            }
            internal decimal pg(j<System.DateTime, string, string, string, decimal, decimal, decimal, string> x)
            {
                return x.NetMiktar;
            }
            internal System.DateTime ph(j<System.DateTime, string, string, string, decimal, decimal, decimal, string> x)
            {
                return x.Tarih;
            }
            internal string pi(j<System.DateTime, string, string, string, decimal, decimal, decimal, string> x)
            {
                return x.UrunAdi;
            }
            internal string pj(j<System.DateTime, string, string, string, decimal, decimal, decimal, string> x)
            {
                return x.UrunAdi;
            }
            internal decimal pk(j<System.DateTime, string, string, string, decimal, decimal, decimal, string> x)
            {
                return x.NetMiktar;
            }
            internal decimal pl(j<System.DateTime, string, string, string, decimal, decimal, decimal, string> x)
            {
                return x.Toplam;
            }
            internal System.DateTime pm(j<System.DateTime, string, string, string, decimal, decimal, decimal, string> x)
            {
                return x.Tarih;
            }
        }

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
                SepetKalemi kalem = qf.aktifSepet[e.RowIndex];
                string colName = qf.dgvPosSepet.Columns[e.ColumnIndex].Name;
                if (colName == "Artir") { kalem.Miktar += 1m; }
                else if (colName == "Azalt") { if (kalem.Miktar > 1m) kalem.Miktar -= 1m; else { MarketVeritabani.LogEkle("Sepetten Ürün İptali", $"Sepetteki '{kalem.UrunAdi}' miktar azaltılarak silindi.", "Uyari"); qf.aktifSepet.RemoveAt(e.RowIndex); } }
                else if (colName == "Fiyat")
                {
                    if (!Form1.AktifKullanici.YetkiFiyatIndirim) { Form1.YetkiUyarisi("Kasada Fiyat Değiştirme"); return; }
                    decimal eski = kalem.BirimFiyat;
                    OzelFiyatDegistirForm f = new OzelFiyatDegistirForm(kalem);
                    if (f.ShowDialog() == DialogResult.OK) { kalem.BirimFiyat = f.YeniFiyat; MarketVeritabani.LogEkle("Özel Fiyat Değişimi", $"{kalem.UrunAdi} fiyatı kasada {eski:N2} ₺ -> {kalem.BirimFiyat:N2} ₺ yapıldı.", "Uyari"); }
                }
                else if (colName == "Sil") { MarketVeritabani.LogEkle("Sepetten Ürün İptali", $"Sepetteki '{kalem.UrunAdi}' ({kalem.Miktar} {kalem.Birim} - {kalem.Toplam:N2} ₺) silindi!", "Kritik"); qf.aktifSepet.RemoveAt(e.RowIndex); }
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

        private sealed class au
        {
            public System.Windows.Forms.DataGridView dgv;
            public System.Windows.Forms.TextBox txtAra;
            public bool sadeceKritik;
            public System.Windows.Forms.Button btnKritik;
            public Form1 rn;

            internal void ro()
            {
                dgv.Rows.Clear(); var q = MarketVeritabani.Veri.Urunler.Where(x => x.UrunAdi.ToLower().Contains(txtAra.Text.ToLower())||x.Barkod.Contains(txtAra.Text)||x.Kategori.ToLower().Contains(txtAra.Text.ToLower())).Take(150); if(sadeceKritik) q=q.Where(x=>x.StokMiktari<=x.KritikStok);
                foreach(var u in q){ int row=dgv.Rows.Add(u.ID,u.Barkod,u.Kategori,u.UrunAdi,$"{u.AlisFiyati:N2} ₺", $"%{u.AlisKdvOrani}", $"{u.SatisFiyati:N2} ₺", $"%{u.SatisKdvOrani}", $"{u.StokMiktari:0.##} {u.Birim}"); dgv.Rows[row].Cells["Stok"].Style.ForeColor=u.StokMiktari<=u.KritikStok?Form1.RenkKirmizi:Form1.RenkYesil; }
            }
            internal MarketUrun rq()
            {
                return dgv.SelectedRows.Count > 0 ? MarketVeritabani.Veri.Urunler.FirstOrDefault(x=>x.ID==Convert.ToInt32(dgv.SelectedRows[0].Cells["ID"].Value)) : null;
            }
            internal void rs(object s, System.EventArgs e)
            {
                sadeceKritik = !sadeceKritik; btnKritik.Text=sadeceKritik?"📋 Tümünü Gör":"🚨 Azalanlar"; btnKritik.BackColor=sadeceKritik?Form1.RenkAktifTab:Color.FromArgb(190,18,60); ro();
            }
            internal void rt(object s, System.Windows.Forms.DataGridViewCellEventArgs e)
            {
                var u = rq(); if(u!=null){new MarketUrunForm(u, "").ShowDialog();ro();}
            }
            internal void ru(object s, System.EventArgs e)
            {
                ro();
            }
            internal void rv(object s, System.EventArgs e)
            {
                if(rn.UrunEklemeLisansKontrol()){new MarketUrunForm(null, "").ShowDialog();rn.LisansRozetGuncelle();ro();}
            }
            internal void rw(object s, System.EventArgs e)
            {
                var u = rq(); if(u!=null){new MarketUrunForm(u, "").ShowDialog();ro();}
            }
            internal void rx(object s, System.EventArgs e)
            {
                new KategoriYonetimForm().ShowDialog(); ro();
            }
            internal void ry(object s, System.EventArgs e)
            {
                new MarketZamForm(rq()).ShowDialog();ro();
            }
            internal void rz(object s, System.EventArgs e)
            {
                if(rn.UrunEklemeLisansKontrol()){new DisaridanUrunAktarForm().ShowDialog();rn.LisansRozetGuncelle();ro();}
            }
            internal void sa(object s, System.EventArgs e)
            {
                var u=rq(); if(u!=null&&MessageBox.Show($"{u.UrunAdi} silinsin mi?","Onay",MessageBoxButtons.YesNo)==DialogResult.Yes){ MarketVeritabani.LogEkle("Stoktan Ürün Silindi", $"[{u.Barkod}] {u.UrunAdi} stok kartı silindi.", "Kritik"); MarketVeritabani.Veri.Urunler.Remove(u);MarketVeritabani.Kaydet();rn.LisansRozetGuncelle();ro();}
            }
        }

        private sealed class av
        {
            public MarketUrun seciliUrun;
            public System.Windows.Forms.ComboBox cmbRenk;
            public System.Windows.Forms.ComboBox cmbSablon;
            public Form1 sb;
            public System.Windows.Forms.CheckBox chkBarkodCizgi;
            public System.Windows.Forms.CheckBox chkKdvGoster;
            public System.Windows.Forms.Panel pnlOnizleme;
            public System.Windows.Forms.DataGridView dgv;
            public System.Windows.Forms.TextBox txtAra;
            public System.Windows.Forms.NumericUpDown nudAdet;
            public System.Func<MarketUrun, bool> sc;

            internal void sd(object s, System.Windows.Forms.PaintEventArgs e)
            {
                if (seciliUrun == null) return;
                string r = cmbRenk.SelectedIndex == 1 ? "#FEF08A" : (cmbRenk.SelectedIndex == 2 ? "#FED7AA" : "#FFFFFF");
                int t = cmbSablon.SelectedIndex;
                if (t == 0) sb.ProfesyonelEtiketCiz(e.Graphics, seciliUrun, 100, 42, 240, 120, r, chkBarkodCizgi.Checked, chkKdvGoster.Checked, t);
                else if (t == 1) sb.ProfesyonelEtiketCiz(e.Graphics, seciliUrun, 80, 25, 280, 165, r, chkBarkodCizgi.Checked, chkKdvGoster.Checked, t);
                else sb.ProfesyonelEtiketCiz(e.Graphics, seciliUrun, 30, 18, 380, 178, r, chkBarkodCizgi.Checked, chkKdvGoster.Checked, t);
            }
            internal void se()
            {
                pnlOnizleme.Invalidate();
            }
            internal void sf(string f)
            {
                dgv.Rows.Clear(); foreach (var d in MarketVeritabani.Veri.Urunler.Where(x => x.UrunAdi.ToLower().Contains(f.ToLower()) || x.Barkod.Contains(f)).Take(100)) dgv.Rows.Add(d.ID, d.Barkod, d.UrunAdi, $"{d.SatisFiyati:N2} ₺");
            }
            internal void sg(object s, System.EventArgs e)
            {
                if (dgv.SelectedRows.Count > 0) { seciliUrun = MarketVeritabani.Veri.Urunler.FirstOrDefault(sc ?? (sc = sh)); se(); }
            }
            internal bool sh(MarketUrun x)
            {
                return x.ID == Convert.ToInt32(dgv.SelectedRows[0].Cells["ID"].Value);
            }
            internal void si(object s, System.EventArgs e)
            {
                se();
            }
            internal void sj(object s, System.EventArgs e)
            {
                se();
            }
            internal void sk(object s, System.EventArgs e)
            {
                se();
            }
            internal void sl(object s, System.EventArgs e)
            {
                se();
            }
            internal void sm(object s, System.EventArgs e)
            {
                sf(txtAra.Text);
            }
            internal void sn(object s, System.EventArgs e)
            {
                if (seciliUrun != null) { string c = cmbRenk.SelectedIndex == 1 ? "#FEF08A" : (cmbRenk.SelectedIndex == 2 ? "#FED7AA" : "#FFFFFF"); sb.GdiEtiketOnizlemeFormAc(new System.Collections.Generic.List<MarketUrun> { seciliUrun }, (int)nudAdet.Value, c, chkBarkodCizgi.Checked, chkKdvGoster.Checked, cmbSablon.SelectedIndex); }
            }
            internal void so(object s, System.EventArgs e)
            {
                string c = cmbRenk.SelectedIndex == 1 ? "#FEF08A" : (cmbRenk.SelectedIndex == 2 ? "#FED7AA" : "#FFFFFF");
                sb.HtmlTopluRafEtiketiBas(MarketVeritabani.Veri.Urunler, c);
            }
        }

        private sealed class ax
        {
            public System.Windows.Forms.DataGridView dgv;
            public System.Windows.Forms.TextBox txtAra;
            public System.Func<VeresiyeMusteri, bool> sr;

            internal void ss()
            {
                dgv.Rows.Clear(); foreach (var c in MarketVeritabani.Veri.Musteriler.Where(sr ?? (sr = st)).OrderByDescending(af.lg.nv)) { int r=dgv.Rows.Add(c.ID,c.AdSoyad,c.Telefon,c.AdresNot,$"{c.Bakiye:N2} ₺"); dgv.Rows[r].Cells["Bakiye"].Style.ForeColor=c.Bakiye>0?Form1.RenkKirmizi:Form1.RenkYesil; }
            }
            internal bool st(VeresiyeMusteri x)
            {
                return x.AdSoyad.ToLower().Contains(txtAra.Text.ToLower()) || x.Telefon.Contains(txtAra.Text);
            }
            internal void su()
            {
                if (dgv.SelectedRows.Count > 0) { var c = MarketVeritabani.Veri.Musteriler.FirstOrDefault(x => x.ID == Convert.ToInt32(dgv.SelectedRows[0].Cells["ID"].Value)); if (c != null) { new MusteriCariMerkeziForm(c).ShowDialog(); ss(); } }
            }
            internal void sw(object s, System.EventArgs e)
            {
                new VeresiyeYaslandirmaForm().ShowDialog(); ss();
            }
            internal void sx(object s, System.Windows.Forms.DataGridViewCellEventArgs e)
            {
                su();
            }
            internal void sy(object s, System.EventArgs e)
            {
                su();
            }
            internal void sz(object s, System.EventArgs e)
            {
                ss();
            }
            internal void ta(object s, System.EventArgs e)
            {
                new MarketMusteriForm(null).ShowDialog(); ss();
            }
        }

        private sealed partial class ay
        {
            public System.Windows.Forms.DataGridView dgv;
            public System.Windows.Forms.TextBox txtAra;
            public System.Windows.Forms.Label lblToplamBorc;

            internal void tb()
            {
                dgv.Rows.Clear();

                foreach (var topItem in MarketVeritabani.Veri.Toptancilar)
                {
                    // Hesabı etkileyen tüm hareketleri çekiyoruz (Alışlar, Ödemeler, İadeler, İskontolar)
                    var hareketler = MarketVeritabani.Veri.ToptanciHareketleri.Where(x => x.ToptanciID == topItem.ID).ToList();
                    if (hareketler.Count > 0)
                    {
                        decimal h = 0;
                        foreach (var a in hareketler)
                        {
                            // Ödeme, İade ve İskonto bakiyeyi AZALTAN (Artı) işlemlerdir.
                            // Alış ve Reş bakiyeyi ARTTIRAN (Eksi) işlemlerdir.
                            bool bakiyeyiAzaltanIslem = a.IslemTuru.Contains("Ödeme", System.StringComparison.OrdinalIgnoreCase) ||
                                                        a.IslemTuru.Contains("İade", System.StringComparison.OrdinalIgnoreCase) ||
                                                        a.IslemTuru.Contains("İskonto", System.StringComparison.OrdinalIgnoreCase);

                            h += bakiyeyiAzaltanIslem ? -a.Tutar : a.Tutar;
                        }
                        topItem.Borcumuz = h; // Toptancının anlık cari hesabını senkronize et
                    }
                }
                MarketVeritabani.Kaydet(); // Hesaplanan güncel bakiyeyi veritabanına işle

                // Arama kutusundaki kelimeyi alıyoruz
                string aranan = txtAra.Text.Trim().ToLower();

                var filtreliToptancilar = MarketVeritabani.Veri.Toptancilar.Where(x =>
                    x.FirmaAdi.ToLower().Contains(aranan) || x.Yetkili.ToLower().Contains(aranan))
                    .OrderByDescending(x => x.Borcumuz).ToList();

                // Toplam borç göstergesi (sadece gerçek devreden borçlar üzerinden)
                decimal toplamBorc = MarketVeritabani.Veri.Toptancilar.Where(x => x.Borcumuz > 0).Sum(x => x.Borcumuz);
                lblToplamBorc.Text = $"TOPLAM TOPTANCI BORCUMUZ: {toplamBorc:N2} ₺";

                foreach (var t in filtreliToptancilar)
                {
                    var cariHareketleri = MarketVeritabani.Veri.ToptanciHareketleri.Where(x => x.ToptanciID == t.ID).ToList();

                    // Toplam Fiyat ve Kdv'li Toplam = Sadece Alış / Reş (Bakiyeyi Artıran) hareketlerin toplamı
                    decimal toplamAlisFiyati = cariHareketleri.Where(h => !h.IslemTuru.Contains("Ödeme", System.StringComparison.OrdinalIgnoreCase) && !h.IslemTuru.Contains("İade", System.StringComparison.OrdinalIgnoreCase) && !h.IslemTuru.Contains("İskonto", System.StringComparison.OrdinalIgnoreCase)).Sum(h => h.Tutar);

                    // Toplam Ödenen = Tüm Ödeme, İade ve İskonto hareketlerinin toplamı
                    decimal toplamOdeme = cariHareketleri.Where(h => h.IslemTuru.Contains("Ödeme", System.StringComparison.OrdinalIgnoreCase) || h.IslemTuru.Contains("İade", System.StringComparison.OrdinalIgnoreCase) || h.IslemTuru.Contains("İskonto", System.StringComparison.OrdinalIgnoreCase)).Sum(h => h.Tutar);

                    int rowId = dgv.Rows.Add(t.ID, t.FirmaAdi, t.Yetkili, t.Telefon, t.Notlar, $"{toplamAlisFiyati:N2} ₺", $"{toplamOdeme:N2} ₺", $"{t.Borcumuz:N2} ₺");
                    dgv.Rows[rowId].Cells["ToplamOdenen"].Style.ForeColor = Form1.RenkYesil;
                    dgv.Rows[rowId].Cells["Borc"].Style.ForeColor = t.Borcumuz > 0 ? Form1.RenkKirmizi : Form1.RenkYesil;
                }
            }
        }
    }
}
