/*
 * Tests for the MarketVeritabani persistence layer, which keeps shared static state in Veri and
 * DosyaYolu. Most tests first call TestOrtami.TemizVeri and then modify the store it returns. They
 * then save, load or parse through MarketVeritabani and check the result. The tests cover a save
 * and load round trip in which the file is not written as plain JSON text, and loading a plain
 * JSON file. They also cover recovery from a backup when the main file is corrupt, the default
 * accounts, the amount parser, the 2500-entry log cap and a remembered database path.
 */
using System.Text;
using System.Text.Json;
using RalroRa;

namespace RalroRa.Tests
{
    public class VeriKatmaniTests
    {
        [Fact]
        public void Kaydet_sonra_Yukle_veriyi_sifreli_dosyadan_geri_getirir()
        {
            var veri = TestOrtami.TemizVeri();
            veri.Urunler.Add(new MarketUrun { ID = 99, Barkod = "8690000000099", UrunAdi = "Çay 1 kg", SatisFiyati = 187.5m, DepoStok = 12 });
            MarketVeritabani.Kaydet();

            // A plain JSON object would begin with '{', so a different first byte shows that
            // Kaydet did not write readable JSON.
            Assert.NotEqual((byte)'{', File.ReadAllBytes(MarketVeritabani.DosyaYolu)[0]);
            // An empty store replaces the in-memory data, so the values checked below can only
            // have come back from the file.
            MarketVeritabani.Veri = new MarketVeriDeposu();
            MarketVeritabani.Yukle();

            var u = MarketVeritabani.Veri.Urunler.Single(x => x.ID == 99);
            Assert.Equal("Çay 1 kg", u.UrunAdi);
            Assert.Equal(187.5m, u.SatisFiyati);
            Assert.Equal(12m, u.DepoStok);
        }

        [Fact]
        public void Yukle_duz_JSON_dosyasini_da_okur()
        {
            TestOrtami.TemizVeri();
            var duz = new MarketVeriDeposu { MarketAdi = "Düz Market" };
            // UTF8Encoding(false) writes no byte-order mark, so the file starts directly with '{'
            // and Yukle has to accept unencoded JSON.
            File.WriteAllText(MarketVeritabani.DosyaYolu, JsonSerializer.Serialize(duz), new UTF8Encoding(false));

            MarketVeritabani.Yukle();

            Assert.Equal("Düz Market", MarketVeritabani.Veri.MarketAdi);
        }

        [Fact]
        public void Bozuk_ana_dosyada_yedekten_yuklenir_ve_bozuk_kopya_saklanir()
        {
            var veri = TestOrtami.TemizVeri();
            veri.MarketAdi = "Yedekli Market";
            // Saving first lets the test expect a copy holding "Yedekli Market" to survive after
            // the main file is overwritten with non-JSON text.
            MarketVeritabani.Kaydet();
            File.WriteAllText(MarketVeritabani.DosyaYolu, "bozuk bozuk bozuk bozuk");

            MarketVeritabani.Veri = new MarketVeriDeposu();
            MarketVeritabani.Yukle();

            Assert.Equal("Yedekli Market", MarketVeritabani.Veri.MarketAdi);
            Assert.NotEmpty(Directory.GetFiles(Path.GetDirectoryName(MarketVeritabani.DosyaYolu), "*.BOZUK_SEMERE_*"));
            // The corrupt copies are deleted so they do not pile up in the shared data folder
            // across runs.
            foreach (var f in Directory.GetFiles(Path.GetDirectoryName(MarketVeritabani.DosyaYolu), "*.BOZUK_SEMERE_*")) File.Delete(f);
        }

        [Fact]
        public void Ilk_acilista_yonetici_Admin_kasiyer_Kasiyer_rolunde_olusur()
        {
            TestOrtami.TemizVeri();
            Assert.Contains(MarketVeritabani.Veri.Kullanicilar, k => k.KullaniciAdi == "admin" && k.Rol == "Admin");
            Assert.Contains(MarketVeritabani.Veri.Kullanicilar, k => k.KullaniciAdi == "kasiyer" && k.Rol == "Kasiyer"); // personel penceresinin rol listesinde
        }

        [Fact]
        public void GuvenliTutarOku_Turkce_ve_noktali_yazimlari_ayni_okur()
        {
            // "1.087,50 ₺" (dot grouping, comma decimal, currency sign) and "1,087.50" must both
            // give 1087.50. "12.000" must read as twelve thousand, not twelve, and unparsable text
            // gives 0 rather than an exception.
            Assert.Equal(1087.50m, MarketVeritabani.GuvenliTutarOku("1.087,50 ₺"));
            Assert.Equal(1087.50m, MarketVeritabani.GuvenliTutarOku("1,087.50"));
            Assert.Equal(12000m, MarketVeritabani.GuvenliTutarOku("12.000"));
            Assert.Equal(0m, MarketVeritabani.GuvenliTutarOku("abc"));
        }

        [Fact]
        public void LogEkle_en_fazla_2500_kayit_tutar_en_eskiyi_atar()
        {
            var veri = TestOrtami.TemizVeri();
            veri.SistemLoglari.Clear();
            // The log is filled exactly to the cap with IDs 1 to 2500.
            for (int i = 1; i <= 2500; i++) veri.SistemLoglari.Add(new SistemLog { ID = i, Detay = "eski" + i });

            MarketVeritabani.LogEkle("Deneme", "yeni kayıt");

            // With one more entry the count stays at 2500, ID 1 is dropped and the new entry is
            // last.
            Assert.Equal(2500, veri.SistemLoglari.Count);
            Assert.DoesNotContain(veri.SistemLoglari, l => l.ID == 1);
            Assert.Equal("yeni kayıt", veri.SistemLoglari.Last().Detay);
        }

        [Fact]
        public void VeritabaniYolunuDegistir_yeni_dosyadan_yukler_ve_yolu_hatirlar()
        {
            TestOrtami.TemizVeri();
            // A Guid in "N" format gives each run its own temporary folder.
            string ortak = Path.Combine(Path.GetTempPath(), "ralrora_ortak_" + Guid.NewGuid().ToString("N"), "ortak.json");
            Directory.CreateDirectory(Path.GetDirectoryName(ortak));
            File.WriteAllText(ortak, JsonSerializer.Serialize(new MarketVeriDeposu { MarketAdi = "Ortak Kasa" }), new UTF8Encoding(false));
            try
            {
                MarketVeritabani.VeritabaniYolunuDegistir(ortak);
                Assert.Equal("Ortak Kasa", MarketVeritabani.Veri.MarketAdi);

                // Pointing DosyaYolu elsewhere and reloading must bring back the full path of the
                // shared file, so Yukle prefers the remembered path over the current value.
                MarketVeritabani.DosyaYolu = "baska.json";
                MarketVeritabani.Yukle();
                Assert.Equal(Path.GetFullPath(ortak), MarketVeritabani.DosyaYolu);
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(ortak), true);
                // TemizVeri is called again after deleting the folder, so later tests do not start
                // from the removed shared file.
                TestOrtami.TemizVeri();
            }
        }
    }
}
