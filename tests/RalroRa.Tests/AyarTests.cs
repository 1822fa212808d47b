/*
 * Drives the settings page, the license window and the add-on module lock windows through their
 * real controls, then checks what reached the stored data in MarketVeritabani. UI steps run inside
 * TestOrtami.Sta. Form1 is opened through AyarlarSayfasiAc. Every button press that may raise a
 * modal window is wrapped between PencereleriYanitla and Stop, which collects window texts into a
 * list the asserts read. Tests share the static MarketVeritabani.Veri and its file, so each starts
 * from TestOrtami.TemizVeri. Tests that point the database elsewhere or write temp files undo that
 * in finally blocks.
 */
using System.Reflection;
using RalroRa;

namespace RalroRa.Tests
{
    /// <summary>Ayarlar sayfası (Form1.AyarlarSayfasi.cs), lisans ekranı ve ek modül kilitleri.</summary>
    public class AyarTests
    {
        /// <summary>Giriş penceresini yönetici ile geçip ana formu kurar ve Ayarlar sayfasını açar.</summary>
        internal static Form1 AyarlarSayfasiAc(List<string> gorulenler)
        {
            // This handler acts only on LoginForm. It types 1234, the PIN these tests use for the
            // administrator, into the masked box and presses the login button. Any other window
            // goes unhandled by it.
            var z = TestOrtami.PencereleriYanitla(gorulenler, f =>
            {
                if (f is not LoginForm giris) return;
                TestOrtami.TumKontroller(giris).OfType<TextBox>().First(t => t.PasswordChar != '\0').Text = "1234";
                Dugme(giris, "✓ SİSTEME GİRİŞ").PerformClick();
            });
            // The answerer is started before this constructor and stopped right after it. It
            // therefore covers only windows raised while the main form is being built, which is
            // where the login prompt is expected.
            var form = new Form1();
            z.Stop();
            form.Show();
            form.SayfaGoster("Ayarlar");
            // Windows seen during login and startup are dropped here. Callers can then assert on
            // exactly what their own clicks raised, as Assert.Single does in the lock tests.
            gorulenler.Clear();
            return form;
        }

        /// <summary>
        /// Buttons are matched by caption prefix because the captions start with an icon and
        /// continue with longer text. First throws when nothing matches, which fails the test at
        /// that point.
        /// </summary>
        internal static Button Dugme(Control kok, string basi) =>
            TestOrtami.TumKontroller(kok).OfType<Button>().First(b => b.Text.StartsWith(basi));

        /// <summary>Mono'nun dosya penceresine yol yazar ve onay düğmesine basar.</summary>
        private static void DosyaSec(Form f, string yol)
        {
            // The editable DropDown combo box is taken as the file-name field. The confirm button
            // is accepted as Save or Open, with or without the & mnemonic, so the same helper
            // serves both the backup and the restore dialog.
            var kutu = TestOrtami.TumKontroller(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown);
            kutu.Text = yol;
            TestOrtami.TumKontroller(f).OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open" || b.Text == "&Save" || b.Text == "&Open").PerformClick();
        }

        [Fact]
        public void FisVeMagazaAyarlari_SayfadanKaydedilirVeDosyadanGeriOkunur()
        {
            TestOrtami.TemizVeri();
            TestOrtami.Sta(() =>
            {
                var gorulen = new List<string>();
                var form = AyarlarSayfasiAc(gorulen);
                // Only editable text boxes are kept. Going by the asserts below, index 0 is the
                // receipt footer note and index 1 is the customer-display scrolling text.
                var kutular = TestOrtami.TumKontroller(form).OfType<TextBox>().Where(t => !t.ReadOnly).ToList();
                // The surrounding spaces are deliberate: the stored note is expected trimmed to
                // "Yine bekleriz".
                kutular[0].Text = "  Yine bekleriz  ";
                kutular[1].Text = "İNDİRİM HAFTASI";
                // Index 1 of the first combo box is expected to store "58mm Dar Termal Fiş" as the
                // paper size.
                TestOrtami.TumKontroller(form).OfType<ComboBox>().First().SelectedIndex = 1;
                TestOrtami.TumKontroller(form).OfType<CheckBox>().First(c => c.Text.Contains("KDV")).Checked = true;

                var z = TestOrtami.PencereleriYanitla(gorulen);
                Dugme(form, "✓ FİŞ VE MAĞAZA").PerformClick();
                z.Stop();
                Assert.Contains(gorulen, g => g.StartsWith("Mavi Bilişim"));
            });

            // A fresh, empty store is put in place before Yukle. The asserts then see only what
            // was written to the file, not the object the page edited in memory.
            MarketVeritabani.Veri = new MarketVeriDeposu();
            MarketVeritabani.Yukle();
            var v = MarketVeritabani.Veri;
            Assert.Equal("Yine bekleriz", v.FisAltNotu);
            Assert.Equal("İNDİRİM HAFTASI", v.MusteriEkraniKayanYazi);
            Assert.Equal("58mm Dar Termal Fiş", v.FisKagitBoyutu);
            Assert.True(v.FisteKdvGoster);
        }

        [Fact]
        public void Yedek_AlinirVeGeriYuklenince_AyniVeriDoner()
        {
            var v = TestOrtami.TemizVeri();
            v.FisAltNotu = "yedekteki not";
            // The note is saved to the file before the backup is taken, so the backup must contain
            // "yedekteki not".
            MarketVeritabani.Kaydet();
            string yedek = Path.Combine(Path.GetTempPath(), "ayar_yedek_" + Guid.NewGuid().ToString("N") + ".bak");
            try
            {
                TestOrtami.Sta(() =>
                {
                    var gorulen = new List<string>();
                    var form = AyarlarSayfasiAc(gorulen);
                    // One handler serves both the save dialog of the backup button and the open
                    // dialog of the restore button. It reacts only to windows that have an
                    // editable combo box and types the same temp path into them.
                    var z = TestOrtami.PencereleriYanitla(gorulen, f => { if (TestOrtami.TumKontroller(f).OfType<ComboBox>().Any(c => c.DropDownStyle == ComboBoxStyle.DropDown)) DosyaSec(f, yedek); });
                    Dugme(form, "💾 VERİTABANINI").PerformClick();
                    Assert.True(File.Exists(yedek));

                    // The data is changed and saved after the backup. Only a real restore can
                    // bring the note back to "yedekteki not".
                    MarketVeritabani.Veri.FisAltNotu = "sonradan değişti";
                    MarketVeritabani.Kaydet();
                    Dugme(form, "📂 .BAK YEDEK").PerformClick();
                    z.Stop();
                });
                Assert.Equal("yedekteki not", MarketVeritabani.Veri.FisAltNotu);
            }
            finally { File.Delete(yedek); }
        }

        [Fact]
        public void OrtakVeritabaniYolu_NetKilidiArkasinda_YanlisSifreReddedilir()
        {
            TestOrtami.TemizVeri();
            string eskiYol = MarketVeritabani.DosyaYolu;
            TestOrtami.Sta(() =>
            {
                var gorulen = new List<string>();
                var form = AyarlarSayfasiAc(gorulen);
                // Answering with Cancel dismisses the lock window without entering a key.
                var z = TestOrtami.PencereleriYanitla(gorulen, null, DialogResult.Cancel);
                Dugme(form, "🔗 ORTAK AĞ").PerformClick();
                z.Stop();
                // There is exactly one window because AyarlarSayfasiAc cleared the list. It proves
                // the lock came up instead of the shared-path dialog.
                Assert.Single(gorulen);
                Assert.Contains("EK MODÜL KİLİDİ", gorulen[0]);

                // Kilit penceresinde yanlış şifre: reddedilir, modül açılmaz.
                var kilit = new ServisModulKilitForm("Ortak Ağ & 2. Kasa (Çoklu Terminal)", "NET");
                kilit.Show();
                TestOrtami.TumKontroller(kilit).OfType<TextBox>().First(t => !t.ReadOnly).Text = "NET-0000-0000";
                z = TestOrtami.PencereleriYanitla(gorulen);
                Dugme(kilit, "AKTİF ET").PerformClick();
                z.Stop();
                Assert.StartsWith("HATA", gorulen.Last());
                Assert.False(kilit.Onaylandi);
            });
            // The rejected key must leave the multi-terminal flag off and the database path
            // unchanged.
            Assert.False(MarketVeritabani.Veri.CokluKasaModuluAktif);
            Assert.Equal(eskiYol, MarketVeritabani.DosyaYolu);
        }

        [Fact]
        public void OrtakVeritabaniYolu_Degisince_VeriYeniDosyadanYuklenir()
        {
            var v = TestOrtami.TemizVeri();
            string eskiYol = MarketVeritabani.DosyaYolu;
            string ortak = Path.Combine(Path.GetTempPath(), "ortak_" + Guid.NewGuid().ToString("N") + ".bak");
            try
            {
                v.FisAltNotu = "ortak kasa";
                MarketVeritabani.Kaydet();
                // The shared copy holds "ortak kasa", while the local file is then resaved with
                // "yerel". Reading "ortak kasa" after the switch shows the data was reloaded from
                // the new path.
                File.Copy(eskiYol, ortak);
                MarketVeritabani.Veri.FisAltNotu = "yerel";
                MarketVeritabani.Kaydet();

                MarketVeritabani.VeritabaniYolunuDegistir(ortak);
                Assert.Equal(ortak, MarketVeritabani.DosyaYolu);
                Assert.Equal("ortak kasa", MarketVeritabani.Veri.FisAltNotu);
            }
            finally { MarketVeritabani.VeritabaniYolunuDegistir(eskiYol); File.Delete(ortak); }
        }

        [Fact]
        public void LisansPaketi_OkunurAmaImzasiHataliysaReddedilir()
        {
            TestOrtami.TemizVeri();
            // Cihaz kodu doğru, imza yanlış: paket çözülür ve imza yüzünden reddedilir.
            string paket = "LSNB64:" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes($"{MarketLisans.CihazKoduAl()}|Deneme Market|1234567890|Adres|0000-0000"));
            Assert.False(MarketLisans.PaketiCozVeLisansla(paket, out string mesaj));
            Assert.Contains("İmzası Hatalı", mesaj);

            TestOrtami.Sta(() =>
            {
                var gorulen = new List<string>();
                var form = new MarketLisansForm();
                form.Show();
                // A key typed straight into the license window must raise the security-error
                // message box.
                TestOrtami.TumKontroller(form).OfType<TextBox>().First(t => !t.ReadOnly).Text = "LSN-0000-0000-TURKIYE";
                var z = TestOrtami.PencereleriYanitla(gorulen);
                Dugme(form, "PAKETİ ÇÖZ").PerformClick();
                z.Stop();
                Assert.Contains(gorulen, g => g.StartsWith("GÜVENLİK VE ŞİFRE HATASI"));
            });
            // Both failed attempts must leave the program unlicensed, with no key stored.
            Assert.False(MarketLisans.LisansliMi());
            Assert.Empty(MarketVeritabani.Veri.LisansAnahtarlari);
        }

        [Fact]
        public void YazarkasaAyarlari_OkcKilidiArkasindadir()
        {
            TestOrtami.TemizVeri();
            TestOrtami.Sta(() =>
            {
                var gorulen = new List<string>();
                var form = AyarlarSayfasiAc(gorulen);
                // The module lock window is cancelled, so the cash-register settings stay closed.
                var z = TestOrtami.PencereleriYanitla(gorulen, null, DialogResult.Cancel);
                Dugme(form, "🏧 YAZARKASA POS").PerformClick();
                z.Stop();
                Assert.Single(gorulen);
                Assert.Contains("EK MODÜL KİLİDİ", gorulen[0]);
            });
            Assert.False(MarketVeritabani.Veri.YazarkasaModuluAktif);
        }
    }
}
