/*
 * Starts the main window after login and presses every menu button in turn. Each page must fill
 * the content panel, and no permission or error message may appear.
 */
using RalroRa;

namespace RalroRa.Tests
{
    public class FormBaslangicTests
    {
        [Fact]
        public void Program_giristen_sonra_ana_pencereyi_kurar_ve_her_menu_sayfasini_acar()
        {
            var gorulenler = TestOrtami.AnaPencerede(form =>
            {
                Assert.Equal("Admin", Form1.AktifKullanici.Rol);
                // Menu buttons are the buttons whose Tag is a string page code.
                var menu = TestOrtami.TumKontroller(form).OfType<Button>().Where(b => b.Tag is string).ToDictionary(b => (string)b.Tag);
                var icerik = TestOrtami.TumKontroller(form).OfType<Panel>().First(p => p.Dock == DockStyle.Fill && p.Parent == form);
                foreach (var kod in new[] { "POS", "Urunler", "Etiket", "Musteriler", "Toptancilar", "Fisler", "ZRaporu", "Personel", "Ayarlar" })
                {
                    menu[kod].PerformClick();
                    // Processes pending messages before the page content is counted.
                    Application.DoEvents();
                    Assert.True(icerik.Controls.Count > 0, kod + " sayfası boş açıldı");
                }
            });
            Assert.DoesNotContain(gorulenler, g => g.Contains("YETKİSİZ") || g.Contains("Hata"));
        }
    }
}
