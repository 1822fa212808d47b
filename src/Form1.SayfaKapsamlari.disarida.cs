// Form1.VeresiyeKapsami.cs'ten taşındı: sayfaların kullanılmayan kapanış ikizleri (xf, EtiketSayfasi, ToptanciSayfasi, xo); derlemeye girmez.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        private sealed partial class xo
        {
            /// <summary>
            /// The grid, the two date pickers, the form reference and both predicates are public
            /// fields set by whoever builds the instance; the constructor leaves them all null.
            /// </summary>
            public DataGridView dgv;
            public DateTimePicker dtpBas;
            public DateTimePicker dtpBit;
            public Form1 form;
            public Func<SatisFisi, bool> fisFiltresi;
            public Func<SatisFisi, bool> fisFiltresi2;
            public xo()
            {
            }
        }

        /// <summary>
        /// Backs the supplier page: each listing first rebuilds every supplier's stored balance
        /// from its movements, saves, then shows the filtered suppliers.
        /// </summary>
        private sealed class ToptanciSayfasi
        {
            public DataGridView dgv;
            public TextBox txtAra;
            public Label lblToplamBorc;
            public ToptanciSayfasi() { }
            internal void Listele()
            {
                dgv.Rows.Clear();
                foreach (var topItem in MarketVeritabani.Veri.Toptancilar)
                {
                    var thv = MarketVeritabani.Veri.ToptanciHareketleri.Where(x => x.ToptanciID == topItem.ID).ToList();
                    // Suppliers without movements are skipped, so they keep whatever Borcumuz was
                    // already stored.
                    if (thv.Count > 0)
                    {
                        decimal net = 0;
                        // Movement types containing the three listed words subtract and all others
                        // add, so a purchase of 1000 followed by a payment of 400 gives a net of
                        // 600.
                        foreach (var hr in thv) { bool odemeMi = hr.IslemTuru.Contains("Ödeme", StringComparison.OrdinalIgnoreCase) || hr.IslemTuru.Contains("Tahsilat", StringComparison.OrdinalIgnoreCase) || hr.IslemTuru.Contains("Eski Borç Girişi", StringComparison.OrdinalIgnoreCase); net += odemeMi ? -hr.Tutar : hr.Tutar; }
                        topItem.Borcumuz = net;
                    }
                }
                // Saving here persists the recomputed balances, so every listing writes to storage
                // even when nothing else changed.
                MarketVeritabani.Kaydet();
                string aranan = txtAra.Text.Trim().ToLower();
                var filtreli = (from x in MarketVeritabani.Veri.Toptancilar where x.FirmaAdi.ToLower().Contains(aranan) || x.Yetkili.ToLower().Contains(aranan) orderby x.Borcumuz descending select x).ToList();
                // The total covers all suppliers with a positive balance, not just those matching
                // the search.
                decimal tB = (from x in MarketVeritabani.Veri.Toptancilar where x.Borcumuz > 0 select x.Borcumuz).Sum();
                lblToplamBorc.Text = "LOC_BBS6png2jlXHrcdkjxCyxnxA9KmxT0eksEfuaePeuwB+th7ENDH0iZ8p/gTADUQbmzw==" + tB.ToString("n2") + " ₺";
                foreach (var t in filtreli)
                {
                    var hlar = MarketVeritabani.Veri.ToptanciHareketleri.Where(x => x.ToptanciID == t.ID).ToList();
                    // The two columns split movements on "Ödeme" and "Tahsilat" only: for
                    // movements of 1000 and 400 of those types the row shows 1000 and 400, while
                    // its last column shows the stored Borcumuz.
                    decimal toplamBorc = hlar.Where(h => !h.IslemTuru.Contains("Ödeme", StringComparison.OrdinalIgnoreCase) && !h.IslemTuru.Contains("Tahsilat", StringComparison.OrdinalIgnoreCase)).Sum(h => h.Tutar);
                    decimal toplamOdemeler = hlar.Where(h => h.IslemTuru.Contains("Ödeme", StringComparison.OrdinalIgnoreCase) || h.IslemTuru.Contains("Tahsilat", StringComparison.OrdinalIgnoreCase)).Sum(h => h.Tutar);
                    int r = dgv.Rows.Add(t.ID, t.FirmaAdi, t.Yetkili, t.Telefon, t.Notlar, $"{toplamBorc:n2} ₺", $"{toplamOdemeler:n2} ₺", $"{t.Borcumuz:n2} ₺");
                    // The Bakiye cell is always green; only the ToplamBorc cell changes colour,
                    // red when the stored balance is above zero.
                    dgv.Rows[r].Cells["Bakiye"].Style.ForeColor = RenkYesil; dgv.Rows[r].Cells["ToplamBorc"].Style.ForeColor = t.Borcumuz > 0 ? RenkKirmizi : RenkYesil;
                }
            }
            internal Toptanci SeciliToptanci() { if (dgv.SelectedRows.Count <= 0) return null; return MarketVeritabani.Veri.Toptancilar.FirstOrDefault(x => x.ID == Convert.ToInt32(dgv.SelectedRows[0].Cells["ID"].Value)); }
            internal void Ara(object s, EventArgs e) { Listele(); }
            internal void ToptanciEkle(object s, EventArgs e) { new ToptanciKartForm(null).ShowDialog(); Listele(); }
            /// <summary>
            /// This handler and the four below do nothing without a selected supplier; each lists
            /// again after its dialog closes so balances are recomputed.
            /// </summary>
            internal void MalAlimi(object s, EventArgs e) { Toptanci t = SeciliToptanci(); if (t != null) { new ToptanciMalAlimForm(t).ShowDialog(); Listele(); } }
            internal void BorcEkle(object s, EventArgs e) { Toptanci t = SeciliToptanci(); if (t != null) { new ToptanciBorcEkleForm(t).ShowDialog(); Listele(); } }
            internal void Odeme(object s, EventArgs e) { Toptanci t = SeciliToptanci(); if (t != null) { new ToptanciOdemeForm(t).ShowDialog(); Listele(); } }
            internal void DetayAc(object s, EventArgs e) { Toptanci t = SeciliToptanci(); if (t != null) { new ToptanciDetayForm(t).ShowDialog(); Listele(); } }
            internal void ToptanciHucreCiftTik(object s, DataGridViewCellEventArgs e) { Toptanci t = SeciliToptanci(); if (t != null) { new ToptanciDetayForm(t).ShowDialog(); Listele(); } }
        }

        /// <summary>
        /// Backs the shelf-label page: a grid selection sets seciliUrun, every option change
        /// repaints the preview panel, and drawing, preview and bulk printing go through the owning
        /// form.
        /// </summary>
        private sealed class EtiketSayfasi
        {
            public MarketUrun seciliUrun;
            public ComboBox cmbRenk;
            public ComboBox cmbSablon;
            public Form1 form;
            public CheckBox chkBarkodCizgi;
            public CheckBox chkKdvGoster;
            public Panel pnlOnizleme;
            public DataGridView dgv;
            public TextBox txtAra;
            public NumericUpDown nudAdet;
            public Func<MarketUrun, bool> seciliSatirKosulu;
            public EtiketSayfasi() { }
            internal void OnizlemeCiz(object s, PaintEventArgs e)
            {
                if (seciliUrun == null) return;
                // Colour index 1 and 2 each map to their own code; any other index, including -1
                // when nothing is chosen, falls back to white. OnizlemeAc and TopluRafEtiketiBas
                // repeat this mapping, so all three must change together.
                string renkKodu = cmbRenk.SelectedIndex == 1 ? "#c4b5fd" : (cmbRenk.SelectedIndex == 2 ? "#111827" : "#ffffff");
                int secilenSablon = cmbSablon.SelectedIndex;
                // Each template index gets its own fixed geometry; index 0 and 1 are matched
                // exactly, and -1 or anything above 1 takes the third set of values.
                if (secilenSablon == 0)
                    form.ProfesyonelEtiketCiz(e.Graphics, seciliUrun, 100, 36, 240, 115, renkKodu, chkBarkodCizgi.Checked, chkKdvGoster.Checked, secilenSablon);
                else if (secilenSablon == 1)
                    form.ProfesyonelEtiketCiz(e.Graphics, seciliUrun, 80, 22, 280, 155, renkKodu, chkBarkodCizgi.Checked, chkKdvGoster.Checked, secilenSablon);
                else
                    form.ProfesyonelEtiketCiz(e.Graphics, seciliUrun, 30, 15, 380, 168, renkKodu, chkBarkodCizgi.Checked, chkKdvGoster.Checked, secilenSablon);
            }
            internal void OnizlemeYenile() { pnlOnizleme.Invalidate(); }
            /// <summary>
            /// Unlike the product page, this list searches name and barcode only, without category,
            /// and shows at most 100 rows.
            /// </summary>
            internal void UrunleriListele(string f)
            {
                dgv.Rows.Clear();
                foreach (var u in MarketVeritabani.Veri.Urunler.Where(x => x.UrunAdi.ToLower().Contains(f.ToLower()) || x.Barkod.Contains(f)).Take(100))
                {
                    dgv.Rows.Add(u.ID, u.Barkod, u.UrunAdi, $"{u.SatisFiyati:n2} ₺");
                }
            }
            /// <summary>
            /// The predicate is created once and cached in seciliSatirKosulu; it stays correct
            /// because SeciliSatirMi reads the current selected row on every call. If no product
            /// matches, seciliUrun becomes null and the preview draws nothing.
            /// </summary>
            internal void SecimDegisti(object s, EventArgs e) { if (dgv.SelectedRows.Count > 0) { seciliUrun = MarketVeritabani.Veri.Urunler.FirstOrDefault(seciliSatirKosulu ?? (seciliSatirKosulu = SeciliSatirMi)); OnizlemeYenile(); } }
            internal bool SeciliSatirMi(MarketUrun x) { return x.ID == Convert.ToInt32(dgv.SelectedRows[0].Cells["ID"].Value); }
            internal void RenkDegisti(object s, EventArgs e) { OnizlemeYenile(); }
            internal void SablonDegisti(object s, EventArgs e) { OnizlemeYenile(); }
            internal void BarkodCizgiDegisti(object s, EventArgs e) { OnizlemeYenile(); }
            internal void KdvGosterDegisti(object s, EventArgs e) { OnizlemeYenile(); }
            internal void Ara(object s, EventArgs e) { UrunleriListele(txtAra.Text); }
            /// <summary>
            /// The using block disposes the dialog; the preview repaints only when it closes with
            /// OK.
            /// </summary>
            internal void OlcuAyarla(object s, EventArgs e) { using (EtiketOlcuAyarForm olcuForm = new EtiketOlcuAyarForm()) { if (olcuForm.ShowDialog() == DialogResult.OK) { OnizlemeYenile(); } } }
            internal void OnizlemeAc(object s, EventArgs e)
            {
                if (seciliUrun != null)
                {
                    string renkKodu = cmbRenk.SelectedIndex == 1 ? "#c4b5fd" : (cmbRenk.SelectedIndex == 2 ? "#111827" : "#ffffff");
                    // The preview gets a one-item list together with the copy count from nudAdet,
                    // so a value of 5 asks for five labels of the same product.
                    form.GdiEtiketOnizlemeFormAc(new List<MarketUrun> { seciliUrun }, (int)nudAdet.Value, renkKodu, chkBarkodCizgi.Checked, chkKdvGoster.Checked, cmbSablon.SelectedIndex);
                }
            }
            internal void TopluRafEtiketiBas(object s, EventArgs e)
            {
                string btnRenk = cmbRenk.SelectedIndex == 1 ? "#c4b5fd" : (cmbRenk.SelectedIndex == 2 ? "#111827" : "#ffffff");
                // Passes the whole product list, so bulk printing ignores the search box and the
                // grid selection.
                form.HtmlTopluRafEtiketiBas(MarketVeritabani.Veri.Urunler, btnRenk);
            }
        }

        private sealed partial class xf
        {
            /// <summary>
            /// Rebuilds the product grid from the search box text and the critical-stock toggle;
            /// every action below calls it after its dialog closes.
            /// </summary>
            internal void Listele()
            {
                // Rows are cleared first because the loop only adds; without this each refresh
                // would append duplicates.
                dgv.Rows.Clear();

                // Name and category are compared lower-cased, while barcode is a plain substring
                // match; an empty search box matches every product, since Contains on an empty
                // string is true.
                var filtre = MarketVeritabani.Veri.Urunler
                    .Where(x => x.UrunAdi.ToLower().Contains(txtAra.Text.ToLower()) || x.Barkod.Contains(txtAra.Text) || x.Kategori.ToLower().Contains(txtAra.Text.ToLower()))
                    .Take(150);
                // The toggle keeps products whose stock is at or below their own KritikStok, so a
                // product with stock 3 and limit 3 is kept.
                if (sadeceKritik)
                {
                    filtre = filtre.Where(x => x.StokMiktari <= x.KritikStok);
                }

                foreach (var u in filtre)
                {
                    int r = dgv.Rows.Add(u.ID, u.Barkod, u.Kategori, u.UrunAdi, $"{u.AlisFiyati:n2} ₺", $"%{u.AlisKdvOrani}", $"{u.SatisFiyati:n2} ₺", $"%{u.SatisKdvOrani}", $"{u.StokMiktari:0.##} {u.Birim}", $"{u.DepoStok:0.##} {u.Birim}");
                    // Stock turns red under the same at-or-below rule the filter uses, so every
                    // row shown under the filter is red.
                    dgv.Rows[r].Cells["M"].Style.ForeColor = (u.StokMiktari <= u.KritikStok) ? RenkKirmizi : RenkYesil;
                    // Depot stock is tinted only when above zero; zero or negative depot stock
                    // keeps the dark text colour.
                    dgv.Rows[r].Cells["N"].Style.ForeColor = u.DepoStok > 0 ? Color.FromArgb(14, 116, 144) : RenkYaziKoyu;
                }
            }
            /// <summary>
            /// Returns null when nothing is selected, or when no product carries the ID read from
            /// the row, so callers must check before use.
            /// </summary>
            internal MarketUrun SeciliUrun() { if (dgv.SelectedRows.Count <= 0) return null; return MarketVeritabani.Veri.Urunler.FirstOrDefault(x => x.ID == Convert.ToInt32(dgv.SelectedRows[0].Cells["ID"].Value)); }
            /// <summary>
            /// Each click flips the flag, swaps the button text and colour to match the new state,
            /// then lists again so the grid follows the flag.
            /// </summary>
            internal void KritikFiltreDegistir(object s, EventArgs e) { sadeceKritik = !sadeceKritik; btnKritik.Text = sadeceKritik ? "⚠️ KRİTİK STOK FİLTRELİ" : "⚠️ KRİTİK STOK"; btnKritik.BackColor = sadeceKritik ? RenkAktifTab : Color.FromArgb(190, 18, 60); Listele(); }
            internal void UrunHucreCiftTik(object s, DataGridViewCellEventArgs e) { MarketUrun seciliUrun = SeciliUrun(); if (seciliUrun != null) { new MarketUrunForm(seciliUrun, MarketVeritabani.AktifKullanici).ShowDialog(); Listele(); } }
            internal void Ara(object s, EventArgs e) { Listele(); }
            /// <summary>
            /// Suppressing the key stops Enter from reaching the text box; focusing and selecting
            /// all afterwards lets the next search text replace the old one.
            /// </summary>
            internal void AraTusBasildi(object s, KeyEventArgs e) { if (e.KeyCode == Keys.Enter) { e.SuppressKeyPress = true; Listele(); txtAra.Focus(); txtAra.SelectAll(); } }
            /// <summary>
            /// The add dialog opens only when azz.UrunEklemeLisansKontrol returns true; the badge
            /// is refreshed after the dialog, before the grid is listed again.
            /// </summary>
            internal void UrunEkle(object s, EventArgs e) { if (azz.UrunEklemeLisansKontrol()) { new MarketUrunForm(null, MarketVeritabani.AktifKullanici).ShowDialog(); azz.LisansRozetGuncelle(); Listele(); } }
            internal void UrunDuzenle(object s, EventArgs e) { MarketUrun seciliUrun = SeciliUrun(); if (seciliUrun != null) { new MarketUrunForm(seciliUrun, MarketVeritabani.AktifKullanici).ShowDialog(); Listele(); } }
            internal void HizliFiyatGuncelle(object s, EventArgs e) { MarketUrun seciliUrun = SeciliUrun(); if (seciliUrun == null) { MessageBox.Show("Lüten fiyatını güncellemek istediğiniz ürünü satırından tıklayarak ana listeden seçin.", "Ürün Seçilmedi", MessageBoxButtons.OK, MessageBoxIcon.Information); return; } new HizliFiyatGuncelleForm(seciliUrun).ShowDialog(); Listele(); }
            internal void KategoriYonetimi(object s, EventArgs e) { new KategoriYonetimForm().ShowDialog(); Listele(); }
            /// <summary>
            /// SeciliUrun may be null here, and it is passed on as is; the same holds for
            /// DepoTransfer.
            /// </summary>
            internal void TopluZam(object s, EventArgs e) { new MarketZamForm(SeciliUrun()).ShowDialog(); Listele(); }
            internal void DepoTransfer(object s, EventArgs e) { new DepoTransferForm(SeciliUrun()).ShowDialog(); Listele(); }
            internal void StokSayim(object s, EventArgs e) { new StokSayimForm().ShowDialog(); Listele(); }
            internal void DisaridanAktar(object s, EventArgs e) { if (azz.UrunEklemeLisansKontrol()) { new DisaridanUrunAktarForm().ShowDialog(); azz.LisansRozetGuncelle(); Listele(); } }
            internal void UrunSil(object s, EventArgs e)
            {
                MarketUrun seciliUrun = SeciliUrun(); if (seciliUrun != null && MessageBox.Show(seciliUrun.UrunAdi + "\nBu üründen kurum bilgileri sızmamak adına karneindeki dijital\nprogram hareketleri dahil tüm ciro & kar kayıtları tamamen imha edilecektir. Emin misiniz?", "KALICI SİL", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // The log entry is written before removal, while the product object still
                    // supplies its barcode and name.
                    MarketVeritabani.LogEkle("Ürün Silindi", $"Operatör veritabanından '{seciliUrun.Barkod} - {seciliUrun.UrunAdi}' ürünü silindi/imha edildi.", "");
                    // After removal the data is saved at once, then the badge and the grid are
                    // refreshed from the shortened list.
                    MarketVeritabani.Veri.Urunler.Remove(seciliUrun); MarketVeritabani.Kaydet(); azz.LisansRozetGuncelle(); Listele();
                }
            }
        }
    }
}
