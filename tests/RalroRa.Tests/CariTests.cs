/*
 * Tests the credit-customer features: the customers page of Form1, the customer card, the
 * collection and debt window, the account window MusteriCariMerkeziForm, the aging list, the
 * customer picker, and the balance rules in MarketVeritabani. CariAdimlari holds the shared steps.
 * Sayfada runs work on a Form1 page through TestOrtami.AnaPencerede. Pencerede shows one dialog
 * inside TestOrtami.Sta. Small finders locate buttons, grids and text boxes by caption, column
 * name or position. Values are copied out of the UI callbacks into locals and asserted after the
 * windows are gone. Balance tests check both the stored movement amounts and the customer's
 * Bakiye.
 */
using System.Reflection;
using RalroRa;

namespace RalroRa.Tests
{
    /// <summary>Veresiye ve toptancı testlerinin ortak adımları.</summary>
    internal static class CariAdimlari
    {
        /// <summary>
        /// Veri hazırlanıp kaydedilir, ana pencere yönetici PIN'iyle açılır ve menüden sayfa seçilir; açılan kalıcı
        /// pencereler <paramref name="yanit"/> ile yanıtlanır. Görülen pencere başlıkları döner.
        /// </summary>
        public static List<string> Sayfada(string menuKodu, Action<MarketVeriDeposu> hazirla, Action<Form1> is_, Action<Form> yanit = null)
            => TestOrtami.AnaPencerede(is_, yanit, hazirla, menuKodu);

        /// <summary>Bir iletişim penceresini kalıcı olmadan gösterir (düğmeler ancak görünürken tıklanır), işi yapar, kapatır.</summary>
        public static List<string> Pencerede(Func<Form> olustur, Action<Form> is_, Action<Form> yanit = null, DialogResult sonuc = DialogResult.OK)
        {
            var gorulenler = new List<string>();
            TestOrtami.Sta(() =>
            {
                // The answerer runs before the form is created, so windows raised by the
                // constructor or by is_ are answered with yanit and sonuc.
                var z = TestOrtami.PencereleriYanitla(gorulenler, yanit, sonuc);
                var f = olustur();
                f.Show();
                // Pending window messages from Show are processed before is_ touches the controls.
                Application.DoEvents();
                is_(f);
                z.Stop();
                // is_ may already have closed the form, for example through a save button. Calling
                // Close on a disposed form would throw.
                if (!f.IsDisposed) f.Close();
            });
            return gorulenler;
        }

        public static Button Dugme(Control kok, string bas) => TestOrtami.TumKontroller(kok).OfType<Button>().First(b => b.Text.StartsWith(bas));
        /// <summary>
        /// This relies on the save or confirm button being the last button created other than "✖
        /// Vazgeç".
        /// </summary>
        public static Button KaydetDugmesi(Control kok) => TestOrtami.TumKontroller(kok).OfType<Button>().Last(b => b.Text != "✖ Vazgeç");
        /// <summary>
        /// It picks the first grid that has the column, so a column name unique to the wanted grid
        /// must be passed.
        /// </summary>
        public static DataGridView Tablo(Control kok, string sutun) => TestOrtami.TumKontroller(kok).OfType<DataGridView>().First(d => d.Columns.Contains(sutun));
        /// <summary>
        /// Text boxes come back in TumKontroller order. Tests index into this list by position, as
        /// noted at each use.
        /// </summary>
        public static List<TextBox> Kutular(Control kok) => TestOrtami.TumKontroller(kok).OfType<TextBox>().ToList();
        public static string Hucre(DataGridView d, int satir, string sutun) => d.Rows[satir].Cells[sutun].Value?.ToString();
        public static List<string> Sutun(DataGridView d, string sutun) => d.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[sutun].Value?.ToString()).ToList();

        /// <summary>Satırı kullanıcının tıkladığı gibi seçer (ilk görünür hücre güncel hücre olur).</summary>
        public static void Sec(DataGridView d, int satir)
        {
            // WinForms refuses to make a hidden cell current, so the first visible cell is used.
            // Clearing the selection then leaves only this row selected.
            d.CurrentCell = d.Rows[satir].Cells.Cast<DataGridViewCell>().First(c => c.Visible);
            d.ClearSelection(); d.Rows[satir].Selected = true;
        }

        /// <summary>
        /// It calls a protected On… method by reflection, matching the exact argument type. This
        /// raises events such as CellContentClick that have no public trigger. A wrong method name
        /// makes GetMethod return null and the call fail.
        /// </summary>
        public static void Olay(Control c, string yontem, EventArgs e) =>
            c.GetType().GetMethod(yontem, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });
    }

    /// <summary>Veresiye cari sayfası, müşteri dialogları, cari hesap (ekstre) penceresi, yaşlandırma ve bakiye kuralları.</summary>
    public class CariTests
    {
        /// <summary>
        /// Bakiye is set directly and no movement is written, so the balance and the movements can
        /// disagree until a recalculation, as the test with 999 shows.
        /// </summary>
        static VeresiyeMusteri Musteri(MarketVeriDeposu v, int id, string ad, decimal bakiye = 0, decimal limit = 0, string tel = "5550000000")
        {
            var m = new VeresiyeMusteri { ID = id, AdSoyad = ad, Telefon = tel, AdresNot = "", KrediLimiti = limit, Bakiye = bakiye };
            v.Musteriler.Add(m);
            return m;
        }

        static VeresiyeMusteri Bul(int id) => MarketVeritabani.Veri.Musteriler.First(x => x.ID == id);
        /// <summary>
        /// Movements are matched by customer ID, not name. Customers sharing a name stay apart.
        /// </summary>
        static List<CariHareket> Hareketler(int id) => MarketVeritabani.Veri.CariHareketler.Where(x => x.MusteriID == id).ToList();

        // ---------------------------------------------------------------- sayfa

        [Fact]
        public void Sayfa_musterileri_borca_gore_dizer_alacak_toplamini_gosterir_ve_arar()
        {
            List<string> tumu = null, arama = null; string toplam = null, bulunan = null;
            CariAdimlari.Sayfada("Musteriler", v =>
            {
                // The balances are 120, -30 and 50. Ali's phone is the only one containing 532111.
                Musteri(v, 1, "Ayşe Yılmaz", 120); Musteri(v, 2, "Mehmet Kaya", -30); Musteri(v, 3, "Ali Demir", 50, tel: "5321112233");
            }, f =>
            {
                var dgv = CariAdimlari.Tablo(f, "AdSoyad");
                var lbl = TestOrtami.TumKontroller(f).OfType<Label>().First(l => l.Text.Contains("Alacağımız"));
                tumu = CariAdimlari.Sutun(dgv, "AdSoyad"); toplam = lbl.Text;
                // The search box is the only text box next to the new-customer button. Typing part
                // of a phone number filters the grid.
                CariAdimlari.Dugme(f, "➕ Yeni Veresiye").Parent.Controls.OfType<TextBox>().Single().Text = "532111";
                arama = CariAdimlari.Sutun(dgv, "AdSoyad"); bulunan = lbl.Text;
            });
            // Rows are ordered by debt, highest first: 120, 50, -30.
            Assert.Equal(new[] { "Ayşe Yılmaz", "Ali Demir", "Mehmet Kaya" }, tumu);
            // Only positive balances are summed, 120 + 50 = 170. Including Mehmet's -30 would give
            // 140.
            Assert.Equal("Toplam Veresiye Alacağımız: 170,00 ₺", toplam);
            Assert.Equal(new[] { "Ali Demir" }, arama);
            Assert.Equal("Bulunan Alacaklar: 50,00 ₺", bulunan);
        }

        [Fact]
        public void Yeni_musteri_dugmesi_karti_acar_devir_borcu_hareket_olarak_yazilir_ve_listede_gorunur()
        {
            List<string> adlar = null;
            CariAdimlari.Sayfada("Musteriler", v => Musteri(v, 1, "Ayşe Yılmaz", 0), f =>
            {
                CariAdimlari.Dugme(f, "➕ Yeni Veresiye").PerformClick();
                Application.DoEvents();
                adlar = CariAdimlari.Sutun(CariAdimlari.Tablo(f, "AdSoyad"), "AdSoyad");
            }, yanit: d =>
            {
                if (d is not MarketMusteriForm) return;
                var k = CariAdimlari.Kutular(d); // ad, telefon, limit, devir borç, not
                k[0].Text = "Hasan Öz"; k[1].Text = "05551234567"; k[2].Text = "500"; k[3].Text = "250"; k[4].Text = "Mahalle Sakini";
                CariAdimlari.KaydetDugmesi(d).PerformClick();
            });
            var m = MarketVeritabani.Veri.Musteriler.Single(x => x.AdSoyad == "Hasan Öz");
            // Hasan goes first because his 250 opening debt exceeds Ayşe's 0.
            Assert.Equal(new[] { "Hasan Öz", "Ayşe Yılmaz" }, adlar);
            Assert.Equal(500m, m.KrediLimiti);
            Assert.Equal(250m, m.Bakiye);
            // The opening debt is kept both as the balance and as one "Açılış Devir Borcu"
            // movement of 250.
            var h = Assert.Single(Hareketler(m.ID));
            Assert.Equal("Açılış Devir Borcu", h.IslemTuru);
            Assert.Equal(250m, h.Tutar);
        }

        [Fact]
        public void Musteri_karti_duzenlemede_bilgileri_yerinde_degistirir()
        {
            var v = TestOrtami.TemizVeri();
            var m = Musteri(v, 1, "Ayşe Yılmaz", 80, 100);
            CariAdimlari.Pencerede(() => new MarketMusteriForm(m), f =>
            {
                var k = CariAdimlari.Kutular(f);
                k[0].Text = "Ayşe Yılmaz Kara"; k[1].Text = "5559998877"; k[2].Text = "300";
                CariAdimlari.KaydetDugmesi(f).PerformClick();
            });
            // Editing changes the passed object in place and adds no second customer.
            Assert.Single(v.Musteriler);
            Assert.Equal("Ayşe Yılmaz Kara", m.AdSoyad);
            Assert.Equal("5559998877", m.Telefon);
            Assert.Equal(300m, m.KrediLimiti);
        }

        [Fact]
        public void Musteri_karti_okunamayan_devir_borcunda_uyarir_borcu_silmez()
        {
            var v = TestOrtami.TemizVeri();
            var m = Musteri(v, 1, "Ayşe Yılmaz", 80, 100);
            var gorulen = CariAdimlari.Pencerede(() => new MarketMusteriForm(m), f =>
            {
                // Index 3 is the opening-debt box. The thousand-separated text must be rejected
                // with a warning and leave the balance at 80.
                CariAdimlari.Kutular(f)[3].Text = "1.234,50";
                CariAdimlari.KaydetDugmesi(f).PerformClick();
            });
            Assert.Contains(gorulen, g => g.StartsWith("Geçersiz Değer"));
            Assert.Equal(80m, m.Bakiye);
        }

        // ---------------------------------------------------------------- cari hesap penceresi

        [Fact]
        public void Detay_dugmesi_cari_hesabi_acar_isaretler_ve_saat_dogru_acilis_kayitlari_degistirmez()
        {
            string saat = null, tutar = null, meblag = null, baslik = null; int satir = 0;
            CariAdimlari.Sayfada("Musteriler", v =>
            {
                Musteri(v, 1, "Ayşe Yılmaz");
                MarketVeritabani.CariHareketEkle(1, "Ayşe Yılmaz", "Veresiye Satış", "F1 nolu satış fişi", 200m, "Kasa");
                MarketVeritabani.CariHareketEkle(1, "Ayşe Yılmaz", "Nakit Tahsilat", "Cari Tahsilat", -50m, "Kasa");
                // Aynı adlı başka bir müşterinin hareketi bu hesaba karışmaz.
                Musteri(v, 2, "Ayşe Yılmaz");
                MarketVeritabani.CariHareketEkle(2, "Ayşe Yılmaz", "Veresiye Satış", "F2 nolu satış fişi", 70m, "Kasa");
            }, f =>
            {
                var dgv = CariAdimlari.Tablo(f, "AdSoyad");
                CariAdimlari.Sec(dgv, 0);
                CariAdimlari.Dugme(f, "📂 Müşteri Detayı").PerformClick();
            }, yanit: d =>
            {
                if (d is not MusteriCariMerkeziForm) return;
                var g = CariAdimlari.Tablo(d, "Saat");
                // Row 0 is the newest movement, the collection, so its time must equal h[1]'s
                // time.
                satir = g.Rows.Count; saat = CariAdimlari.Hucre(g, 0, "Saat"); tutar = CariAdimlari.Hucre(g, 0, "Tutar"); meblag = CariAdimlari.Hucre(g, 0, "Meblağ");
                baslik = TestOrtami.TumKontroller(d).OfType<Label>().First(l => l.Text.StartsWith("Bakiye:")).Text;
            });
            var h = Hareketler(1);
            Assert.Equal(2, satir);
            Assert.Equal(h[1].Tarih.ToString("HH:mm"), saat);
            // The collection is shown as an absolute 50 marked [A]. The running balance after it
            // is 200 - 50 = 150.
            Assert.Equal("50,00₺ [A]", tutar);
            Assert.Equal("150,00 ₺", meblag);
            Assert.Equal("Bakiye:150,00 ₺", baslik);
            // Opening the window leaves the stored amounts as they were written, 200 and -50.
            Assert.Equal(new[] { 200m, -50m }, h.Select(x => x.Tutar));
            Assert.Equal(150m, Bul(1).Bakiye);
        }

        [Fact]
        public void Cari_hesap_acilinca_dosyaya_yazmaz()
        {
            var v = TestOrtami.TemizVeri();
            var m = Musteri(v, 1, "Ayşe Yılmaz");
            MarketVeritabani.CariHareketEkle(1, m.AdSoyad, "Veresiye Satış", "F1", 200m, "Kasa");
            // Dosya saati eskiye çekilir: dosya sisteminin saat çözünürlüğü ne olursa olsun yeniden yazılması görünür.
            var once = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            File.SetLastWriteTimeUtc(MarketVeritabani.DosyaYolu, once);
            // The window is only opened and closed. The unchanged file time then shows nothing was
            // saved.
            CariAdimlari.Pencerede(() => new MusteriCariMerkeziForm(m), f => { });
            Assert.Equal(once, File.GetLastWriteTimeUtc(MarketVeritabani.DosyaYolu));
            Assert.Equal(200m, v.CariHareketler.Single().Tutar);
        }

        [Fact]
        public void Tahsilat_havale_ile_borcu_dusurur()
        {
            var v = TestOrtami.TemizVeri();
            var m = Musteri(v, 1, "Ayşe Yılmaz");
            MarketVeritabani.CariHareketEkle(1, m.AdSoyad, "Veresiye Satış", "F1", 150m, "Kasa");
            // Passing true opens the window for a collection, while false is used below for adding
            // debt.
            CariAdimlari.Pencerede(() => new MarketTahsilatForm(m, true), f =>
            {
                TestOrtami.TumKontroller(f).OfType<ComboBox>().Single().SelectedItem = "Havale / EFT";
                CariAdimlari.Kutular(f)[0].Text = "60";
                CariAdimlari.KaydetDugmesi(f).PerformClick();
            });
            // The balance drops from 150 by 60 to 90. The movement is stored as -60 under the
            // chosen payment type.
            Assert.Equal(90m, m.Bakiye);
            var h = v.CariHareketler.Last();
            Assert.Equal("Havale / EFT", h.IslemTuru);
            Assert.Equal(-60m, h.Tutar);
        }

        [Fact]
        public void Borc_ekleme_limit_icinde_yazilir_limit_asiminda_uyari_kapatilinca_yazilmaz()
        {
            var v = TestOrtami.TemizVeri();
            var m = Musteri(v, 1, "Ayşe Yılmaz", limit: 100);
            CariAdimlari.Pencerede(() => new MarketTahsilatForm(m, false), f =>
            {
                CariAdimlari.Kutular(f)[0].Text = "70";
                CariAdimlari.KaydetDugmesi(f).PerformClick();
            });
            // 70 fits within the limit of 100 and is stored as a manual debt entry.
            Assert.Equal(70m, m.Bakiye);
            Assert.Equal("Manuel Borç Ekleme", v.CariHareketler.Single().IslemTuru);

            var gorulen = CariAdimlari.Pencerede(() => new MarketTahsilatForm(m, false), f =>
            {
                CariAdimlari.Kutular(f)[0].Text = "40";
                CariAdimlari.KaydetDugmesi(f).PerformClick();
            }, sonuc: DialogResult.Cancel);
            Assert.Contains(gorulen, g => g.Contains("LİMİT AŞIMI"));
            Assert.Equal(70m, m.Bakiye);
            Assert.Single(v.CariHareketler);
        }

        [Fact]
        public void Bakiye_duzeltme_girilen_hedefe_farki_isaretiyle_yazar()
        {
            var v = TestOrtami.TemizVeri();
            var m = Musteri(v, 1, "Ayşe Yılmaz");
            MarketVeritabani.CariHareketEkle(1, m.AdSoyad, "Veresiye Satış", "F1", 190m, "Kasa");
            // The button whose caption starts with "SMS Gönder" is the one that opens the input
            // window titled "Cariye Borç Yaz". The handler types the target balance 150 into its
            // only text box.
            CariAdimlari.Pencerede(() => new MusteriCariMerkeziForm(m), f => CariAdimlari.Dugme(f, "SMS Gönder").PerformClick(), yanit: d =>
            {
                if (d.Text.StartsWith("Cariye Borç Yaz")) CariAdimlari.Kutular(d).Single().Text = "150";
            });
            var h = v.CariHareketler.Last();
            Assert.Equal("Bakiye Düzeltme", h.IslemTuru);
            // The difference is stored with its sign: 150 - 190 = -40.
            Assert.Equal(-40m, h.Tutar);
            Assert.Equal(150m, m.Bakiye);
        }

        [Fact]
        public void Secili_hareket_onayla_silinir_ve_bakiye_yeniden_hesaplanir()
        {
            var v = TestOrtami.TemizVeri();
            var m = Musteri(v, 1, "Ayşe Yılmaz");
            MarketVeritabani.CariHareketEkle(1, m.AdSoyad, "Veresiye Satış", "F1", 200m, "Kasa");
            MarketVeritabani.CariHareketEkle(1, m.AdSoyad, "Veresiye Satış", "F2", 30m, "Kasa");
            CariAdimlari.Pencerede(() => new MusteriCariMerkeziForm(m), f =>
            {
                CariAdimlari.Sec(CariAdimlari.Tablo(f, "Saat"), 0); // en yeni: F2
                // This button deletes the selected movement once the confirmation is answered Yes.
                CariAdimlari.Dugme(f, "Excel (Sayı)").PerformClick();
            }, sonuc: DialogResult.Yes);
            Assert.Equal("F1", v.CariHareketler.Single().Aciklama);
            // Recalculation after deleting F2 gives 230 - 30 = 200.
            Assert.Equal(200m, m.Bakiye);
        }

        [Fact]
        public void Ekstre_yazdir_onizlemeyi_acar_ve_sayfayi_cizer()
        {
            var v = TestOrtami.TemizVeri();
            var m = Musteri(v, 1, "Ayşe Yılmaz");
            MarketVeritabani.CariHareketEkle(1, m.AdSoyad, "Veresiye Satış", "F1", 200m, "Kasa");
            System.Drawing.Printing.PrintDocument belge = null; bool cizildi = false;
            CariAdimlari.Pencerede(() => new MusteriCariMerkeziForm(m), f => CariAdimlari.Dugme(f, "Yazdır/PDF").PerformClick(), yanit: d =>
            {
                if (d is not PrintPreviewDialog p) return;
                // Yazıcısız makinede Mono önizlemeyi çizerken hata kutusu açar: belge önizlemeden alınıp sayfası bir resme çizilir.
                belge = p.Document; p.Document = null;
                using var resim = new Bitmap(315, 1000);
                using var g = Graphics.FromImage(resim);
                // The page is 315 × 1000 with a 10-unit margin on each side, drawn onto a bitmap
                // of the same size.
                var sayfa = new System.Drawing.Printing.PrintPageEventArgs(g, new Rectangle(10, 10, 295, 980), new Rectangle(0, 0, 315, 1000), belge.DefaultPageSettings);
                // Calling OnPrintPage directly runs the document's PrintPage handlers without a
                // printer or the preview.
                typeof(System.Drawing.Printing.PrintDocument).GetMethod("OnPrintPage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(belge, new object[] { sayfa });
                cizildi = true;
            });
            Assert.NotNull(belge);
            // PaperSize widths are in hundredths of an inch, so 315 is 3.15 in, about 80 mm.
            Assert.Equal(315, belge.DefaultPageSettings.PaperSize.Width);
            Assert.True(cizildi);
        }

        [Fact]
        public void Cari_hesap_whatsapp_telefonu_olmayan_musteride_uyarir()
        {
            var v = TestOrtami.TemizVeri();
            var m = Musteri(v, 1, "Telefonsuz", 50, tel: "");
            var gorulen = CariAdimlari.Pencerede(() => new MusteriCariMerkeziForm(m), f => CariAdimlari.Dugme(f, "Whatsapp Paylaş").PerformClick());
            Assert.Contains(gorulen, g => g.StartsWith("Telefon Eksik"));
        }

        // ---------------------------------------------------------------- yaşlandırma ve müşteri seçimi

        [Fact]
        public void Yaslandirma_borclulari_son_hareket_gunune_gore_dilimler_ve_suzer()
        {
            var v = TestOrtami.TemizVeri();
            int hid = 1;
            // Each borrower gets one sale dated gun days back. hid keeps movement IDs unique
            // across calls.
            void Borclu(int id, string ad, int gun, decimal bakiye, decimal limit = 0)
            {
                Musteri(v, id, ad, bakiye, limit);
                v.CariHareketler.Add(new CariHareket { ID = hid++, MusteriID = id, MusteriAdi = ad, Tarih = DateTime.Today.AddDays(-gun), IslemTuru = "Veresiye Satış", Tutar = bakiye });
            }
            // Ages of 5, 20, 45 and 75 days fall into the four bands 0-14, 15-29, 30-59 and 60+.
            // The customer with no debt must not be listed, leaving 5 rows.
            Borclu(1, "Yeni Borçlu", 5, 10); Borclu(2, "Takip Borçlu", 20, 20); Borclu(3, "Gecikmiş Borçlu", 45, 30); Borclu(4, "Riskli Borçlu", 75, 40);
            Borclu(5, "Limite Yakın", 1, 85, 100); Musteri(v, 6, "Borcu Yok", 0);
            Dictionary<string, string> dilim = null; List<string> otuz = null, altmis = null, limit = null; string ozet = null;
            CariAdimlari.Pencerede(() => new VeresiyeYaslandirmaForm(), f =>
            {
                var g = CariAdimlari.Tablo(f, "Durum");
                // ToDictionary would throw on a repeated name, so the names here are all distinct.
                dilim = g.Rows.Cast<DataGridViewRow>().ToDictionary(r => r.Cells["AdSoyad"].Value.ToString(), r => r.Cells["Durum"].Value.ToString());
                ozet = TestOrtami.TumKontroller(f).OfType<Label>().First(l => l.Text.StartsWith("Listelenen")).Text;
                CariAdimlari.Dugme(f, "⚠️ 30+ Gün").PerformClick(); otuz = CariAdimlari.Sutun(g, "AdSoyad");
                CariAdimlari.Dugme(f, "🚨 60+ Gün").PerformClick(); altmis = CariAdimlari.Sutun(g, "AdSoyad");
                CariAdimlari.Dugme(f, "📊 Limite Yakın").PerformClick(); limit = CariAdimlari.Sutun(g, "AdSoyad");
            });
            Assert.Equal(5, dilim.Count);
            Assert.Equal("✅ 0-14 Gün (Yeni)", dilim["Yeni Borçlu"]);
            Assert.Equal("🕒 15-29 Gün (Takip)", dilim["Takip Borçlu"]);
            Assert.Equal("⚠️ 30-59 Gün (Gecikmiş)", dilim["Gecikmiş Borçlu"]);
            Assert.Equal("🚨 60+ Gün (Riskli)", dilim["Riskli Borçlu"]);
            // 10 + 20 + 30 + 40 + 85 = 185. Only the 45- and 75-day debtors count as 30+.
            Assert.Equal("Listelenen Borç: 185,00 ₺  |  30+ Gün Geciken: 2 Müşteri  |  Kayıt: 5", ozet);
            // The 30+ filter lists the oldest debt first.
            Assert.Equal(new[] { "Riskli Borçlu", "Gecikmiş Borçlu" }, otuz);
            Assert.Equal(new[] { "Riskli Borçlu" }, altmis);
            // Only the 85 balance against a 100 limit passes the near-limit filter.
            Assert.Equal(new[] { "Limite Yakın" }, limit);
        }

        [Fact]
        public void Yaslandirma_hatirlatmasi_telefonu_olmayan_musteride_uyarir()
        {
            var v = TestOrtami.TemizVeri();
            Musteri(v, 1, "Telefonsuz", 50, tel: "");
            var gorulen = CariAdimlari.Pencerede(() => new VeresiyeYaslandirmaForm(), f =>
            {
                var g = CariAdimlari.Tablo(f, "Whatsapp");
                // The WhatsApp cell of row 0 is clicked by raising the grid's content-click event,
                // since a grid cell has no PerformClick.
                CariAdimlari.Olay(g, "OnCellContentClick", new DataGridViewCellEventArgs(g.Columns["Whatsapp"].Index, 0));
            });
            Assert.Contains(gorulen, g => g.StartsWith("Telefon Eksik"));
        }

        [Fact]
        public void Veresiye_satis_icin_musteri_secimi_aranan_musteriyi_dondurur()
        {
            var v = TestOrtami.TemizVeri();
            Musteri(v, 1, "Ayşe Yılmaz"); Musteri(v, 2, "Mehmet Kaya");
            VeresiyeMusteri secilen = null; DialogResult sonuc = DialogResult.None;
            CariAdimlari.Pencerede(() => new VeresiyeMusteriSecForm(100m, false), f =>
            {
                // The lowercase "mehmet" must still find "Mehmet Kaya".
                CariAdimlari.Kutular(f).First().Text = "mehmet";
                var g = CariAdimlari.Tablo(f, "AdSoyad");
                Assert.Single(g.Rows.Cast<DataGridViewRow>());
                CariAdimlari.Sec(g, 0);
                CariAdimlari.KaydetDugmesi(f).PerformClick();
                // The selection and DialogResult are read before Pencerede closes the form.
                secilen = ((VeresiyeMusteriSecForm)f).SecilenMusteri; sonuc = f.DialogResult;
            });
            Assert.Equal(2, secilen.ID);
            Assert.Equal(DialogResult.OK, sonuc);
        }

        // ---------------------------------------------------------------- bakiye kuralları

        [Fact]
        public void Satis_borc_yazar_tahsilatlar_hangi_isaretle_gelirse_gelsin_borcu_dusurur()
        {
            var v = TestOrtami.TemizVeri();
            var m = Musteri(v, 1, "Ayşe Yılmaz");
            MarketVeritabani.CariHareketEkle(1, m.AdSoyad, "Veresiye Satış", "F1", 300m, "Kasa");
            MarketVeritabani.CariHareketEkle(1, m.AdSoyad, "Nakit Tahsilat", "", -40m, "Kasa");
            MarketVeritabani.CariHareketEkle(1, m.AdSoyad, "Kredi Kartı ile Tahsilat", "", 30m, "Kasa");
            MarketVeritabani.CariHareketEkle(1, m.AdSoyad, "Havale / EFT", "", -20m, "Kasa");
            // Collections are stored negative whatever sign is passed, so the card payment of 30
            // becomes -30.
            Assert.Equal(new[] { 300m, -40m, -30m, -20m }, v.CariHareketler.Select(h => h.Tutar));
            // 300 - 40 - 30 - 20 = 210.
            Assert.Equal(210m, m.Bakiye);
        }

        [Fact]
        public void Iadeler_borcu_dusurur_duzeltmeler_verilen_isaretle_kalir()
        {
            var v = TestOrtami.TemizVeri();
            var m = Musteri(v, 1, "Ayşe Yılmaz");
            MarketVeritabani.CariHareketEkle(1, m.AdSoyad, "Veresiye Satış", "F1", 300m, "Kasa");
            MarketVeritabani.CariHareketEkle(1, m.AdSoyad, "Fiş İadesi", "F1 İadesi", -50m, "Kasa");
            MarketVeritabani.CariHareketEkle(1, m.AdSoyad, "Veresiye İade", "F2 nolu iade fişi", -25m, "Kasa");
            MarketVeritabani.CariHareketEkle(1, m.AdSoyad, "Bakiye Düzeltme", "", -15m, "Kasa");
            MarketVeritabani.CariHareketEkle(1, m.AdSoyad, "Veresiye Satış (Düzeltme)", "", -10m, "Kasa");
            MarketVeritabani.CariHareketEkle(1, m.AdSoyad, "Ödeme Türü Düzeltme", "", 5m, "Kasa");
            // Returns stay negative, and the three correction types keep the sign they were given:
            // -15, -10 and +5.
            Assert.Equal(new[] { 300m, -50m, -25m, -15m, -10m, 5m }, v.CariHareketler.Select(h => h.Tutar));
            // 300 - 50 - 25 - 15 - 10 + 5 = 205.
            Assert.Equal(205m, m.Bakiye);
        }

        [Fact]
        public void Yeniden_hesap_yalniz_musterinin_hareketlerini_kurallara_gore_toplar()
        {
            var v = TestOrtami.TemizVeri();
            var m = Musteri(v, 1, "Ayşe Yılmaz", bakiye: 999);
            Musteri(v, 2, "Mehmet Kaya");
            int id = 1;
            // Movements are added straight to the list, skipping CariHareketEkle, so their odd
            // signs reach the recalculation unchanged.
            void Ekle(int mus, string tur, decimal tutar) => v.CariHareketler.Add(new CariHareket { ID = id++, MusteriID = mus, MusteriAdi = "", IslemTuru = tur, Tutar = tutar, Tarih = DateTime.Now });
            Ekle(1, "Açılış Devir Borcu", 300m);
            Ekle(1, "Nakit Tahsilat", 100m);      // eski kayıtta artı duran tahsilat: düşer
            Ekle(1, "Veresiye Satış", -40m);      // eksi duran satış: borç yazar
            Ekle(1, "Bakiye Düzeltme", -50m);     // düzeltme: işaretiyle
            Ekle(1, "Fiş İadesi", 20m);           // iade: düşer
            Ekle(2, "Veresiye Satış", 500m);      // başka müşteri
            MarketVeritabani.MusteriBakiyesiniYenidenHesapla(1);
            // The 999 balance is replaced by 300 - 100 + 40 - 50 - 20 = 170. Customer 2's 500 is
            // left out.
            Assert.Equal(170m, m.Bakiye);
        }
    }
}
