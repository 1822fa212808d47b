/*
 * Drives the e-invoice intake window's private static members through reflection, against a local
 * stub server started on a free port. The fetch tests call SaglayicidanFaturalariCekAsync in three
 * provider modes: a SOAP login followed by a query, a JSON login token followed by a GET, and a
 * plain GET with a fixed token. Each fetch test checks both the request sequence the stub recorded
 * and the invoices and lines that were parsed. The remaining tests build an EntegrasyonKapsami by
 * hand around a bare grid and check pricing, the reverse margin calculation, the fallback picker
 * and stock transfer. Every test works on data reset by TestOrtami.TemizVeri.
 */
using System.Collections;
using System.Reflection;
using RalroRa;
using Sunucular;
using EForm = RalroRa.Form1.EFaturaEntegrasyonForm;

namespace RalroRa.Tests
{
    /// <summary>E-fatura mal kabul penceresi: üç biçimde fatura çekme (yer tutucu EFaturaSunucusu), fiyatlama, stoğa aktarma.</summary>
    public class EFaturaTests
    {
        /// <summary>
        /// Invokes the private async fetch with a range from 30 days ago to today and blocks on the
        /// Task. Result is read reflectively because the task's generic type is not visible here.
        /// An exception thrown inside the task is rethrown by GetResult, which the wrong-password
        /// test relies on.
        /// </summary>
        private static IList FaturalariCek(Form1.EFaturaApiAyarlari ayar)
        {
            var m = typeof(EForm).GetMethod("SaglayicidanFaturalariCekAsync", BindingFlags.NonPublic | BindingFlags.Static);
            var gorev = (Task)m.Invoke(null, new object[] { ayar, DateTime.Today.AddDays(-30), DateTime.Today });
            gorev.GetAwaiter().GetResult();
            return (IList)gorev.GetType().GetProperty("Result").GetValue(gorev);
        }

        /// <summary>
        /// Reads a public property by name from an object whose type is only known at runtime. A
        /// misspelt name gives a null PropertyInfo and so a NullReferenceException.
        /// </summary>
        private static object Al(object o, string ad) => o.GetType().GetProperty(ad).GetValue(o);

        /// <summary>
        /// Starts a stub server on a port that TestOrtami reports as free and returns it with its
        /// base address. Callers dispose it with using, so the port is released between tests.
        /// </summary>
        private static (EFaturaSunucusu, string) Sunucu()
        {
            int port = TestOrtami.BosPort();
            return ((EFaturaSunucusu)EFaturaSunucusu.Baslat(port), $"http://127.0.0.1:{port}");
        }

        [Fact]
        public void FaturaCek_SoapGirisVeSorgu_FaturalariVeUblKalemleriniAyristirir()
        {
            TestOrtami.TemizVeri();
            var (sunucu, adres) = Sunucu();
            using (sunucu)
            {
                var faturalar = FaturalariCek(new Form1.EFaturaApiAyarlari { Saglayici = "Izibiz", ServisUrl = adres + "/izibiz-efatura/sender/SOAP", KullaniciAdi = "demo", SifreOrToken = "demo123" });

                // SOAP mode must log in before querying: exactly these two POSTs, in this order,
                // and nothing else.
                Assert.Equal(new[] { "POST /izibiz-efatura/sender/SOAP LoginRequest", "POST /izibiz-efatura/sender/SOAP GetInvoiceRequest" }, sunucu.Istekler);
                Assert.Equal(2, faturalar.Count);
                Assert.Equal("ABC2026000000101", Al(faturalar[0], "FaturaNo"));
                Assert.Equal("Anadolu Gıda Toptan A.Ş.", Al(faturalar[0], "GonderenUnvan"));
                var kalemler = (IList)Al(faturalar[0], "Kalemler");
                Assert.Equal(3, kalemler.Count);
                // This is the second line of the first invoice: quantity 6 at purchase price
                // 92.40, the same item the pricing test later stocks.
                Assert.Equal("8691234500017", Al(kalemler[1], "Barkod"));
                Assert.Equal(6m, Al(kalemler[1], "Miktar"));
                Assert.Equal(92.40m, Al(kalemler[1], "AlisFiyat"));
            }
        }

        [Fact]
        public void FaturaCek_SoapYanlisSifre_HataVerir()
        {
            TestOrtami.TemizVeri();
            var (sunucu, adres) = Sunucu();
            using (sunucu)
            {
                // A rejected login must abort the fetch with an exception whose message carries
                // the login HTTP status, rather than return an empty list.
                var hata = Assert.ThrowsAny<Exception>(() => FaturalariCek(new Form1.EFaturaApiAyarlari { Saglayici = "Izibiz", ServisUrl = adres + "/EFaturaOIB.svc", KullaniciAdi = "demo", SifreOrToken = "yanlis" }));
                Assert.Contains("Login HTTP 500", hata.Message);
            }
        }

        [Fact]
        public void FaturaCek_JsonGirisJetonuIleGet()
        {
            TestOrtami.TemizVeri();
            var (sunucu, adres) = Sunucu();
            using (sunucu)
            {
                var faturalar = FaturalariCek(new Form1.EFaturaApiAyarlari { Saglayici = "Uyumsoft", ServisUrl = adres + "/api/faturalar", KullaniciAdi = "demo", SifreOrToken = "demo123", FirmaKodu = "1111111111" });

                // JSON mode first posts to ServisUrl plus /login, then reads the invoices with a
                // GET on ServisUrl itself.
                Assert.Equal("POST /api/faturalar/login", sunucu.Istekler[0]);
                Assert.Equal("GET /api/faturalar", sunucu.Istekler[1]);
                var fatura = Assert.Single(faturalar.Cast<object>());
                var kalemler = (IList)Al(fatura, "Kalemler");
                Assert.Equal(4, kalemler.Count);
                Assert.Equal(7.75m, Al(kalemler[0], "AlisFiyat"));
            }
        }

        [Fact]
        public void FaturaCek_DuzGetSabitJetonla()
        {
            TestOrtami.TemizVeri();
            var (sunucu, adres) = Sunucu();
            using (sunucu)
            {
                // Plain GET mode sends no login, so no user name is set and only the token
                // accompanies the single request.
                var faturalar = FaturalariCek(new Form1.EFaturaApiAyarlari { Saglayici = "Kendi API'niz", ServisUrl = adres + "/EfaturaListele", SifreOrToken = "demo123" });

                Assert.Equal(new[] { "GET /EfaturaListele" }, sunucu.Istekler);
                var kalemler = (IList)Al(faturalar[0], "Kalemler");
                Assert.Equal("Deterjan 3 kg", Al(kalemler[3], "UrunAdi"));
                Assert.Equal(10m, Al(kalemler[3], "Miktar"));
            }
        }

        [Fact]
        public void JsonYanit_FaturaDizisindeKalemleriOkur()
        {
            // YanitAyristir flattens the lines of every invoice in a faturalar array into one list
            // in array order: F1's barcode 111, then F2's 222. birimFiyat is mapped to AlisFiyat.
            var m = typeof(EForm).GetMethod("YanitAyristir", BindingFlags.NonPublic | BindingFlags.Static);
            var kalemler = (IList)m.Invoke(null, new object[] { "{\"faturalar\":[{\"id\":\"F1\",\"kalemler\":[{\"barkod\":\"111\",\"urunAdi\":\"Çay\",\"miktar\":2,\"birimFiyat\":12.5}]},{\"id\":\"F2\",\"kalemler\":[{\"barkod\":\"222\",\"urunAdi\":\"Şeker\",\"miktar\":1,\"birimFiyat\":30}]}]}" });
            Assert.Equal(new[] { "111", "222" }, kalemler.Cast<object>().Select(k => (string)Al(k, "Barkod")));
            Assert.Equal(12.5m, Al(kalemler[0], "AlisFiyat"));
        }

        /// <summary>
        /// Builds a pricing scope without opening the window: a grid with the six columns the scope
        /// code looks up by name, a margin box set to the given rate, and an empty settings object.
        /// AllowUserToAddRows is off, so the grid has no trailing new row to skew row counts.
        /// </summary>
        private static EForm.EntegrasyonKapsami Kapsam(decimal oran)
        {
            var dgv = new DataGridView { AllowUserToAddRows = false };
            foreach (var ad in new[] { "Barkod", "UrunAdi", "Miktar", "AlisFiyat", "Oran", "SatisFiyat" }) dgv.Columns.Add(ad, ad);
            return new EForm.EntegrasyonKapsami { dgv = dgv, nudOran = new NumericUpDown { Maximum = 500, DecimalPlaces = 2, Value = oran }, chkKoru = new CheckBox(), ayar = new Form1.EFaturaApiAyarlari() };
        }

        [Fact]
        public void OnaylananSatir_StoguArtirirVeFiyatlariYazar()
        {
            var veri = TestOrtami.TemizVeri();
            var gorulenler = new List<string>();
            TestOrtami.Sta(() =>
            {
                var k = Kapsam(25m);
                // FaturaCekTiklandi'nin seçilen kalemleri tabloya ekleme biçimi
                k.dgv.Rows.Add("8690000000010", "Ayran 290 ml", "24", 7.75m.ToString("N2"), "25", "0,00");
                k.dgv.Rows.Add("8691234500017", "Beyaz Peynir 500 g", "6", 92.40m.ToString("N2"), "25", "0,00");
                // FiyatlariHesapla fills SatisFiyat from AlisFiyat at the 25% rate: 7.75 × 1.25 =
                // 9.6875, stored as 9.69, and 92.40 × 1.25 = 115.50.
                k.FiyatlariHesapla();
                // Auto-answers the confirmation and result message boxes and records their texts
                // in gorulenler.
                TestOrtami.PencereleriYanitla(gorulenler);
                k.StogaAktar(null, EventArgs.Empty);
                k.StogaAktar(null, EventArgs.Empty); // ikinci onay aktarılmış satırları yeniden eklemez
            });

            // There is only one success message, because the second StogaAktar call found nothing
            // left to transfer.
            Assert.Single(gorulenler, g => g.StartsWith("Aktarım Tamam"));
            var ayran = veri.Urunler.Single(u => u.Barkod == "8690000000010");
            // Ayran stock rises by the invoice quantity of 24, reaching 144. The new purchase
            // price 7.75 is stored, and the previous 7.5 moves to EskiAlisFiyati.
            Assert.Equal(144m, ayran.StokMiktari);
            Assert.Equal(7.75m, ayran.AlisFiyati);
            Assert.Equal(7.5m, ayran.EskiAlisFiyati);
            Assert.Equal(9.69m, ayran.SatisFiyati);
            var peynir = veri.Urunler.Single(u => u.Barkod == "8691234500017");
            Assert.Equal(6m, peynir.StokMiktari);
            Assert.Equal(115.50m, peynir.SatisFiyati);
        }

        [Fact]
        public void SatisFiyatiElleDegisince_KarOraniGeriHesaplanir()
        {
            TestOrtami.TemizVeri();
            TestOrtami.Sta(() =>
            {
                var k = Kapsam(25m);
                k.dgv.Rows.Add("1", "Elle Satır", "1", "10,00", "25", "13,00");
                // Typing a sales price makes HucreDuzenlemeBitti compute the row's rate backwards:
                // (13 − 10) / 10 = 30%.
                k.HucreDuzenlemeBitti(null, new DataGridViewCellEventArgs(k.dgv.Columns["SatisFiyat"].Index, 0));
                Assert.Equal("30", k.dgv.Rows[0].Cells["Oran"].Value);

                // Changing the global rate reprices the row: 10 × 1.5 = 15, written in N2 format.
                k.nudOran.Value = 50m;
                k.OranDegisti(null, EventArgs.Empty);
                Assert.Equal(15m.ToString("N2"), k.dgv.Rows[0].Cells["SatisFiyat"].Value);
            });
        }

        [Fact]
        public void YedekSecici_AlisVeKarSutunlariDogruYere()
        {
            TestOrtami.TemizVeri();
            TestOrtami.Sta(() =>
            {
                var k = Kapsam(20m);
                // The responder acts on the picker window: it selects only the first row and
                // presses the button whose text starts with Seçilenleri.
                TestOrtami.PencereleriYanitla(null, f =>
                {
                    var secGrid = TestOrtami.TumKontroller(f).OfType<DataGridView>().First();
                    secGrid.ClearSelection();
                    secGrid.Rows[0].Selected = true;
                    TestOrtami.TumKontroller(f).OfType<Button>().First(b => b.Text.StartsWith("Seçilenleri")).PerformClick();
                });
                // Opens the fallback receipt and product picker for the grid, with rate 20 and an
                // empty callback. The call returns once the responder has closed the picker.
                typeof(EForm).GetMethod("FisVeUrunSecPenceresiAc", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { k.dgv, 20m, (Action)(() => { }) });

                var satir = k.dgv.Rows[0];
                // The picked product must arrive with its purchase price in AlisFiyat and the rate
                // in Oran, not swapped.
                Assert.Equal("8680225667037", satir.Cells["Barkod"].Value);
                Assert.Equal("142.50", satir.Cells["AlisFiyat"].Value);
                Assert.Equal(20m.ToString("0.00"), satir.Cells["Oran"].Value);
            });
        }

        [Fact]
        public void Pencere_SifreGirilmezse_AcilmazKapanir()
        {
            TestOrtami.TemizVeri();
            var gorulenler = new List<string>();
            TestOrtami.Sta(() =>
            {
                // Cancel answers the module password prompt, so the constructor stops before
                // building any grid.
                TestOrtami.PencereleriYanitla(gorulenler, null, DialogResult.Cancel);
                using var frm = new EForm();
                Assert.Empty(TestOrtami.TumKontroller(frm).OfType<DataGridView>());
            });
            Assert.Contains(gorulenler, g => g.StartsWith("Modül Erişim Şifresi"));
        }
    }
}
