// Derlemeye girmez: çağrılmayan RaporlariTazele ve yardımcısı; olmayan alanları (dgvZRaporu, dtpBaslangic, lblRaporGiro...) okur, işini ZRaporuSayfasi (Form1.ZRaporuKapsami.cs) yapar
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        private void UIGuncellePrefix(decimal toplamSatis, decimal toplamNakit, decimal toplamTahsilat, decimal toplamGider)
        {
            lblRaporGiro.Text = toplamSatis.ToString("N2") + " ₺";
        }

        /// <summary>
        /// RaporlariTazele rebuilds the day-by-day cash grid for the chosen date range. It filters
        /// sales slips, account movements and wholesaler movements to that range, adds qualifying
        /// wholesaler cash payments to the expense list, and then walks each calendar day while
        /// carrying a running balance forward.
        /// </summary>
        private void RaporlariTazele()
        {
            dgvZRaporu.Rows.Clear();

            DateTime baslangic = dtpBaslangic.Value.Date;
            // The end is set to the last tick of the end date so that records from any time on
            // that day pass the <= test; an end date of 5 March gives 5 March 23:59:59.9999999.
            DateTime bitis = dtpBitis.Value.Date.AddDays(1).AddTicks(-1);

            var fisler = MarketVeritabani.Veri.SatisFisleri
                .Where(x => x.Tarih >= baslangic && x.Tarih <= bitis)
                .ToList();

            // Collections are account movements whose type contains "Tahsilat" or "Ödeme", and
            // these Contains checks are case-sensitive; only the positive amounts among them are
            // summed later.
            var cariHars = MarketVeritabani.Veri.CariHarekets
                .Where(x => x.Tarih >= baslangic && x.Tarih <= bitis && 
                       (x.IslemTuru.Contains("Tahsilat") || x.IslemTuru.Contains("Ödeme")))
                .ToList();

            // The expense list starts with movements of exactly this type, and wholesaler payments
            // are appended to it below.
            var giderHars = MarketVeritabani.Veri.CariHarekets
                .Where(x => x.Tarih >= baslangic && x.Tarih <= bitis && x.IslemTuru == "Kasa Gider Çıkışı")
                .ToList();

            // A wholesaler movement counts as a cash payment only if its type mentions both
            // "Ödeme" and "Kasa", ignoring case, and contains none of the excluded words.
            var alisOdemeleri = MarketVeritabani.Veri.ToptanciHareketleri
                .Where(x => x.Tarih >= baslangic && x.Tarih <= bitis && 
                       x.IslemTuru.Contains("Ödeme", StringComparison.OrdinalIgnoreCase) &&
                       x.IslemTuru.Contains("Kasa", StringComparison.OrdinalIgnoreCase) &&
                       !x.IslemTuru.Contains("Dışarıdan", StringComparison.OrdinalIgnoreCase) &&
                       !x.IslemTuru.Contains("Cepden", StringComparison.OrdinalIgnoreCase) &&
                       !x.IslemTuru.Contains("Cepten", StringComparison.OrdinalIgnoreCase) &&
                       !x.IslemTuru.Contains("Eski", StringComparison.OrdinalIgnoreCase) && 
                       !x.IslemTuru.Contains("Banka", StringComparison.OrdinalIgnoreCase) && 
                       !x.IslemTuru.Contains("Havale", StringComparison.OrdinalIgnoreCase) && 
                       !x.IslemTuru.Contains("EFT", StringComparison.OrdinalIgnoreCase) &&
                       !x.IslemTuru.Contains("Etkilemez", StringComparison.OrdinalIgnoreCase))
                .ToList();

            // Çift sayımı önlemek için Cari (Account) tabanlı mükerrer hareketleri eliyoruz
            foreach (var tOdeme in alisOdemeleri)
            {
                // A wholesaler payment is skipped when some collection or payment movement has the
                // same absolute amount and lies within 5 seconds of it. For example, -200 at
                // 10:00:02 matches 200 at 10:00:05 (3 s apart), so that amount is not counted
                // twice.
                bool zatenCariyeAktarilmis = cariHars.Any(g => Math.Abs(g.Tutar) == Math.Abs(tOdeme.Tutar) && Math.Abs((g.Tarih - tOdeme.Tarih).TotalSeconds) < 5);
                if (!zatenCariyeAktarilmis)
                {
                    // The appended row keeps the wholesaler movement's date, type and signed
                    // amount, and its description gets a prefix.
                    giderHars.Add(new CariHareket {
                        Tarih = tOdeme.Tarih,
                        IslemTuru = tOdeme.IslemTuru,
                        Aciklama = "Toptancı Ödemesi: " + STRService(tOdeme.Aciklama),
                        Tutar = tOdeme.Tutar
                    });
                }
            }

            decimal toplamSatis = 0m;
            foreach(var f in fisler) toplamSatis += f.ToplamTutar;
            
            decimal toplamNakit = 0m;
            // The cash total sums the money received on each slip, which is kept apart from the
            // slip totals.
            foreach(var f in fisler) toplamNakit += f.AlinanPara;
            
            decimal toplamTahsilat = 0m;
            foreach(var f in cariHars)
            {
                if(f.Tutar > 0) toplamTahsilat += f.Tutar;
            }
            
            // Expenses are summed by absolute value, so a payment stored as negative still adds to
            // the total; the daily grouping below does the same.
            decimal toplamGider = giderHars.Sum(x => Math.Abs(x.Tutar));

            // The per-day dictionaries are keyed by date without the time so the loop can look up
            // each day directly; a day with no records falls back to 0.
            var gunlukSatislar = fisler.GroupBy(f => f.Tarih.Date).ToDictionary(g => g.Key, g => g.Sum(f => f.ToplamTutar));
            var gunlukTahsilatlar = cariHars.Where(h => h.Tutar > 0).GroupBy(h => h.Tarih.Date).ToDictionary(g => g.Key, g => g.Sum(h => h.Tutar));
            var gunlukGiderler = giderHars.GroupBy(h => h.Tarih.Date).ToDictionary(g => g.Key, g => g.Sum(h => Math.Abs(h.Tutar)));

            // The running balance starts from the stored opening cash balance on every refresh,
            // whatever the start date is.
            decimal birikenDevir = MarketVeritabani.Veri.KasaBaslangicBakiyesi;

            DateTime tDongu = baslangic.Date;
            // The loop visits every day from start to end inclusive, so days without any records
            // still get a row.
            while (tDongu <= bitis.Date)
            {
                decimal gunSatis = gunlukSatislar.ContainsKey(tDongu.Date) ? gunlukSatislar[tDongu.Date] : 0m;
                decimal gunTahsilat = gunlukTahsilatlar.ContainsKey(tDongu.Date) ? gunlukTahsilatlar[tDongu.Date] : 0m;
                decimal gunGider = gunlukGiderler.ContainsKey(tDongu.Date) ? gunlukGiderler[tDongu.Date] : 0m;

                decimal gunKasaGiris = gunSatis + gunTahsilat;
                // For example, a carry of 1000 with sales of 500, collections of 100 and expenses
                // of 250 gives an entry of 600 and a balance of 1350, which becomes the next day's
                // carry.
                decimal gunKasaBakiye = birikenDevir + gunKasaGiris - gunGider;

                // The column order is date, sales, collections, expenses, cash in, carry and
                // balance; F2 gives two decimals with no thousands separator.
                dgvZRaporu.Rows.Add(tDongu.ToShortDateString(), 
                                    gunSatis.ToString("F2") + " ₺", 
                                    gunTahsilat.ToString("F2") + " ₺",
                                    gunGider.ToString("F2") + " ₺",
                                    gunKasaGiris.ToString("F2") + " ₺",
                                    birikenDevir.ToString("F2") + " ₺",
                                    gunKasaBakiye.ToString("F2") + " ₺");

                birikenDevir = gunKasaBakiye;
                tDongu = tDongu.AddDays(1);
            }

            UIGuncellePrefix(toplamSatis, toplamNakit, toplamTahsilat, toplamGider);
            InitializeDaySummaryBanner();
        }
    }
}
