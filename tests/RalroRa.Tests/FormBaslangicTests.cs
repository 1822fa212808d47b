using RalroRa;

namespace RalroRa.Tests
{
    public class FormBaslangicTests
    {
        [Fact]
        public void Program_giristen_sonra_ana_pencereyi_kurar_ve_her_menu_sayfasini_acar()
        {
            TestOrtami.TemizVeri(yoneticiIleGir: false);
            var gorulenler = new List<string>();
            TestOrtami.Sta(() =>
            {
                // Giriş ekranı: seçili kullanıcı (admin) için PIN yazılıp giriş düğmesine basılır.
                var zamanlayici = TestOrtami.PencereleriYanitla(gorulenler, f =>
                {
                    if (f is LoginForm giris)
                    {
                        TestOrtami.TumKontroller(giris).OfType<TextBox>().First(t => t.PasswordChar != '\0').Text = "1234";
                        TestOrtami.TumKontroller(giris).OfType<Button>().First(b => b.Text.StartsWith("✓ SİSTEME GİRİŞ")).PerformClick();
                    }
                });
                using var form = new Form1();
                Assert.Equal("Admin", Form1.AktifKullanici.Rol);
                form.Show();

                var menu = TestOrtami.TumKontroller(form).OfType<Button>().Where(b => b.Tag is string).ToDictionary(b => (string)b.Tag);
                var icerik = TestOrtami.TumKontroller(form).OfType<Panel>().First(p => p.Dock == DockStyle.Fill && p.Parent == form);
                foreach (var kod in new[] { "POS", "Urunler", "Etiket", "Musteriler", "Toptancilar", "Fisler", "ZRaporu", "Personel", "Ayarlar" })
                {
                    menu[kod].PerformClick();
                    Application.DoEvents();
                    Assert.True(icerik.Controls.Count > 0, kod + " sayfası boş açıldı");
                }
                zamanlayici.Stop();
                form.Close();
            });
            Assert.DoesNotContain(gorulenler, g => g.Contains("YETKİSİZ") || g.Contains("Hata"));
        }
    }
}
