// Form1.KasaKapsamlari.cs'ten taşındı: ürün ve etiket sayfalarının kapanışları.

namespace RalroRa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Holds the label page's controls, filled in from outside, and the product being
        /// previewed. Its handlers read the controls at the moment each event fires, so no setting
        /// is copied out of them.
        /// </summary>
        private sealed class EtiketSayfasi
        {
            /// <summary>
            /// The product that is drawn in the preview and sent to print. While it is null,
            /// OnizlemeCiz draws nothing and OnizlemeAc does nothing.
            /// </summary>
            public MarketUrun seciliUrun;
            public System.Windows.Forms.ComboBox cmbRenk;
            public System.Windows.Forms.ComboBox cmbSablon;
            public Form1 form;
            public System.Windows.Forms.CheckBox chkBarkodCizgi;
            public System.Windows.Forms.CheckBox chkKdvGoster;
            public System.Windows.Forms.Panel pnlOnizleme;
            public System.Windows.Forms.DataGridView dgv;
            public System.Windows.Forms.TextBox txtAra;
            public System.Windows.Forms.NumericUpDown nudAdet;
            /// <summary>
            /// SecimDegisti fills this lazily with SeciliSatirMi. That method reads the grid on
            /// every call, so the one cached delegate keeps following the current selection.
            /// </summary>
            public System.Func<MarketUrun, bool> seciliSatirKosulu;

            internal void OnizlemeCiz(object s, System.Windows.Forms.PaintEventArgs e)
            {
                if (seciliUrun == null) return;
                // Colour index 1 gives yellow and 2 gives orange. Any other index, including -1
                // when nothing is selected, gives white. The same three-way choice is repeated in
                // OnizlemeAc and TopluRafEtiketiBas, so a new colour must be added in all three
                // places.
                string r = cmbRenk.SelectedIndex == 1 ? "#FEF08A" : (cmbRenk.SelectedIndex == 2 ? "#FED7AA" : "#FFFFFF");
                int t = cmbSablon.SelectedIndex;
                // Templates 0 and 1 each get their own fixed set of four numbers, while indexes 2
                // and 3 share the last set. t is still passed on, so the drawing code can tell 2
                // and 3 apart.
                if (t == 0) form.ProfesyonelEtiketCiz(e.Graphics, seciliUrun, 100, 42, 240, 120, r, chkBarkodCizgi.Checked, chkKdvGoster.Checked, t);
                else if (t == 1) form.ProfesyonelEtiketCiz(e.Graphics, seciliUrun, 80, 25, 280, 165, r, chkBarkodCizgi.Checked, chkKdvGoster.Checked, t);
                else form.ProfesyonelEtiketCiz(e.Graphics, seciliUrun, 30, 18, 380, 178, r, chkBarkodCizgi.Checked, chkKdvGoster.Checked, t);
            }
            internal void OnizlemeYenile()
            {
                // Invalidate only queues a repaint. The panel's Paint event then runs OnizlemeCiz
                // with the current settings.
                pnlOnizleme.Invalidate();
            }
            internal void UrunleriListele(string f)
            {
                // Names match case-insensitively through ToLower, but barcodes match with exact
                // case. An empty filter matches every product because Contains("") is true. At
                // most 100 rows are shown.
                dgv.Rows.Clear(); foreach (var d in MarketVeritabani.Veri.Urunler.Where(x => x.UrunAdi.ToLower().Contains(f.ToLower()) || x.Barkod.Contains(f)).Take(100)) dgv.Rows.Add(d.ID, d.Barkod, d.UrunAdi, $"{d.SatisFiyati:N2} ₺");
                // Mono seçimi ilk satır eklenirken, hücreleri dolmadan bildirir: seçili ürün liste dolunca yeniden okunur.
                SecimDegisti(null, System.EventArgs.Empty);
            }
            internal void SecimDegisti(object s, System.EventArgs e)
            {
                // With no selected row, the previous product stays in the preview. If the ID
                // matches no product, FirstOrDefault returns null and the preview goes blank.
                if (dgv.SelectedRows.Count > 0) { seciliUrun = MarketVeritabani.Veri.Urunler.FirstOrDefault(seciliSatirKosulu ?? (seciliSatirKosulu = SeciliSatirMi)); OnizlemeYenile(); }
            }
            internal bool SeciliSatirMi(MarketUrun x)
            {
                // FirstOrDefault calls this once for each product it checks, and every call reads
                // the ID cell of the first selected row again.
                return x.ID == Convert.ToInt32(dgv.SelectedRows[0].Cells["ID"].Value);
            }
            /// <summary>
            /// These settings handlers only repaint, because OnizlemeCiz reads the combo boxes and
            /// checkboxes itself at paint time.
            /// </summary>
            internal void RenkDegisti(object s, System.EventArgs e)
            {
                OnizlemeYenile();
            }
            internal void SablonDegisti(object s, System.EventArgs e)
            {
                OnizlemeYenile();
            }
            internal void BarkodCizgiDegisti(object s, System.EventArgs e)
            {
                OnizlemeYenile();
            }
            internal void KdvGosterDegisti(object s, System.EventArgs e)
            {
                OnizlemeYenile();
            }
            internal void Ara(object s, System.EventArgs e)
            {
                UrunleriListele(txtAra.Text);
            }
            internal void OnizlemeAc(object s, System.EventArgs e)
            {
                if (seciliUrun != null) { string c = cmbRenk.SelectedIndex == 1 ? "#FEF08A" : (cmbRenk.SelectedIndex == 2 ? "#FED7AA" : "#FFFFFF"); form.GdiEtiketOnizlemeFormAc(new System.Collections.Generic.List<MarketUrun> { seciliUrun }, (int)nudAdet.Value, c, chkBarkodCizgi.Checked, chkKdvGoster.Checked, cmbSablon.SelectedIndex); }
            }
            internal void TopluRafEtiketiBas(object s, System.EventArgs e)
            {
                string c = cmbRenk.SelectedIndex == 1 ? "#FEF08A" : (cmbRenk.SelectedIndex == 2 ? "#FED7AA" : "#FFFFFF");
                // Passes every product in the data, ignoring the search and the selection. Only
                // the colour comes from the page; the template and checkboxes are not used.
                form.HtmlTopluRafEtiketiBas(MarketVeritabani.Veri.Urunler, c);
            }
        }

        private sealed class UrunSayfasi
        {
            public System.Windows.Forms.DataGridView dgv;
            public System.Windows.Forms.TextBox txtAra;
            /// <summary>
            /// When true, Listele keeps only products whose stock is at or below their critical
            /// level. KritikFiltreDegistir flips it.
            /// </summary>
            public bool sadeceKritik;
            public System.Windows.Forms.Button btnKritik;
            public Form1 form;

            internal void Listele()
            {
                // Take(150) runs before the critical filter, so the critical view is drawn only
                // from the first 150 search matches.
                dgv.Rows.Clear(); var q = MarketVeritabani.Veri.Urunler.Where(x => x.UrunAdi.ToLower().Contains(txtAra.Text.ToLower())||x.Barkod.Contains(txtAra.Text)||x.Kategori.ToLower().Contains(txtAra.Text.ToLower())).Take(150); if(sadeceKritik) q=q.Where(x=>x.StokMiktari<=x.KritikStok);
                // The Stok cell is red when stock is at or below the critical level and green
                // otherwise. For example, stock 5 with a critical level of 5 is red.
                foreach(var u in q){ int row=dgv.Rows.Add(u.ID,u.Barkod,u.Kategori,u.UrunAdi,$"{u.AlisFiyati:N2} ₺", $"%{u.AlisKdvOrani}", $"{u.SatisFiyati:N2} ₺", $"%{u.SatisKdvOrani}", $"{u.StokMiktari:0.##} {u.Birim}"); dgv.Rows[row].Cells["Stok"].Style.ForeColor=u.StokMiktari<=u.KritikStok?Form1.RenkKirmizi:Form1.RenkYesil; }
            }
            internal MarketUrun SeciliUrun()
            {
                // Returns null when nothing is selected or when the ID cell matches no product.
                return dgv.SelectedRows.Count > 0 ? MarketVeritabani.Veri.Urunler.FirstOrDefault(x=>x.ID==Convert.ToInt32(dgv.SelectedRows[0].Cells["ID"].Value)) : null;
            }
            internal void KritikFiltreDegistir(object s, System.EventArgs e)
            {
                sadeceKritik = !sadeceKritik; btnKritik.Text=sadeceKritik?"📋 Tümünü Gör":"🚨 Azalanlar"; btnKritik.BackColor=sadeceKritik?Form1.RenkAktifTab:Color.FromArgb(190,18,60); Listele();
            }
            internal void UrunHucreCiftTik(object s, System.Windows.Forms.DataGridViewCellEventArgs e)
            {
                var u = SeciliUrun(); if(u!=null){using (var pencere = new MarketUrunForm(u, "")) pencere.ShowDialog();Listele();}
            }
            internal void Ara(object s, System.EventArgs e)
            {
                Listele();
            }
            internal void UrunEkle(object s, System.EventArgs e)
            {
                // The licence check runs before the dialog opens. The licence badge is refreshed
                // afterwards because the product count may have changed.
                if(form.UrunEklemeLisansKontrol()){new MarketUrunForm(null, "").ShowDialog();form.LisansRozetGuncelle();Listele();}
            }
            internal void UrunDuzenle(object s, System.EventArgs e)
            {
                var u = SeciliUrun(); if(u!=null){using (var pencere = new MarketUrunForm(u, "")) pencere.ShowDialog();Listele();}
            }
            internal void KategoriYonetimi(object s, System.EventArgs e)
            {
                using (var pencere = new KategoriYonetimForm()) pencere.ShowDialog(); Listele();
            }
            internal void TopluZam(object s, System.EventArgs e)
            {
                using (var pencere = new MarketZamForm(SeciliUrun())) pencere.ShowDialog();Listele();
            }
            internal void DisaridanAktar(object s, System.EventArgs e)
            {
                if(form.UrunEklemeLisansKontrol()){new DisaridanUrunAktarForm().ShowDialog();form.LisansRozetGuncelle();Listele();}
            }
            internal void UrunSil(object s, System.EventArgs e)
            {
                // The log entry is written before Remove, while the barcode and name are still at
                // hand. After that the data is saved, and the licence badge and the list are
                // refreshed.
                var u=SeciliUrun(); if(u!=null&&MessageBox.Show($"{u.UrunAdi} silinsin mi?","Onay",MessageBoxButtons.YesNo)==DialogResult.Yes){ MarketVeritabani.LogEkle("Stoktan Ürün Silindi", $"[{u.Barkod}] {u.UrunAdi} stok kartı silindi.", "Kritik"); MarketVeritabani.Veri.Urunler.Remove(u);MarketVeritabani.Kaydet();form.LisansRozetGuncelle();Listele();}
            }
        }
    }
}
