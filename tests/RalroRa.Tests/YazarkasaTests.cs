/*
 * Drive the POS screen of Form1 against a PcLinkSunucusu listening on a free local port, or
 * against a port where nothing listens. YazarkasaAyarla writes the cash-register settings and one
 * product, optionally pairing with the device for its serial number. Each test runs its UI work
 * through TestOrtami.Sta, opens the POS page and calls private Form1 methods by reflection.
 * TestOrtami.PencereleriYanitla records the titles and texts of shown windows into a list and
 * answers them, while Bekle pumps messages until an expected text appears. Assertions then inspect
 * the recorded texts, the saved receipts, the logs and what the device recorded.
 */
using System.Diagnostics;
using System.Reflection;
using CylaNix.Hugin;
using RalroRa;
using Sunucular;

namespace RalroRa.Tests
{
    /// <summary>Yazarkasa (ÖKC) PC-Link: satış sonu raporu (Form1.KasaSatisi.cs → Form1.Yazarkasa.cs) yer tutucu cihaza karşı.</summary>
    public class YazarkasaTests
    {
        /// <summary>
        /// Binding flags for reaching Form1's private instance methods and fields.
        /// </summary>
        private const BindingFlags Gizli = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>Yazarkasayı açar ve ayarları verilen adrese yöneltir; cihaz verilirse onunla eşleştirir.</summary>
        private static MarketVeriDeposu YazarkasaAyarla(string adres, bool katiMod, PcLinkSunucusu cihaz = null)
        {
            var v = TestOrtami.TemizVeri();
            v.YazarkasaAktif = true;
            v.HuginSatisiKilitle = katiMod;
            v.HuginBaseUrl = adres;
            v.HuginSoftwareId = "1234567890";
            v.HuginHardwareId = "08-00-27-AA-BB-01";
            v.HuginSerialNo = "HGN0000001";
            // Pairing runs on the thread pool through Task.Run and is awaited synchronously. The
            // serial number reported by the device replaces the configured one, so later requests
            // carry a number the device knows.
            if (cihaz != null)
                using (var c = new HuginPcLinkClient(new HuginOptions { BaseUrl = adres, SoftwareId = v.HuginSoftwareId, HardwareId = v.HuginHardwareId }))
                    v.HuginSerialNo = Task.Run(() => c.PairAndGetSettingsAsync()).GetAwaiter().GetResult().Data.SerialNo;
            v.Urunler.Add(new MarketUrun { ID = 1, Barkod = "8690000000011", UrunAdi = "Ekmek", SatisFiyati = 12.50m, SatisKdvOrani = 1, StokMiktari = 10, Birim = "Adet" });
            MarketVeritabani.Kaydet();
            return v;
        }

        private static Form1 KasaAc(List<string> gorulenler)
        {
            // The settings-page helper also wires window recording into gorulenler, and the form
            // is then switched to the POS page.
            var form = AyarTests.AyarlarSayfasiAc(gorulenler);
            form.SayfaGoster("POS");
            return form;
        }

        private static void Bekle(Func<bool> kosul)
        {
            var sure = Stopwatch.StartNew();
            // Polls for up to 20 seconds, calling Application.DoEvents so pending UI work and
            // dialogs can proceed on this thread. On timeout it returns silently, and the caller's
            // assertions report the failure.
            while (!kosul() && sure.Elapsed < TimeSpan.FromSeconds(20)) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
        }

        [Fact]
        public void NakitSatis_YazarkasayaBildirilirVeCihazdaKapanir()
        {
            int port = TestOrtami.BosPort();
            using var cihazKapat = PcLinkSunucusu.Baslat(port);
            // The started instance is cast back to reach its Belgeler and Basilanlar lists, and
            // the using declaration stops the server at the end of the test.
            var cihaz = (PcLinkSunucusu)cihazKapat;
            YazarkasaAyarla($"http://127.0.0.1:{port}/backend/v1", katiMod: true, cihaz);

            TestOrtami.Sta(() =>
            {
                var gorulen = new List<string>();
                var form = KasaAc(gorulen);
                typeof(Form1).GetMethod("SepeteUrunEkle", Gizli).Invoke(form, new object[] { MarketVeritabani.Veri.Urunler[0], 2m });
                // In each recorded window, the "Yazar Kasaya Gönder" button is clicked if present,
                // which accepts the receipt confirmation.
                var z = TestOrtami.PencereleriYanitla(gorulen, f =>
                {
                    var gonder = TestOrtami.TumKontroller(f).OfType<Button>().FirstOrDefault(b => b.Text.Contains("Yazar Kasaya Gönder"));
                    gonder?.PerformClick();
                });
                typeof(Form1).GetMethod("PosSatisTamamla", Gizli).Invoke(form, new object[] { "Nakit" });
                Bekle(() => gorulen.Any(g => g.StartsWith("Başarılı")));
                z.Stop();
                Assert.Contains(gorulen, g => g.StartsWith("Başarılı"));
                // No window title starting with "Hugin" means no device error dialog was shown.
                Assert.DoesNotContain(gorulen, g => g.StartsWith("Hugin"));
                Assert.Contains(gorulen, g => g.StartsWith("Yazar Kasa Fiş Onayı") && g.Contains("Uygulama cihaza aşağıdaki değerleri gönderir:"));

                // İade modundaki satış yazarkasaya satış belgesi olarak gitmez
                typeof(Form1).GetField("posIadeModu", Gizli).SetValue(form, true);
                typeof(Form1).GetMethod("SepeteUrunEkle", Gizli).Invoke(form, new object[] { MarketVeritabani.Veri.Urunler[0], 1m });
                // The new responder has no button action, and the test waits for a second success
                // message.
                z = TestOrtami.PencereleriYanitla(gorulen);
                typeof(Form1).GetMethod("PosSatisTamamla", Gizli).Invoke(form, new object[] { "Nakit" });
                Bekle(() => gorulen.Count(g => g.StartsWith("Başarılı")) == 2);
                z.Stop();
            });
            Assert.Contains(MarketVeritabani.Veri.SatisFisleri, f => f.IadeMi);

            // Exactly one non-return receipt exists, and the device holds a single closed
            // document, so the return sale produced no device document.
            var fis = Assert.Single(MarketVeritabani.Veri.SatisFisleri, f => !f.IadeMi);
            Assert.True(fis.OkcGonderildiMi);
            // Invariant culture with two decimals, for example 25.00 for 2 × 12.50, matches how
            // the amounts appear in the printed "TOPLAM *" and "NAKİT *" lines.
            string tutar = fis.ToplamTutar.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            Assert.True(fis.ToplamTutar > 0);
            Assert.Equal("Closed", Assert.Single(cihaz.Belgeler).Durum);
            Assert.Contains("TOPLAM *" + tutar, cihaz.Basilanlar.Single());
            Assert.Contains("NAKİT *" + tutar, cihaz.Basilanlar.Single());
            Assert.Contains(MarketVeritabani.Veri.SistemLoglari, l => l.IslemTuru == "OKC Nakit Ödemesi Gerçekleşti");
        }

        [Fact]
        public void KartSatisi_YazarkasaYanitVermezDevamEdilirse_FisGonderilmisSayilmaz()
        {
            // Nothing listens on this free port, and lenient mode allows the cashier to continue
            // after a device failure.
            YazarkasaAyarla($"http://127.0.0.1:{TestOrtami.BosPort()}/backend/v1", katiMod: false);
            TestOrtami.Sta(() =>
            {
                var gorulen = new List<string>();
                var form = KasaAc(gorulen);
                typeof(Form1).GetMethod("SepeteUrunEkle", Gizli).Invoke(form, new object[] { MarketVeritabani.Veri.Urunler[0], 1m });
                // Onay penceresinde gönderilir, "satışa devam edilsin mi?" sorusuna Evet denir.
                var z = TestOrtami.PencereleriYanitla(gorulen, f => TestOrtami.TumKontroller(f).OfType<Button>().FirstOrDefault(b => b.Text.Contains("Yazar Kasaya Gönder"))?.PerformClick(), DialogResult.Yes);
                typeof(Form1).GetMethod("PosSatisTamamla", Gizli).Invoke(form, new object[] { "Kredi Kartı" });
                Bekle(() => gorulen.Any(g => g.StartsWith("Başarılı")));
                z.Stop();
                Assert.Contains(gorulen, g => g.StartsWith("Yazar Kasa Fiş Onayı") && g.Contains("Ödeme yazar kasaya kart ödemesi olarak gönderilir."));
                Assert.Contains(gorulen, g => g.StartsWith("Kart - Yazar Kasa Hatası"));
                Assert.Contains(gorulen, g => g.StartsWith("Başarılı"));
            });
            // Cihaz belgeyi kapatmadı: fiş "bekleyen fişleri gönder" listesinde kalır.
            Assert.False(Assert.Single(MarketVeritabani.Veri.SatisFisleri).OkcGonderildiMi);
        }

        [Fact]
        public void KatiModda_YazarkasaYanitVermezse_SatisEngellenir_Sormaz()
        {
            // Kapalı bir port: cihaz yok.
            YazarkasaAyarla($"http://127.0.0.1:{TestOrtami.BosPort()}/backend/v1", katiMod: true);
            TestOrtami.Sta(() =>
            {
                var gorulen = new List<string>();
                var form = KasaAc(gorulen);
                var dugmeler = new List<string>();
                var z = TestOrtami.PencereleriYanitla(gorulen, f => dugmeler.AddRange(TestOrtami.TumKontroller(f).OfType<Button>().Select(b => b.Text)), DialogResult.Yes);
                // The cash report method is invoked directly with 25 and returns a Task<bool>
                // reporting whether the device accepted it.
                var is_ = (Task<bool>)typeof(Form1).GetMethod("HuginHk390NakitSatisRaporuGonder", Gizli).Invoke(form, new object[] { 25m });
                Bekle(() => is_.IsCompleted);
                z.Stop();
                // The recorded window texts are joined into the failure message to show what
                // appeared if the task never completed.
                Assert.True(is_.IsCompleted, string.Join(" || ", gorulen));
                Assert.False(is_.Result);
                // Yalnız hata bildirimi görülür; "satışa devam edilsin mi?" sorusu sorulmaz.
                Assert.Single(gorulen);
                Assert.StartsWith("Hugin Hatası", gorulen[0]);
                // Button captions from every window are collected, and the absence of Yes or Evet
                // proves that no continue prompt was offered.
                Assert.DoesNotContain(dugmeler, d => d.Contains("Yes") || d.Contains("Evet"));
            });
            Assert.Contains(MarketVeritabani.Veri.SistemLoglari, l => l.IslemTuru == "OKC Nakit Ödeme Hatası");
        }

        [Fact]
        public void OkcBaglantiTesti_PcLinkAdresiyleCihazaUlasir()
        {
            int port = TestOrtami.BosPort();
            using (PcLinkSunucusu.Baslat(port))
                Assert.True(EvrenselYazarkasaMotoru.BaglantiTestiYap("SOCKET", $"http://127.0.0.1:{port}/backend/v1", out string mesaj), mesaj);
            // After the using block disposes the server, the same address must fail.
            Assert.False(EvrenselYazarkasaMotoru.BaglantiTestiYap("SOCKET", $"http://127.0.0.1:{port}/backend/v1", out _));
        }
    }
}
