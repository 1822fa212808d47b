/*
 * Keeps the whole market data set in one shared static object and loads and saves it as a single
 * file, masked with XOR on disk. Yukle reads an optional path override and deserializes the store,
 * reading it as plain JSON when the first byte is '{' and unmasking it first otherwise. It then
 * fills any null lists, seeds defaults and saves. Each add-helper changes Veri and then calls
 * Kaydet, so every ledger or log entry rewrites the whole file and its backup copy.
 * VeresiyeLimitKontrol shows a modal dialog when a credit sale would go past a customer's limit
 * and returns the user's choice.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Windows.Forms;

namespace RalroRa
{
    public static class MarketVeritabani
    {
        /// <summary>
        /// This is a relative path, so it resolves against the process working directory. Yukle and
        /// VeritabaniYolunuDegistir can replace it, and Kaydet writes to whatever it holds at the
        /// moment of the call.
        /// </summary>
        public static string DosyaYolu = "SolteTec_Market.bak"; 
        /// <summary>
        /// SifreleCoz cycles through these key bytes. If they change, files saved earlier fail to
        /// parse, and Yukle then falls back to an empty store with okunamadi set.
        /// </summary>
        private static readonly byte[] SifreAnahtari = Encoding.UTF8.GetBytes("CHANGE_ME_ENCRYPTION_KEY");
        /// <summary>
        /// All helpers read and change this one store. Yukle swaps in a new instance, so any caller
        /// still holding the old reference sees stale data.
        /// </summary>
        public static MarketVeriDeposu Veri = new MarketVeriDeposu();
        /// <summary>
        /// XOR with the key byte and a constant undoes itself, so the same call masks on save and
        /// unmasks on load. For example, a byte b becomes b^k^0xA5, and running it again gives b
        /// back. The output length always equals the input length.
        /// </summary>
        private static byte[] SifreleCoz(byte[] veri)
        {
            byte[] result = new byte[veri.Length];
            for (int i = 0; i < veri.Length; i++) result[i] = (byte)(veri[i] ^ SifreAnahtari[i % SifreAnahtari.Length] ^ 0xA5);
            return result;
        }

        /// <summary>
        /// The new path is written to db_yol.cfg before the switch, so later calls to Yukle also
        /// use it. Blank input is ignored, and a failed write shows an error and keeps the current
        /// path.
        /// </summary>
        public static void VeritabaniYolunuDegistir(string yeniYol)
        {
            if (string.IsNullOrWhiteSpace(yeniYol)) return;
            try { File.WriteAllText("db_yol.cfg", yeniYol, Encoding.UTF8); }
            catch (Exception ex) { MessageBox.Show("Veritabanı yolu kaydedilemedi: " + ex.Message, "Hata", MessageBoxButtons.OK, MessageBoxIcon.Error); return; }
            DosyaYolu = yeniYol;
            // If no file exists at the new path yet, Veri keeps the data already loaded, and the
            // Kaydet at the end of Yukle writes it to the new location.
            Yukle();
        }

        public static void Yukle()
        {
            try
            {
                // The override file takes priority over the default path. Any read error is
                // swallowed, so a bad cfg file just leaves DosyaYolu as it was.
                if (File.Exists("db_yol.cfg"))
                {
                    string k = File.ReadAllText("db_yol.cfg", Encoding.UTF8).Trim();
                    if (!string.IsNullOrEmpty(k)) DosyaYolu = k;
                }
            }
            catch { }

            // This flag is set only when an existing file fails to read or parse. It stops the
            // demo customer and supplier seeds and the final Kaydet, so the unreadable file is not
            // replaced at once by an empty store.
            bool okunamadi = false;
            if (File.Exists(DosyaYolu))
            {
                try
                {
                    byte[] fileBytes = File.ReadAllBytes(DosyaYolu);
                    // An empty file goes through SifreleCoz and yields empty text. Deserialize
                    // throws on that, which lands in the catch and sets okunamadi.
                    string json = (fileBytes.Length > 0 && fileBytes[0] == 0x7B) ? Encoding.UTF8.GetString(fileBytes) : Encoding.UTF8.GetString(SifreleCoz(fileBytes));
                    // A JSON literal null deserializes to null, which is replaced with a fresh
                    // store.
                    Veri = JsonSerializer.Deserialize<MarketVeriDeposu>(json) ?? new MarketVeriDeposu();
                }
                catch { Veri = new MarketVeriDeposu(); okunamadi = true; }
            }

            // Bulut Ayarları
            if (string.IsNullOrWhiteSpace(Veri.BulutSunucuUrl)) Veri.BulutSunucuUrl = "https://www.briviria.example/bulut/yedek_api.php";

            // Koleksiyon Başlatma
            if (Veri.Kategoriler == null) Veri.Kategoriler = new List<string>();
            // Partial files may lack any of these lists. Creating them here lets every helper
            // below call Count, Max and Add without null checks.
            if (Veri.Kullanicilar == null) Veri.Kullanicilar = new List<Kullanici>();
            if (Veri.Urunler == null) Veri.Urunler = new List<MarketUrun>();
            if (Veri.Musteriler == null) Veri.Musteriler = new List<VeresiyeMusteri>();
            if (Veri.CariHareketler == null) Veri.CariHareketler = new List<CariHareket>();
            if (Veri.Toptancilar == null) Veri.Toptancilar = new List<Toptanci>();
            if (Veri.ToptanciHareketler == null) Veri.ToptanciHareketler = new List<ToptanciHareket>();
            if (Veri.SatisFisleri == null) Veri.SatisFisleri = new List<SatisFisi>();
            if (Veri.SistemLoglari == null) Veri.SistemLoglari = new List<SistemLog>();

            // Categories, users and products are seeded whenever they are empty, even after a
            // failed read. In that case they stay in memory until the next helper call that saves.
            if (Veri.Kategoriler.Count == 0)
                Veri.Kategoriler.AddRange(new[] { "FIRIN & EKMEK", "MANAV & TERAZİ", "SU & İÇECEK", "TEMEL GIDA", "ŞARKÜTERİ", "TEMİZLİK" });

            if (Veri.Kullanicilar.Count == 0)
            {
                // The admin gets every permission flag. The cashier gets only
                // YetkiVeresiyeDefteri, and all other flags keep their default values.
                Veri.Kullanicilar.Add(new Kullanici { ID = 1, KullaniciAdi = "admin", Sifre = "1234", AdSoyad = "Mağaza Yöneticisi", Rol = "Admin", YetkiIadeAlma = true, YetkiFiyatIndirim = true, YetkiStokYonetimi = true, YetkiVeresiyeDefteri = true, YetkiZRaporu = true });
                Veri.Kullanicilar.Add(new Kullanici { ID = 2, KullaniciAdi = "kasiyer", Sifre = "1234", AdSoyad = "Kasa Personeli 1", Rol = "Kasiyer", YetkiVeresiyeDefteri = true });
            }

            // Demo Veriler
            if (Veri.Urunler.Count == 0)
            {
                Veri.Urunler.Add(new MarketUrun { ID = 1, Barkod = "8690001", Kategori = "FIRIN & EKMEK", UrunAdi = "Taze Somun Ekmek 200gr", Birim = "Adet", AlisFiyati = 7.5m, SatisFiyati = 10.0m, StokMiktari = 120 });
                Veri.Urunler.Add(new MarketUrun { ID = 2, Barkod = "8690002", Kategori = "SU & İÇECEK", UrunAdi = "Erikli Doğal Kaynak Suyu 1.5 Lt", Birim = "Adet", AlisFiyati = 9.0m, SatisFiyati = 15.0m, StokMiktari = 80 });
                Veri.Urunler.Add(new MarketUrun { ID = 3, Barkod = "8690003", Kategori = "ŞARKÜTERİ", UrunAdi = "Tam Yağlı Ezine Beyaz Peynir", Birim = "Kg", AlisFiyati = 190m, SatisFiyati = 260m, StokMiktari = 25 });
                Veri.Urunler.Add(new MarketUrun { ID = 4, Barkod = "8690004", Kategori = "TEMEL GIDA", UrunAdi = "Çaykur Tiryaki Çayı 1 Kg", Birim = "Paket", AlisFiyati = 135m, SatisFiyati = 175m, StokMiktari = 40 });
            }

            // Unlike the seeds above, the demo customer and supplier are added only after a good
            // read or when no file existed.
            if (!okunamadi && Veri.Musteriler.Count == 0)
            {
                Veri.Musteriler.Add(new VeresiyeMusteri { ID = 1, AdSoyad = "Ahmet Yılmaz", Telefon = "0500 000 00 00", AdresNot = "Mahalle Sakinleri", Bakiye = 450.00m });
                // CariHareketEkle recomputes the balance from the ledger. "Açılış Devir Borcu"
                // matches no payment keyword, so the entry counts +450 and Bakiye stays 450. This
                // call also saves before the final Kaydet.
                CariHareketEkle(1, "Ahmet Yılmaz", "Açılış Devir Borcu", "Devreden Bakiye", 450.00m, "Mağaza Yöneticisi");
            }

            if (!okunamadi && Veri.Toptancilar.Count == 0)
            {
                Veri.Toptancilar.Add(new Toptanci { ID = 1, FirmaAdi = "Mavi Bilişim A.Ş.", Yetkili = "Kemal Bey (Plasiyer)", Telefon = "0500 000 00 00", Notlar = "Salı ve Cuma", Borcumuz = 8500.00m });
                // Supplier entries do not recompute Borcumuz, so the 8500 set above stays as it
                // is.
                ToptanciHareketEkle(1, "Mavi Bilişim A.Ş.", "Açılış Devir Borcu", "Devreden Bakiye", 8500.00m);
            }

            if (!okunamadi) Kaydet();
        }

        public static void CariHareketEkle(int musId, string musAdi, string tur, string aciklama, decimal tutar, string kasiyer)
        {
            // The ID is the current maximum plus one, starting at 1 on an empty list, so IDs stay
            // unique even after rows are removed.
            int id = Veri.CariHareketler.Count > 0 ? Veri.CariHareketler.Max(x => x.ID) + 1 : 1;
            // These are case-insensitive substring matches, so a type that contains "Ödeme"
            // anywhere counts as a payment. The same keyword list appears in
            // MusteriBakiyesiniYenidenHesapla, and the two must stay in step.
            bool isTahsilat = tur.Contains("Tahsilat", StringComparison.OrdinalIgnoreCase) || tur.Contains("Fiş İadesi", StringComparison.OrdinalIgnoreCase) || tur.Contains("Veresiye İade", StringComparison.OrdinalIgnoreCase) || tur.Contains("Ödeme", StringComparison.OrdinalIgnoreCase) || tur.Contains("Havale", StringComparison.OrdinalIgnoreCase);
            // A type containing Düzeltme or Mutabakat keeps the caller's sign and is checked
            // before the payment keywords. Every other type has its sign forced: "Tahsilat" with
            // 200 becomes -200, and "Satış" with -50 becomes +50.
            decimal normalizedTutar = (tur.Contains("Düzeltme", StringComparison.OrdinalIgnoreCase) || tur.Contains("Mutabakat", StringComparison.OrdinalIgnoreCase)) ? tutar : (isTahsilat ? -Math.Abs(tutar) : Math.Abs(tutar));
            Veri.CariHareketler.Add(new CariHareket { ID = id, MusteriID = musId, MusteriAdi = musAdi, Tarih = DateTime.Now, IslemTuru = tur, Aciklama = aciklama, Tutar = normalizedTutar, KasiyerAdi = kasiyer });
            // A musId of zero or below records the entry without touching any customer balance.
            if (musId > 0) MusteriBakiyesiniYenidenHesapla(musId);
            Kaydet();
        }

        /// <summary>
        /// Rebuilds Bakiye from scratch by replaying all of the customer's entries under the same
        /// sign rules. For example, an opening +450 and a "Tahsilat" of 200 give 250. An unknown ID
        /// returns silently. This method does not save, so the caller must call Kaydet.
        /// </summary>
        public static void MusteriBakiyesiniYenidenHesapla(int musteriId)
        {
            var m = Veri.Musteriler.FirstOrDefault(x => x.ID == musteriId); if (m == null) return;
            var musHareketleri = Veri.CariHareketler.Where(x => x.MusteriID == m.ID).ToList();
            decimal toplamBakiye = 0m;
            foreach (var h in musHareketleri)
            {
                bool isTahsilat = h.IslemTuru.Contains("Tahsilat", StringComparison.OrdinalIgnoreCase) || h.IslemTuru.Contains("Fiş İadesi", StringComparison.OrdinalIgnoreCase) || h.IslemTuru.Contains("Veresiye İade", StringComparison.OrdinalIgnoreCase) || h.IslemTuru.Contains("Ödeme", StringComparison.OrdinalIgnoreCase) || h.IslemTuru.Contains("Havale", StringComparison.OrdinalIgnoreCase);
                if (h.IslemTuru.Contains("Düzeltme", StringComparison.OrdinalIgnoreCase) || h.IslemTuru.Contains("Mutabakat", StringComparison.OrdinalIgnoreCase)) toplamBakiye += h.Tutar;
                else if (isTahsilat) toplamBakiye -= Math.Abs(h.Tutar);
                else toplamBakiye += Math.Abs(h.Tutar); 
            }
            // The total is rounded to 2 decimals with the default banker's rounding.
            m.Bakiye = Math.Round(toplamBakiye, 2);
        }

        /// <summary>
        /// Reads money typed in either Turkish or English style and returns 0 for blank or
        /// unparseable input.
        /// </summary>
        public static decimal GuvenliTutarOku(string giris)
        {
            if (string.IsNullOrWhiteSpace(giris)) return 0m;
            string metin = giris.Replace("₺", "").Replace("TL", "").Trim(); int sonVirgul = metin.LastIndexOf(','), sonNokta = metin.LastIndexOf('.');
            // Whichever separator comes last is taken as the decimal point. "1.234,56" becomes
            // "1234.56", "1,234.56" becomes "1234.56", and "12,5" becomes "12.5". With only a dot,
            // "1.000" counts as thousands and becomes 1000, while "1.500" stays 1.5.
            if (sonVirgul > sonNokta) metin = metin.Replace(".", "").Replace(",", ".");
            else if (sonNokta > sonVirgul && sonVirgul != -1) metin = metin.Replace(",", "");
            else if (sonNokta != -1 && sonVirgul == -1) { string[] p = metin.Split('.'); if (p.Length == 2 && p[1].Length == 3 && p[1] == "000") metin = metin.Replace(".", ""); }
            // At this point the decimal separator is always '.', which is what InvariantCulture
            // expects.
            if (!decimal.TryParse(metin, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out decimal sonuc)) return 0m;
            // Math.Round on a decimal rounds halves to even, so 2.345 gives 2.34.
            return Math.Round(sonuc, 2);
        }

        // SERTLEŞTİRİLMİŞ ESC KAPATMA (KeyPreview YOK)
        public static bool VeresiyeLimitKontrol(VeresiyeMusteri musteri, decimal eklenecekBorc)
        {
            // A limit of zero or below means the customer has no limit.
            if (musteri.KrediLimiti <= 0m) return true;
            decimal yeniBakiye = musteri.Bakiye + eklenecekBorc;
            // Landing exactly on the limit passes without a dialog. For example, Bakiye 900, limit
            // 1000 and +100 gives 1000.
            if (yeniBakiye <= musteri.KrediLimiti) return true;

            // With Bakiye 900, limit 1000 and +250, the remaining limit is 100 and the excess is
            // 150. A customer already at 1200 gets a remaining limit clamped to 0.
            decimal kalanLimit = Math.Max(0m, musteri.KrediLimiti - musteri.Bakiye), limiteAsim = yeniBakiye - musteri.KrediLimiti;
            // This stays false unless the continue button closes the form, so any other way of
            // closing counts as a refusal.
            bool devamEdilsinMi = false;
            using (var frm = new Form { Text = "VERESİYE LİMİT UYARISI | MAVİ BİLİŞİM", Size = new Size(490, 385), StartPosition = FormStartPosition.CenterParent, FormBorderStyle = FormBorderStyle.None, BackColor = Color.White, TopMost = true })
            {
                // The form has no border, so a red frame is drawn by hand along its edge.
                frm.Paint += (s, e) => { using (var p = new Pen(Form1.RenkKirmizi, 2)) e.Graphics.DrawRectangle(p, 1, 1, frm.Width - 2, frm.Height - 2); };
                var pnlTepe = new Panel { Dock = DockStyle.Top, Height = 64, BackColor = Form1.RenkKoyuBar };
                pnlTepe.Controls.Add(new Panel { Dock = DockStyle.Bottom, Height = 4, BackColor = Form1.RenkKirmizi });
                pnlTepe.Controls.Add(new Label { Text = "⛔ VERESİYE BORÇ LİMİTİ AŞILDI!", Font = new System.Drawing.Font("Segoe UI", 12.5f, System.Drawing.FontStyle.Bold), ForeColor = Color.FromArgb(248, 113, 113), Location = new Point(18, 10), AutoSize = true });
                pnlTepe.Controls.Add(new Label { Text = $"Müşteri: {musteri.AdSoyad}", Font = new System.Drawing.Font("Segoe UI", 9.5f, System.Drawing.FontStyle.Bold), ForeColor = Color.White, Location = new Point(20, 36), AutoSize = true });

                var pnlGovde = new Panel { Dock = DockStyle.Fill, Padding = new Padding(22, 16, 22, 10), BackColor = Color.FromArgb(248, 250, 252) };
                var pnlKart = new Panel { Location = new Point(22, 16), Size = new Size(446, 175), BackColor = Color.White };
                pnlKart.Paint += (s, e) => { using (var p = new Pen(Color.FromArgb(203, 213, 225), 1)) e.Graphics.DrawRectangle(p, 0, 0, pnlKart.Width - 1, pnlKart.Height - 1); };
                // Adds one row to the card: a title on the left and a right-aligned value at the
                // given y position.
                void EkleSatir(string baslik, string deger, int y, Color renk, bool kalin = false)
                {
                    pnlKart.Controls.Add(new Label { Text = baslik, Location = new Point(16, y), AutoSize = true, Font = new System.Drawing.Font("Segoe UI", 9.5f, System.Drawing.FontStyle.Bold), ForeColor = Color.FromArgb(71, 85, 105) });
                    pnlKart.Controls.Add(new Label { Text = deger, Location = new Point(220, y), Size = new Size(210, 22), TextAlign = ContentAlignment.MiddleRight, Font = new System.Drawing.Font("Consolas", kalin ? 11.5f : 10.5f, System.Drawing.FontStyle.Bold), ForeColor = renk });
                }
                EkleSatir("Mevcut Borç:", $"{musteri.Bakiye:N2} ₺", 14, Form1.RenkYaziKoyu); EkleSatir("Tanımlı Limit:", $"{musteri.KrediLimiti:N2} ₺", 44, Form1.RenkAktifTab);
                EkleSatir("Kalan Limit:", $"{kalanLimit:N2} ₺", 74, Form1.RenkYesil); EkleSatir("Yazılmak İstenen:", $"+{eklenecekBorc:N2} ₺", 104, Form1.RenkTuruncu);
                EkleSatir("LİMİT AŞIM TUTARI:", $"{limiteAsim:N2} ₺", 138, Form1.RenkKirmizi, true);
                pnlGovde.Controls.AddRange(new Control[] { pnlKart, new Label { Text = "⚠️ Bu müşterinin veresiye limiti dolmuştur. İşleme devam edilsin mi?", Location = new Point(22, 202), Size = new Size(446, 26), Font = new System.Drawing.Font("Segoe UI", 9.0f, System.Drawing.FontStyle.Bold), ForeColor = Color.FromArgb(153, 27, 27), TextAlign = ContentAlignment.MiddleCenter } });

                var pnlAlt = new Panel { Dock = DockStyle.Bottom, Height = 66, BackColor = Color.FromArgb(241, 245, 249), Padding = new Padding(22, 11, 22, 11) };
                Button btnIptal = new Button { Text = "✖ SATIŞI DURDUR [ESC]", Location = new Point(22, 11), Size = new Size(215, 44), BackColor = Form1.RenkKirmizi, ForeColor = Color.White, Font = new System.Drawing.Font("Segoe UI", 9.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand }; btnIptal.FlatAppearance.BorderSize = 0;
                btnIptal.Click += (s, e) => { devamEdilsinMi = false; frm.Close(); };
                Button btnDevam = new Button { Text = "⚠️ YİNE DE DEVAM ET", Location = new Point(253, 11), Size = new Size(215, 44), BackColor = Form1.RenkTuruncu, ForeColor = Color.White, Font = new System.Drawing.Font("Segoe UI", 9.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand }; btnDevam.FlatAppearance.BorderSize = 0;
                // Only the approve path writes a "Kritik" log entry, and that call also saves the
                // whole store.
                btnDevam.Click += (s, e) => { devamEdilsinMi = true; LogEkle("Limit Aşımı Onaylandı", $"{musteri.AdSoyad} (Limit: {musteri.KrediLimiti:N2} ₺) için {eklenecekBorc:N2} ₺ limit aşımına onay verildi.", "Kritik"); frm.Close(); };
                // pnlGovde is added first because WinForms lays out docking from the last-added
                // control back. That way the top and bottom bars claim their edges before the Fill
                // panel takes the space that remains.
                pnlAlt.Controls.AddRange(new Control[] { btnIptal, btnDevam }); frm.Controls.Add(pnlGovde); frm.Controls.Add(pnlAlt); frm.Controls.Add(pnlTepe);
                // CancelButton maps the Esc key to btnIptal. ShowDialog blocks until one of the
                // button handlers calls Close.
                frm.CancelButton = btnIptal; frm.ShowDialog(); return devamEdilsinMi;
            }
        }

        /// <summary>
        /// Stores the amount exactly as given, with no sign normalization and no recalculation of
        /// Borcumuz. Both name fields get firma, and both Detay and Aciklama get aciklama.
        /// </summary>
        public static void ToptanciHareketEkle(int topId, string firma, string tur, string aciklama, decimal tutar)
        {
            int id = Veri.ToptanciHareketleri.Count > 0 ? Veri.ToptanciHareketleri.Max(x => x.ID) + 1 : 1;
            Veri.ToptanciHareketleri.Add(new ToptanciHareket { ID = id, ToptanciID = topId, ToptanciAdi = firma, FirmaAdi = firma, Tarih = DateTime.Now, IslemTuru = tur, Detay = aciklama, Aciklama = aciklama, Tutar = tutar });
            Kaydet();
        }

        public static void LogEkle(string islemTuru, string detay, string kritiklik = "Normal")
        {
            if (Veri.SistemLoglari == null) Veri.SistemLoglari = new List<SistemLog>();
            int id = Veri.SistemLoglari.Count > 0 ? Veri.SistemLoglari.Max(x => x.ID) + 1 : 1;
            // The entry is credited to the logged-in user and role, or to "Sistem" when no one is
            // logged in.
            string suanki = Form1.AktifKullanici != null ? Form1.AktifKullanici.AdSoyad + " (" + Form1.AktifKullanici.Rol + ")" : "Sistem";
            Veri.SistemLoglari.Add(new SistemLog { ID = id, Tarih = DateTime.Now, Kasiyer = suanki, IslemTuru = islemTuru, Detay = detay, Kritiklik = kritiklik });
            // Only the newest 2500 entries are kept. At 2501 entries, index 0 is removed. IDs keep
            // growing because they come from the maximum ID, not from the count.
            if (Veri.SistemLoglari.Count > 2500) Veri.SistemLoglari.RemoveRange(0, Veri.SistemLoglari.Count - 2500);
            Kaydet();
        }
        public static void Kaydet()
        {
            // The whole store is serialized and masked on every call, so save time grows with the
            // size of the data.
            string json = JsonSerializer.Serialize(Veri); byte[] enc = SifreleCoz(Encoding.UTF8.GetBytes(json));
            // This write is not wrapped in a try, so IO errors reach the caller. The backup copy
            // in the working directory that follows is best effort only.
            File.WriteAllBytes(DosyaYolu, enc);
            try { File.WriteAllBytes("OtomatikYedek_Market.bak", enc); } catch { }
        }
    }
}
