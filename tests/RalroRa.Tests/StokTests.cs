/*
 * Tests for the stock and product page and the windows it opens: listing, search and the
 * critical-stock filter, adding, editing and deleting products, categories, price changes, file
 * import, depot-to-shelf transfer, stock counting and quick price update. Each test seeds products
 * through the helpers below, drives the controls with CariAdimlari, and answers modal windows in a
 * callback that checks the window's type or caption. Assertions then read the global
 * MarketVeritabani.Veri store, because the UI saves into that store and not into the seeded
 * object. The shared static store is why the assembly disables parallel test runs.
 */
using System.Reflection;
using System.Text;
using RalroRa;

namespace RalroRa.Tests
{
    /// <summary>Stok & ürün sayfası (UrunSayfasi kapanışı) ve açtığı pencereler; içeri aktarma, depo transferi, stok sayımı.</summary>
    public class StokTests
    {
        /// <summary>
        /// Adds a product to v and returns it. The default barcode is "869" plus the ID padded to
        /// ten digits, so ID 9 gives "8690000000009", the value the search test expects. Purchase
        /// price is half the sale price, and KritikStok is 10, so any stock below 10 counts as low.
        /// </summary>
        static MarketUrun Urun(MarketVeriDeposu v, int id, string ad, decimal satis, decimal stok = 50, string barkod = null, string kat = "GIDA")
        {
            // Purchase price is satis / 2, so 60 gives 30. The stock-count and quick-price tests
            // rely on that derived cost.
            var u = new MarketUrun { ID = id, Barkod = barkod ?? "869" + id.ToString("D10"), UrunAdi = ad, Kategori = kat, Birim = "Adet", AlisFiyati = satis / 2, SatisFiyati = satis, StokMiktari = stok, KritikStok = 10 };
            v.Urunler.Add(u);
            return u;
        }

        // Kimlikler boşluklu (3, 7, 9): sıra numarası ya da ID-1 ile bulunan ürün yanlış olur.
        static void UcUrun(MarketVeriDeposu v)
        {
            // Drops the store's existing products so only these three are listed.
            v.Urunler.Clear();
            // Kahve's stock of 4 is the only one under KritikStok 10, so the critical filter must
            // show just that row.
            Urun(v, 3, "Çay 1 kg", 100m, 40); Urun(v, 7, "Kahve 100 g", 60m, 4); Urun(v, 9, "Şeker 5 kg", 150m, 25);
        }

        /// <summary>
        /// Looks in the global store, not in the seeded v, so it sees what the UI saved. It returns
        /// null once a product is deleted.
        /// </summary>
        static MarketUrun Bul(int id) => MarketVeritabani.Veri.Urunler.FirstOrDefault(x => x.ID == id);
        static DataGridView Tablo(Form1 f) => CariAdimlari.Tablo(f, "Stok");
        /// <summary>
        /// The search box is the only TextBox that shares a parent with the "🚨" filter button.
        /// Single throws if that toolbar ever holds zero or two text boxes.
        /// </summary>
        static TextBox Arama(Form1 f) => CariAdimlari.Dugme(f, "🚨").Parent.Controls.OfType<TextBox>().Single();
        /// <summary>
        /// Mnemonic '&amp;' characters are stripped so the English or Turkish "Yes" caption
        /// matches. If no such button exists, nothing is clicked.
        /// </summary>
        static void Evet(Form f) => f.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") is "Yes" or "Evet")?.PerformClick();

        /// <summary>Kutuya Enter basar (okuyucu barkodu böyle bitirir).</summary>
        static void Enter(TextBox t) => typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(t, new object[] { new KeyEventArgs(Keys.Enter) });

        [Fact]
        public void Sayfa_listeler_arar_ve_azalanlar_suzgeci_sayfayi_yeniden_kurmadan_suzer()
        {
            // These values are captured inside the UI thread and asserted after the window has
            // closed.
            List<string> ilk = null, kritik = null, tumu = null, arama = null; int tablolar = 0; string renk = null;
            CariAdimlari.Sayfada("Urunler", UcUrun, f =>
            {
                var dgv = Tablo(f);
                ilk = CariAdimlari.Sutun(dgv, "Ad");
                // Row 1 is Kahve, the low-stock row, so its Stok cell must be drawn in the red
                // used by Form1.
                renk = dgv.Rows[1].Cells["Stok"].Style.ForeColor.Name;
                CariAdimlari.Dugme(f, "🚨").PerformClick();
                kritik = CariAdimlari.Sutun(dgv, "Ad");
                CariAdimlari.Dugme(f, "📋 Tümünü Gör").PerformClick();
                tumu = CariAdimlari.Sutun(dgv, "Ad");
                // Counts grids with a Stok column after both filter clicks. Exactly one proves the
                // filter reuses the grid instead of rebuilding the page.
                tablolar = TestOrtami.TumKontroller(f).OfType<DataGridView>().Count(d => d.Columns.Contains("Stok"));
                // The lowercase query must still match "Şeker 5 kg". Reading the Barkod column
                // confirms that ID 9's row was found.
                Arama(f).Text = "şeker";
                arama = CariAdimlari.Sutun(dgv, "Barkod");
            });
            Assert.Equal(new[] { "Çay 1 kg", "Kahve 100 g", "Şeker 5 kg" }, ilk);
            Assert.Equal(Form1.RenkKirmizi.Name, renk);
            Assert.Equal(new[] { "Kahve 100 g" }, kritik);
            Assert.Equal(ilk, tumu);
            Assert.Equal(1, tablolar);
            Assert.Equal(new[] { "8690000000009" }, arama);
        }

        [Fact]
        public void Urun_ekle_yeni_karti_en_buyuk_IDden_sonra_kaydeder()
        {
            // The callback ignores every modal window except the product card, so other windows
            // keep the default handling.
            CariAdimlari.Sayfada("Urunler", UcUrun, f => CariAdimlari.Dugme(f, "➕ Ürün Ekle").PerformClick(), p =>
            {
                if (p is not MarketUrunForm) return;
                var kutular = CariAdimlari.Kutular(p);
                // The first four boxes are barcode, name, purchase and sale price. "120,50" uses
                // the Turkish decimal comma and must read as 120.50.
                kutular[0].Text = "8691234567890"; kutular[1].Text = "Peynir 500 g"; kutular[2].Text = "80"; kutular[3].Text = "120,50";
                // The depot-stock box is picked as the first 56-wide box still holding "0".
                kutular.First(t => t.Width == 56 && t.Text == "0").Text = "12"; // depo stoğu
                CariAdimlari.Dugme(p, "KAYDET").PerformClick();
            });
            // The new card gets ID 10, which is max(3, 7, 9) + 1. Count + 1 would give 4 and hit
            // an existing gap.
            var u = Bul(10);
            Assert.Equal("Peynir 500 g", u.UrunAdi);
            Assert.Equal("8691234567890", u.Barkod);
            Assert.Equal(120.50m, u.SatisFiyati);
            Assert.Equal(12m, u.DepoStok);
            Assert.Contains(MarketVeritabani.Veri.SistemLoglari, l => l.IslemTuru == "YENİ ÜRÜN");
        }

        [Fact]
        public void Urun_ekle_demo_surumde_besinci_urunden_sonra_lisans_penceresinde_durur()
        {
            // Three products plus two more makes five, the demo limit that both buttons check
            // before opening their windows.
            var gorulen = CariAdimlari.Sayfada("Urunler", v => { UcUrun(v); Urun(v, 11, "Un", 40m); Urun(v, 12, "Tuz", 10m); },
                f => { CariAdimlari.Dugme(f, "➕ Ürün Ekle").PerformClick(); CariAdimlari.Dugme(f, "📥 İçeri Aktar").PerformClick(); });
            // Each of the two clicks shows the licensing window once.
            Assert.Equal(2, gorulen.Count(g => g.StartsWith("DerinPOS Kurumsal Lisanslama")));
            // Neither the new-product card nor the import window may open, and line count stays at
            // five.
            Assert.DoesNotContain(gorulen, g => g.StartsWith("YENİ ÜRÜN KARTI") || g.StartsWith("nF"));
            Assert.Equal(5, MarketVeritabani.Veri.Urunler.Count);
        }

        [Fact]
        public void Duzenle_ve_sil_suzulmus_listede_secili_urunu_IDsiyle_bulur()
        {
            string rozet = null;
            var gorulen = CariAdimlari.Sayfada("Urunler", UcUrun, f =>
            {
                var dgv = Tablo(f);
                // After filtering, row 0 is Kahve (ID 7), not the product at list index 0. Edit
                // and delete must resolve the row through its ID.
                Arama(f).Text = "kahve";
                CariAdimlari.Sec(dgv, 0);
                CariAdimlari.Dugme(f, "✏️ Düzenle").PerformClick();
                Arama(f).Text = "şeker";
                CariAdimlari.Sec(dgv, 0);
                // After the "şeker" filter, row 0 is ID 9, so the delete must remove Şeker and
                // leave IDs 3 and 7.
                CariAdimlari.Dugme(f, "🗑️ Sil").PerformClick();
                // The badge is read after the delete. It must already show two of five products,
                // so deleting refreshes it.
                rozet = TestOrtami.TumKontroller(f).OfType<Label>().Single(l => l.Text.Contains("DEMO (")).Text;
            }, p =>
            {
                // Box 3 is the sale price, the same order the add test uses. Any other window here
                // is the delete confirmation and gets Yes.
                if (p is MarketUrunForm) { CariAdimlari.Kutular(p)[3].Text = "65"; CariAdimlari.Dugme(p, "GÜNCELLE").PerformClick(); }
                else Evet(p);
            });
            Assert.Contains(gorulen, g => g.StartsWith("ÜRÜN DÜZENLE"));
            Assert.Equal(65m, Bul(7).SatisFiyati);
            Assert.Equal(100m, Bul(3).SatisFiyati);
            Assert.Null(Bul(9));
            Assert.Equal(new[] { 3, 7 }, MarketVeritabani.Veri.Urunler.Select(u => u.ID));
            Assert.EndsWith("DEMO (2/5)", rozet); // silme lisans rozetini yeniler ve loga yazılır
            Assert.Contains(MarketVeritabani.Veri.SistemLoglari, l => l.IslemTuru == "Stoktan Ürün Silindi" && l.Detay.Contains("Şeker 5 kg"));
        }

        [Fact]
        public void Reyonlar_kategori_ekler_ve_siler()
        {
            // The category list starts with only "ESKİ", so the final list holds nothing but the
            // added category.
            CariAdimlari.Sayfada("Urunler", v => { UcUrun(v); v.Kategoriler.Clear(); v.Kategoriler.Add("ESKİ"); }, f => CariAdimlari.Dugme(f, "🗂️ Reyonlar").PerformClick(), p =>
            {
                // The surrounding spaces and lowercase must become "İÇECEK", with the dotted
                // capital İ that Turkish casing gives for "i".
                CariAdimlari.Kutular(p)[0].Text = " içecek ";
                CariAdimlari.Dugme(p, "➕ SİSTEME EKLE").PerformClick();
                var lst = TestOrtami.TumKontroller(p).OfType<ListBox>().Single();
                lst.SelectedItem = "ESKİ";
                CariAdimlari.Dugme(p, "🗑️ SEÇİLİ KATEGORİYİ SİL").PerformClick();
            });
            Assert.Equal(new[] { "İÇECEK" }, MarketVeritabani.Veri.Kategoriler);
        }

        [Fact]
        public void Zam_secili_urune_yuzde_toplu_indirim_hepsine_uygulanir()
        {
            CariAdimlari.Sayfada("Urunler", UcUrun, f =>
            {
                var dgv = Tablo(f);
                // The row is chosen by its ID cell, so Kahve is targeted whatever order the grid
                // shows.
                CariAdimlari.Sec(dgv, dgv.Rows.Cast<DataGridViewRow>().First(r => r.Cells["ID"].Value.ToString() == "7").Index);
                CariAdimlari.Dugme(f, "📈 Zam/İnd.").PerformClick();
                // With nothing selected, the second click opens the bulk window, which applies to
                // every product.
                dgv.ClearSelection();
                CariAdimlari.Dugme(f, "📈 Zam/İnd.").PerformClick();
            }, p =>
            {
                // The single-product window, captioned with "🏷️", applies its default increase: 60
                // becomes 66. The bulk window then subtracts a fixed 5 from all products: 66 → 61,
                // 100 → 95, 150 → 145.
                if (p.Text.StartsWith("🏷️")) CariAdimlari.Dugme(p, "📈 ZAM (+)").PerformClick();
                else { TestOrtami.TumKontroller(p).OfType<RadioButton>().First(r => r.Text.StartsWith("Sabit")).Checked = true; CariAdimlari.Kutular(p)[0].Text = "5"; CariAdimlari.Dugme(p, "📉 İNDİRİM (-)").PerformClick(); }
            });
            Assert.Equal(61m, Bul(7).SatisFiyati);   // 60 + %10 - 5
            Assert.Equal(95m, Bul(3).SatisFiyati);
            Assert.Equal(145m, Bul(9).SatisFiyati);
        }

        // İçeri aktarma: Mono'nun dosya penceresine dosya adı yazılıp "Open"a basılır, sonra sütunlar eşlenir.
        static void DosyaPenceresi(Form p, string dosya)
        {
            // The file-name field is the first editable ComboBox (DropDown style) in the file
            // dialog.
            var ad = TestOrtami.TumKontroller(p).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown);
            ad.Text = dosya;
            // "&Open" matches once the mnemonic marker is removed.
            TestOrtami.TumKontroller(p).OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
        }

        /// <summary>
        /// Runs the import window against a fresh store. esle sets the column mapping, and then the
        /// import button is pressed. A modal window with the given caption is treated as the file
        /// dialog and receives the path. Returns the captions and texts of windows seen.
        /// </summary>
        static List<string> IceriAktar(string dosya, Action<Form> esle)
        {
            // One existing product (ID 3, barcode "111") lets a file row update by barcode. New
            // rows then start at ID 4.
            var veri = TestOrtami.TemizVeri(); veri.Urunler.Clear(); Urun(veri, 3, "Eski Ad", 10m, 5, "111");
            return CariAdimlari.Pencerede(() => new DisaridanUrunAktarForm(), p => { esle(p); AktarDugmesi(p).PerformClick(); }, p =>
            {
                if (p.Text == "tz") DosyaPenceresi(p, dosya);
            });
        }

        static Button AktarDugmesi(Form p) => CariAdimlari.Dugme(p, "nL");

        [Fact]
        public void Iceri_aktarma_1254_kodlu_dosyadan_barkodla_gunceller_yenileri_ekler_bozuk_satirlari_atlar()
        {
            var dosya = Path.Combine(Path.GetTempPath(), "stok_aktar_1254.txt");
            // Written in code page 1254, so Ş, Ğ and İ are single bytes the importer must decode.
            // The rows are a header, an update for 111, a new 222 with a "1,234.50" thousands
            // price, a row without a barcode, and a barcode-only row.
            File.WriteAllText(dosya, "bb;Ürün;Fiyat;Kategori\r\n111;Şekerli Çay;12.50;içecek\r\n222;Ğ Işık Lokum;1,234.50;\r\n;Barkodsuz;5\r\n333\r\n", Encoding.GetEncoding(1254));
            string onizleme = null;
            IceriAktar(dosya, p =>
            {
                // Pressing this button fills the multiline preview, which is read right after.
                TestOrtami.TumKontroller(p).OfType<Button>().First(b => b.Text == "ng").PerformClick();
                onizleme = TestOrtami.TumKontroller(p).OfType<TextBox>().First(t => t.Multiline).Text;
                // Mapping combo entries are offset by one, because entry 0 means unmapped.
                TestOrtami.TumKontroller(p).OfType<ComboBox>().ElementAt(2).SelectedIndex = 4; // kategori = sütun 3
            });
            Assert.Contains("Şekerli Çay", onizleme);
            var u = MarketVeritabani.Veri.Urunler;
            // Only 111 and 222 survive. The barcode-less row and the one-field row are skipped.
            Assert.Equal(new[] { "111", "222" }, u.Select(x => x.Barkod));
            Assert.Equal("Şekerli Çay", u[0].UrunAdi); Assert.Equal(3, u[0].ID); Assert.Equal("İÇECEK", u[0].Kategori);
            // The expected cost 9.38 equals 12.50 × 0.75 = 9.375 rounded to two places. With no
            // stock column mapped, stock is expected to be 100.
            Assert.Equal(12.50m, u[0].SatisFiyati); Assert.Equal(9.38m, u[0].AlisFiyati); Assert.Equal(100m, u[0].StokMiktari);
            // The updated row keeps ID 3, and the new row gets 4. "1,234.50" must read as 1234.50.
            Assert.Equal("Ğ Işık Lokum", u[1].UrunAdi); Assert.Equal(4, u[1].ID); Assert.Equal(1234.50m, u[1].SatisFiyati); Assert.Equal("HO", u[1].Kategori);
        }

        [Fact]
        public void Iceri_aktarma_sekme_ayiricisini_bulur_ve_eslenmemis_zorunlu_sutunda_durur()
        {
            var dosya = Path.Combine(Path.GetTempPath(), "stok_aktar_sekme.txt");
            // Tab-separated UTF-8 with no header. The separator has to be detected from the
            // content.
            File.WriteAllText(dosya, "444\tMakarna\t7\t30\r\n555\tPirinç\t9\t-\r\n", Encoding.UTF8);
            var gorulen = IceriAktar(dosya, p =>
            {
                TestOrtami.TumKontroller(p).OfType<Button>().First(b => b.Text == "ng").PerformClick();
                var kutular = TestOrtami.TumKontroller(p).OfType<ComboBox>().ToList();
                // Setting the name combo to entry 0 leaves the required name column unmapped.
                // Import must stop with a warning and add nothing, and the callback then fixes the
                // mapping before IceriAktar presses import again.
                kutular[1].SelectedIndex = 0; AktarDugmesi(p).PerformClick(); // ad eşlenmedi: uyarı
                // Name maps to column 1, and stock maps to column 3.
                kutular[1].SelectedIndex = 2; kutular[5].SelectedIndex = 4;   // stok = sütun 3
            });
            Assert.Contains(gorulen, g => g.StartsWith("Ud"));
            var u = MarketVeritabani.Veri.Urunler;
            Assert.Equal(new[] { "111", "444", "555" }, u.Select(x => x.Barkod));
            // Makarna takes 30 from the stock column. Pirinç's "-" is not a number and falls back
            // to the default stock of 100.
            Assert.Equal(30m, u[1].StokMiktari); Assert.Equal(100m, u[2].StokMiktari); Assert.Equal(9m, u[2].SatisFiyati);
        }

        [Fact]
        public void Depo_transferi_depodan_rafa_aktarir_yetmeyen_miktari_reddeder()
        {
            MarketUrun u = null;
            var veri = TestOrtami.TemizVeri(); veri.Urunler.Clear();
            // Shelf stock 3 and depot 10 let one transfer fail and one succeed.
            u = Urun(veri, 3, "Çay", 100m, 3); u.DepoStok = 10;
            var gorulen = CariAdimlari.Pencerede(() => new Form1.DepoTransferForm(u), f =>
            {
                // The amount is the last text box in the transfer window.
                var miktar = CariAdimlari.Kutular(f).Last();
                // 11 exceeds the depot's 10 and is refused with the "Stok Yetersiz" message. The
                // next transfer of 4 still succeeds.
                miktar.Text = "11"; CariAdimlari.Dugme(f, "⬆ AKTAR").PerformClick();
                miktar.Text = "4"; CariAdimlari.Dugme(f, "⬆ AKTAR").PerformClick();
            });
            Assert.Contains(gorulen, g => g.StartsWith("Stok Yetersiz"));
            // Only the 4 moved: depot 10 − 4 = 6, shelf 3 + 4 = 7.
            Assert.Equal(6m, u.DepoStok); Assert.Equal(7m, u.StokMiktari);
        }

        [Fact]
        public void Stok_sayimi_farki_ve_maliyet_etkisini_gosterir_sayilani_yazar()
        {
            var veri = TestOrtami.TemizVeri(); veri.Urunler.Clear();
            // Cost 12.50 makes Çay's shortfall of 2 worth −25.00.
            var cay = Urun(veri, 3, "Çay", 25m, 10); cay.AlisFiyati = 12.50m;
            var kahve = Urun(veri, 7, "Kahve", 60m, 4);
            // Şeker is never counted, and both of its stocks must stay unchanged.
            var seker = Urun(veri, 9, "Şeker", 150m, 5); seker.DepoStok = 8;
            List<string> satir = null;
            CariAdimlari.Pencerede(() => new Form1.StokSayimForm(), f =>
            {
                // The barcode box is told apart by its 340 width, and the counted-quantity box by
                // its 115 width.
                var barkod = CariAdimlari.Kutular(f).First(t => t.Width == 340);
                barkod.Text = cay.Barkod; Enter(barkod);
                CariAdimlari.Kutular(f).First(t => t.Width == 115).Text = "8";
                CariAdimlari.Dugme(f, "✔ Düzenle").PerformClick();
                // A partial, lowercase name also finds the product.
                barkod.Text = "kah"; Enter(barkod);
                // "6,5" checks that fractional counts in Turkish format are accepted.
                CariAdimlari.Kutular(f).First(t => t.Width == 115).Text = "6,5";
                CariAdimlari.Dugme(f, "✔ Düzenle").PerformClick();
                var lv = TestOrtami.TumKontroller(f).OfType<ListView>().Single();
                satir = lv.Items.Cast<ListViewItem>().Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToList();
                CariAdimlari.Dugme(f, "💾").PerformClick();
            }, Evet);
            // Each row reads barcode | name | system stock | counted | difference | cost impact,
            // with the latest scan on top. Kahve's +2.5 at cost 30 gives +75.00, and Çay's −2 at
            // 12.50 gives −25.00.
            Assert.Equal(new[] { $"{kahve.Barkod}|Kahve|4|6,5|🟢 +2,5|🟢 +75,00₺", $"{cay.Barkod}|Çay|10|8|-2|-25,00₺" }, satir);
            Assert.Equal(8m, cay.StokMiktari); Assert.Equal(6.5m, kahve.StokMiktari); Assert.Equal(5m, seker.StokMiktari); Assert.Equal(8m, seker.DepoStok);
            Assert.Contains(MarketVeritabani.Veri.SistemLoglari, l => l.Detay.StartsWith("STOK SAYIMI | Hedef Konum: Mağaza"));
        }

        [Fact]
        public void Stok_sayimi_depoda_sifirla_isaretliyse_depoyu_once_sifirlar()
        {
            var veri = TestOrtami.TemizVeri(); veri.Urunler.Clear();
            var cay = Urun(veri, 3, "Çay", 25m, 10); cay.DepoStok = 20;
            var kahve = Urun(veri, 7, "Kahve", 60m, 4); kahve.DepoStok = 9;
            CariAdimlari.Pencerede(() => new Form1.StokSayimForm(), f =>
            {
                // Entry 1 switches the count to the depot.
                TestOrtami.TumKontroller(f).OfType<ComboBox>().Single().SelectedIndex = 1;
                var barkod = CariAdimlari.Kutular(f).First(t => t.Width == 340);
                barkod.Text = cay.Barkod; Enter(barkod);
                // The only checkbox asks to reset the depot before writing counts.
                TestOrtami.TumKontroller(f).OfType<CheckBox>().Single().Checked = true;
                CariAdimlari.Dugme(f, "💾").PerformClick();
            }, Evet);
            // Uncounted Kahve loses its depot 9 to the reset. Counted Çay keeps 20 and shelf
            // stocks are untouched.
            Assert.Equal(20m, cay.DepoStok); Assert.Equal(0m, kahve.DepoStok); Assert.Equal(10m, cay.StokMiktari); Assert.Equal(4m, kahve.StokMiktari);
        }

        [Fact]
        public void Stok_sayimi_yer_degisince_sepetteki_satirlar_yeni_yerin_stogunu_okur()
        {
            var veri = TestOrtami.TemizVeri(); veri.Urunler.Clear();
            var cay = Urun(veri, 3, "Çay", 25m, 10); cay.DepoStok = 20;
            CariAdimlari.Pencerede(() => new Form1.StokSayimForm(), f =>
            {
                var barkod = CariAdimlari.Kutular(f).First(t => t.Width == 340);
                // Scanned while the count still targets the shop, so the row first holds shelf
                // stock 10.
                barkod.Text = cay.Barkod; Enter(barkod);
                // Switching to the depot must make the row re-read stock 20. Otherwise saving
                // would write 10 into the depot.
                TestOrtami.TumKontroller(f).OfType<ComboBox>().Single().SelectedIndex = 1;
                CariAdimlari.Dugme(f, "💾").PerformClick();
            }, Evet);
            Assert.Equal(20m, cay.DepoStok); Assert.Equal(10m, cay.StokMiktari);
        }

        [Fact]
        public void Hizli_fiyat_barkodla_urun_degistirir_fiyat_ve_stogu_yazar()
        {
            var veri = TestOrtami.TemizVeri(); veri.Urunler.Clear();
            var cay = Urun(veri, 3, "Çay", 100m, 10); var kahve = Urun(veri, 7, "Kahve", 60m, 4);
            // The window opens on Çay, but the barcode entered next switches it to Kahve.
            CariAdimlari.Pencerede(() => new HizliFiyatGuncelleForm(cay), f =>
            {
                var k = CariAdimlari.Kutular(f);
                // The barcode is padded with spaces, so the lookup must trim input before
                // matching.
                k[0].Text = " " + kahve.Barkod.ToLower() + " "; Enter(k[0]);
                // Boxes 1–3 are purchase price, sale price and stock.
                k[1].Text = "35"; k[2].Text = "72,90"; k[3].Text = "12";
                CariAdimlari.Dugme(f, "✅ GÜNCELLE").PerformClick();
            });
            // The old purchase price, 30 (60 / 2), is kept in EskiAlisFiyati when the new one is
            // written. Çay, the window's first product, is left untouched.
            Assert.Equal(72.90m, kahve.SatisFiyati); Assert.Equal(35m, kahve.AlisFiyati); Assert.Equal(30m, kahve.EskiAlisFiyati); Assert.Equal(12m, kahve.StokMiktari);
            Assert.Equal(100m, cay.SatisFiyati);
        }
    }
}
