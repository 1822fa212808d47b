using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Threading;
using RalroRa;
using RalroRa.Servisler;

// Testler aynı statik veri deposunu (MarketVeritabani.Veri) kullanır: sırayla çalışırlar.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalroRa.Tests
{
    /// <summary>Testlerin ortak ortamı: temiz veri, tr-TR kültürü, STA iş parçacığı ve açılan pencerelere yanıt.</summary>
    internal static class TestOrtami
    {
        /// <summary>Boş bir veri deposu kurar (kayıt dosyası her testte silinir), tr-TR'yi ve yönetici oturumunu açar.</summary>
        public static MarketVeriDeposu TemizVeri(bool yoneticiIleGir = true)
        {
            // Önceki bir test bu iş parçacığında denetim kurduysa WinForms eşitleme bağlamı kalmıştır; zaman uyumsuz
            // çağrıları beklerken kilitlenmemek için temizlenir.
            SynchronizationContext.SetSynchronizationContext(null);
            var tr = new CultureInfo("tr-TR");
            CultureInfo.DefaultThreadCurrentCulture = tr; CultureInfo.DefaultThreadCurrentUICulture = tr;
            Thread.CurrentThread.CurrentCulture = tr; Thread.CurrentThread.CurrentUICulture = tr;
            foreach (var f in Directory.GetFiles(AppContext.BaseDirectory, "*.json").Concat(Directory.GetFiles(AppContext.BaseDirectory, "*.cfg")))
                if (!f.EndsWith(".deps.json") && !f.EndsWith(".runtimeconfig.json")) File.Delete(f);
            var yedekler = Path.Combine(AppContext.BaseDirectory, "Yedekler_5_Katmanli");
            if (Directory.Exists(yedekler)) Directory.Delete(yedekler, true);
            MarketVeritabani.DosyaYolu = Path.Combine(AppContext.BaseDirectory, "MarketOtomasyon_Veritabani.json");
            MarketVeritabani.Veri = new MarketVeriDeposu();
            MarketVeritabani.Yukle();
            // Kodda yazılı dış adresler (yazarkasa IP'si, bulut ve eşitleme sunucuları) bu makineye, kapalı bir porta
            // yöneltilir: hiçbir test onlara gitmez. Yer tutucu sunucu kullanan testler kendi adreslerini yazar.
            MarketVeritabani.Veri.YazarkasaIpPort = "127.0.0.1:9";
            MarketVeritabani.Veri.HuginBaseUrl = "http://127.0.0.1:9/backend/v1";
            MarketVeritabani.Veri.BulutSunucuUrl = "http://127.0.0.1:9/bulut/yedek_api.php";
            MarketVeritabani.Kaydet();
            VeresiyeBulutServisi.AyarlariKaydet(new VeresiyeBulutAyarModel { SyncUrl = "http://127.0.0.1:9/veresiye/veresiye_sync.php" });
            Form1.AktifKullanici = yoneticiIleGir ? MarketVeritabani.Veri.Kullanicilar.First(k => k.Rol == "Admin") : null;
            return MarketVeritabani.Veri;
        }

        /// <summary>İşi bir STA iş parçacığında çalıştırır (WinForms bunu ister); hatayı teste geri fırlatır.</summary>
        public static void Sta(Action is_)
        {
            Exception hata = null;
            var kultur = Thread.CurrentThread.CurrentCulture;
            var t = new Thread(() =>
            {
                Thread.CurrentThread.CurrentCulture = kultur; Thread.CurrentThread.CurrentUICulture = kultur;
                // Mono: WindowsFormsSynchronizationContext posts through ONE static control made on the first UI thread;
                // a fresh STA thread needs its own, or await continuations go to a dead thread.
                var kontrol = new Control(); kontrol.CreateControl();
                typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)?.SetValue(null, kontrol);
                try { is_(); } catch (Exception ex) { hata = ex; }
                finally { foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) { try { f.Dispose(); } catch { } } }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            if (!t.Join(TimeSpan.FromMinutes(2))) throw new TimeoutException("STA işi 2 dakikada bitmedi (bekleyen bir pencere mi var?)");
            if (hata != null) ExceptionDispatchInfo.Capture(hata).Throw();
        }

        /// <summary>
        /// Kalıcı pencereler (ShowDialog, MessageBox) açıldıkça <paramref name="yanit"/> ile yanıtlanır; yanıt
        /// pencereyi kapatmazsa pencere verilen sonuçla kapatılır. Açılan her pencerenin başlığı listeye eklenir.
        /// STA iş parçacığında, pencereyi açacak koddan önce çağrılır; dönen zamanlayıcı durdurulabilir.
        /// </summary>
        public static System.Windows.Forms.Timer PencereleriYanitla(List<string> gorulenler, Action<Form> yanit = null, DialogResult sonuc = DialogResult.OK)
        {
            var zamanlayici = new System.Windows.Forms.Timer { Interval = 150 };
            var islenen = new HashSet<Form>();
            zamanlayici.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!f.Modal || !f.Visible || islenen.Contains(f)) continue;
                    islenen.Add(f);
                    gorulenler?.Add(f.Text + " | " + string.Join(" ", TumKontroller(f).OfType<Label>().Select(l => l.Text)));
                    yanit?.Invoke(f);
                    if (!f.IsDisposed && f.Visible) { f.DialogResult = sonuc; f.Close(); }
                }
            };
            zamanlayici.Start();
            return zamanlayici;
        }

        /// <summary>
        /// Veri hazırlanıp kaydedilir, program yönetici PIN'iyle giriş ekranından geçilerek açılır, istenirse menüden
        /// sayfa seçilir ve iş ana pencerede yapılır. Açılan kalıcı pencereler <paramref name="yanit"/> ile yanıtlanır;
        /// görülen pencerelerin başlıkları ve ileti metinleri döner.
        /// </summary>
        public static List<string> AnaPencerede(Action<Form1> is_, Action<Form> yanit = null, Action<MarketVeriDeposu> hazirla = null, string menuKodu = null)
        {
            var veri = TemizVeri(yoneticiIleGir: false);
            if (hazirla != null) { hazirla(veri); MarketVeritabani.Kaydet(); }
            var gorulenler = new List<string>();
            Sta(() =>
            {
                var z = PencereleriYanitla(gorulenler, f =>
                {
                    // Mono'nun MessageBox'ı metni etiket yerine kendisi çizer: metin listeye ayrıca yazılır.
                    if (f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(f) is string mesaj) gorulenler.Add(mesaj);
                    if (f is LoginForm giris)
                    {
                        TumKontroller(giris).OfType<TextBox>().First(t => t.PasswordChar != '\0').Text = "1234";
                        TumKontroller(giris).OfType<Button>().First(b => b.Text.StartsWith("✓ SİSTEME GİRİŞ")).PerformClick();
                    }
                    else yanit?.Invoke(f);
                });
                using var form = new Form1();
                form.Show();
                Application.DoEvents();
                if (menuKodu != null)
                {
                    TumKontroller(form).OfType<Button>().First(b => (b.Tag as string) == menuKodu).PerformClick();
                    Application.DoEvents();
                }
                is_(form);
                z.Stop();
                Form1.MusteriEkrani?.Close(); Form1.MusteriEkrani = null;
                form.Close();
            });
            return gorulenler;
        }

        /// <summary>Bir denetimin altındaki bütün denetimler (derinlemesine).</summary>
        public static IEnumerable<Control> TumKontroller(Control kok)
        {
            foreach (Control c in kok.Controls)
            {
                yield return c;
                foreach (var alt in TumKontroller(c)) yield return alt;
            }
        }

        /// <summary>127.0.0.1 üzerinde boş bir TCP portu.</summary>
        public static int BosPort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0); l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
            return port;
        }
    }
}
