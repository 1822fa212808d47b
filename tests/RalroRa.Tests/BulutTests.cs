/*
 * Exercises the cloud backup engine MaviBulutYedekMotoru and the credit-account sync
 * VeresiyeBulutServisi against a BulutSunucusu running on a free local port. Sunucu starts that
 * server and points both the backup URL in the data store and the sync settings at it. Each test
 * disposes the server through using. Tests compare the server's recorded collections with what the
 * engine writes into MarketVeritabani.Veri. Async calls are waited on with
 * GetAwaiter().GetResult(). Background sends are polled for up to 400 times at 50 ms, about 20
 * seconds.
 */
using System.Threading;
using RalroRa;
using RalroRa.Servisler;
using Sunucular;

namespace RalroRa.Tests
{
    /// <summary>Bulut yedek motoru ve veresiye bulut eşitlemesi, yer tutucu BulutSunucusu'na karşı.</summary>
    public class BulutTests
    {
        private static BulutSunucusu Sunucu(MarketVeriDeposu veri)
        {
            int port = TestOrtami.BosPort();
            var s = (BulutSunucusu)BulutSunucusu.Baslat(port);
            // The backup endpoint is stored in the data store, while the sync endpoint and API key
            // go through AyarlariKaydet. Both use the same port under different paths, so one
            // server answers both services.
            veri.BulutSunucuUrl = $"http://127.0.0.1:{port}/bulut/yedek_api.php";
            VeresiyeBulutServisi.AyarlariKaydet(new VeresiyeBulutAyarModel { SyncUrl = $"http://127.0.0.1:{port}/veresiye/veresiye_sync.php", ApiAnahtari = "test-anahtari" });
            return s;
        }

        [Fact]
        public void AbonelikSorgusu_AbonelikYoksa_ModulKilidiOnundeKalir()
        {
            var veri = TestOrtami.TemizVeri();
            using var sunucu = Sunucu(veri);

            var (durum, mesaj) = MaviBulutYedekMotoru.AbonelikDurumuSorgulaAsync().GetAwaiter().GetResult();

            // The server has no subscription for this device, so it reports PASIF, with a
            // non-empty explanation.
            Assert.Equal("PASIF", durum);
            Assert.NotEqual("", mesaj);
            // Form1.AnaPencere.cs / Form1.AyarlarSayfasi.cs: durum AKTIF değil ve modül kapalı -> ServisModulKilitForm("CLD")
            Assert.False(veri.BulutYedekModuluAktif);
            // A passive answer must not turn the module on or write an end date.
            Assert.Equal("", veri.BulutBitisTarihi);
        }

        [Fact]
        public void AbonelikSorgusu_BitisTarihiniVeKalanGunuYazar()
        {
            var veri = TestOrtami.TemizVeri();
            using var sunucu = Sunucu(veri);
            string bitis = DateTime.Today.AddDays(30).ToString("yyyy-MM-dd");
            // The subscription is keyed by this machine's device code, with the end date in
            // yyyy-MM-dd form.
            sunucu.Abonelikler[MarketLisans.CihazKoduAl()] = bitis;

            var (durum, _) = MaviBulutYedekMotoru.AbonelikDurumuSorgulaAsync().GetAwaiter().GetResult();

            Assert.Equal("AKTIF", durum);
            Assert.Equal(bitis, veri.BulutBitisTarihi);
            // The expected day count comes from the same date arithmetic: an end date 30 days
            // ahead gives 30.
            Assert.Equal((DateTime.ParseExact(bitis, "yyyy-MM-dd", null) - DateTime.Today).Days, veri.BulutKalanGun); // gece yarısını geçse de
        }

        [Fact]
        public void AbonelikSorgusu_SunucuYoksaBaglantiHatasiDoner()
        {
            var veri = TestOrtami.TemizVeri();
            // No server listens on this fresh port, so the query fails at connection level.
            veri.BulutSunucuUrl = $"http://127.0.0.1:{TestOrtami.BosPort()}/";

            var (durum, mesaj) = MaviBulutYedekMotoru.AbonelikDurumuSorgulaAsync().GetAwaiter().GetResult();

            // The test does not fix the failure state text. It only rules out AKTIF and IPTAL, and
            // requires the message to mention the failed connection.
            Assert.NotEqual("AKTIF", durum);
            Assert.NotEqual("IPTAL", durum);
            Assert.Contains("bağlanılamadı", mesaj);
        }

        [Fact]
        public void YedekleVeGeriYukle_AyniVeriyiGeriVerir()
        {
            var veri = TestOrtami.TemizVeri();
            using var sunucu = Sunucu(veri);
            veri.Urunler.Add(new MarketUrun { ID = 50, Barkod = "8699999000050", UrunAdi = "Bulut Deneme Ürünü", SatisFiyati = 12.5m, StokMiktari = 7 });
            MarketVeritabani.Kaydet();

            var yedek = MaviBulutYedekMotoru.SimdiBulutaYedekleAsync(silentMode: false, buluttanGeriYuklemeSonrasiMu: false).GetAwaiter().GetResult();
            Assert.True(yedek.Basarili, yedek.Mesaj);
            // Exactly one backup must be on the server, and the local last-backup text must have
            // left its default value.
            Assert.Single(sunucu.Yedekler);
            Assert.NotEqual("Henüz Yedeklenmedi", veri.SonBulutYedekTarihi);

            // Yerel veri bozulur, sonra buluttaki son yedek geri yüklenir.
            veri.Urunler.RemoveAll(u => u.ID == 50);
            veri.Urunler.Add(new MarketUrun { ID = 51, Barkod = "8699999000051", UrunAdi = "Sonradan Eklenen" });
            MarketVeritabani.Kaydet();

            var geri = MaviBulutYedekMotoru.BuluttanGeriYukleAsync().GetAwaiter().GetResult();

            Assert.True(geri.Basarili, geri.Mesaj);
            // Single with a predicate also proves product 50 is not duplicated after the restore.
            var u = Assert.Single(MarketVeritabani.Veri.Urunler, x => x.ID == 50);
            Assert.Equal("Bulut Deneme Ürünü", u.UrunAdi);
            Assert.Equal(7, u.StokMiktari);
            Assert.DoesNotContain(MarketVeritabani.Veri.Urunler, x => x.ID == 51);
            // Son yedek tarihi geri yüklenen yedeğinkidir (dosyası o tarih yazılmadan önce okunmuştu).
            var yedekTarihi = DateTime.ParseExact(sunucu.Yedekler.Single().Tarih, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            Assert.Equal(yedekTarihi.ToString("dd.MM.yyyy HH:mm"), MarketVeritabani.Veri.SonBulutYedekTarihi);
        }

        [Fact]
        public void GeriYukle_BuCihazinYedegiYoksaVeriyeDokunmaz()
        {
            var veri = TestOrtami.TemizVeri();
            using var sunucu = Sunucu(veri);
            int urunSayisi = veri.Urunler.Count;

            var geri = MaviBulutYedekMotoru.BuluttanGeriYukleAsync().GetAwaiter().GetResult();

            Assert.False(geri.Basarili);
            // Assert.Same proves the in-memory store was not replaced when no backup exists for
            // this device.
            Assert.Same(veri, MarketVeritabani.Veri);
            Assert.Equal(urunSayisi, veri.Urunler.Count);
        }

        [Fact]
        public void CanliSinyal_SunucudaKaydedilir()
        {
            var veri = TestOrtami.TemizVeri();
            using var sunucu = Sunucu(veri);

            // The radar is started before the single signal is sent.
            MaviBulutYedekMotoru.CanliRadarBaslat();
            MaviBulutYedekMotoru.CanliSinyalGonderAsync().GetAwaiter().GetResult();

            // Each recorded signal begins with the device code and a pipe.
            Assert.Contains(sunucu.Sinyaller, s => s.StartsWith(MarketLisans.CihazKoduAl() + "|"));
        }

        private static VeresiyeMusteri BorcluMusteri(MarketVeriDeposu veri)
        {
            var m = new VeresiyeMusteri { ID = 1, AdSoyad = "Ayşe Yılmaz", Telefon = "05551112233" };
            veri.Musteriler.Add(m);
            // A sale of 100 and a collection of 40 give a balance of 60. The collection lowers the
            // debt even though it is passed as a positive amount.
            MarketVeritabani.CariHareketEkle(1, m.AdSoyad, "Veresiye Satış", "Fiş #1", 100m, "admin");
            MarketVeritabani.CariHareketEkle(1, m.AdSoyad, "Nakit Tahsilat", "", 40m, "admin");
            return m;
        }

        [Fact]
        public void BakiyeGonderimi_SunucununHesapladigiBakiyeyleYanitlanir()
        {
            var veri = TestOrtami.TemizVeri();
            using var sunucu = Sunucu(veri);
            // An active subscription is registered and queried first. The later assert that
            // BulutYedekModuluAktif is true relies on this query.
            sunucu.Abonelikler[MarketLisans.CihazKoduAl()] = DateTime.Today.AddDays(10).ToString("yyyy-MM-dd");
            MaviBulutYedekMotoru.AbonelikDurumuSorgulaAsync().GetAwaiter().GetResult();
            var m = BorcluMusteri(veri);
            Assert.Equal(60m, m.Bakiye);

            // Cari penceresinin her yenilemesinde çağrılan canlı gönderim (MusteriCariMerkeziForm.YenidenYukle).
            VeresiyeBulutServisi.CanliGuncelleArkaPlanda(m);
            BulutSunucusu.VeresiyeMusterisi kayit = null;
            // The server keys customers by the trimmed device code, a slash and the customer ID.
            // Waiting continues until that record holds both movements, or 400 × 50 ms have
            // passed.
            for (int i = 0; i < 400 && (kayit == null || kayit.Hareketler.Count < 2); i++) { Thread.Sleep(50); sunucu.VeresiyeMusterileri.TryGetValue(MarketLisans.CihazKoduAl().Trim() + "/1", out kayit); }

            Assert.NotNull(kayit);
            Assert.Equal(2, kayit.Hareketler.Count);
            Assert.True(veri.BulutYedekModuluAktif);

            // Sunucu bakiyeyi modelin dediği gibi metin olarak döner; yanıt okunur ve ekstre bağlantısı gelir (WhatsApp paylaşımı).
            var yanit = VeresiyeBulutServisi.SenkronizeEtAsync("1", m.AdSoyad, m.Telefon, m.Bakiye, new List<VeresiyeHareketDto>()).GetAwaiter().GetResult();
            Assert.True(yanit.Ok, yanit.Hata);
            Assert.Equal(60m, decimal.Parse(yanit.GuncelBakiye, System.Globalization.CultureInfo.InvariantCulture));
            Assert.StartsWith("http://127.0.0.1:", yanit.Link);
        }

        [Fact]
        public void BakiyeGonderimi_ModulPasifkenYalnizcaDurumBildirilir()
        {
            var veri = TestOrtami.TemizVeri();
            using var sunucu = Sunucu(veri);
            // No subscription was queried here, so the cloud module stays passive.
            var m = BorcluMusteri(veri);

            var yanit = VeresiyeBulutServisi.SenkronizeEtAsync("1", m.AdSoyad, m.Telefon, m.Bakiye, new List<VeresiyeHareketDto>()).GetAwaiter().GetResult();

            Assert.False(yanit.Ok);
            Assert.Contains("PASİF", yanit.Hata);
            // The status report is sent in the background, so the test polls until the server has
            // logged one.
            for (int i = 0; i < 400 && sunucu.DurumKayitlari.Count == 0; i++) Thread.Sleep(50);
            Assert.Contains(sunucu.DurumKayitlari, d => d.EndsWith("bulut_aktif=0"));
            // While passive, no customer data may reach the server.
            Assert.Empty(sunucu.VeresiyeMusterileri);
        }
    }
}
