/*
 * Tests for the supplier page, its dialogs (new card, stock purchase, debt entry, payment) and the
 * supplier statement. Suppliers and their movements are seeded into the store, then the page is
 * driven through CariAdimlari and modal windows are answered by type. Assertions show that
 * balances come from the movement list, not from the stored Borcumuz, and that the page writes the
 * recomputed value back. SeciliToptanciIle is the shared path for the dialog tests: select
 * supplier 1, click a toolbar button, let the page refresh, and read the grid.
 */
using RalroRa;

namespace RalroRa.Tests
{
    /// <summary>Toptancılar sayfası, toptancı dialogları, ekstre ve borç hesabı.</summary>
    public class ToptanciTests
    {
        static Toptanci Toptanci(MarketVeriDeposu v, int id, string firma, decimal borc = 0)
        {
            // Borcumuz is set directly here. Where movements also exist, the page replaces it with
            // the total they give.
            var t = new Toptanci { ID = id, FirmaAdi = firma, Yetkili = "Yetkili " + id, Telefon = "5550000000", Notlar = "", Borcumuz = borc };
            v.Toptancilar.Add(t);
            return t;
        }

        static void Hareket(MarketVeriDeposu v, int topId, string tur, decimal tutar, int gunOnce = 0)
        {
            // Movement IDs are max + 1, or 1 when the list is empty.
            int id = v.ToptanciHareketleri.Count > 0 ? v.ToptanciHareketleri.Max(x => x.ID) + 1 : 1;
            // The date is gunOnce days back plus id minutes, so movements on the same day keep
            // their insertion order.
            v.ToptanciHareketleri.Add(new ToptanciHareket { ID = id, ToptanciID = topId, ToptanciAdi = "", FirmaAdi = "", Tarih = DateTime.Now.AddDays(-gunOnce).AddMinutes(id), IslemTuru = tur, Detay = "", Aciklama = "", Tutar = tutar });
        }

        // Alım 1000, açılış borcu 200; ödeme 400, mal iadesi 100, iskonto 50: kalan borç 650.
        static void HareketliToptanci(MarketVeriDeposu v)
        {
            // The stored 9999 does not match the movements. The page test expects it to become
            // 650.
            Toptanci(v, 1, "Mavi Toptan", borc: 9999);
            // Purchase 1000 and opening debt 200 make a total bought of 1200.
            Hareket(v, 1, "Borca Mal Alındı", 1000m, 5); Hareket(v, 1, "Açılış / Devir Borcu", 200m, 4);
            // Payment 400, return 100 and discount 50 make a total paid of 550, so the balance is
            // 1200 − 550 = 650.
            Hareket(v, 1, "Ödeme (Banka / EFT / Kart)", 400m, 3); Hareket(v, 1, "Mal İadesi", 100m, 2); Hareket(v, 1, "İskonto", 50m, 1);
        }

        /// <summary>
        /// First throws when the ID is missing, so a deleted supplier fails the test at once.
        /// </summary>
        static Toptanci Bul(int id) => MarketVeritabani.Veri.Toptancilar.First(x => x.ID == id);

        static List<string> SeciliToptanciIle(string dugme, Action<MarketVeriDeposu> hazirla, Action<Form> yanit, Action<DataGridView> sonra = null) =>
            CariAdimlari.Sayfada("Toptancilar", hazirla, f =>
            {
                var dgv = CariAdimlari.Tablo(f, "Firma");
                // The row is found by its ID cell, whatever order the grid lists suppliers in.
                CariAdimlari.Sec(dgv, dgv.Rows.Cast<DataGridViewRow>().First(r => r.Cells["ID"].Value.ToString() == "1").Index);
                CariAdimlari.Dugme(f, dugme).PerformClick();
                // Lets the page process its refresh after the dialog closes, before sonra reads
                // the grid.
                Application.DoEvents();
                sonra?.Invoke(dgv);
            }, yanit);

        [Fact]
        public void Sayfa_borclari_hareketlerden_hesaplar_toplami_gosterir_ve_arar()
        {
            List<string[]> satirlar = null; List<string> arama = null; string toplam = null;
            CariAdimlari.Sayfada("Toptancilar", v => { HareketliToptanci(v); Toptanci(v, 2, "Deniz Gıda", 75); }, f =>
            {
                var dgv = CariAdimlari.Tablo(f, "Firma");
                // Each row is captured as firm, total bought, total paid and balance, as formatted
                // strings.
                satirlar = dgv.Rows.Cast<DataGridViewRow>().Select(r => new[] { r.Cells["Firma"].Value.ToString(), r.Cells["ToplamAlim"].Value.ToString(), r.Cells["ToplamOdenen"].Value.ToString(), r.Cells["Borc"].Value.ToString() }).ToList();
                toplam = TestOrtami.TumKontroller(f).OfType<Label>().First(l => l.Text.StartsWith("TOPLAM TOPTANCI")).Text;
                // The search box is the only TextBox beside the "🏢 Yeni Toptancı" button.
                CariAdimlari.Dugme(f, "🏢 Yeni Toptancı").Parent.Controls.OfType<TextBox>().Single().Text = "deniz";
                arama = CariAdimlari.Sutun(dgv, "Firma");
            });
            Assert.Equal(new[] { "Mavi Toptan", "1.200,00 ₺", "550,00 ₺", "650,00 ₺" }, satirlar[0]);
            // The second supplier has no movements, so its stored 75 is shown unchanged.
            Assert.Equal(new[] { "Deniz Gıda", "0,00 ₺", "0,00 ₺", "75,00 ₺" }, satirlar[1]);
            // The total is 650 + 75 = 725.
            Assert.Equal("TOPLAM TOPTANCI BORCUMUZ: 725,00 ₺", toplam);
            Assert.Equal(new[] { "Deniz Gıda" }, arama);
            // The recomputed 650 replaces the stored 9999 in the store.
            Assert.Equal(650m, Bul(1).Borcumuz);
        }

        [Fact]
        public void Yeni_toptanci_karti_acilis_borcuyla_kaydedilir_ve_listelenir()
        {
            List<string> firmalar = null;
            CariAdimlari.Sayfada("Toptancilar", v => Toptanci(v, 1, "Mavi Toptan"), f =>
            {
                CariAdimlari.Dugme(f, "🏢 Yeni Toptancı").PerformClick();
                Application.DoEvents();
                firmalar = CariAdimlari.Sutun(CariAdimlari.Tablo(f, "Firma"), "Firma");
            }, yanit: d =>
            {
                if (d is not ToptanciKartForm) return;
                var k = CariAdimlari.Kutular(d); // firma, yetkili, telefon, not, açılış borcu
                // Box 4 is the opening debt. It must become both Borcumuz and a single movement of
                // 250.
                k[0].Text = "Yıldız Dağıtım"; k[1].Text = "Kemal Bey"; k[4].Text = "250";
                CariAdimlari.KaydetDugmesi(d).PerformClick();
            });
            var t = MarketVeritabani.Veri.Toptancilar.Single(x => x.FirmaAdi == "Yıldız Dağıtım");
            // The new supplier is listed above the existing one.
            Assert.Equal(new[] { "Yıldız Dağıtım", "Mavi Toptan" }, firmalar);
            Assert.Equal("Kemal Bey", t.Yetkili);
            Assert.Equal(250m, t.Borcumuz);
            Assert.Equal(250m, MarketVeritabani.Veri.ToptanciHareketleri.Single(x => x.ToptanciID == t.ID).Tutar);
        }

        [Fact]
        public void Ekstreden_firma_duzenlenince_ekstre_yenilenir()
        {
            var v = TestOrtami.TemizVeri();
            var t = Toptanci(v, 1, "Mavi Toptan");
            string baslik = null;
            CariAdimlari.Pencerede(() => new ToptanciDetayForm(t), f =>
            {
                CariAdimlari.Dugme(f, "✏️ FİRMA DÜZENLE").PerformClick();
                // The header label is read after the edit, so it must already show the new
                // contact.
                baslik = TestOrtami.TumKontroller(f).OfType<Label>().First(l => l.Text.StartsWith("🏢")).Text;
            }, yanit: d =>
            {
                if (d is not ToptanciKartForm) return;
                CariAdimlari.Kutular(d)[1].Text = "Yeni Plasiyer";
                CariAdimlari.KaydetDugmesi(d).PerformClick();
            });
            Assert.Equal("Yeni Plasiyer", t.Yetkili);
            Assert.Contains("Yeni Plasiyer", baslik);
        }

        [Fact]
        public void Stoklu_mal_alimi_depoya_girer_binlik_alis_fiyati_okunur_ve_borc_yazilir()
        {
            string alis = null; var gorulen = new List<string>();
            SeciliToptanciIle("📦 Stoklu Mal Al", v =>
            {
                Toptanci(v, 1, "Mavi Toptan");
                // A cost of 1234.5 checks Turkish thousands formatting in the purchase window.
                // Depot stock starts at 2.
                var u = v.Urunler.First(x => x.ID == 1); u.AlisFiyati = 1234.5m; u.DepoStok = 2;
            }, d =>
            {
                if (d is not ToptanciMalAlimForm) return;
                var g = CariAdimlari.Tablo(d, "Depo");
                CariAdimlari.Sec(g, g.Rows.Cast<DataGridViewRow>().First(r => r.Cells["ID"].Value.ToString() == "1").Index);
                var k = CariAdimlari.Kutular(d); // arama, miktar, alış, satış, not
                // The cost box is read before any change, to check it shows "1.234,50".
                alis = k[2].Text;
                // Buying 3 gives depot 2 + 3 = 5 and debt 3 × 1234.5 = 3703.5.
                k[1].Text = "3";
                TestOrtami.TumKontroller(d).OfType<ComboBox>().Single().SelectedIndex = 1;
                // Onay kutusu bu yanıtın içinde açılır: onu ikinci bir zamanlayıcı kapatır.
                var ic = TestOrtami.PencereleriYanitla(gorulen);
                CariAdimlari.KaydetDugmesi(d).PerformClick();
                // Stopped right after the click, so the inner timer only answers windows opened by
                // this save.
                ic.Stop();
            });
            Assert.Equal("1.234,50", alis);
            var u1 = MarketVeritabani.Veri.Urunler.First(x => x.ID == 1);
            Assert.Equal(5m, u1.DepoStok);
            // The purchase price stays 1234.5, because the price box was left as prefilled.
            Assert.Equal(1234.5m, u1.AlisFiyati);
            Assert.Equal(3703.5m, Bul(1).Borcumuz);
            var h = MarketVeritabani.Veri.ToptanciHareketleri.Single();
            Assert.Equal("Borca Mal Alındı", h.IslemTuru);
            Assert.Equal(3703.5m, h.Tutar);
            Assert.Contains(gorulen, g => g.StartsWith("✅ Alım Tamamlandı"));
        }

        [Fact]
        public void Borc_fatura_ekleme_secili_toptanciya_borc_yazar()
        {
            string borc = null;
            SeciliToptanciIle("📄 Borç / Fatura Ekle", v => Toptanci(v, 1, "Mavi Toptan"), d =>
            {
                if (d is not ToptanciBorcEkleForm) return;
                CariAdimlari.Kutular(d)[0].Text = "500";
                CariAdimlari.Dugme(d, "✓ BORCU HESABA EKLE").PerformClick();
            }, dgv => borc = CariAdimlari.Hucre(dgv, 0, "Borc"));
            Assert.Equal("500,00 ₺", borc);
            var h = MarketVeritabani.Veri.ToptanciHareketleri.Single();
            Assert.Equal("Alım Faturası (Borç Ekle)", h.IslemTuru);
            Assert.Equal(500m, h.Tutar);
        }

        [Fact]
        public void Kasadan_odeme_borcu_dusurur_ve_kasa_gideri_yazar()
        {
            string borc = null, onerilen = null;
            SeciliToptanciIle("💸 Ödeme Yap", v => { Toptanci(v, 1, "Mavi Toptan"); Hareket(v, 1, "Borca Mal Alındı", 1000m); }, d =>
            {
                if (d is not ToptanciOdemeForm) return;
                var k = CariAdimlari.Kutular(d); // tutar, açıklama
                // The amount box is prefilled with the full balance, "1000,00".
                onerilen = k[0].Text;
                k[0].Text = "200";
                // Entry 2 pays from the active cash drawer, which must also record a cash expense.
                TestOrtami.TumKontroller(d).OfType<ComboBox>().Single().SelectedIndex = 2;
                CariAdimlari.Dugme(d, "✓ ÖDEMEYİ KAYDET").PerformClick();
            }, dgv => borc = CariAdimlari.Hucre(dgv, 0, "Borc"));
            Assert.Equal("1000,00", onerilen);
            // Paying 200 leaves 1000 − 200 = 800.
            Assert.Equal("800,00 ₺", borc);
            var h = MarketVeritabani.Veri.ToptanciHareketleri.Last();
            Assert.Equal("Ödeme (Aktif Kasa Çekmecesi)", h.IslemTuru);
            Assert.Equal(200m, h.Tutar);
            var gider = Assert.Single(MarketVeritabani.Veri.Giderler);
            Assert.Equal(200m, gider.Tutar);
            // The expense description starts with the firm name.
            Assert.StartsWith("Mavi Toptan", gider.Aciklama);
        }

        [Fact]
        public void Ekstre_yuruyen_borcu_gosterir_ve_silinen_kasa_odemesiyle_gideri_de_siler()
        {
            var v = TestOrtami.TemizVeri();
            HareketliToptanci(v);
            var t = v.Toptancilar[0];
            // A 150 cash-drawer payment today brings the balance from 650 down to 500.
            Hareket(v, 1, "Ödeme (Aktif Kasa Çekmecesi)", 150m);
            var son = v.ToptanciHareketleri.Last();
            // The expense shares the payment's date, amount and firm-name prefix. Deleting the
            // payment row must remove this expense too.
            v.Giderler.Add(new KasaGider { ID = 1, Tarih = son.Tarih, GiderTuru = "Toptancı Ödemesi", Aciklama = "Mavi Toptan - Toptancı Cari Ödemesi", Tutar = 150m, Kasiyer = "Kasa" });
            List<string> bakiye = null; string kalan = null;
            CariAdimlari.Pencerede(() => new ToptanciDetayForm(t), f =>
            {
                var g = CariAdimlari.Tablo(f, "Bakiye");
                bakiye = CariAdimlari.Sutun(g, "Bakiye");
                kalan = TestOrtami.TumKontroller(f).OfType<Label>().First(l => l.Text.StartsWith("KALAN")).Text;
                // Row 0 is the newest movement, the cash payment.
                CariAdimlari.Sec(g, 0); // en yeni: kasa ödemesi
                CariAdimlari.Dugme(f, "🗑️ SEÇİLİ SATIRI SİL").PerformClick();
            }, sonuc: DialogResult.Yes);
            // Running balances listed newest first: oldest to newest they go 1000, 1200, 800, 700,
            // 650, 500.
            Assert.Equal(new[] { "500,00 ₺", "650,00 ₺", "700,00 ₺", "800,00 ₺", "1.200,00 ₺", "1.000,00 ₺" }, bakiye);
            // The remaining-debt label is read before the delete, so it still shows 500.
            Assert.Equal("KALAN BORÇ: 500,00 ₺", kalan);
            Assert.Equal(5, v.ToptanciHareketleri.Count);
            Assert.Empty(v.Giderler);
            // After deleting the 150 payment, the stored balance goes back to 650.
            Assert.Equal(650m, t.Borcumuz);
        }
    }
}
