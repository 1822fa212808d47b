/*
 * Tests the cash register page of a logged-in main window the way a cashier uses it: scanning
 * barcodes, pressing buttons and keys, and clicking grid cells. Each test then checks the private
 * basket, the labels and the saved data. Private fields and protected event methods are reached
 * through reflection, so names such as aktifSepet and txtBarkodGiris must match the form. Kasada
 * runs each test through TestOrtami.AnaPencerede, optionally seeding data first and answering any
 * window that opens with yanit. It returns the texts of the message boxes shown.
 */
using System.Reflection;
using RalroRa;

namespace RalroRa.Tests
{
    /// <summary>Kasa (POS) sayfası: giriş yapılmış ana pencerede, kasiyerin kullandığı düğme, tablo ve tuşlarla.</summary>
    public class KasaTests
    {
        /// <summary>
        /// Barcodes of seeded products. The amounts below imply unit prices of 10 for Ayran, 15 for
        /// Süt and 175 for Deterjan.
        /// </summary>
        const string Ayran = "8690000000010", Sut = "8690000000027", Deterjan = "8690000000041";

        // Ana pencere yönetici PIN'iyle açılır (kasa sayfası başlangıç sayfasıdır); açılan pencereler yanit ile yanıtlanır.
        static List<string> Kasada(Action<Form1> is_, Action<Form> yanit = null, Action<MarketVeriDeposu> hazirla = null)
            => TestOrtami.AnaPencerede(is_, yanit, hazirla);

        /// <summary>
        /// Reads a private instance field of Form1 by name. A wrong name gives a null FieldInfo and
        /// so a NullReferenceException.
        /// </summary>
        static T Alan<T>(Form1 f, string ad) => (T)typeof(Form1).GetField(ad, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
        static List<SepetKalemi> Sepet(Form1 f) => Alan<List<SepetKalemi>>(f, "aktifSepet");
        /// <summary>
        /// Calls the protected OnKeyDown directly, so the key reaches the control's handlers
        /// without focus or a real keystroke.
        /// </summary>
        static void Tus(Control c, Keys k) => typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { new KeyEventArgs(k) });
        /// <summary>
        /// Writes the input the way a scanner would, then presses Enter.
        /// </summary>
        static void Okut(Form1 f, string giris) { var t = Alan<TextBox>(f, "txtBarkodGiris"); t.Text = giris; Tus(t, Keys.Enter); }
        static Button Dugme(Control kok, string bas) => TestOrtami.TumKontroller(kok).OfType<Button>().First(b => b.Text.StartsWith(bas));
        static void SatirTikla(Form1 f, string sutun, int satir)
        {
            var dgv = Alan<DataGridView>(f, "dgvPosSepet");
            // Takes the last column with that name, then raises OnCellContentClick for that cell,
            // as a click on its button would.
            int kol = dgv.Columns.Cast<DataGridViewColumn>().Last(c => c.Name == sutun).Index;
            typeof(DataGridView).GetMethod("OnCellContentClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dgv, new object[] { new DataGridViewCellEventArgs(kol, satir) });
        }
        /// <summary>
        /// Adds customer ID 1 with the given credit limit. Tests use limit 0 or 5 against a 10,00
        /// sale.
        /// </summary>
        static VeresiyeMusteri Musteri(MarketVeriDeposu v, decimal limit)
        {
            var m = new VeresiyeMusteri { ID = 1, AdSoyad = "Ayşe Yılmaz", Telefon = "5550000000", KrediLimiti = limit };
            v.Musteriler.Add(m);
            return m;
        }

        [Fact]
        public void Barkod_ve_Enter_urunu_sepete_ekler_ayni_urunu_tek_satirda_toplar()
        {
            Kasada(f =>
            {
                // A second scan of the same barcode raises the quantity instead of adding a row: 2
                // × 10 = 20,00. The input box is cleared after each scan.
                Okut(f, Ayran); Okut(f, Ayran);
                Assert.Single(Sepet(f));
                Assert.Equal(2m, Sepet(f)[0].Miktar);
                Assert.Equal(1, Alan<DataGridView>(f, "dgvPosSepet").Rows.Count);
                Assert.Equal("20,00 ₺", Alan<Label>(f, "lblDevToplam").Text);
                Assert.Equal("", Alan<TextBox>(f, "txtBarkodGiris").Text);
            });
        }

        [Fact]
        public void Carpan_oneki_miktari_carpar_bos_barkod_birakilir()
        {
            Kasada(f =>
            {
                // 3*barcode adds three units, while a multiplier with no barcode adds nothing.
                Okut(f, "3*" + Sut);
                Okut(f, "5*");
                Assert.Single(Sepet(f));
                Assert.Equal(3m, Sepet(f)[0].Miktar);

                // 10x düğmesinden sonra okutulan barkod imleçte, yıldızın ardına yazılır
                var t = Alan<TextBox>(f, "txtBarkodGiris");
                // 10x leaves a multiplier prefix in the box, and SelectedText inserts the barcode
                // at the caret after it.
                Dugme(f, "10x").PerformClick();
                t.SelectedText = Ayran; Tus(t, Keys.Enter);
                Assert.Equal(10m, Sepet(f).Single(k => k.Barkod == Ayran).Miktar);
            });
        }

        [Fact]
        public void Terazi_etiketi_onek_urun_kodu_ve_grami_cozer()
        {
            Kasada(f =>
            {
                // The code starts with the product's HuginOnEk 27 and HuginUrunKodu 00123. The
                // next five digits, 01250, are read as 1250 g, so 1.25 kg × 100 = 125.
                Okut(f, "2700123012505");
                var k = Assert.Single(Sepet(f));
                Assert.Equal("Peynir", k.UrunAdi);
                Assert.Equal(1.25m, k.Miktar);
                Assert.Equal(125m, k.Toplam);
            }, hazirla: v => v.Urunler.Add(new MarketUrun { ID = 5, Barkod = "2000000000050", UrunAdi = "Peynir", Birim = "Kg", SatisFiyati = 100m, HuginOnEk = "27", HuginUrunKodu = "00123" }));
        }

        [Fact]
        public void Bilinmeyen_barkod_stok_yetkisi_yoksa_uyari_verir_ve_eklemez()
        {
            var gorulen = Kasada(f =>
            {
                // With stock permission removed, an unknown barcode gives a YETKİSİZ warning and
                // leaves the basket unchanged.
                Form1.AktifKullanici.YetkiStokYonetimi = false;
                Okut(f, "1234567");
                Assert.Empty(Sepet(f));
            });
            Assert.Contains(gorulen, g => g.Contains("YETKİSİZ"));
        }

        [Fact]
        public void Reyon_dugmesi_vitrini_suzer_ve_vitrin_dugmesi_urunu_ekler()
        {
            Kasada(f =>
            {
                var vitrin = Alan<FlowLayoutPanel>(f, "flpPluTuslari");
                Assert.Equal(4, vitrin.Controls.Count);   // "TÜMÜ": bütün vitrin ürünleri
                // The İçecek category button leaves only the one matching product on the display.
                Dugme(f, "İçecek").PerformClick();
                Assert.Equal(1, vitrin.Controls.Count);
                ((Button)vitrin.Controls[0]).PerformClick();   // ürün kartının kaydettiği "KG": ağırlık sorulur
                var k = Assert.Single(Sepet(f));
                Assert.Equal("Ayran 290 ml", k.UrunAdi);
                Assert.Equal(0.5m, k.Miktar);
            }, yanit: p => TestOrtami.TumKontroller(p).OfType<TextBox>().First().Text = "0,5",
               hazirla: v => v.Urunler.First(u => u.Barkod == Ayran).Birim = "KG");
        }

        [Fact]
        public void Sepet_satiri_dugmeleri_tablodaki_satirin_kalemini_degistirir()
        {
            Kasada(f =>
            {
                Okut(f, Ayran); Okut(f, Sut);          // tabloda Süt üstte (satır 0), Ayran altta (satır 1)
                SatirTikla(f, "Artir", 0);
                Assert.Equal(2m, Sepet(f).First(k => k.Barkod == Sut).Miktar);
                Assert.Equal(1m, Sepet(f).First(k => k.Barkod == Ayran).Miktar);
                SatirTikla(f, "Fiyat", 0);              // özel fiyat penceresi 12 ile yanıtlanır
                Assert.Equal(12m, Sepet(f).First(k => k.Barkod == Sut).BirimFiyat);
                // Row 1 is Ayran, so deleting it leaves only Süt.
                SatirTikla(f, "Sil", 1);
                Assert.Equal(Sut, Assert.Single(Sepet(f)).Barkod);
            }, yanit: p =>
            {
                if (p is OzelFiyatDegistirForm) { TestOrtami.TumKontroller(p).OfType<TextBox>().First().Text = "12"; Dugme(p, "✓ FİYATI UYGULA").PerformClick(); }
            });
        }

        [Fact]
        public void Iskonto_ve_alinan_para_turkce_tutarda_para_ustunu_verir()
        {
            Kasada(f =>
            {
                Okut(f, "7*" + Deterjan);                               // 1.225,00
                // A discount of 25 on 1225 leaves 1200, and 1300 received gives 100 change.
                Alan<TextBox>(f, "txtIskonto").Text = "25";
                Assert.Equal("1.200,00 ₺", Alan<Label>(f, "lblDevToplam").Text);
                Alan<TextBox>(f, "txtAlinanPara").Text = "1300";
                Assert.Contains("100,00", Alan<Label>(f, "lblParaUstu").Text);
                // Tam Para puts the exact net total into the received box, so the change drops to
                // 0.
                Dugme(f, "✓ Tam Para").PerformClick();
                Assert.Equal("1200", Alan<TextBox>(f, "txtAlinanPara").Text);
                Assert.Contains("0,00", Alan<Label>(f, "lblParaUstu").Text);
            });
        }

        [Fact]
        public void Iskonto_sepet_tutarini_asarsa_net_tutar_sifirda_kalir()
        {
            Kasada(f =>
            {
                Okut(f, Ayran);
                // A discount of 50 on a 10,00 basket is clamped so the net total shows zero, not a
                // negative amount.
                Alan<TextBox>(f, "txtIskonto").Text = "50";
                Assert.Equal("0,00 ₺", Alan<Label>(f, "lblDevToplam").Text);
            });
        }

        [Fact]
        public void Beklet_ve_cagir_sepeti_saklar_ve_geri_getirir()
        {
            Kasada(f =>
            {
                Okut(f, Ayran);
                // Beklet parks the basket and empties it, so the next scan starts a new basket.
                Dugme(f, "⏸️ Beklet").PerformClick();
                Assert.Empty(Sepet(f));
                Okut(f, Sut);
                // Calling back restores the parked Ayran basket.
                Alan<Button>(f, "btnBekleyenCagir").PerformClick();
                Assert.Equal(Ayran, Assert.Single(Sepet(f)).Barkod);
                // Çağırırken kasadaki sepet kaybolmaz, sıraya girer.
                Alan<Button>(f, "btnBekleyenCagir").PerformClick();
                Assert.Equal(Sut, Assert.Single(Sepet(f)).Barkod);
            });
        }

        [Fact]
        public void F5_fiyat_gor_penceresi_urunun_fiyatini_gosterir()
        {
            string sonuc = null;
            // F5 opens the price kiosk. The responder queries Ayran and collects the text of every
            // label.
            Kasada(f => Tus(f, Keys.F5), yanit: p =>
            {
                if (!(p is FiyatGorKioskForm)) return;
                TestOrtami.TumKontroller(p).OfType<TextBox>().First().Text = Ayran;
                Dugme(p, "🔎 SORGULA").PerformClick();
                sonuc = string.Join(" ", TestOrtami.TumKontroller(p).OfType<Label>().Select(l => l.Text));
            });
            Assert.Contains("Ayran 290 ml", sonuc);
            Assert.Contains("10,00", sonuc);
        }

        [Fact]
        public void F10_urun_rehberi_secilen_urunu_miktariyla_ekler()
        {
            Kasada(f =>
            {
                // F10 opens the product guide. The responder sets quantity 2.5, selects Süt's row
                // and transfers it.
                Tus(f, Keys.F10);
                var k = Assert.Single(Sepet(f));
                Assert.Equal(Sut, k.Barkod);
                Assert.Equal(2.5m, k.Miktar);
            }, yanit: p =>
            {
                if (!(p is PosUrunBulRehberForm)) return;
                TestOrtami.TumKontroller(p).OfType<NumericUpDown>().First().Value = 2.5m;
                var dgv = TestOrtami.TumKontroller(p).OfType<DataGridView>().First();
                dgv.ClearSelection();
                dgv.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Barkod"].Value == Sut).Selected = true;
                Dugme(p, "✓ SEPETE AKTAR").PerformClick();
            });
        }

        [Fact]
        public void Iade_modu_iade_yetkisi_ister_acilinca_toplami_eksi_gosterir()
        {
            var gorulen = Kasada(f =>
            {
                var btnIade = Alan<Button>(f, "btnIadeModu");
                // Without return permission the toggle stays off, and a YETKİSİZ message is shown.
                Form1.AktifKullanici.YetkiIadeAlma = false;
                btnIade.PerformClick();
                Assert.False(Alan<bool>(f, "posIadeModu"));
                Form1.AktifKullanici.YetkiIadeAlma = true;
                btnIade.PerformClick();
                Assert.True(Alan<bool>(f, "posIadeModu"));
                Assert.Equal("⚠️ İADE: AÇIK", btnIade.Text);
                Okut(f, Ayran);
                // In return mode the scanned amount counts negative: -10,00.
                Assert.Equal("-10,00 ₺", Alan<Label>(f, "lblDevToplam").Text);
            });
            Assert.Contains(gorulen, g => g.Contains("YETKİSİZ"));
        }

        [Fact]
        public void Muhtelif_tutar_barkodsuz_satir_ekler()
        {
            Kasada(f =>
            {
                // The miscellaneous amount prompt is answered with 40, which adds a barcode-less
                // line marked MUHTELIF.
                Dugme(f, "➕ Muhtelif Tutar").PerformClick();
                var k = Assert.Single(Sepet(f));
                Assert.Equal("MUHTELIF", k.Barkod);
                Assert.Equal(40m, k.BirimFiyat);
            }, yanit: p => TestOrtami.TumKontroller(p).OfType<TextBox>().First().Text = "40");
        }

        [Fact]
        public void Temizle_sepeti_bosaltir_ve_kritik_kayit_yazar()
        {
            Kasada(f =>
            {
                Okut(f, Ayran);
                Dugme(f, "🗑️ Temizle").PerformClick();
                Assert.Empty(Sepet(f));
            });
            // Clearing the whole basket is logged at the Kritik level.
            var log = MarketVeritabani.Veri.SistemLoglari.Last(l => l.IslemTuru == "Komple Sepet Temizleme");
            Assert.Equal("Kritik", log.Kritiklik);
        }

        [Fact]
        public void Nakit_satis_tek_fis_yazar_stoklari_dusurur_sepeti_bosaltir()
        {
            var gorulen = Kasada(f =>
            {
                Okut(f, Ayran); Okut(f, Sut);
                // 10 + 15 = 25 is due and 50 is received, so the change is 25.
                Alan<TextBox>(f, "txtAlinanPara").Text = "50";
                Dugme(f, "💵 NAKİT BİTİR").PerformClick();
                Assert.Empty(Sepet(f));
            });
            var v = MarketVeritabani.Veri;
            var fis = Assert.Single(v.SatisFisleri);
            Assert.Equal("Nakit", fis.OdemeTuru);
            Assert.Equal(25m, fis.ToplamTutar);
            Assert.Equal(25m, fis.NakitTutar);
            Assert.Equal(25m, fis.ParaUstu);
            Assert.Equal(50m, fis.AlinanPara);
            Assert.Equal(8.5m, fis.NetKar);
            Assert.Equal(2, fis.Kalemler.Count);
            // Each product's stock drops by one: Ayran to 119, Süt to 79.
            Assert.Equal(119m, v.Urunler.First(u => u.Barkod == Ayran).StokMiktari);
            Assert.Equal(79m, v.Urunler.First(u => u.Barkod == Sut).StokMiktari);
            Assert.Contains(v.SistemLoglari, l => l.IslemTuru == "Satış yapıldı" && l.Detay.Contains(fis.FisNo));
            Assert.Contains(gorulen, g => g.Contains("Satış başarıyla kaydedildi"));
        }

        [Fact]
        public void F2_kart_satisi_tutari_karta_yazar_iskonto_ve_alinan_sonraki_satisa_gecmez()
        {
            Kasada(f =>
            {
                // F1 completes the first sale at 10 − 5 = 5. Afterwards the discount and received
                // boxes reset to 0.
                Okut(f, Ayran); Alan<TextBox>(f, "txtIskonto").Text = "5"; Alan<TextBox>(f, "txtAlinanPara").Text = "200"; Tus(f, Keys.F1);
                Assert.Equal("0", Alan<TextBox>(f, "txtIskonto").Text);
                Assert.Equal("0", Alan<TextBox>(f, "txtAlinanPara").Text);
                // F2 completes Süt as a card sale of 15, with no cash part and no discount carried
                // over.
                Okut(f, Sut); Tus(f, Keys.F2);
            });
            var fis = MarketVeritabani.Veri.SatisFisleri.Last();
            Assert.Equal(5m, MarketVeritabani.Veri.SatisFisleri.First().ToplamTutar);
            Assert.Equal("Kredi Kartı", fis.OdemeTuru);
            Assert.Equal(15m, fis.KartTutar);
            Assert.Equal(0m, fis.NakitTutar);
        }

        /// <summary>
        /// Answers the customer picker by choosing its selected customer.
        /// </summary>
        static void MusteriSec(Form p)
        {
            if (p is VeresiyeMusteriSecForm) Dugme(p, "✓ SEÇİLİ MÜŞTERİNİN").PerformClick();
        }

        [Fact]
        public void Veresiye_satis_secilen_musterinin_bakiyesini_artirir()
        {
            // Sells Ayran on credit to the seeded customer through the VERESİYE YAZ button.
            Kasada(f => { Okut(f, Ayran); Dugme(f, "📒 VERESİYE YAZ").PerformClick(); }, MusteriSec, v => Musteri(v, 0));
            var v = MarketVeritabani.Veri;
            var fis = Assert.Single(v.SatisFisleri);
            Assert.Equal(1, fis.MusteriID);
            Assert.Equal(10m, fis.VeresiyeTutar);
            // The old balance of 0 plus 10 gives a new balance of 10, recorded as a single ledger
            // movement.
            Assert.Equal(0m, fis.EskiBakiye);
            Assert.Equal(10m, fis.YeniBakiye);
            Assert.Equal(10m, v.Musteriler[0].Bakiye);
            Assert.Equal(10m, Assert.Single(v.CariHareketler).Tutar);
        }

        [Fact]
        public void Veresiye_satis_sonrasi_fis_yazici_penceresinden_iki_kopya_bakiye_kutusuyla_basilir()
        {
            var bas = DateTime.Now; var yaziciPencereleri = new List<string>();
            // Seeds a prior debt of 40 and two receipt copies. The receipt preview is then printed
            // through FisiYazdir.
            Kasada(f =>
            {
                // Checking the POS print box turns on automatic printing after a sale in the saved
                // settings.
                Alan<CheckBox>(f, "chkPosFisYazdir").Checked = true;
                Okut(f, Ayran); Dugme(f, "📒 VERESİYE YAZ").PerformClick();
            }, p => { MusteriSec(p); EtiketTests.FisiYazdir(p, yaziciPencereleri); },
                v => { Musteri(v, 0); MarketVeritabani.CariHareketEkle(1, "Ayşe Yılmaz", "Veresiye Satış", "Devir", 40m, "Kasa"); v.FisKopya = 2; });
            Assert.True(MarketVeritabani.Veri.SatisSonrasiOtomatikFisYazdir);
            // A single printer dialog covers the whole job, even with two copies.
            Assert.Single(yaziciPencereleri);
            string pdf = EtiketTests.BasilanPdfMetni(bas);
            // Each copy carries a balance box with 40 before, 10 added and 50 after, so the
            // pattern occurs twice.
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(pdf, @"le\s+lF\s*40cd\s+lf\s*bG10,0cd\s+lg\s*50,0cd").Count);
        }

        [Fact]
        public void Veresiye_iadesi_musteri_borcunu_dusurur()
        {
            // Return mode then F3: the Ayran return is credited to the customer's account.
            Kasada(f => { Alan<Button>(f, "btnIadeModu").PerformClick(); Okut(f, Ayran); Tus(f, Keys.F3); }, MusteriSec, v => Musteri(v, 5));
            var v = MarketVeritabani.Veri;
            var fis = Assert.Single(v.SatisFisleri);
            Assert.Equal(-10m, fis.VeresiyeTutar);
            Assert.Equal("Veresiye İade", Assert.Single(v.CariHareketler).IslemTuru);
            // The customer's balance goes below zero by the returned 10.
            Assert.Equal(-10m, v.Musteriler[0].Bakiye);
        }

        [Fact]
        public void Veresiye_limiti_asilinca_satis_ancak_onayla_yapilir()
        {
            // devam selects the responder's answer to the limit warning: cancel the first time,
            // then save anyway.
            bool devam = false;
            // A limit of 5 is below the 10,00 sale, so each F3 raises the limit warning.
            Kasada(f =>
            {
                Okut(f, Ayran);
                Tus(f, Keys.F3);                                // limit penceresi: iptal
                Assert.Empty(MarketVeritabani.Veri.SatisFisleri);
                Assert.Single(Sepet(f));
                devam = true;
                Tus(f, Keys.F3);                                // limit penceresi: yine de kaydet
            }, p =>
            {
                MusteriSec(p);
                if (p.Text == "KREDİ LİMİTİ AŞIM UYARISI") Dugme(p, devam ? "FİŞİ YİNE DE KAYDET" : "XIPTAL").PerformClick();
            }, v => Musteri(v, 5));
            Assert.Single(MarketVeritabani.Veri.SatisFisleri);
            // Proceeding past the limit is written to the system log.
            Assert.Contains(MarketVeritabani.Veri.SistemLoglari, l => l.IslemTuru == "Veresiye Limit Aşımı");
        }

        [Fact]
        public void Iade_modunda_satis_stogu_artirir_ve_eksi_fis_yazar()
        {
            Kasada(f =>
            {
                Alan<Button>(f, "btnIadeModu").PerformClick();
                // Two Ayran are returned in return mode and completed with F1.
                Okut(f, "2*" + Ayran);
                Tus(f, Keys.F1);
            });
            var v = MarketVeritabani.Veri;
            var fis = Assert.Single(v.SatisFisleri);
            Assert.True(fis.IadeMi);
            Assert.Equal("İADE (Nakit)", fis.OdemeTuru);
            Assert.Equal(-20m, fis.ToplamTutar);
            // Stock goes up by 2, to 122.
            Assert.Equal(122m, v.Urunler.First(u => u.Barkod == Ayran).StokMiktari);
        }

        [Fact]
        public void Parcali_odeme_virgullu_tutarlari_nakit_ve_karta_boler()
        {
            // F4 opens split payment for Süt's 15,00.
            Kasada(f => { Okut(f, Sut); Tus(f, Keys.F4); }, p =>
            {
                if (!(p is ParcaliOdemeForm)) return;
                var kutular = TestOrtami.TumKontroller(p).OfType<TextBox>().ToList();
                Assert.Equal("7,50", kutular[0].Text);               // varsayılan yarı yarıya bölüm
                // 5,25 + 9,75 = 15, and both comma decimals must parse.
                kutular[0].Text = "5,25"; kutular[1].Text = "9,75";
                Dugme(p, "✅ ÖDEMEYİ ONAYLA").PerformClick();
            });
            var fis = Assert.Single(MarketVeritabani.Veri.SatisFisleri);
            Assert.Equal(5.25m, fis.NakitTutar);
            Assert.Equal(9.75m, fis.KartTutar);
            Assert.Equal(15m, fis.ToplamTutar);
        }

        [Fact]
        public void Musteri_ekrani_sepeti_ve_para_ustunu_yansitir()
        {
            Kasada(f =>
            {
                // Opens the second screen, which is exposed as Form1.MusteriEkrani.
                Dugme(f, "2. EKRAN").PerformClick();
                Okut(f, Ayran);
                Alan<TextBox>(f, "txtAlinanPara").Text = "50";
                var ekran = Form1.MusteriEkrani;
                Assert.Equal(1, TestOrtami.TumKontroller(ekran).OfType<DataGridView>().First().Rows.Count);
                // 50 received − 10 due gives 40,00 change, mirrored on the customer screen.
                Assert.Contains(TestOrtami.TumKontroller(ekran).OfType<Label>(), l => l.Text == "PARA ÜSTÜ: 40,00 ₺");
            });
        }

        [Fact]
        public void F7_terazi_kg_urununu_tartilan_miktarla_ekler()
        {
            Kasada(f =>
            {
                // F7 opens the scale window, and the responder takes 250 g: 0.25 kg × 40 = 10.
                Tus(f, Keys.F7);
                var k = Assert.Single(Sepet(f));
                Assert.Equal("Domates", k.UrunAdi);
                Assert.Equal(0.25m, k.Miktar);
                Assert.Equal(10m, k.Toplam);
            }, p =>
            {
                if (!(p is PosTeraziTartimForm)) return;
                Dugme(p, "250 Gr").PerformClick();
                Dugme(p, "✓ TARTILAN MİKTARI").PerformClick();
            }, v => v.Urunler.Add(new MarketUrun { ID = 5, Barkod = "2000000000067", UrunAdi = "Domates", Birim = "Kg", SatisFiyati = 40m }));
        }
    }
}
