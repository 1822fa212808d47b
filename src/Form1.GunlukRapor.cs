/*
 * Builds the sales report for the chosen date and time window from the in-memory data in
 * MarketVeritabani.Veri and shows it in the summary cards, two grids and three labels. Receipts
 * are totalled by payment type. Current-account collections are split into collection types by
 * keywords in their transaction type. Supplier movements are merged into an expense list unless a
 * matching movement already exists. The totals are kept in form fields such as sonCiro and
 * sonNetKasa, and every grid and card panel is cleared first, so calling the method again redraws
 * the report instead of adding to it.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        private Font raporSatirKalinFont;

        /// <summary>
        /// Filters every source by the same inclusive range, dt1 &lt;= Tarih &lt;= dt2, so a record
        /// stamped exactly at either bound is included.
        /// </summary>
        public void RaporlariGetir()
        {
            DateTime dt1 = dtpBas.Value.Date;
            // If the start time text does not parse, the start stays at midnight of the chosen
            // day; "08:30" gives that day at 08:30.
            if (TimeSpan.TryParse(cmbBasSaat.Text, out TimeSpan bs)) dt1 = dt1.Add(bs);
            DateTime dt2 = dtpBit.Value.Date;
            // The end minute is covered to its last second ("18:59" gives 18:59:59). If the end
            // time text does not parse, the end falls back to 23:59:59, so the whole end day is
            // covered.
            if (TimeSpan.TryParse(cmbBitSaat.Text, out TimeSpan bt)) dt2 = dt2.Add(bt).AddSeconds(59);
            else dt2 = dt2.AddHours(23).AddMinutes(59).AddSeconds(59);

            // Materialised once, so the sums below and the product breakdown all read the same
            // snapshot.
            var satislar = MarketVeritabani.Veri.SatisFisleri.Where(x => x.Tarih >= dt1 && x.Tarih <= dt2).ToList();
            sonFisSayisi = satislar.Count;
            sonNakitSatis = satislar.Sum(x => x.NakitTutar);
            sonKartSatis = satislar.Sum(x => x.KartTutar);
            sonVeresiyeSatis = satislar.Sum(x => x.VeresiyeTutar);
            sonCiro = sonNakitSatis + sonKartSatis + sonVeresiyeSatis;

            // Only collections, payments and transfers count; credit sales, expenses and
            // corrections are not money received.
            var tahsilatCariHareketleri = MarketVeritabani.Veri.CariHareketler.Where(x => x.Tarih >= dt1 && x.Tarih <= dt2 && ((x.IslemTuru ?? "").Contains("Tahsilat") || (x.IslemTuru ?? "").Contains("Ödeme") || (x.IslemTuru ?? "").Contains("Havale")) && !(x.IslemTuru ?? "").Contains("Düzeltme")).ToList();
            // Absolute values are used, so a movement counts toward collections the same way
            // whether it is stored as positive or negative.
            sonTahsilat = tahsilatCariHareketleri.Sum(x => Math.Abs(x.Tutar));
            // Keyword checks treat a null type as empty and ignore case; a type containing several
            // keywords is counted in each matching bucket.
            nakitTahsilat = tahsilatCariHareketleri
                .Where(x => (x.IslemTuru ?? "").Contains("NAKİT", StringComparison.OrdinalIgnoreCase))
                .Sum(x => Math.Abs(x.Tutar));
            kartTahsilat = tahsilatCariHareketleri
                .Where(x => (x.IslemTuru ?? "").Contains("KART", StringComparison.OrdinalIgnoreCase) ||
                            (x.IslemTuru ?? "").Contains("POS", StringComparison.OrdinalIgnoreCase))
                .Sum(x => Math.Abs(x.Tutar));
            havaleTahsilat = tahsilatCariHareketleri
                .Where(x => (x.IslemTuru ?? "").Contains("HAVALE", StringComparison.OrdinalIgnoreCase) ||
                            (x.IslemTuru ?? "").Contains("EFT", StringComparison.OrdinalIgnoreCase))
                .Sum(x => Math.Abs(x.Tutar));
            // Any amount not matched by a keyword is added to cash; with a total of 1000, cash
            // 300, card 200 and transfer 100, the remaining 400 raises cash to 700. A negative
            // remainder, caused by double-counted types, leaves cash unchanged.
            decimal diger = sonTahsilat - (nakitTahsilat + kartTahsilat + havaleTahsilat);
            if (diger > 0) nakitTahsilat += diger;

            // A separate list holding only the till expense movements of the period; supplier
            // movements are appended to this list, not to the collections list.
            var giderHarici = MarketVeritabani.Veri.CariHareketler.Where(x => x.Tarih >= dt1 && x.Tarih <= dt2 && x.IslemTuru == "Kasa Gider Çıkışı").ToList();
            // Supplier movements whose description contains "[IADE-MAL]" are not treated as
            // expenses.
            foreach (var tOdeme in MarketVeritabani.Veri.ToptanciHareketleri.Where(x => x.Tarih >= dt1 && x.Tarih <= dt2 && !x.Aciklama.Contains("[IADE-MAL]")).ToList())
            {
                string firmaAdi = ToptanciAdiBul(tOdeme);
                // A match needs the same day, amounts within 0.05 and times no more than 3 minutes
                // apart; 10:00 for 500.00 matches 10:02 for -500.03. Entries appended in earlier
                // iterations are also searched, so a second identical supplier movement matches
                // the first one's added entry and is not added again.
                var uygunGider = giderHarici.FirstOrDefault(x => x.Tarih.Date == tOdeme.Tarih.Date && Math.Abs(Math.Abs(x.Tutar) - tOdeme.Tutar) < 0.05m && Math.Abs((x.Tarih - tOdeme.Tarih).TotalMinutes) <= 3);
                if (uygunGider == null)
                {
                    // The new expense entry is stamped with the logged-in user as cashier, not
                    // with whoever recorded the supplier movement.
                    giderHarici.Add(new CariHareket { Tarih = tOdeme.Tarih, MusteriAdi = "Tedarikçi: " + firmaAdi, IslemTuru = "GİDER / MAL ALIMI", Aciklama = string.IsNullOrWhiteSpace(tOdeme.Aciklama) ? firmaAdi + " çıkışı" : tOdeme.Aciklama + " | " + firmaAdi + ")", Tutar = Math.Abs(tOdeme.Tutar), KasiyerAdi = Form1.AktifKullanici.AdSoyad });
                }
                else if (string.IsNullOrWhiteSpace(uygunGider.MusteriAdi) || uygunGider.MusteriAdi == "Cari yok" || uygunGider.MusteriAdi == "Tedarikçi / Gider")
                {
                    // Only empty or placeholder names are replaced, so an existing real customer
                    // name on the matched movement is kept.
                    uygunGider.MusteriAdi = "Tedarikçi: " + firmaAdi;
                }
            }
            sonGider = giderHarici.Sum(x => Math.Abs(x.Tutar));
            // Net cash is cash sales plus cash collections (including the unclassified remainder)
            // minus all expenses; for example, 2000 + 700 - 500 gives 2200.
            sonNetKasa = sonNakitSatis + nakitTahsilat - sonGider;
            sonNetKar = satislar.Sum(x => x.NetKar) - sonGider;

            // Cards are placed in columns 0 to 4 of row 0 after clearing, so the panel always
            // shows exactly five cards.
            foreach (Control eskiKart in tlpKartlar.Controls.Cast<Control>().ToArray()) eskiKart.Dispose();
            tlpKartlar.Controls.Clear();
            tlpKartlar.Controls.Add(OzetKart("NET KASA TUTARI", $"{sonNetKasa:N2}₺", $"Nakit Satış: {sonNakitSatis:N2}₺\nGelen Nakit: {nakitTahsilat:N2}", Form1.RenkYesil), 0, 0);
            tlpKartlar.Controls.Add(OzetKart("KART / POS TUTARI", $"{sonKartSatis:N2}₺", $"Gelen Kart: {kartTahsilat:N2}", Form1.RenkAktifTab), 1, 0);
            tlpKartlar.Controls.Add(OzetKart("VERESİYE TUTARI", $"{sonVeresiyeSatis:N2}₺", "Vadeli Satış", Form1.RenkTuruncu), 2, 0);
            tlpKartlar.Controls.Add(OzetKart("GİDER DÜŞÜLMÜŞ BAKİYE", $"{sonGider:N2}₺", "Gider / Ödeme", Form1.RenkKirmizi), 3, 0);
            tlpKartlar.Controls.Add(OzetKart("DÖNEM NET KAR BAKİYESİ", $"{sonNetKar:N2}₺", $"Brüt Kâr: {(satislar.Sum(x => x.NetKar)):N2}₺", Form1.RenkTeal), 4, 0);

            dgv.Rows.Clear();
            dgvUrunToplam.Rows.Clear();
            // Produces one row per receipt line, and the receipt-level cash, card and credit
            // amounts are copied onto every line of that receipt. Two or more positive amounts
            // make the line "Parçalı"; otherwise credit, then card, takes priority, and a receipt
            // with no positive amount is labelled cash. NetMiktar subtracts returned quantity,
            // while Kar uses the full Adet.
            var urunSatislari = satislar.SelectMany(f => f.Kalemler.Select(k => new
            {
                Tarih = f.Tarih,
                UrunAdi = k.UrunAdi,
                Birim = k.Birim,
                OdemeTuru = ((f.NakitTutar > 0 && f.KartTutar > 0) || (f.NakitTutar > 0 && f.VeresiyeTutar > 0) || (f.KartTutar > 0 && f.VeresiyeTutar > 0)) ? "Parçalı" : (f.VeresiyeTutar > 0 ? "Veresiye" : (f.KartTutar > 0 ? "Kart" : "Nakit")),
                NakitTutar = f.NakitTutar,
                KartTutar = f.KartTutar,
                VeresiyeTutar = f.VeresiyeTutar,
                Musteri = f.MusteriAdi,
                Toplam = k.SatirToplami,
                NetMiktar = k.Adet - k.IadeEdilenMiktar,
                Kar = (k.SatisFiyati - k.AlisFiyati) * k.Adet,
                Kasiyer = f.KasiyerAdi
            })).ToList();

            // Groups by name and unit together, so the same product sold in two units produces two
            // rows; groups are ordered by net quantity, largest first.
            var urunGruplari = urunSatislari.GroupBy(x => new { x.UrunAdi, x.Birim })
                .Select(g => new
                {
                    g.Key.UrunAdi,
                    g.Key.Birim,
                    ToplamMiktar = g.Sum(x => x.NetMiktar),
                    ToplamTutar = g.Sum(x => x.Toplam),
                    ToplamKar = g.Sum(x => x.Kar),
                    SatisSayisi = g.Count(),
                    SonSaat = g.Max(x => x.Tarih)
                }).OrderByDescending(x => x.ToplamMiktar).ToList();

            foreach (var ug in urunGruplari)
            {
                int r = dgvUrunToplam.Rows.Add(
                    ug.UrunAdi,
                    $"{ug.ToplamMiktar:N3} {ug.Birim}",
                    $"{ug.ToplamTutar:N2}₺"
                );
                // Cells are addressed by the column names returned by FormYardimcisi, so those
                // names must match the grid's columns.
                dgvUrunToplam.Rows[r].Cells[FormYardimcisi.UrunAdi()].Style.ForeColor = Color.FromArgb(37, 99, 235);
                dgvUrunToplam.Rows[r].Cells[FormYardimcisi.UrunAdi()].Style.Font = new Font(FormYardimcisi.UiFontName(), 9.5f, FontStyle.Bold);
                dgvUrunToplam.Rows[r].Cells[FormYardimcisi.ToplamTutar()].Style.ForeColor = Form1.RenkYesil;
                dgvUrunToplam.Rows[r].Cells[FormYardimcisi.ToplamTutar()].Style.Font = new Font(FormYardimcisi.UiFontName(), 9.0f, FontStyle.Bold);
            }

            // Every unit other than KG is summed as a piece count, and KG quantities are summed
            // separately for the labels.
            decimal m1Toplam = urunSatislari.Where(x => !x.Birim.Equals("KG", StringComparison.OrdinalIgnoreCase)).Sum(x => x.NetMiktar);
            decimal kgToplam = urunSatislari.Where(x => x.Birim.Equals("KG", StringComparison.OrdinalIgnoreCase)).Sum(x => x.NetMiktar);

            // Sort choice 6 switches the main grid to one summary row per product group, stamped
            // with the time of its last sale.
            if (cmbSiralama.SelectedIndex == 6)
            {
                foreach (var ug in urunGruplari)
                {
                    int r3 = dgv.Rows.Add(
                        ug.SonSaat.ToString(FormYardimcisi.TarihAraligiFormati()),
                        "Ürün Özeti",
                        $"{ug.SatisSayisi}x",
                        ug.UrunAdi,
                        $"{ug.ToplamMiktar:N3} {ug.Birim}",
                        $"{ug.ToplamTutar:N2}₺",
                        $"{ug.ToplamKar:N2}₺",
                        FormYardimcisi.TumuOzeti()
                    );
                    dgv.Rows[r3].Cells[FormYardimcisi.FisTuru()].Style.ForeColor = Form1.RenkMor;
                    dgv.Rows[r3].Cells[FormYardimcisi.TamamyaditaMiktar()].Style.ForeColor = Color.FromArgb(37, 99, 235);
                    dgv.Rows[r3].Cells[FormYardimcisi.TamamyaditaMiktar()].Style.Font = new Font(FormYardimcisi.UiFontName(), 9.5f, FontStyle.Bold);
                    dgv.Rows[r3].Cells[FormYardimcisi.NetSatis()].Style.ForeColor = Form1.RenkYesil;
                }
            }
            else
            {
                // Typed as dynamic so each branch's ordered anonymous list fits one variable;
                // member access on the items below is resolved at run time.
                IOrderedEnumerable<dynamic> siraliListe;
                // Choices 1 to 5 map to the sorts shown; any other index, including 0 or no
                // selection, lists the newest sales first.
                switch (cmbSiralama.SelectedIndex)
                {
                    case 1: siraliListe = urunSatislari.OrderBy(x => x.Tarih); break;
                    case 2: siraliListe = urunSatislari.OrderBy(x => x.UrunAdi); break;
                    case 3: siraliListe = urunSatislari.OrderByDescending(x => x.UrunAdi); break;
                    case 4: siraliListe = urunSatislari.OrderByDescending(x => x.NetMiktar); break;
                    case 5: siraliListe = urunSatislari.OrderByDescending(x => x.Toplam); break;
                    default: siraliListe = urunSatislari.OrderByDescending(x => x.Tarih); break;
                }

                foreach (var u in siraliListe)
                {
                    // A line counts as split if its label says so or if more than one of the
                    // receipt's amounts is positive.
                    bool parcaliOdeme = u.OdemeTuru.Contains("Parçalı", StringComparison.OrdinalIgnoreCase) ||
                        ((u.NakitTutar > 0 ? 1 : 0) + (u.KartTutar > 0 ? 1 : 0) + (u.VeresiyeTutar > 0 ? 1 : 0) > 1);
                    // Split lines show the line total followed by only the non-zero receipt-level
                    // amounts; a 40 line on a receipt paid 60 cash and 40 card shows the 40 total,
                    // then "Nakit: 60" and "Kart: 40" in brackets, using current-culture
                    // formatting.
                    string odemeDetayi = parcaliOdeme
                        ? $"{u.Toplam:N2}₺(" + string.Join(", ", new System.Collections.Generic.List<string>
                            {
                                u.NakitTutar != 0 ? $"Nakit: {u.NakitTutar:N2}" : "",
                                u.KartTutar != 0 ? $"Kart: {u.KartTutar:N2}" : "",
                                u.VeresiyeTutar != 0 ? $"Veresiye: {u.VeresiyeTutar:N2}" : ""
                            }.Where(s => s.Length > 0)) + ")"
                        : $"{u.Toplam:N2}₺";
                    int r2 = dgv.Rows.Add(
                        u.Tarih.ToString(FormYardimcisi.TarihAraligiFormati()),
                        parcaliOdeme ? FormYardimcisi.ParciOdeme() : FormYardimcisi.TamOdeme(),
                        u.Musteri,
                        $"{u.NetMiktar:N3}x {u.UrunAdi}",
                        $"{u.NetMiktar:N3} {u.Birim}",
                        odemeDetayi,
                        $"{u.Kar:N2}₺",
                        u.Kasiyer
                    );
                    dgv.Rows[r2].Cells[FormYardimcisi.FisTuru()].Style.ForeColor = parcaliOdeme ? Form1.RenkMor : Color.FromArgb(13, 148, 136);
                    dgv.Rows[r2].Cells[FormYardimcisi.TamamyaditaMiktar()].Style.ForeColor = Color.FromArgb(37, 99, 235);
                    dgv.Rows[r2].Cells[FormYardimcisi.TamamyaditaMiktar()].Style.Font = raporSatirKalinFont ?? (raporSatirKalinFont = new Font(FormYardimcisi.UiFontName(), 9.0f, FontStyle.Bold));
                    dgv.Rows[r2].Cells[FormYardimcisi.NetSatis()].Style.ForeColor = Form1.RenkYesil;
                }
            }

            // Collection rows are always appended after the sales rows, so the chosen sort order
            // applies only to the sales part of the grid.
            foreach (var t in tahsilatCariHareketleri)
            {
                // An empty transaction type falls back to the helper's default collection label.
                string tip2 = string.IsNullOrWhiteSpace(t.IslemTuru) ? FormYardimcisi.Tahsilat() : t.IslemTuru;
                int r = dgv.Rows.Add(
                    t.Tarih.ToString(FormYardimcisi.TarihAraligiFormati()),
                    "Tahsilat (" + tip2,
                    t.MusteriAdi,
                    t.Aciklama,
                    "---",
                    $"{Math.Abs(t.Tutar):N2}₺",
                    FormYardimcisi.Borc_Tahsilat(),
                    t.KasiyerAdi
                );
                dgv.Rows[r].Cells[FormYardimcisi.FisTuru()].Style.ForeColor = Color.FromArgb(37, 99, 235);
                dgv.Rows[r].Cells[FormYardimcisi.KarTutar()].Style.ForeColor = Form1.RenkYesil;
            }
            // Expense rows show amounts with a leading minus, and an empty or "Cari yok" name is
            // replaced by the helper's supplier/expense label.
            foreach (var t in giderHarici)
            {
                int r = dgv.Rows.Add(
                    t.Tarih.ToString(FormYardimcisi.TarihAraligiFormati()),
                    "ÖDEME",
                    string.IsNullOrWhiteSpace(t.MusteriAdi) || t.MusteriAdi == "Cari yok" ? FormYardimcisi.TedarikciGider() : t.MusteriAdi,
                    t.Aciklama,
                    "---",
                    $"-{Math.Abs(t.Tutar):N2}₺",
                    FormYardimcisi.AlisFaturasiOdeme(),
                    t.KasiyerAdi
                );
                dgv.Rows[r].Cells[FormYardimcisi.FisTuru()].Style.ForeColor = Form1.RenkKirmizi;
                dgv.Rows[r].Cells[FormYardimcisi.KarTutar()].Style.ForeColor = Form1.RenkKirmizi;
            }

            // The card total combines card sales with card and POS collections.
            decimal toplamKartGelen = sonKartSatis + kartTahsilat;
            // The overall total is turnover plus every collection, regardless of type.
            decimal toplamSirkette = sonCiro + sonTahsilat;
            // The KG part is shown only when some KG quantity was sold; otherwise the helper's
            // piece-only text is used.
            string birimBilgi = kgToplam > 0 ? $"+ {kgToplam:N3} KG" : FormYardimcisi.SadeceAdetSatisi();
            lblSagBaslik.Text = $"TABLO ÖZETİ:  • Fiş: {sonFisSayisi} adet  • Ürün: {m1Toplam:N3} {birimBilgi})";
            lblTabloOzetBilgi.Text = $"• ÖZET: {sonFisSayisi} Fiş, {m1Toplam:N3} {birimBilgi} ÜRÜN  |  Cari Tahsilat: {tahsilatCariHareketleri.Count} işlem ";
            lblTabloNetToplam.Text = $"   🔴 SADECE KASA NAKİT (Fiş Nakit + Kasa Tahsilat):   {sonNetKasa:N2}₺       |       🔵 KART/POS TAKSİTLERİ (Fiş Kart + Gelen Tahsilat):   {toplamKartGelen:N2}₺       |       🟠 DİĞER ÖDEMELER (Veresiye/Açık Hesap):   {sonVeresiyeSatis:N2}₺       |       ⭐ GÜNLÜK TOPLAM:   {toplamSirkette:N2}₺   ";
        }
    }
}
