/*
 * Fills the sales report grid with receipts from the in-memory receipt list that fall between two
 * date pickers, and refreshes that grid after every button press, date change or edit. The grid
 * and pickers are found by their position inside the panel's first child, so every handler depends
 * on that control order. Edit, print and cancel all read the ID cell of the first selected row and
 * look the receipt up again in the stored list. Cancelling changes stock and customer balance and
 * writes a log entry, then removes the receipt, saves and refills the grid. The last method
 * rebuilds the columns of a grid the caller passes in.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Data;
using System.IO.Ports;
using System.Runtime;
using System.Drawing.Printing;
using Microsoft.VisualBasic;
using System.Net.NetworkInformation;
using System.Security.Cryptography;

namespace RalroRa
{
    public partial class Form1 : Form
    {        // ==========================================================
        // 7.3 SATIŞ RAPORLARI EKRANI
        // ==========================================================
        private void SatisRaporlariGetir()
        {
            // Child 0 is the grid and children 1 and 3 are the start and end pickers; reordering
            // the panel's children breaks every handler that uses these indexes.
            DataGridView dgv = (DataGridView)((Panel)satisRaporlariPaneli.Controls[0]).Controls[0];
            DateTimePicker dtpBas = (DateTimePicker)((Panel)satisRaporlariPaneli.Controls[0]).Controls[1];
            DateTimePicker dtpBit = (DateTimePicker)((Panel)satisRaporlariPaneli.Controls[0]).Controls[3];

            // Each call rebuilds all rows from scratch, so rows from a previous range never
            // linger.
            dgv.Rows.Clear();

            DateTime d1 = dtpBas.Value.Date;
            // The end bound is the last whole second of the end day, so the range covers that day;
            // an end date of the 10th gives up to 23:59:59 on the 10th.
            DateTime d2 = dtpBit.Value.Date.AddDays(1).AddSeconds(-1);

            // Sorted by descending ID and capped at 200, so a wide range shows only the newest 200
            // receipts; a start date after the end date leaves the grid empty.
            var fisler = MarketVeritabani.Veri.SatisFisleri
                .Where(x => x.Tarih >= d1 && x.Tarih <= d2)
                .OrderByDescending(x => x.ID)
                .Take(200);

            foreach (var f in fisler)
            {
                // Each line becomes "quantity x name", joined by Dil.Virgul; a receipt with no
                // lines gets an empty summary.
                string urunOzeti = string.Join(Dil.Virgul, f.Kalemler.Select(k => $"{k.Miktar.ToString(Dil.SayiFormat)}x {k.UrunAdi}"));

                // Values must follow the grid's column order; the returned row index is used below
                // to style that row.
                int satIdx = dgv.Rows.Add(
                    f.ID,
                    f.FisNo,
                    f.Tarih.ToString(Dil.TarihOzel),
                    f.KasiyerAdi,
                    f.OdemeTuru,
                    f.MusteriAdi,
                    urunOzeti,
                    $"{f.ToplamTutar.ToString(Dil.ParaFormat)}{Dil.ParaBirimi}"
                );
                // A receipt with IadeMi set is red first, then a payment type containing
                // Dil.Veresiye is orange, and anything else is green.
                dgv.Rows[satIdx].Cells[Dil.Durum].Style.ForeColor = f.IadeMi ? RenkKirmizi : (f.OdemeTuru.Contains(Dil.Veresiye) ? RenkTuruncu : RenkYesil);
            }
        }

        private void SatisRaporlari_ListeleTiklandi(object s, EventArgs e)
        {
            SatisRaporlariGetir();
        }

        private void SatisRaporlari_TarihDegisti(object s, EventArgs e)
        {
            SatisRaporlariGetir();
        }

        private void SatisRaporlari_BugunTiklandi(object s, EventArgs e)
        {
            DateTimePicker dtpBas = (DateTimePicker)((Panel)satisRaporlariPaneli.Controls[0]).Controls[1];
            DateTimePicker dtpBit = (DateTimePicker)((Panel)satisRaporlariPaneli.Controls[0]).Controls[3];
            // Only the date part matters, because the fill method truncates both picker values, so
            // this gives a single-day range.
            dtpBas.Value = DateTime.Today;
            dtpBit.Value = DateTime.Today;
            SatisRaporlariGetir();
        }

        private void SatisRaporlari_DunTiklandi(object s, EventArgs e)
        {
            DateTimePicker dtpBas = (DateTimePicker)((Panel)satisRaporlariPaneli.Controls[0]).Controls[1];
            DateTimePicker dtpBit = (DateTimePicker)((Panel)satisRaporlariPaneli.Controls[0]).Controls[3];
            dtpBas.Value = DateTime.Today.AddDays(-1);
            dtpBit.Value = DateTime.Today.AddDays(-1);
            SatisRaporlariGetir();
        }

        private void SatisRaporlari_TumuTiklandi(object s, EventArgs e)
        {
            DateTimePicker dtpBas = (DateTimePicker)((Panel)satisRaporlariPaneli.Controls[0]).Controls[1];
            DateTimePicker dtpBit = (DateTimePicker)((Panel)satisRaporlariPaneli.Controls[0]).Controls[3];
            // "All" means the last five years, still subject to the 200-row cap.
            dtpBas.Value = DateTime.Today.AddYears(-5);
            dtpBit.Value = DateTime.Today;
            SatisRaporlariGetir();
        }

        private void SatisRaporlari_DuzenleTiklandi(object s, EventArgs e)
        {
            DataGridView dgv = (DataGridView)((Panel)satisRaporlariPaneli.Controls[0]).Controls[0];
            // With no selection the button does nothing.
            if (dgv.SelectedRows.Count == 0) return;

            int id = Convert.ToInt32(dgv.SelectedRows[0].Cells[Dil.ID].Value);
            var fis = MarketVeritabani.Veri.SatisFisleri.FirstOrDefault(x => x.ID == id);
            if (fis == null) return;

            // The dialog receives the stored receipt object, and the grid is reloaded only when it
            // returns OK.
            using (FisOdemeTuruDegistirForm frm = new FisOdemeTuruDegistirForm(fis))
            {
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    SatisRaporlariGetir();
                }
            }
        }

        private void dgvSatisRaporlari_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // The edit handler never reads its arguments, so passing null for both is enough here.
            SatisRaporlari_DuzenleTiklandi(null, null);
        }

        private void SatisRaporlari_YazdirTiklandi(object s, EventArgs e)
        {
            DataGridView dgv = (DataGridView)((Panel)satisRaporlariPaneli.Controls[0]).Controls[0];
            if (dgv.SelectedRows.Count > 0)
            {
                // Same lookup by the selected ID cell; if no receipt matches, nothing is printed.
                var fis = MarketVeritabani.Veri.SatisFisleri.FirstOrDefault(x => x.ID == Convert.ToInt32(dgv.SelectedRows[0].Cells[Dil.ID].Value));
                if (fis != null) HtmlTermalFisYazdir(fis);
            }
        }

        private void SatisRaporlari_IadeTiklandi(object s, EventArgs e)
        {
            // The permission check runs before any selection is read.
            if (!AktifKullanici.YetkiIadeAlma) { YetkiUyarisi(Dil.IadeAlmaYetki); return; }
            DataGridView dgv = (DataGridView)((Panel)satisRaporlariPaneli.Controls[0]).Controls[0];
            if (dgv.SelectedRows.Count == 0) return;

            int id = Convert.ToInt32(dgv.SelectedRows[0].Cells[Dil.ID].Value);
            var fis = MarketVeritabani.Veri.SatisFisleri.FirstOrDefault(x => x.ID == id);
            if (fis == null) return;

            if (MessageBox.Show($"{fis.FisNo}{Dil.IadeOnaySoru}", Dil.Onay, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {

                // KURALLI STOK GERİ ALMA İŞLEMİ
                foreach (var k in fis.Kalemler)
                {
                    var u = MarketVeritabani.Veri.Urunler.FirstOrDefault(x => x.ID == k.UrunID);
                    if (u != null)
                    {
                        // This undoes the receipt's stock effect. Selling 3 units adds 3 back; a
                        // receipt flagged IadeMi takes 3 away. Products no longer in the list are
                        // skipped.
                        if (fis.IadeMi) u.StokMiktari -= k.Miktar;
                        else u.StokMiktari += k.Miktar;
                    }
                }

                // VERESİYE İADESİ
                if (fis.MusteriID > 0 && fis.VeresiyeTutar != 0)
                {
                    var m = MarketVeritabani.Veri.Musteriler.FirstOrDefault(x => x.ID == fis.MusteriID);
                    // The balance drops by the credit amount, so 50 of credit lowers it by 50, and
                    // a negative amount raises it.
                    if (m != null) m.Bakiye -= fis.VeresiyeTutar;
                    // The account movement is recorded with the negated amount even when the
                    // customer record was not found.
                    MarketVeritabani.CariHareketEkle(fis.MusteriID, fis.MusteriAdi, Dil.FisIptal, $"{fis.FisNo}{Dil.IadeVeresiye}", -fis.VeresiyeTutar, AktifKullanici.AdSoyad);
                }

                MarketVeritabani.LogEkle(Dil.SatisIptal, $"{fis.FisNo}{Dil.IadeTutar}{fis.ToplamTutar.ToString(Dil.ParaFormat)}{Dil.IadeLogAciklama}", Dil.Sistem);
                // The receipt is deleted rather than flagged, so it disappears from all later
                // reports; Kaydet then saves the stock, balance, log and removal together.
                MarketVeritabani.Veri.SatisFisleri.Remove(fis);
                MarketVeritabani.Kaydet();
                SatisRaporlariGetir();
            }
        }
        // ==========================================================
        // 7.4 GELİŞMİŞ ÜRÜN TOPLAMLARI RAPORU
        // ==========================================================
        private void dgvUrunToplamBasliklariGuncelle(DataGridView dgv)
        {
            // Clearing first stops repeated calls from adding duplicate columns.
            dgv.Columns.Clear();
            // The first argument is the column name used for later lookups, and the second is the
            // header text.
            dgv.Columns.Add(Dil.Sira, Dil.Sira);
            // Fill weights are relative shares of the width in fill sizing: they total 750, so the
            // product column's 165 takes about 22 percent.
            dgv.Columns[Dil.Sira].FillWeight = 60f;
            dgv.Columns.Add(Dil.FisNo, Dil.FisNo);
            dgv.Columns[Dil.FisNo].FillWeight = 95f;
            dgv.Columns.Add(Dil.Tarih, Dil.Tarih);
            dgv.Columns[Dil.Tarih].FillWeight = 100f;
            dgv.Columns.Add(Dil.Urun, Dil.UrunAdi);
            dgv.Columns[Dil.Urun].FillWeight = 165f;
            dgv.Columns.Add(Dil.Miktar, Dil.SepetMiktar);
            dgv.Columns[Dil.Miktar].FillWeight = 80f;
            dgv.Columns.Add(Dil.Durum, Dil.Islem);
            dgv.Columns[Dil.Durum].FillWeight = 95f;
            dgv.Columns.Add(Dil.Ciro, Dil.SatisFiyati);
            dgv.Columns[Dil.Ciro].FillWeight = 75f;
            dgv.Columns.Add(Dil.Kar, Dil.Kar);
            dgv.Columns[Dil.Kar].FillWeight = 80f;
        }
    }
}
