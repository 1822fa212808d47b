// Form1.10.2.cs'ten taşındı: ürün ve etiket sayfalarının kapanışları.

namespace RalroRa
{
    public partial class Form1 : Form
    {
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
                // Mono seçimi ilk satır eklenirken, hücreleri dolmadan bildirir: seçili ürün liste dolunca yeniden okunur.
                sg(null, System.EventArgs.Empty);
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
                var u = rq(); if(u!=null){using (var pencere = new MarketUrunForm(u, "")) pencere.ShowDialog();ro();}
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
                var u = rq(); if(u!=null){using (var pencere = new MarketUrunForm(u, "")) pencere.ShowDialog();ro();}
            }
            internal void rx(object s, System.EventArgs e)
            {
                using (var pencere = new KategoriYonetimForm()) pencere.ShowDialog(); ro();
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
    }
}
