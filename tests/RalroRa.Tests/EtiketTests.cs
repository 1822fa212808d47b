/*
 * Tests label and receipt printing end to end. Pages are opened through CariAdimlari and buttons
 * are pressed, then the job that CUPS turns into a PDF is read back as text with pdftotext. UcUrun
 * seeds three products and a market name that the label checks look for. BasilanPdfMetni waits for
 * the oldest PDF written since the test began and deletes it once read, so each test sees only its
 * own print. FisiYazdir is shared with the cash register tests: it presses the receipt preview's
 * print button while a timer dismisses printer dialogs. The last tests cover label size settings
 * and the cash drawer bytes written to a raw printer directory.
 */
using System.Diagnostics;
using RalroRa;

namespace RalroRa.Tests
{
    /// <summary>
    /// Etiket sayfası (EtiketSayfasi kapanışı), etiket ve fiş baskısı (CUPS üzerinden PDF yazıcısına), etiket ölçü ayarı ve para
    /// çekmecesi (winspool yer tutucusu). Baskı denetimleri varsayılan bir CUPS yazıcısı (cups-pdf) ister: README.
    /// </summary>
    public class EtiketTests
    {
        /// <summary>
        /// Replaces the product list with three items spanning two categories and two units. The
        /// label tests assert their names, prices, barcodes and units.
        /// </summary>
        static void UcUrun(MarketVeriDeposu v)
        {
            v.Urunler.Clear(); v.MarketAdi = "DENEME MARKET";
            v.Urunler.Add(new MarketUrun { ID = 3, Barkod = "8690000000003", UrunAdi = "Çay 1 kg", Kategori = "İÇECEK", Birim = "Adet", SatisFiyati = 100m });
            v.Urunler.Add(new MarketUrun { ID = 7, Barkod = "8690000000007", UrunAdi = "Kahve 100 g", Kategori = "İÇECEK", Birim = "Adet", SatisFiyati = 64.5m });
            v.Urunler.Add(new MarketUrun { ID = 9, Barkod = "8690000000009", UrunAdi = "Şeker 5 kg", Kategori = "GIDA", Birim = "Paket", SatisFiyati = 150m });
        }

        /// <summary>
        /// CUPS-PDF'in bu kullanıcı için yazdığı, verilen andan sonraki ilk PDF'in metni (pdftotext). Mono'nun PostScript
        /// çıktısında Latin-1 dışı harfler (ş, ğ, İ, ₺) metin olarak geri okunamaz; denetimler bu yüzden onlardan kaçınır.
        /// Boşluk dizileri teke indirilir: aralıklar makinenin yazı tiplerine göre değişir.
        /// </summary>
        internal static string BasilanPdfMetni(DateTime sonra)
        {
            // Looks in $HOME/PDF, or /root/PDF when HOME is unset, and in the CUPS-PDF spool
            // directory.
            var dizinler = new[] { Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "/root", "PDF"), "/var/spool/cups-pdf" };
            // Polls up to 240 times with a 250 ms pause, about a minute, before giving up with the
            // exception below.
            for (int i = 0; i < 240; i++)
            {
                // Takes the oldest PDF modified no earlier than one second before the start time,
                // scanning subdirectories too.
                var pdf = dizinler.Where(Directory.Exists).SelectMany(d => Directory.GetFiles(d, "*.pdf", SearchOption.AllDirectories))
                    .Where(f => File.GetLastWriteTime(f) >= sonra.AddSeconds(-1)).OrderBy(File.GetLastWriteTime).FirstOrDefault();
                if (pdf != null && new FileInfo(pdf).Length > 0)
                {
                    // Yazıcı dosyayı yazmayı bitirene dek (boyutu yarım saniye değişmeyene ve PDF okunana dek) beklenir.
                    for (long boyut = -1; boyut != new FileInfo(pdf).Length; System.Threading.Thread.Sleep(500)) boyut = new FileInfo(pdf).Length;
                    // -layout keeps columns roughly in place, and the trailing - sends the text to
                    // standard output. A failed conversion leaves the file in place for the next
                    // poll.
                    var p = Process.Start(new ProcessStartInfo("pdftotext", $"-layout \"{pdf}\" -") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false });
                    string metin = p.StandardOutput.ReadToEnd(); p.WaitForExit();
                    if (p.ExitCode == 0)
                    {
                        // Deleting the PDF once read keeps the next test from matching it.
                        File.Delete(pdf);
                        return System.Text.RegularExpressions.Regex.Replace(metin, " {2,}", " ");
                    }
                }
                System.Threading.Thread.Sleep(250);
            }
            throw new Exception("Baskı PDF'i gelmedi: varsayılan CUPS yazıcısı (cups-pdf) kurulu mu?");
        }

        [Fact]
        public void Etiket_sayfasi_arar_urunu_IDsiyle_secer_ve_secili_urunun_etiketlerini_basar()
        {
            // bas marks the start time, so only PDFs printed from now on are read.
            List<string> arama = null; var bas = DateTime.Now;
            var gorulen = CariAdimlari.Sayfada("Etiket", UcUrun, f =>
            {
                var dgv = CariAdimlari.Tablo(f, "Fiyat");
                // Types into the search box that shares a parent with the price grid. The search
                // leaves the matching row selected.
                TestOrtami.TumKontroller(f).OfType<TextBox>().First(t => t.Parent.Controls.Contains(dgv)).Text = "kahve";
                arama = CariAdimlari.Sutun(dgv, "ID"); // aramanın seçili bıraktığı satır, tıklanmadan basılır
                // Önizleme şablonu ve "Birim ve Tarih" kutusunu izler.
                var onizleme = TestOrtami.TumKontroller(f).OfType<Panel>().Single(p => p.BorderStyle == BorderStyle.FixedSingle && p.Height == 215);
                // Renders the preview panel to a PNG and returns it as Base64, so two renderings
                // can be compared as plain strings.
                string Ciz() { using var b = new Bitmap(onizleme.Width, onizleme.Height); onizleme.DrawToBitmap(b, new Rectangle(Point.Empty, b.Size)); using var m = new MemoryStream(); b.Save(m, System.Drawing.Imaging.ImageFormat.Png); return Convert.ToBase64String(m.ToArray()); }
                string kucuk = Ciz();
                TestOrtami.TumKontroller(f).OfType<ComboBox>().First(c => c.Items.Count == 4).SelectedIndex = 2; // 80x40 raf etiketi
                string raf = Ciz();
                var birimTarih = TestOrtami.TumKontroller(f).OfType<CheckBox>().Single(c => c.Text.StartsWith("Birim ve Tarih"));
                birimTarih.Checked = false; string rafYalin = Ciz(); birimTarih.Checked = true;
                // Changing the label size, and then the Birim ve Tarih box, must each change the
                // preview image.
                Assert.NotEqual(kucuk, raf); Assert.NotEqual(raf, rafYalin);
                // Three copies of each label.
                TestOrtami.TumKontroller(f).OfType<NumericUpDown>().Single().Value = 3;
                CariAdimlari.Dugme(f, "🖨️ SEÇİLİ ÜRÜN").PerformClick();
            }, p => CariAdimlari.Dugme(p, "🖨️ ETİKETLERİ YAZDIR").PerformClick());
            // Only ID 7, Kahve 100 g, matched the search text kahve.
            Assert.Equal(new[] { "7" }, arama);
            Assert.Contains(gorulen, g => g.Contains("Basılacak Çeşit: 1 Ürün\nHer Üründen: 3 Adet\nToplam Etiket: 3 Adet"));
            string pdf = BasilanPdfMetni(bas);
            // Splitting on the barcode yields one more piece than it has occurrences, so 3 here
            // means three labels carry it.
            Assert.Equal(3, pdf.Split(new[] { "8690000000007" }, StringSplitOptions.None).Length - 1);
            foreach (var s in new[] { "KAHVE 100 G", "64,50", "DENEME MARKET", "Birim Fiyat: 64,50", "/ 1 Adet" }) Assert.Contains(s, pdf);
            // Çay was not selected, so its name must not appear.
            Assert.DoesNotContain("ÇAY", pdf);
        }

        [Fact]
        public void Toplu_raf_etiketi_butun_urunleri_A4_sayfaya_basar()
        {
            var bas = DateTime.Now;
            // STOKTAKİ TÜM queues every product once, and the print button is then pressed in the
            // preview that opens.
            var gorulen = CariAdimlari.Sayfada("Etiket", UcUrun, f => CariAdimlari.Dugme(f, "📋 STOKTAKİ TÜM").PerformClick(),
                p => CariAdimlari.Dugme(p, "🖨️ ETİKETLERİ YAZDIR").PerformClick());
            Assert.Contains(gorulen, g => g.Contains("Basılacak Çeşit: 3 Ürün\nHer Üründen: 1 Adet"));
            string pdf = BasilanPdfMetni(bas);
            // Şeker is checked only through its price, unit and barcode, because its first letter
            // is not in Latin-1 and can't be read back.
            foreach (var s in new[] { "ÇAY 1 KG", "KAHVE 100 G", "150,00", "/ 1 Paket", "8690000000003", "8690000000007", "8690000000009" }) Assert.Contains(s, pdf);
        }

        // Fiş önizlemesi (FisTasarimiOlustur): başlığı ve YAZDIR düğmesi gizli metinlerdir (Es, kG). YAZDIR'ın açtığı
        // yazıcı penceresi ayrı bir zamanlayıcıyla Tamam'la kapatılır (yanıtlayan zamanlayıcı bu çağrı bitmeden çalışmaz);
        // başlığı listeye yazılır.
        internal static void FisiYazdir(Form p, List<string> yaziciPencereleri)
        {
            // Does nothing for any window other than the receipt preview.
            if (p.Text != "Es") return;
            // A WinForms timer ticks on the UI thread, so its ticks run inside the modal loop that
            // PerformClick enters.
            var z = new System.Windows.Forms.Timer { Interval = 150 };
            z.Tick += (s, e) =>
            {
                // ToList copies the matching forms first, because closing a form changes
                // Application.OpenForms during the loop.
                foreach (var d in Application.OpenForms.Cast<Form>().Where(d => d != p && d.Modal && d.Visible).ToList())
                {
                    yaziciPencereleri.Add(d.Text); d.DialogResult = DialogResult.OK; d.Close();
                }
            };
            z.Start();
            CariAdimlari.Dugme(p, "kG").PerformClick();
            // Stopped as soon as the print button returns, so the timer closes no later dialogs.
            z.Stop();
        }

        [Fact]
        public void Fisler_sayfasi_fisi_alt_not_ve_KDV_ile_yazicisina_dogrudan_basar()
        {
            // kaymalar starts at (99, -1), values that fail both checks below, so the test also
            // fails if the preview branch never ran.
            var bas = DateTime.Now; var yaziciPencereleri = new List<string>(); (int kagit, int yazdir) kaymalar = (99, -1);
            CariAdimlari.Sayfada("Fisler", v =>
            {
                // Footer note, VAT display and direct printing are switched on. Direct printing is
                // why no printer dialog is expected.
                UcUrun(v); v.FisAltNotu = "Yine bekleriz"; v.FisteKdvGoster = true; v.FisDirektBas = true;
                // The totals agree: 2 × 64.5 = 129, plus 1 × 100, gives 229, all paid in cash.
                var fis = new SatisFisi { ID = 42, FisNo = "F-000042", Tarih = DateTime.Today.AddHours(9), KasiyerAdi = "Kasa Bir", OdemeTuru = "Nakit", ToplamTutar = 229m, NakitTutar = 229m };
                fis.Kalemler.Add(new SepetKalemi { UrunAdi = "Kahve 100 g", Miktar = 2, BirimFiyat = 64.5m, SatisKdvOrani = 20 });
                fis.Kalemler.Add(new SepetKalemi { UrunAdi = "Tam Yağlı Beyaz Peynir 1 kg", Miktar = 1, BirimFiyat = 100m, SatisKdvOrani = 10 });
                v.SatisFisleri.Add(fis);
            }, f => CariAdimlari.Dugme(f, "🖨️ Bilgi Fişi Bas").PerformClick(),
                p =>
                {
                    // Ekranı dolduran önizlemede fiş ve yazdır düğmesi ortada, ekranın içinde kalır
                    if (p.Text == "Es") { p.Width = 1600; var kagit = p.Controls.OfType<Panel>().Single(); kaymalar = (kagit.Left + kagit.Width / 2 - p.ClientSize.Width / 2, CariAdimlari.Dugme(p, "kG").Left); }
                    FisiYazdir(p, yaziciPencereleri);
                });
            // The paper panel's centre must lie within 10 pixels of the centre of the widened
            // client area.
            Assert.InRange(kaymalar.kagit, -10, 10);
            Assert.True(kaymalar.yazdir > 0);
            Assert.Empty(yaziciPencereleri); // doğrudan basım
            string pdf = BasilanPdfMetni(bas);
            // The expected fragments are copied verbatim from the printed text, including the
            // characters that surround the values there.
            foreach (var s in new[] { "DENEME MARKET", "LyF-000042", "LZKasa Bir", "lANakit", "Kahve 100 g", "2cCAdetlC64,5cdlb20aP", "129,0cd",
                "Tam Ya", "1cCAdetlC100cdlb10aP", "229cd", "lH", "Yine bekleriz", "Jp2lh3lI" })
                Assert.Contains(s, pdf);
        }

        [Fact]
        public void Etiket_olcu_ayari_kucuk_olcuyu_reddeder_gecerli_degerleri_yazar_aralik_disi_puntoyu_atlar()
        {
            var v = TestOrtami.TemizVeri();
            // Opens the label size form and records any message boxes it shows.
            var gorulen = CariAdimlari.Pencerede(() => new EtiketOlcuAyarForm(), f =>
            {
                var k = CariAdimlari.Kutular(f);
                Assert.Equal("60", k[0].Text);
                // A 12 mm width is refused with a warning, and the stored 60 stays.
                k[0].Text = "12"; CariAdimlari.Dugme(f, "Ayarları Kaydet").PerformClick();
                Assert.Equal(60.0, v.EtiketGenislikMm);
                // As the asserts below show, boxes 0–5 are width, height, X offset, Y offset,
                // price point size and name point size. 50,5 uses the Turkish decimal comma.
                k[0].Text = "50,5"; k[1].Text = "30"; k[2].Text = "3"; k[3].Text = "-2"; k[4].Text = "60"; k[5].Text = "11";
                // Orientation index 1 is stored as 90 degrees.
                TestOrtami.TumKontroller(f).OfType<ComboBox>().Single().SelectedIndex = 1;
                CariAdimlari.Dugme(f, "Ayarları Kaydet").PerformClick();
            });
            Assert.Contains(gorulen, g => g.StartsWith("Uyarı"));
            Assert.Equal(50.5, v.EtiketGenislikMm); Assert.Equal(30.0, v.EtiketYukseklikMm); Assert.Equal(90, v.EtiketAciDerece);
            // A price point size of 60 is out of range and skipped, leaving 16, while the name
            // size 11 is saved.
            Assert.Equal(3, v.EtiketKaydirX); Assert.Equal(-2, v.EtiketKaydirY); Assert.Equal(16f, v.EtiketFiyatPunt); Assert.Equal(11f, v.EtiketAdPunt);
        }

        [Fact]
        public void Para_cekmecesi_ESC_p_komutunu_ham_yaziciya_gonderir()
        {
            // Starts from an empty directory, so Assert.Single sees only the output of this call.
            var dizin = Path.Combine(Path.GetTempPath(), "ralrora-ham-yazici-test");
            if (Directory.Exists(dizin)) Directory.Delete(dizin, true);
            // Points the raw printer stub at that directory, where the job is written as a .bin
            // file named after the printer.
            Environment.SetEnvironmentVariable("RALRORA_HAM_YAZICI_DIZINI", dizin);
            Form1.ParaCekmecesiAc();
            var dosya = Assert.Single(Directory.GetFiles(dizin, "*.bin"));
            // The drawer command goes to the default printer reported by PrinterSettings.
            Assert.Equal(new System.Drawing.Printing.PrinterSettings().PrinterName + ".bin", Path.GetFileName(dosya));
            // The whole job must be exactly these five bytes, beginning with ESC p.
            Assert.Equal(new byte[] { 0x1B, 0x70, 0x00, 0x19, 0xFA }, File.ReadAllBytes(dosya));
        }
    }
}
