/*
 * Builds the Z report for the selected date and hour range. RaporuYenile reads receipts, customer
 * account movements and wholesaler movements from Veri and turns them into sales, collection and
 * expense totals. It stores those figures on the page object, then rebuilds the summary cards,
 * both grids and the bottom labels from them. Each picker, sort and quick-range handler simply
 * reruns RaporuYenile. The print handler reuses the figures from the most recent run, so
 * RaporuYenile must have run before printing.
 */
using System.Data;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using static RalroRa.MarketVeritabani;
using Microsoft.VisualBasic;
using Microsoft.Win32;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        private sealed partial class ZRaporuSayfasi
        {
            /// <summary>
            /// Static, so these two fonts are created once and shared by every styled cell on every
            /// report page instance.
            /// </summary>
            private static readonly Font satirFontu95 = new Font("Segoe UI", 9.5f, FontStyle.Bold), satirFontu9 = new Font("Segoe UI", 9f, FontStyle.Bold);

            /// <summary>
            /// Rebuilds the whole report on every call: clearing and refilling both grids and the
            /// cards is what keeps them from piling up duplicate rows.
            /// </summary>
            internal void RaporuYenile()
            {
                DateTime baslangic = dtpBas.Value.Date;
                // If the start hour text does not parse as a TimeSpan, the start stays at midnight
                // of the chosen date.
                if (TimeSpan.TryParse(cmbBasSaat.Text, out TimeSpan basSaat))
                {
                    baslangic = baslangic.Add(basSaat);
                }

                DateTime bitis = dtpBit.Value.Date;
                // A parsed end hour is added as is, while an unparsable one falls back to 23:59:59
                // so the whole end day is included.
                if (TimeSpan.TryParse(cmbBitSaat.Text, out TimeSpan bitSaat))
                {
                    bitis = bitis.Add(bitSaat);
                }
                else
                {
                    bitis = bitis.AddHours(23).AddMinutes(59).AddSeconds(59);
                }

                // Both bounds are inclusive, and the same inclusive range filter is used for
                // receipts, collections, expenses and wholesaler payments.
                var fisler = Veri.SatisFisleri
                    .Where(x => x.Tarih >= baslangic && x.Tarih <= bitis)
                    .ToList();

                sonFisSayisi = fisler.Count;
                sonNakitSatis = fisler.Sum(x => x.NakitTutar);
                sonKartSatis = fisler.Sum(x => x.KartTutar);
                sonVeresiyeSatis = fisler.Sum(x => x.VeresiyeTutar);
                // Turnover is the three sales channels only; collections are kept separate and
                // only join it later in the general total.
                sonCiro = sonNakitSatis + sonKartSatis + sonVeresiyeSatis;

                // Düzeltme hareketleri (fişin ödeme türü değişince yazılan) tahsilat değildir: fiş kendi ödeme türünde sayılır.
                var tahsilatlar = Veri.CariHareketler
                    .Where(x => x.Tarih >= baslangic && x.Tarih <= bitis
                                && (x.IslemTuru.Contains("Tahsilat") || x.IslemTuru.Contains("Ödeme"))
                                && !x.IslemTuru.Contains("Düzeltme"))
                    .ToList();

                // Amounts are taken as absolute values, so a movement stored with a negative sign
                // still adds to the collected total. The type checks in the filter above use the
                // case-sensitive ordinal Contains overload.
                sonTahsilat = tahsilatlar.Sum(x => Math.Abs(x.Tutar));
                nakitTahsilat = tahsilatlar
                    .Where(x => x.IslemTuru.Contains("Nakit", StringComparison.OrdinalIgnoreCase))
                    .Sum(x => Math.Abs(x.Tutar));
                kartTahsilat = tahsilatlar
                    .Where(x => x.IslemTuru.Contains("Kredi Kartı", StringComparison.OrdinalIgnoreCase)
                                || x.IslemTuru.Contains("POS", StringComparison.OrdinalIgnoreCase))
                    .Sum(x => Math.Abs(x.Tutar));
                havaleTahsilat = tahsilatlar
                    .Where(x => x.IslemTuru.Contains("Havale", StringComparison.OrdinalIgnoreCase)
                                || x.IslemTuru.Contains("EFT", StringComparison.OrdinalIgnoreCase))
                    .Sum(x => Math.Abs(x.Tutar));

                // Türü belirlenemeyen tahsilatlar nakit sayılır.
                decimal siniflanmayan = sonTahsilat - (nakitTahsilat + kartTahsilat + havaleTahsilat);
                // Only a positive remainder is moved to cash. Example: 1000 collected, with 300
                // cash, 200 card and 100 transfer matched, leaves 400 unmatched, so cash becomes
                // 700.
                if (siniflanmayan > 0)
                {
                    nakitTahsilat += siniflanmayan;
                }

                // Expenses require an exact match on the type text, unlike the substring tests
                // used for collections.
                var giderler = Veri.CariHareketler
                    .Where(x => x.Tarih >= baslangic && x.Tarih <= bitis && x.IslemTuru == "Kasa Gider Çıkışı")
                    .ToList();

                // Keeps wholesaler payments whose type mentions both a payment and the cash box,
                // and drops any whose type contains one of the listed exclusion words.
                var kasaOdemeleri = Veri.ToptanciHareketleri
                    .Where(x => x.Tarih >= baslangic && x.Tarih <= bitis
                                && x.IslemTuru.Contains("Ödeme", StringComparison.OrdinalIgnoreCase)
                                && x.IslemTuru.Contains("Kasa", StringComparison.OrdinalIgnoreCase)
                                && !x.IslemTuru.Contains("Dışarıdan", StringComparison.OrdinalIgnoreCase)
                                && !x.IslemTuru.Contains("Cepden", StringComparison.OrdinalIgnoreCase)
                                && !x.IslemTuru.Contains("Cepten", StringComparison.OrdinalIgnoreCase)
                                && !x.IslemTuru.Contains("Eski", StringComparison.OrdinalIgnoreCase)
                                && !x.IslemTuru.Contains("Banka", StringComparison.OrdinalIgnoreCase)
                                && !x.IslemTuru.Contains("Havale", StringComparison.OrdinalIgnoreCase)
                                && !x.IslemTuru.Contains("EFT", StringComparison.OrdinalIgnoreCase)
                                && !x.IslemTuru.Contains("Etkilemez", StringComparison.OrdinalIgnoreCase))
                    .ToList();

                // Merges each cash-box wholesaler payment into the local expense list, which
                // ToList made separate from Veri.CariHareketler, so added entries appear in this
                // report only.
                foreach (var odeme in kasaOdemeleri)
                {
                    string toptanciAdi = Form1.CariAdiniGetir(odeme);
                    // A payment and an expense count as the same event when their absolute amounts
                    // are equal and their times differ by under 5 seconds. Example: 250 paid at
                    // 10:00:00 matches an expense of 250 at 10:00:04, but not one at 10:00:05.
                    var eslesenGider = giderler.FirstOrDefault(g =>
                        Math.Abs(g.Tutar) == Math.Abs(odeme.Tutar)
                        && Math.Abs((g.Tarih - odeme.Tarih).TotalSeconds) < 5);

                    if (eslesenGider == null)
                    {
                        // The synthetic expense records the current user as cashier, not anyone
                        // stored on the payment.
                        giderler.Add(new CariHareket
                        {
                            Tarih = odeme.Tarih,
                            MusteriAdi = "🏢 " + toptanciAdi,
                            IslemTuru = "Kasa Gider Çıkışı",
                            Aciklama = string.IsNullOrWhiteSpace(odeme.Aciklama)
                                ? toptanciAdi + " - Kasa Ödemesi"
                                : odeme.Aciklama + " (" + toptanciAdi + ")",
                            Tutar = Math.Abs(odeme.Tutar),
                            KasiyerAdi = Form1.AktifKullanici.AdSoyad
                        });
                    }
                    else if (string.IsNullOrWhiteSpace(eslesenGider.MusteriAdi)
                             || eslesenGider.MusteriAdi == "Kasa Masraf"
                             || eslesenGider.MusteriAdi == "Toptancı Ödemesi")
                    {
                        // The matched expense is the same object held in Veri.CariHareketler, so
                        // this rename also changes the stored record, not just this report.
                        eslesenGider.MusteriAdi = "🏢 " + toptanciAdi;
                    }
                }

                sonGider = giderler.Sum(x => Math.Abs(x.Tutar));
                // The drawer balance counts only cash sales plus cash collections, minus all
                // expenses. Example: 1000 + 200 - 150 = 1050.
                sonNetKasa = sonNakitSatis + nakitTahsilat - sonGider;
                decimal brutKar = fisler.Sum(x => x.NetKar);
                // Net profit subtracts every expense, wholesaler payments included, from the
                // summed receipt profit.
                sonNetKar = brutKar - sonGider;

                // Controls.Clear does not dispose the removed cards, so they are disposed first.
                // ToArray snapshots the collection because disposing a child removes it from
                // Controls during the loop.
                foreach (Control eskiKart in tlpKartlar.Controls.Cast<Control>().ToArray()) eskiKart.Dispose();
                tlpKartlar.Controls.Clear();
                // The row and column arguments place the five cards across the single row of the
                // five-column table.
                tlpKartlar.Controls.Add(form.OzetKart("💵 NAKİT KASA (ÇEKMECE)", $"{sonNetKasa:N2} ₺", $"Satış: {sonNakitSatis:N2} | Tahsilat: +{nakitTahsilat:N2}", Form1.RenkYesil), 0, 0);
                tlpKartlar.Controls.Add(form.OzetKart("💳 KREDİ KARTI (POS)", $"{sonKartSatis:N2} ₺", $"Tahsilat Kart: +{kartTahsilat:N2}", Form1.RenkAktifTab), 1, 0);
                tlpKartlar.Controls.Add(form.OzetKart("📒 VERESİYE (YAZILAN)", $"{sonVeresiyeSatis:N2} ₺", "Deftere Borç Yazılan", Form1.RenkTuruncu), 2, 0);
                tlpKartlar.Controls.Add(form.OzetKart("📤 KASADAN ÇIKAN GİDER", $"{sonGider:N2} ₺", "Masraf ve Ödemeler", Form1.RenkKirmizi), 3, 0);
                tlpKartlar.Controls.Add(form.OzetKart("💰 DÖNEM NET KÂR", $"{sonNetKar:N2} ₺", $"Brüt Kâr: {brutKar:N2} ₺", Form1.RenkTeal), 4, 0);

                dgv.Rows.Clear();
                dgvUrunToplam.Rows.Clear();

                // Flattens receipts into one entry per line item, negating quantity, amount and
                // profit on returns. Example: a return of 2 at price 12 and cost 9 gives a
                // quantity of -2 and a profit of -6.
                var urunSatirlari = fisler
                    .SelectMany(f => f.Kalemler.Select(k => new
                    {
                        Tarih = f.Tarih,
                        Musteri = string.IsNullOrEmpty(f.MusteriAdi) ? "Perakende Müşteri" : f.MusteriAdi,
                        UrunAdi = k.UrunAdi,
                        Birim = string.IsNullOrWhiteSpace(k.Birim) ? "Adet" : k.Birim,
                        NetMiktar = f.IadeMi ? -k.Miktar : k.Miktar,
                        Toplam = f.IadeMi ? -k.Toplam : k.Toplam,
                        Kar = (k.BirimFiyat - k.AlisFiyati) * (f.IadeMi ? -k.Miktar : k.Miktar),
                        Kasiyer = f.KasiyerAdi
                    }))
                    .ToList();

                // Groups by both name and unit, so one product sold in two units gets two total
                // rows. Returns subtract from the sums, and SatisSayisi counts return lines too.
                var urunToplamlari = urunSatirlari
                    .GroupBy(x => new { x.UrunAdi, x.Birim })
                    .Select(g => new
                    {
                        g.Key.UrunAdi,
                        g.Key.Birim,
                        ToplamMiktar = g.Sum(x => x.NetMiktar),
                        ToplamTutar = g.Sum(x => x.Toplam),
                        ToplamKar = g.Sum(x => x.Kar),
                        SatisSayisi = g.Count(),
                        SonSaat = g.Max(x => x.Tarih)
                    })
                    .OrderByDescending(x => x.ToplamMiktar)
                    .ToList();

                foreach (var urun in urunToplamlari)
                {
                    int satir = dgvUrunToplam.Rows.Add(urun.UrunAdi, $"{urun.ToplamMiktar:0.###} {urun.Birim}", $"{urun.ToplamTutar:N2} ₺");
                    var hucreler = dgvUrunToplam.Rows[satir].Cells;
                    // Cells are looked up by the same va.aff names used when the page created
                    // these columns, so the two sets of names must stay identical.
                    hucreler[va.aff.dz()].Style.ForeColor = Color.FromArgb(37, 99, 235);
                    hucreler[va.aff.dz()].Style.Font = satirFontu95;
                    hucreler[va.aff.Ea()].Style.ForeColor = Form1.RenkYesil;
                    hucreler[va.aff.Ea()].Style.Font = satirFontu9;
                }

                // Every unit other than Kg, compared case-insensitively, counts toward the piece
                // total, so mixed units are added together here.
                decimal adetToplami = urunSatirlari
                    .Where(x => !x.Birim.Equals("Kg", StringComparison.OrdinalIgnoreCase))
                    .Sum(x => x.NetMiktar);
                decimal kgToplami = urunSatirlari
                    .Where(x => x.Birim.Equals("Kg", StringComparison.OrdinalIgnoreCase))
                    .Sum(x => x.NetMiktar);

                // Index 6 shows one aggregated row per product instead of one row per line item.
                // The sales grid's cells are addressed by the names Grup, Miktar and EkBilgi, so
                // those column names must exist on it.
                if (cmbSiralama.SelectedIndex == 6)
                {
                    foreach (var urun in urunToplamlari)
                    {
                        int satir = dgv.Rows.Add(
                            urun.SonSaat.ToString("HH:mm"),
                            "📊 Toplam Satış",
                            $"{urun.SatisSayisi} İşlemde",
                            urun.UrunAdi,
                            $"{urun.ToplamMiktar:0.###} {urun.Birim}",
                            $"{urun.ToplamTutar:N2} ₺",
                            $"{urun.ToplamKar:N2} ₺ Kâr",
                            "Toplu Özet");
                        var hucreler = dgv.Rows[satir].Cells;
                        hucreler["Grup"].Style.ForeColor = Form1.RenkMor;
                        hucreler["Miktar"].Style.ForeColor = Color.FromArgb(37, 99, 235);
                        hucreler["Miktar"].Style.Font = satirFontu95;
                        hucreler["EkBilgi"].Style.ForeColor = Form1.RenkYesil;
                    }
                }
                else
                {
                    // Index 0, or -1 with nothing selected, falls to the default of newest first.
                    var siraliSatirlar = cmbSiralama.SelectedIndex switch
                    {
                        1 => urunSatirlari.OrderBy(x => x.Tarih),
                        2 => urunSatirlari.OrderBy(x => x.UrunAdi),
                        3 => urunSatirlari.OrderByDescending(x => x.UrunAdi),
                        4 => urunSatirlari.OrderByDescending(x => x.NetMiktar),
                        5 => urunSatirlari.OrderByDescending(x => x.Toplam),
                        _ => urunSatirlari.OrderByDescending(x => x.Tarih)
                    };

                    foreach (var kalem in siraliSatirlar)
                    {
                        int satir = dgv.Rows.Add(
                            kalem.Tarih.ToString("HH:mm"),
                            "📦 Ürün Satışı",
                            kalem.Musteri,
                            $"{kalem.NetMiktar:0.##}x {kalem.UrunAdi}",
                            $"{kalem.NetMiktar:0.###} {kalem.Birim}",
                            $"{kalem.Toplam:N2} ₺",
                            $"{kalem.Kar:N2} ₺ Kâr",
                            kalem.Kasiyer);
                        var hucreler = dgv.Rows[satir].Cells;
                        hucreler["Grup"].Style.ForeColor = RenkTeal;
                        hucreler["Miktar"].Style.ForeColor = Color.FromArgb(37, 99, 235);
                        hucreler["Miktar"].Style.Font = satirFontu9;
                        hucreler["EkBilgi"].Style.ForeColor = Form1.RenkYesil;
                    }
                }

                // Collection rows come after the product rows and are never affected by the sort
                // choice; the same applies to the expense rows below.
                foreach (CariHareket tahsilat in tahsilatlar)
                {
                    string islemTuru = string.IsNullOrWhiteSpace(tahsilat.IslemTuru) ? "Veresiye Tahsilat" : tahsilat.IslemTuru;
                    int satir = dgv.Rows.Add(
                        tahsilat.Tarih.ToString("HH:mm"),
                        "💵 " + islemTuru,
                        tahsilat.MusteriAdi,
                        tahsilat.Aciklama,
                        "-",
                        $"{Math.Abs(tahsilat.Tutar):N2} ₺",
                        "Borç Kapama",
                        tahsilat.KasiyerAdi);
                    dgv.Rows[satir].Cells["Grup"].Style.ForeColor = Color.FromArgb(37, 99, 235);
                    dgv.Rows[satir].Cells["Tutar"].Style.ForeColor = Form1.RenkYesil;
                }

                foreach (CariHareket gider in giderler)
                {
                    // Only blank names or the generic cash-expense label show as a plain cash
                    // outflow; wholesaler and other names are shown unchanged.
                    string kimden = string.IsNullOrWhiteSpace(gider.MusteriAdi) || gider.MusteriAdi == "Kasa Masraf"
                        ? "Kasa Çıkış"
                        : gider.MusteriAdi;
                    int satir = dgv.Rows.Add(
                        gider.Tarih.ToString("HH:mm"),
                        "📤 Kasa Gideri",
                        kimden,
                        gider.Aciklama,
                        "-",
                        $"-{Math.Abs(gider.Tutar):N2} ₺",
                        "Gider Masraf",
                        gider.KasiyerAdi);
                    dgv.Rows[satir].Cells["Grup"].Style.ForeColor = Form1.RenkKirmizi;
                    dgv.Rows[satir].Cells["Tutar"].Style.ForeColor = Form1.RenkKirmizi;
                }

                // The POS total is card sales plus card collections. The general total adds all
                // collections, transfers included, to the turnover.
                decimal toplamPos = sonKartSatis + kartTahsilat;
                decimal genelToplam = sonCiro + sonTahsilat;
                // The Kg part of the labels is left out entirely when no Kg was sold.
                string kgMetni = kgToplami > 0 ? $" + {kgToplami:0.###} Kg" : "";

                lblSagBaslik.Text = $"📦 ÜRÜN TOPLAMLARI ({urunToplamlari.Count} Çeşit | {adetToplami:0.##} Adet{kgMetni})";
                lblTabloOzetBilgi.Text = $"📊 Toplam Satış Fişi: {sonFisSayisi} Adet   |   📦 Toplam Satılan Ürün Miktarı: {adetToplami:0.##} Adet/Paket{kgMetni}   |   💵 Tahsilat: {tahsilatlar.Count} İşlem";
                lblTabloNetToplam.Text = $"NAKİT KASA: {sonNetKasa:N2}₺ | TOPLAM POS: {toplamPos:N2}₺ | TOPLAM TAH.: {sonTahsilat:N2}₺ | GENEL TOPLAM: {genelToplam:N2}₺";
            }

            internal void BaslangicTarihi_Degisti(object sender, EventArgs e)
            {
                RaporuYenile();
            }

            internal void BitisTarihi_Degisti(object sender, EventArgs e)
            {
                RaporuYenile();
            }

            internal void BaslangicSaati_Degisti(object sender, EventArgs e)
            {
                RaporuYenile();
            }

            internal void BitisSaati_Degisti(object sender, EventArgs e)
            {
                RaporuYenile();
            }

            internal void Siralama_Degisti(object sender, EventArgs e)
            {
                RaporuYenile();
            }

            /// <summary>
            /// Setting the pickers and hour lists may already trigger the change handlers and
            /// rebuild the report several times. The closing call ensures at least one rebuild even
            /// when nothing actually changed.
            /// </summary>
            internal void Bugun_Click(object sender, EventArgs e)
            {
                dtpBas.Value = DateTime.Today;
                dtpBit.Value = DateTime.Today;
                cmbBasSaat.SelectedIndex = 0;
                cmbBitSaat.SelectedIndex = 23;
                RaporuYenile();
            }

            internal void Dun_Click(object sender, EventArgs e)
            {
                dtpBas.Value = DateTime.Today.AddDays(-1);
                dtpBit.Value = DateTime.Today.AddDays(-1);
                cmbBasSaat.SelectedIndex = 0;
                cmbBitSaat.SelectedIndex = 23;
                RaporuYenile();
            }

            internal void BuAy_Click(object sender, EventArgs e)
            {
                // The range runs from the first day of the current month through today.
                dtpBas.Value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                dtpBit.Value = DateTime.Today;
                cmbBasSaat.SelectedIndex = 0;
                cmbBitSaat.SelectedIndex = 23;
                RaporuYenile();
            }

            internal void ZRaporuYazdir_Click(object sender, EventArgs e)
            {
                // Sends the figures from the most recent RaporuYenile run together with the raw
                // picker dates. The hour choices are not part of these dates, so the print shows
                // the date range without the hour-adjusted bounds.
                form.HtmlZRaporuYazdir(sonNakitSatis, sonKartSatis, sonVeresiyeSatis, sonTahsilat, sonGider, sonNetKasa, sonCiro, sonFisSayisi, dtpBas.Value, dtpBit.Value);
            }
        }
    }
}
