/*
 * Drives the main window and its dialogs through real button clicks, then checks the shared
 * `MarketVeritabani.Veri` store afterwards: the receipt list with refunds and payment-type
 * changes, the end-of-day Z report, staff management and log viewing. Each test clears the data
 * with `TestOrtami.TemizVeri`, runs its UI steps inside `TestOrtami.Sta` and builds the window
 * through `AnaPencere`. Modal dialogs are handled by a responder from
 * `TestOrtami.PencereleriYanitla`. That responder is started before the click that opens a dialog
 * and stopped after it, because the click does not return until the dialog closes. Records are
 * added after the window exists and before the page is opened, so the page reads them when it is
 * built.
 */
using RalroRa;

namespace RalroRa.Tests
{
    /// <summary>Fiş listesi ve iade, Z raporu, personel sayfası ve log izleme.</summary>
    public class RaporTests
    {
        // ---- ortak kurulum ----

        /// <summary>Ana pencereyi yönetici oturumuyla kurar (giriş penceresi zamanlayıcıyla geçilir) ve gösterir.</summary>
        private static Form1 AnaPencere()
        {
            // The responder starts before the Form1 constructor and stops right after it, so it
            // covers the login window that construction brings up.
            var giris = TestOrtami.PencereleriYanitla(null);
            var form = new Form1();
            giris.Stop();
            form.Show();
            return form;
        }

        /// <summary>
        /// Builds the page for the given code, lets pending UI work run, then returns the
        /// fill-docked panel sitting directly on the form. First throws if the page produced no
        /// such panel.
        /// </summary>
        private static Panel SayfaAc(Form1 form, string kod)
        {
            form.SayfaGoster(kod);
            Application.DoEvents();
            return TestOrtami.TumKontroller(form).OfType<Panel>().First(p => p.Dock == DockStyle.Fill && p.Parent == form);
        }

        /// <summary>
        /// Searches the whole control tree under the root and matches the caption exactly, emoji
        /// included; First throws when no button has that text.
        /// </summary>
        private static Button Dugme(Control kok, string metin) => TestOrtami.TumKontroller(kok).OfType<Button>().First(b => b.Text == metin);

        /// <summary>
        /// Clearing first ensures that only the one matching row is selected, so a button acting on
        /// the selection sees exactly that row. First throws if no row matches.
        /// </summary>
        private static void SatirSec(DataGridView dgv, Func<DataGridViewRow, bool> kosul)
        {
            dgv.ClearSelection();
            dgv.Rows.Cast<DataGridViewRow>().First(kosul).Selected = true;
        }

        /// <summary>Mono'nun soru kutusundaki "Evet" düğmesine basar.</summary>
        private static void Evet(Form f) => f.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") is "Yes" or "Evet")?.PerformClick();

        /// <summary>
        /// Builds a receipt whose total is the sum of the cash, card and credit parts, and stores
        /// it in the shared data so the pages list it.
        /// </summary>
        private static SatisFisi Fis(int id, DateTime tarih, string tur, decimal nakit, decimal kart, decimal veresiye, params SepetKalemi[] kalemler)
        {
            var f = new SatisFisi { ID = id, FisNo = "F" + id, Tarih = tarih, KasiyerAdi = "Kasa", OdemeTuru = tur, MusteriAdi = "Perakende Müşteri", NakitTutar = nakit, KartTutar = kart, VeresiyeTutar = veresiye, ToplamTutar = nakit + kart + veresiye, Kalemler = kalemler.ToList() };
            // Profit is summed over the line items, for example Kalem(1, "Elma", 2, 50, 40) gives
            // (50 - 40) * 2 = 20; a receipt with no items gets zero.
            f.NetKar = f.Kalemler.Sum(k => (k.BirimFiyat - k.AlisFiyati) * k.Miktar);
            MarketVeritabani.Veri.SatisFisleri.Add(f);
            return f;
        }

        private static SepetKalemi Kalem(int urunId, string ad, decimal miktar, decimal fiyat, decimal alis) => new SepetKalemi { UrunID = urunId, UrunAdi = ad, Miktar = miktar, BirimFiyat = fiyat, AlisFiyati = alis };

        // ---- fiş listesi ----

        [Fact]
        public void Fis_sayfasi_bugunu_listeler_dun_ve_tum_fisler_dugmeleri_araligi_degistirir()
        {
            var veri = TestOrtami.TemizVeri();
            TestOrtami.Sta(() =>
            {
                using var form = AnaPencere();
                // Two receipts are dated today and one yesterday, so the default list, the
                // yesterday button and the all-receipts button each show a different set.
                Fis(1, DateTime.Today.AddHours(9), "Nakit", 10, 0, 0, Kalem(1, "Ekmek", 1, 10, 8));
                Fis(2, DateTime.Today.AddHours(10), "Kredi Kartı", 0, 20, 0, Kalem(1, "Ekmek", 2, 10, 8));
                Fis(3, DateTime.Today.AddDays(-1).AddHours(12), "Nakit", 30, 0, 0);
                var icerik = SayfaAc(form, "Fisler");
                var dgv = TestOrtami.TumKontroller(icerik).OfType<DataGridView>().Single();

                // Only today's receipts appear, newest first, so ID 2 at 10:00 comes before ID 1
                // at 9:00.
                Assert.Equal(new object[] { 2, 1 }, dgv.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["ID"].Value).ToArray());
                // The content column joins quantity and product name, and receipt 2 sold 2 units
                // of Ekmek.
                Assert.Equal("2x Ekmek", dgv.Rows[0].Cells["Icerik"].Value);

                Dugme(icerik, "Dün").PerformClick();
                Assert.Equal("F3", dgv.Rows.Cast<DataGridViewRow>().Single().Cells["FisNo"].Value);

                Dugme(icerik, "Tüm Fişler").PerformClick();
                Assert.Equal(3, dgv.Rows.Count);
            });
        }

        [Fact]
        public void Fis_odeme_turu_nakitten_kredi_kartina_cevrilir()
        {
            TestOrtami.TemizVeri();
            // Declared outside the UI block so that the assertions can read the receipt after Sta
            // returns.
            SatisFisi fis = null;
            TestOrtami.Sta(() =>
            {
                using var form = AnaPencere();
                fis = Fis(1, DateTime.Now, "Nakit", 50, 0, 0, Kalem(1, "Peynir", 1, 50, 40));
                var icerik = SayfaAc(form, "Fisler");
                SatirSec(TestOrtami.TumKontroller(icerik).OfType<DataGridView>().Single(), r => true);
                // The callback ignores every window except the payment-type dialog, so other boxes
                // are left to the responder's default handling.
                var zamanlayici = TestOrtami.PencereleriYanitla(null, f =>
                {
                    if (f is not FisOdemeTuruDegistirForm) return;
                    // Clicking inside the modal dialog opens another box, which would block the
                    // click. A second responder covers it and is stopped once the click returns.
                    var icteki = TestOrtami.PencereleriYanitla(null); // tıklamanın açtığı bilgi kutusu için
                    Dugme(f, "💳 KREDİ KARTI (POS) OLARAK DEĞİŞTİR").PerformClick();
                    icteki.Stop();
                });
                Dugme(icerik, "🔄 Ödeme Türü Değiştir (Nakit/Kart/Cari)").PerformClick();
                zamanlayici.Stop();
            });
            Assert.Equal("Kredi Kartı", fis.OdemeTuru);
            // The whole 50 moves from cash to card, and the credit part stays zero.
            Assert.Equal((0m, 50m, 0m), (fis.NakitTutar, fis.KartTutar, fis.VeresiyeTutar));
            Assert.Contains(MarketVeritabani.Veri.SistemLoglari, l => l.IslemTuru == "Fiş Ödeme Türü Değişti");
        }

        [Fact]
        public void Fis_iadesi_stogu_ve_musteri_bakiyesini_geri_alir_ve_fisi_siler()
        {
            var veri = TestOrtami.TemizVeri();
            // Stock starts at 8, and the refunded receipt sold 2 units, so the assertion below
            // expects 8 + 2 = 10.
            var urun = new MarketUrun { ID = 901, UrunAdi = "Deterjan", StokMiktari = 8 };
            var musteri = new VeresiyeMusteri { ID = 901, AdSoyad = "Ayşe Yılmaz" };
            TestOrtami.Sta(() =>
            {
                using var form = AnaPencere();
                MarketVeritabani.Veri.Urunler.Add(urun);
                MarketVeritabani.Veri.Musteriler.Add(musteri);
                // Records the 40 credit sale as a customer movement first, so the refund has a
                // debt to reverse and the test can expect the balance back at zero.
                MarketVeritabani.CariHareketEkle(901, musteri.AdSoyad, "Veresiye Satış", "F1 Fişi", 40, "Kasa");
                var fis = Fis(1, DateTime.Now, "Veresiye", 0, 0, 40, Kalem(901, "Deterjan", 2, 20, 15));
                fis.MusteriID = 901; fis.MusteriAdi = musteri.AdSoyad;
                var icerik = SayfaAc(form, "Fisler");
                SatirSec(TestOrtami.TumKontroller(icerik).OfType<DataGridView>().Single(), r => true);
                // Evet answers the confirmation question that the refund button asks.
                var zamanlayici = TestOrtami.PencereleriYanitla(null, Evet);
                Dugme(icerik, "↩️ Fişi İptal / İade Al").PerformClick();
                zamanlayici.Stop();
            });
            Assert.Empty(MarketVeritabani.Veri.SatisFisleri);
            Assert.Equal(10m, urun.StokMiktari);
            Assert.Contains(MarketVeritabani.Veri.CariHareketler, h => h.IslemTuru == "Fiş İadesi" && h.MusteriID == 901);
            Assert.Equal(0m, musteri.Bakiye);
        }

        [Fact]
        public void Fis_iadesi_iade_yetkisi_olmayan_kasiyere_kapali()
        {
            TestOrtami.TemizVeri();
            var gorulenler = new List<string>();
            TestOrtami.Sta(() =>
            {
                using var form = AnaPencere();
                // The active user is replaced after the window is built, so the refund check sees
                // a cashier whose refund permission is false.
                Form1.AktifKullanici = new Kullanici { ID = 2, AdSoyad = "Kasiyer", Rol = "Kasiyer", YetkiIadeAlma = false };
                Fis(1, DateTime.Now, "Nakit", 5, 0, 0);
                var icerik = SayfaAc(form, "Fisler");
                SatirSec(TestOrtami.TumKontroller(icerik).OfType<DataGridView>().Single(), r => true);
                // The responder records each box it sees; exactly one warning entry is expected.
                var zamanlayici = TestOrtami.PencereleriYanitla(gorulenler);
                Dugme(icerik, "↩️ Fişi İptal / İade Al").PerformClick();
                zamanlayici.Stop();
            });
            Assert.Equal(new[] { "ÖRNEK YAZILIM | " }, gorulenler); // YetkiUyarisi kutusu (Mono metni çizer, etiket yok)
            // The receipt is still there because the refund was refused.
            Assert.Single(MarketVeritabani.Veri.SatisFisleri);
        }

        // ---- Z raporu ----

        /// <summary>Bugün: 3 fiş (nakit 100, kart 60, veresiye 40), tahsilatlar (nakit 30, kart 20, türsüz 5),
        /// kasa gideri 15, aynı anda aynı tutarlı toptancı kasa ödemesi 15 (çift sayılmaz), ayrı toptancı kasa
        /// ödemesi 25, bankadan toptancı ödemesi 100 (kasayı etkilemez), veresiyeden karta çevrilmiş fiş 10 (ödeme türü
        /// düzeltmesi tahsilat sayılmaz); dün: nakit fiş 999.</summary>
        private static void ZRaporuVerisi()
        {
            // The base time is 11:00, so the offsets of up to two hours used below keep every
            // record on today's date.
            var bugun = DateTime.Today.AddHours(11);
            Fis(1, bugun, "Nakit", 100, 0, 0, Kalem(1, "Elma", 2, 50, 40));
            Fis(2, bugun.AddMinutes(5), "Kredi Kartı", 0, 60, 0, Kalem(2, "Süt", 1, 60, 50));
            Fis(3, bugun.AddMinutes(10), "Veresiye", 0, 0, 40, Kalem(1, "Elma", 1, 40, 35));
            // This yesterday receipt must not affect today's totals; the yesterday button later
            // shows its 999 alone.
            Fis(4, bugun.AddDays(-1), "Nakit", 999, 0, 0);
            // Together with movements 6 and 7, this is a credit sale of 10 later turned into card.
            // The report counts it as POS 10, not as a collection, which keeps collections at 30 +
            // 20 + 5 = 55.
            Fis(5, bugun.AddMinutes(15), "Kredi Kartı", 0, 10, 0);
            var v = MarketVeritabani.Veri;
            v.CariHareketler.Add(new CariHareket { ID = 1, MusteriID = 1, Tarih = bugun, IslemTuru = "Nakit Tahsilat", Tutar = -30 });
            v.CariHareketler.Add(new CariHareket { ID = 2, MusteriID = 1, Tarih = bugun, IslemTuru = "Kredi Kartı ile Tahsilat", Tutar = -20 });
            v.CariHareketler.Add(new CariHareket { ID = 3, MusteriID = 1, Tarih = bugun, IslemTuru = "Tahsilat", Tutar = -5 });
            v.CariHareketler.Add(new CariHareket { ID = 4, MusteriID = 1, Tarih = bugun, IslemTuru = "Veresiye Satış", Tutar = 40 });
            v.CariHareketler.Add(new CariHareket { ID = 5, Tarih = bugun.AddHours(1), MusteriAdi = "Kasa Masraf", IslemTuru = "Kasa Gider Çıkışı", Aciklama = "Çay", Tutar = 15 });
            v.CariHareketler.Add(new CariHareket { ID = 6, MusteriID = 1, Tarih = bugun.AddMinutes(15), IslemTuru = "Veresiye Satış", Tutar = 10 });
            v.CariHareketler.Add(new CariHareket { ID = 7, MusteriID = 1, Tarih = bugun.AddMinutes(20), IslemTuru = "Ödeme Türü Düzeltme", Tutar = -10 });
            // Same amount as the 15 cash expense and two seconds after it, so the report treats it
            // as that expense and does not count it twice.
            v.ToptanciHareketleri.Add(new ToptanciHareket { ID = 1, Tarih = bugun.AddHours(1).AddSeconds(2), FirmaAdi = "Toptancı A", IslemTuru = "Ödeme (Aktif Kasa Çekmecesi)", Tutar = 15 });
            v.ToptanciHareketleri.Add(new ToptanciHareket { ID = 2, Tarih = bugun.AddHours(2), FirmaAdi = "Toptancı B", IslemTuru = "Ödeme (Aktif Kasa Çekmecesi)", Tutar = 25 });
            // Paid from the bank, so it is left out of the cash total.
            v.ToptanciHareketleri.Add(new ToptanciHareket { ID = 3, Tarih = bugun.AddHours(2), FirmaAdi = "Toptancı B", IslemTuru = "Ödeme (Banka / EFT / Kart)", Tutar = 100 });
        }

        /// <summary>
        /// Single throws unless exactly one label carries the cash summary line.
        /// </summary>
        private static string NetToplam(Panel icerik) => TestOrtami.TumKontroller(icerik).OfType<Label>().Single(l => l.Text.StartsWith("NAKİT KASA:")).Text;

        private static string KartDegeri(Panel icerik, int sutun)
        {
            // The summary cards are the only five-column table; each card in row 0 shows its value
            // in its fill-docked label.
            var kartlar = TestOrtami.TumKontroller(icerik).OfType<TableLayoutPanel>().Single(t => t.ColumnCount == 5);
            return kartlar.GetControlFromPosition(sutun, 0).Controls.OfType<Label>().First(l => l.Dock == DockStyle.Fill).Text;
        }

        [Fact]
        public void Z_raporu_gunun_satis_tahsilat_ve_giderlerini_toplar_dun_dugmesi_dunu_hesaplar()
        {
            TestOrtami.TemizVeri();
            TestOrtami.Sta(() =>
            {
                using var form = AnaPencere();
                ZRaporuVerisi();
                var icerik = SayfaAc(form, "ZRaporu");

                // nakit kasa = 100 + (30 + 5) - (15 + 25); POS = 60 + 10 + 20; tahsilat 55; genel = 210 + 55
                Assert.Equal("NAKİT KASA: 95,00₺ | TOPLAM POS: 90,00₺ | TOPLAM TAH.: 55,00₺ | GENEL TOPLAM: 265,00₺", NetToplam(icerik));
                // Card values are read by column index, so changing the card order changes which
                // value each index returns.
                Assert.Equal("40,00 ₺", KartDegeri(icerik, 2));
                Assert.Equal("40,00 ₺", KartDegeri(icerik, 3));
                // Gross profit is 20 + 10 + 5 = 35 from the items of receipts 1 to 3, since
                // receipt 5 has no items; expenses are 15 + 25 = 40.
                Assert.Equal("-5,00 ₺", KartDegeri(icerik, 4)); // brüt kâr 35 - gider 40
                var dgv = TestOrtami.TumKontroller(icerik).OfType<DataGridView>().First(g => g.Columns.Contains("Grup"));
                Assert.Equal(3 + 3 + 2, dgv.Rows.Count); // 3 ürün satırı, 3 tahsilat, 2 gider
                Assert.Equal(2, dgv.Rows.Cast<DataGridViewRow>().Count(r => ((string)r.Cells["Kimden"].Value).StartsWith("🏢"))); // toptancı adıyla iki gider

                var urunToplam = TestOrtami.TumKontroller(icerik).OfType<DataGridView>().First(g => !g.Columns.Contains("Grup"));
                Assert.Equal(new[] { "Elma", "Süt" }, urunToplam.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value).ToArray());

                // The grouping selector is the only combo with seven items; its last option
                // switches the detail grid to one row per product.
                TestOrtami.TumKontroller(icerik).OfType<ComboBox>().Single(c => c.Items.Count == 7).SelectedIndex = 6;
                Assert.Equal(2 + 3 + 2, dgv.Rows.Count); // ürün başına bir özet satırı

                // The button whose caption this call returns recalculates the report for
                // yesterday, leaving only the 999 cash receipt.
                Dugme(icerik, va.aff.dg()).PerformClick();
                Assert.StartsWith("NAKİT KASA: 999,00₺", NetToplam(icerik));
            });
        }

        [Fact]
        public void Z_raporu_yazdir_gun_sonu_onizlemesini_acar()
        {
            TestOrtami.TemizVeri();
            var gorulenler = new List<string>();
            TestOrtami.Sta(() =>
            {
                using var form = AnaPencere();
                ZRaporuVerisi();
                var icerik = SayfaAc(form, "ZRaporu");
                // The preview window is answered with Cancel, so the test only checks that a
                // window with the preview title was shown.
                var zamanlayici = TestOrtami.PencereleriYanitla(gorulenler, sonuc: DialogResult.Cancel);
                Dugme(icerik, va.aff.dv()).PerformClick();
                zamanlayici.Stop();
            });
            Assert.Contains(gorulenler, g => g.StartsWith("🖨️ Gün Sonu Raporu Önizleme"));
        }

        [Fact]
        public void Z_raporu_kasa_gideri_kaydeder_ve_raporu_yeniler()
        {
            TestOrtami.TemizVeri();
            string once = null, sonra = null;
            TestOrtami.Sta(() =>
            {
                using var form = AnaPencere();
                ZRaporuVerisi();
                var icerik = SayfaAc(form, "ZRaporu");
                // Changes the expense dialog's amount box, which starts at 100, then confirms;
                // other windows are ignored.
                void GiderDus(string tutar)
                {
                    var zamanlayici = TestOrtami.PencereleriYanitla(null, f =>
                    {
                        if (f.Text != "Kasa Gider Çıkışı") return;
                        TestOrtami.TumKontroller(f).OfType<TextBox>().Single(t => t.Text == "100").Text = tutar;
                        Dugme(f, "✓ GİDERİ KASADAN DÜŞ").PerformClick();
                    });
                    Dugme(icerik, va.aff.dW()).PerformClick();
                    zamanlayici.Stop();
                }
                // Cash starts at 95; after a 75 expense it must read 95 - 75 = 20.
                once = NetToplam(icerik);
                GiderDus("75");
                sonra = NetToplam(icerik);
                // Binlik ayırıcılı tutar: "1.000" bin liradır.
                GiderDus("1.000");
            });
            Assert.StartsWith("NAKİT KASA: 95,00₺", once);
            Assert.StartsWith("NAKİT KASA: 20,00₺", sonra);
            // No description is typed, so the expense is expected to carry the dialog's default
            // description.
            Assert.Contains(MarketVeritabani.Veri.CariHareketler, h => h.IslemTuru == "Kasa Gider Çıkışı" && h.Aciklama == "Günlük Market Gideri" && Math.Abs(h.Tutar) == 75);
            Assert.Contains(MarketVeritabani.Veri.CariHareketler, h => h.IslemTuru == "Kasa Gider Çıkışı" && Math.Abs(h.Tutar) == 1000);
        }

        // ---- personel ----

        [Fact]
        public void Personel_sayfasi_kullanicilari_yetkileriyle_listeler_ekler_duzenler_siler()
        {
            TestOrtami.TemizVeri();
            TestOrtami.Sta(() =>
            {
                using var form = AnaPencere();
                var icerik = SayfaAc(form, "Personel");
                var dgv = TestOrtami.TumKontroller(icerik).OfType<DataGridView>().Single();
                // There is one grid row per user.
                Assert.Equal(MarketVeritabani.Veri.Kullanicilar.Count, dgv.Rows.Count);
                // The first row's fifth column lists that user's permissions, and the test expects
                // Z Raporu among them.
                Assert.Contains("Z Raporu", (string)dgv.Rows[0].Cells[4].Value);

                void Kaydet(Form f, string kul, string ad, string sifre = null)
                {
                    if (f is not PersonelYetkiForm) return;
                    // Relies on the text boxes appearing in this order: user name, full name, then
                    // password.
                    var kutular = TestOrtami.TumKontroller(f).OfType<TextBox>().ToList();
                    kutular[0].Text = kul; kutular[1].Text = ad;
                    if (sifre != null) kutular[2].Text = sifre;
                    Dugme(f, "✓ PERSONELİ KAYDET").PerformClick();
                }
                // Şifresi yazılmayan yeni personel kaydedilmez (kodda yazılı bir şifreyle açılmaz)
                var z = TestOrtami.PencereleriYanitla(null, f => Kaydet(f, "ali", "Ali Kaya"));
                // The first attempt leaves the password empty, so no user named ali may be
                // created.
                Dugme(icerik, va.aff.Eb()).PerformClick();
                z.Stop();
                Assert.DoesNotContain(MarketVeritabani.Veri.Kullanicilar, k => k.KullaniciAdi == "ali");
                // The second attempt supplies a password and must succeed.
                z = TestOrtami.PencereleriYanitla(null, f => Kaydet(f, "ali", "Ali Kaya", "4821"));
                Dugme(icerik, va.aff.Eb()).PerformClick();
                z.Stop();
                var ali = MarketVeritabani.Veri.Kullanicilar.Single(k => k.KullaniciAdi == "ali");
                // The role is not set in the dialog, so a new user is expected to default to
                // Kasiyer.
                Assert.Equal("Kasiyer", ali.Rol);
                Assert.Equal("4821", ali.Sifre);
                Assert.Contains(dgv.Rows.Cast<DataGridViewRow>(), r => (string)r.Cells[2].Value == "Ali Kaya");

                // The row is selected by the ID in the first column, so the edit and delete
                // buttons act on this user.
                SatirSec(dgv, r => (int)r.Cells[0].Value == ali.ID);
                z = TestOrtami.PencereleriYanitla(null, f => Kaydet(f, "ali", "Ali Kaya Demir"));
                Dugme(icerik, va.aff.EC()).PerformClick();
                z.Stop();
                Assert.Equal("Ali Kaya Demir", ali.AdSoyad);

                SatirSec(dgv, r => (int)r.Cells[0].Value == ali.ID);
                // Delete runs with no responder active, so it must finish without showing a modal
                // box.
                Dugme(icerik, va.aff.cw()).PerformClick();
                Assert.DoesNotContain(MarketVeritabani.Veri.Kullanicilar, k => k.KullaniciAdi == "ali");
                // The grid is refreshed after deletion and again matches the user list.
                Assert.Equal(MarketVeritabani.Veri.Kullanicilar.Count, dgv.Rows.Count);
            });
        }

        [Fact]
        public void Personel_ilk_yonetici_silinemez()
        {
            TestOrtami.TemizVeri();
            var gorulenler = new List<string>();
            TestOrtami.Sta(() =>
            {
                using var form = AnaPencere();
                var icerik = SayfaAc(form, "Personel");
                // Selects the user with ID 1, which the delete button refuses to remove.
                SatirSec(TestOrtami.TumKontroller(icerik).OfType<DataGridView>().Single(), r => (int)r.Cells[0].Value == 1);
                var z = TestOrtami.PencereleriYanitla(gorulenler);
                Dugme(icerik, va.aff.cw()).PerformClick();
                z.Stop();
            });
            Assert.Single(gorulenler); // "Ana Admin silinemez!" kutusu
            Assert.Contains(MarketVeritabani.Veri.Kullanicilar, k => k.ID == 1);
        }

        // ---- log izleme ----

        [Fact]
        public void Log_izleme_personel_sayfasindan_acilir_ve_onem_metin_tarih_suzgeclerini_uygular()
        {
            TestOrtami.TemizVeri();
            var satirlar = new List<int>();
            TestOrtami.Sta(() =>
            {
                using var form = AnaPencere();
                // The log is emptied after the window is built, so only the three entries added
                // below are counted.
                MarketVeritabani.Veri.SistemLoglari.Clear();
                MarketVeritabani.LogEkle("Satış", "F1 satıldı");
                // The optional third argument sets severity; the first entry takes the default.
                MarketVeritabani.LogEkle("Fiş İptal / İade", "F2 iade edildi", "Kritik");
                MarketVeritabani.LogEkle("Fiyat Değişimi", "Süt fiyatı", "Uyari");
                var icerik = SayfaAc(form, "Personel");
                var z = TestOrtami.PencereleriYanitla(null, f =>
                {
                    if (f is not SistemLogIzlemeForm) return;
                    var dgv = TestOrtami.TumKontroller(f).OfType<DataGridView>().Single();
                    // The severity filter is found by its first item; index 1 shows critical and
                    // warning entries, and index 2 shows cancel and refund entries.
                    var cmbKritik = TestOrtami.TumKontroller(f).OfType<ComboBox>().Single(c => (string)c.Items[0] == "Tüm İşlemler");
                    satirlar.Add(dgv.Rows.Count);
                    cmbKritik.SelectedIndex = 1; satirlar.Add(dgv.Rows.Count); // kritik ve uyarılar
                    cmbKritik.SelectedIndex = 2; satirlar.Add(dgv.Rows.Count); // iptal / iade
                    cmbKritik.SelectedIndex = 0;
                    // Lowercase "süt" is expected to match "Süt fiyatı", so the text filter
                    // ignores case.
                    TestOrtami.TumKontroller(f).OfType<TextBox>().Single().Text = "süt"; satirlar.Add(dgv.Rows.Count);
                    TestOrtami.TumKontroller(f).OfType<TextBox>().Single().Text = "";
                    // Moving the first date picker to tomorrow excludes every entry written today,
                    // so the count drops to zero.
                    TestOrtami.TumKontroller(f).OfType<DateTimePicker>().First().Value = DateTime.Today.AddDays(1); satirlar.Add(dgv.Rows.Count);
                });
                // The log window opens from the staff page through the button whose caption this
                // call returns.
                Dugme(icerik, va.aff.Ec()).PerformClick();
                z.Stop();
            });
            Assert.Equal(new[] { 3, 2, 1, 1, 0 }, satirlar);
        }

        [Fact]
        public void Log_sifirlama_yalniz_yoneticiye_acik()
        {
            TestOrtami.TemizVeri();
            var gorulenler = new List<string>();
            TestOrtami.Sta(() =>
            {
                MarketVeritabani.LogEkle("Satış", "F1 satıldı");
                // The log window is opened on its own, without the main window.
                using var izleme = new SistemLogIzlemeForm();
                izleme.Show();
                var z = TestOrtami.PencereleriYanitla(gorulenler, Evet);
                Dugme(izleme, "🗑️ Logları Sıfırla").PerformClick();
                // After the reset, only the reset's own entry remains.
                Assert.Equal("Log Temizliği", MarketVeritabani.Veri.SistemLoglari.Single().IslemTuru);

                // Switching to a cashier makes the second reset attempt show a permission warning
                // instead of a confirmation.
                Form1.AktifKullanici = new Kullanici { ID = 2, AdSoyad = "Kasiyer", Rol = "Kasiyer" };
                Dugme(izleme, "🗑️ Logları Sıfırla").PerformClick();
                z.Stop();
            });
            Assert.Equal(new[] { "Onay | ", "ÖRNEK YAZILIM | " }, gorulenler); // onay sorusu, sonra YetkiUyarisi
            // The reset's own entry is still the only one, because the cashier's attempt deleted
            // nothing.
            Assert.Single(MarketVeritabani.Veri.SistemLoglari);
        }
    }
}
