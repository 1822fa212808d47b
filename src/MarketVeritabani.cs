/*
 * Keeps the market's whole dataset in one static in-memory store, loads it from a JSON file on
 * disk and writes it back after each change. Loading tries the configured main file first. It then
 * tries two fixed backup files and a folder of rotating backups ordered newest first, and as a
 * last resort builds a fresh store seeded with default categories, users and sample products.
 * Saving serializes the store, XORs the bytes with a fixed key and writes the same bytes to the
 * main file and every backup through a temp-file-then-move step. Ledger, supplier, log and receipt
 * records get an ID one past the current maximum, and each append ends in a full save.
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
        /// Yukle replaces this with the path stored in the cfg file when one is present, and a
        /// relative value is resolved against the application folder.
        /// </summary>
        public static string DosyaYolu = Path.Combine(AppContext.BaseDirectory, "MarketOtomasyon_Veritabani.json");
        /// <summary>
        /// In this class it is set true by each completed Kaydet and cleared only at the end of
        /// Yukle, right after Yukle's own save.
        /// </summary>
        public static bool VeriDegisti = false;
        /// <summary>
        /// SifreleCoz uses these bytes cyclically. Files written with different key bytes would
        /// fail to parse, so Yukle would fall through to the backups and then to a fresh store.
        /// </summary>
        private static readonly byte[] SifreAnahtari = Encoding.UTF8.GetBytes("CHANGE_ME_DATA_ENCRYPTION_KEY");
        /// <summary>
        /// Only Kaydet takes this lock, so saves do not interleave their temp files or the rotation
        /// counter; changes to Veri made by other methods are not covered by it.
        /// </summary>
        private static readonly object _kayitKilidi = new object();
        /// <summary>
        /// Starts at 0 in every process, so the first save after start always overwrites rotating
        /// slot 1, whatever its age.
        /// </summary>
        private static int _yedekSayac = 0;

        public static MarketVeriDeposu Veri = new MarketVeriDeposu();

        private static string AnaKlasor => AppContext.BaseDirectory;
        /// <summary>
        /// A one-line text file whose trimmed content, when not empty, overrides DosyaYolu on each
        /// Yukle.
        /// </summary>
        private static string CfgYolu => Path.Combine(AnaKlasor, "RalroRa.cfg");
        private static string OtomatikYedekYolu => Path.Combine(AnaKlasor, "MarketOtomasyon_Yedek.json");
        private static string SaglamYedekYolu => Path.Combine(AnaKlasor, "MarketOtomasyon_Yedek_Guvenli.json");
        /// <summary>
        /// Holds up to ten files named Yedek_Katman_1.json to Yedek_Katman_10.json, written in turn
        /// by Kaydet.
        /// </summary>
        private static string DonenYedekKlasoru => Path.Combine(AnaKlasor, "Yedekler_5_Katmanli");

        /// <summary>
        /// XORs each byte with the key byte at position i modulo the key length and with 0xA5.
        /// Applying it twice restores the input, so the same method encodes in Kaydet and decodes
        /// in DosyadanOku, and the output length always equals the input length. With a key of n
        /// bytes, byte n reuses key byte 0.
        /// </summary>
        private static byte[] SifreleCoz(byte[] veri)
        {
            byte[] r = new byte[veri.Length];
            for (int i = 0; i < veri.Length; i++)
                r[i] = (byte)(veri[i] ^ SifreAnahtari[i % SifreAnahtari.Length] ^ 0xA5);
            return r;
        }

        /// <summary>
        /// Creates the parent folder, then writes the whole buffer to a sibling ".tmp" file with
        /// write-through and a flushed buffer. It then moves that file over the target. If the
        /// process stops mid-write, the previous target stays intact and only the .tmp file is
        /// left. Exceptions are not caught here and reach the caller.
        /// </summary>
        private static void DiskeGuvenliYaz(string hedefYol, byte[] veri)
        {
            string? dizin = Path.GetDirectoryName(hedefYol);
            if (!string.IsNullOrEmpty(dizin))
                Directory.CreateDirectory(dizin);

            // The temp name is fixed per target and opened with FileShare.None, so two writers to
            // the same target at once would collide; the lock in Kaydet prevents that within one
            // process.
            string tmpYol = hedefYol + ".tmp";
            using (FileStream fs = new FileStream(tmpYol, FileMode.Create, FileAccess.Write, FileShare.None, 4096, FileOptions.WriteThrough))
            {
                fs.Write(veri, 0, veri.Length);
                fs.Flush(true);
            }
            File.Move(tmpYol, hedefYol, true);
        }

        /// <summary>
        /// Returns false, with sonuc null, for a blank path, a missing file, a file under 10 bytes,
        /// any read or parse exception, or JSON that deserializes to null. All exceptions are
        /// swallowed so callers can simply move on to the next candidate file.
        /// </summary>
        private static bool DosyadanOku(string yol, out MarketVeriDeposu? sonuc)
        {
            sonuc = null;
            try
            {
                if (string.IsNullOrWhiteSpace(yol) || !File.Exists(yol)) return false;
                FileInfo fi = new FileInfo(yol);
                // Empty or truncated files are rejected before parsing and count as unreadable,
                // which triggers the backup fallback in Yukle.
                if (fi.Length < 10) return false;

                byte[] icerik = File.ReadAllBytes(yol);
                string metin;
                // A first byte of '{' means plain JSON and anything else is taken as output of
                // SifreleCoz, so both hand-written plain files and files saved by Kaydet load.
                if (icerik.Length > 0 && icerik[0] == '{')
                {
                    metin = Encoding.UTF8.GetString(icerik);
                }
                else
                {
                    byte[] cozulmus = SifreleCoz(icerik);
                    metin = Encoding.UTF8.GetString(cozulmus);
                }

                var t = JsonSerializer.Deserialize<MarketVeriDeposu>(metin);
                if (t != null) { sonuc = t; return true; }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// The full path is written to the cfg file before anything else. If that write fails, an
        /// error box is shown and the current path and data stay as they were. Yukle then re-reads
        /// the cfg and loads from the new path. If no file exists there yet, Yukle takes the data
        /// from the app-folder backups, or from a fresh seeded store, and saves it to the new path.
        /// </summary>
        public static void VeritabaniYolunuDegistir(string yeniYol)
        {
            if (string.IsNullOrWhiteSpace(yeniYol)) return;
            string yol = Path.GetFullPath(yeniYol);
            try { File.WriteAllText(CfgYolu, yol, Encoding.UTF8); }
            catch (Exception ex) { MessageBox.Show("Veritabanı yolu kaydedilemedi: " + ex.Message, "Hata", MessageBoxButtons.OK, MessageBoxIcon.Error); return; }
            DosyaYolu = yol;
            Yukle();
        }

        /// <summary>
        /// Runs in a fixed order: apply the cfg override, resolve the path, read the main file,
        /// fall back to the backups, fall back to a new store, replace null lists, seed defaults,
        /// and then save. Errors reading the cfg are ignored and the current DosyaYolu is kept.
        /// </summary>
        public static void Yukle()
        {
            try
            {
                if (File.Exists(CfgYolu))
                {
                    string k = File.ReadAllText(CfgYolu, Encoding.UTF8).Trim();
                    if (!string.IsNullOrEmpty(k)) DosyaYolu = k;
                }
            }
            catch { }

            // For example, a cfg value of "veri.json" becomes veri.json inside the application
            // folder.
            if (!Path.IsPathRooted(DosyaYolu)) DosyaYolu = Path.Combine(AnaKlasor, DosyaYolu);

            // Captured before reading so that the final save decision knows whether an unreadable
            // main file exists and must not be overwritten blindly.
            bool temelVarlik = File.Exists(DosyaYolu);
            bool basarili = false;

            if (DosyadanOku(DosyaYolu, out var tampon) && tampon != null)
            {
                Veri = tampon;
                basarili = true;
            }
            else if (temelVarlik)
            {
                // Okunamayan ana dosya silinmez, bozuk kopyası saklanır
                try { string semere = DosyaYolu + $".BOZUK_SEMERE_{DateTime.Now:yyyyMMdd_HHmmss}"; File.Copy(DosyaYolu, semere, true); } catch { }
            }

            if (!basarili)
            {
                // The safe backup is tried first, then the automatic one, then the rotating files
                // by most recent write time. Kaydet writes identical bytes to all of them, so the
                // first two normally match the last completed save.
                List<string> yedekler = new List<string> { SaglamYedekYolu, OtomatikYedekYolu };
                if (Directory.Exists(DonenYedekKlasoru)) yedekler.AddRange(Directory.GetFiles(DonenYedekKlasoru, "*.json").OrderByDescending(f => File.GetLastWriteTime(f)));

                foreach (var yb in yedekler)
                {
                    if (DosyadanOku(yb, out var yd) && yd != null)
                    {
                        Veri = yd;
                        basarili = true;
                        break;
                    }
                }
            }

            if (!basarili)
            {
                Veri = new MarketVeriDeposu();
            }

            // A blank server address gets a fixed default, so code reading it later always finds a
            // value.
            if (string.IsNullOrWhiteSpace(Veri.BulutSunucuUrl)) Veri.BulutSunucuUrl = "https://ralrora.example";
            // Lists absent from the loaded JSON come back null; replacing them with empty lists
            // lets later code call Count, Add and Max without null checks.
            Veri.Kategoriler ??= new();
            Veri.Kullanicilar ??= new();
            Veri.Urunler ??= new();
            Veri.Musteriler ??= new();
            Veri.CariHareketler ??= new();
            Veri.Toptancilar ??= new();
            Veri.ToptanciHareketler ??= new();
            Veri.SatisFisleri ??= new();
            Veri.SistemLoglari ??= new();

            // Categories are seeded whenever the list is empty, even when the data came from a
            // file that loaded correctly.
            if (Veri.Kategoriler.Count == 0) Veri.Kategoriler.AddRange(new[] { "İçecek", "Gıda", "Temel Gıda", "Temizlik", "Kozmetik", "Kırtasiye" });
            // When no user exists, two accounts are added: an Admin with every listed permission
            // and a Kasiyer with only the credit-book permission.
            if (Veri.Kullanicilar.Count == 0)
            {
                Veri.Kullanicilar.Add(new Kullanici { ID = 1, KullaniciAdi = "admin", Sifre = "1234", AdSoyad = "Sistem Admini", Rol = "Admin", YetkiIadeAlma = true, YetkiFiyatIndirim = true, YetkiStokYonetimi = true, YetkiVeresiyeDefteri = true, YetkiZRaporu = true });
                Veri.Kullanicilar.Add(new Kullanici { ID = 2, KullaniciAdi = "kasiyer", Sifre = "1234", AdSoyad = "Kasa Personeli", Rol = "Kasiyer", YetkiVeresiyeDefteri = true });
            }

            // Sample products are added only when nothing loaded at all, so a file that loads with
            // zero products stays empty.
            if (!basarili && Veri.Urunler.Count == 0)
            {
                Veri.Urunler.Add(new MarketUrun { ID = 1, Barkod = "8690000000010", Kategori = "İçecek", UrunAdi = "Ayran 290 ml", Birim = "Adet", AlisFiyati = 7.5m, SatisFiyati = 10.0m, StokMiktari = 120 });
                Veri.Urunler.Add(new MarketUrun { ID = 2, Barkod = "8690000000027", Kategori = "Gıda", UrunAdi = "Süt 1 Litre", Birim = "Adet", AlisFiyati = 9.0m, SatisFiyati = 15.0m, StokMiktari = 80 });
                Veri.Urunler.Add(new MarketUrun { ID = 3, Barkod = "8690000000034", Kategori = "Temel Gıda", UrunAdi = "Ekmek Unu 5 kg", Birim = "Koli", AlisFiyati = 190m, SatisFiyati = 260m, StokMiktari = 25 });
                Veri.Urunler.Add(new MarketUrun { ID = 4, Barkod = "8690000000041", Kategori = "Temizlik", UrunAdi = "Deterjan 3 kg", Birim = "Paket", AlisFiyati = 135m, SatisFiyati = 175m, StokMiktari = 40 });
            }

            // Three outcomes are possible. If the main file is missing, the result is saved, which
            // creates it. If the main file is unreadable but a backup loaded, the backup data
            // overwrites it after the damaged copy was kept. If nothing loaded and the main file
            // exists, nothing is written, so the damaged file stays untouched.
            if (basarili || !temelVarlik) { Kaydet(); VeriDegisti = false; }
        }

        /// <summary>
        /// The main-file write is not caught: if it throws, the backups are skipped and VeriDegisti
        /// is not set. Failures writing any backup are ignored.
        /// </summary>
        public static void Kaydet()
        {
            lock (_kayitKilidi)
            {
                string metin = JsonSerializer.Serialize<MarketVeriDeposu>(Veri);
                byte[] saf = Encoding.UTF8.GetBytes(metin);
                byte[] sifreli = SifreleCoz(saf);

                DiskeGuvenliYaz(DosyaYolu, sifreli);

                try { DiskeGuvenliYaz(OtomatikYedekYolu, sifreli); } catch { }
                try { DiskeGuvenliYaz(SaglamYedekYolu, sifreli); } catch { }

                try
                {
                    Directory.CreateDirectory(DonenYedekKlasoru);
                    // Cycles 1 to 10: a value of 0 or 10 becomes 1 and a value of 3 becomes 4, so
                    // each save overwrites the oldest slot of the cycle.
                    _yedekSayac = (_yedekSayac % 10) + 1;
                    DiskeGuvenliYaz(Path.Combine(DonenYedekKlasoru, $"Yedek_Katman_{_yedekSayac}.json"), sifreli);
                }
                catch { }

                VeriDegisti = true;
            }
        }

        /// <summary>
        /// The new ID is the current maximum plus one, so an ID is not reused unless the highest
        /// entry is removed. The entry is stored with a normalized sign, the customer's balance is
        /// rebuilt from all entries and the store is saved.
        /// </summary>
        public static void CariHareketEkle(int musId, string musAdi, string tur, string aciklama, decimal tutar, string kasiyer)
        {
            int yeni = Veri.CariHareketler.Count > 0 ? Veri.CariHareketler.Max(x => x.ID) + 1 : 1;
            // Tahsilat ve iadeler borcu düşürür (-), öteki hareketler borç yazar (+); düzeltmeler çağıranın verdiği işaretle kalır.
            bool borcHarici = tur.Contains("Tahsilat", StringComparison.OrdinalIgnoreCase) || tur.Contains("Ödeme", StringComparison.OrdinalIgnoreCase) ||
                              tur.Contains("Nakit", StringComparison.OrdinalIgnoreCase) || tur.Contains("Kart", StringComparison.OrdinalIgnoreCase) ||
                              tur.Contains("Havale", StringComparison.OrdinalIgnoreCase) || tur.Contains("Fiş İadesi", StringComparison.OrdinalIgnoreCase) || tur.Contains("Veresiye İade", StringComparison.OrdinalIgnoreCase);

            decimal kStup;
            // These types are checked first and win over the payment words. For example, "Nakit
            // Tahsilat" with 150 is stored as -150, "Veresiye Satış" with -80 as +80, and
            // "Düzeltme Tahsilat" with -20 stays -20.
            if (tur.Contains("Ana Hesap Bakiyesi", StringComparison.OrdinalIgnoreCase) || tur.Contains("Devir Bakiyesi", StringComparison.OrdinalIgnoreCase) ||
                tur.Contains("Düzeltme", StringComparison.OrdinalIgnoreCase))
            {
                kStup = tutar;
            }
            else
            {
                kStup = borcHarici ? -Math.Abs(tutar) : Math.Abs(tutar);
            }

            Veri.CariHareketler.Add(new CariHareket { ID = yeni, MusteriID = musId, MusteriAdi = musAdi, Tarih = DateTime.Now, IslemTuru = tur, Aciklama = aciklama, Tutar = kStup, KasiyerAdi = kasiyer });
            
            // An ID of 0 or below stores the entry without touching any customer balance.
            if (musId > 0)
            {
                MusteriBakiyesiniYenidenHesapla(musId);
            }

            Kaydet();
        }

        /// <summary>
        /// Rebuilds the balance from every ledger entry of the customer instead of adding a delta,
        /// so calling it again gives the same result. An unknown ID returns with no change. A type
        /// containing "Hoşgeldin" is always added as debt here, even if it also contains a payment
        /// word. For example, entries of +100 sale, -40 Tahsilat and -5 Düzeltme give 55.00.
        /// </summary>
        public static void MusteriBakiyesiniYenidenHesapla(int musteriId)
        {
            var m = Veri.Musteriler.FirstOrDefault(x => x.ID == musteriId);
            if (m == null) return;

            var hList = Veri.CariHareketler.Where(x => x.MusteriID == m.ID).ToList();
            decimal yeniBakiye = 0;
            foreach (var h in hList)
            {
                bool borcHarici = !h.IslemTuru.Contains("Hoşgeldin", StringComparison.OrdinalIgnoreCase) && 
                                  (h.IslemTuru.Contains("Tahsilat", StringComparison.OrdinalIgnoreCase) || 
                                   h.IslemTuru.Contains("Ödeme", StringComparison.OrdinalIgnoreCase) || 
                                   h.IslemTuru.Contains("Nakit", StringComparison.OrdinalIgnoreCase) || 
                                   h.IslemTuru.Contains("Kart", StringComparison.OrdinalIgnoreCase) ||
                                   h.IslemTuru.Contains("Havale", StringComparison.OrdinalIgnoreCase) ||
                                   h.IslemTuru.Contains("Fiş İadesi", StringComparison.OrdinalIgnoreCase) ||
                                   h.IslemTuru.Contains("Veresiye İade", StringComparison.OrdinalIgnoreCase));

                if (h.IslemTuru.Contains("Ana Hesap Bakiyesi", StringComparison.OrdinalIgnoreCase) || 
                    h.IslemTuru.Contains("Devir Bakiyesi", StringComparison.OrdinalIgnoreCase) ||
                    h.IslemTuru.Contains("Düzeltme", StringComparison.OrdinalIgnoreCase))
                {
                    yeniBakiye += h.Tutar;
                }
                else
                {
                    if (borcHarici) yeniBakiye -= Math.Abs(h.Tutar);
                    else yeniBakiye += Math.Abs(h.Tutar);
                }
            }
            m.Bakiye = Math.Round(yeniBakiye, 2);
        }

        /// <summary>
        /// Current local date in day.month.year form with two-digit day and month.
        /// </summary>
        public static string LokalBugunTarihi() => DateTime.Now.ToString("dd.MM.yyyy");

        /// <summary>
        /// Strips ₺ and TL and decides which character is the decimal separator by whichever of ','
        /// and '.' appears last. The text is then parsed with the invariant culture and rounded to
        /// 2 places. Blank or unparsable input returns 0, which callers cannot tell apart from a
        /// real zero.
        /// </summary>
        public static decimal GuvenliTutarOku(string giris)
        {
            if (string.IsNullOrWhiteSpace(giris)) return 0;
            string h = giris.Replace("₺", "").Replace("TL", "").Trim();
            int lastC = h.LastIndexOf(',');
            int lastD = h.LastIndexOf('.');

            // "1.250,75" becomes "1250.75", "1,250.75" becomes "1250.75", and "12,5" becomes
            // "12.5".
            if (lastC > lastD) h = h.Replace(".", "").Replace(",", ".");
            else if (lastD > lastC && lastC != -1) h = h.Replace(",", "");
            else if (lastD != -1 && lastC == -1)
            {
                string[] p = h.Split('.');
                // Only a single dot followed by exactly "000" is read as a thousands mark. "1.000"
                // gives 1000, while "1.500" is kept and parses as 1.5.
                if (p.Length == 2 && p[1].Length == 3 && p[1] == "000") h = h.Replace(".", "");
            }

            if (!decimal.TryParse(h, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out decimal s)) return 0;
            return Math.Round(s, 2);
        }

        /// <summary>
        /// Returns true without any UI when the limit is 0 or below, which means unlimited, or when
        /// the new total stays within the limit. Otherwise it shows a modal warning and returns
        /// true only if the user clicks the continue button, which also writes a "Yüksek" log entry
        /// and saves. For example, a balance of 900, a limit of 1000 and a new debt of 250 give 100
        /// available and 150 over the limit.
        /// </summary>
        public static bool VeresiyeLimitKontrol(VeresiyeMusteri musteri, decimal eklenecekBorc)
        {
            if (musteri.KrediLimiti <= 0) return true;
            decimal toplamYeniBorc = musteri.Bakiye + eklenecekBorc;
            if (toplamYeniBorc <= musteri.KrediLimiti) return true;

            // Floored at 0 so that a customer already over the limit shows no negative headroom.
            decimal kullanilabilirLimit = Math.Max(0, musteri.KrediLimiti - musteri.Bakiye);
            decimal limitAsimMiktari = toplamYeniBorc - musteri.KrediLimiti;
            // Stays false unless the continue button runs, so Esc, the cancel button or any other
            // close returns false.
            bool devamEdilsinMi = false;

            using (Form frm = new Form())
            {
                frm.Text = "KREDİ LİMİTİ AŞIM UYARISI";
                frm.Size = new Size(490, 385);
                frm.StartPosition = FormStartPosition.CenterParent;
                frm.FormBorderStyle = FormBorderStyle.None;
                frm.BackColor = Color.White;
                frm.TopMost = true;

                frm.Paint += (s, e) =>
                {
                    // The form has no border style, so a red frame is painted on every repaint
                    // instead.
                    using (Pen pen = new Pen(Form1.RenkKirmizi, 2)) e.Graphics.DrawRectangle(pen, 1, 1, frm.Width - 2, frm.Height - 2);
                };

                Panel pnlUst = new Panel { Dock = DockStyle.Top, Height = 64, BackColor = Form1.RenkKoyuBar };
                pnlUst.Controls.Add(new Panel { Dock = DockStyle.Bottom, Height = 4, BackColor = Form1.RenkKirmizi });
                pnlUst.Controls.Add(new Label { Text = "⚠️ OLAĞANÜSTÜ LİMİT AŞIMI TESPİT EDİLDİ!", Font = new Font("Segoe UI", 12.5f, FontStyle.Bold), ForeColor = Color.FromArgb(248, 113, 113), Location = new Point(18, 10), AutoSize = true });
                pnlUst.Controls.Add(new Label { Text = "Cari Müşteri İçin Kredi Limiti Aşılıyor: " + musteri.AdSoyad, Font = new Font("Segoe UI", 9.5f, FontStyle.Bold), ForeColor = Color.White, Location = new Point(20, 36), AutoSize = true });

                Panel pnlIcerik = new Panel { Dock = DockStyle.Fill, Padding = new Padding(22, 16, 22, 10), BackColor = Color.FromArgb(248, 250, 252) };
                Panel pnlKart = new Panel { Location = new Point(22, 16), Size = new Size(446, 175), BackColor = Color.White };
                pnlKart.Paint += (s, e) =>
                {
                    using (Pen pen = new Pen(Color.FromArgb(203, 213, 225), 1)) e.Graphics.DrawRectangle(pen, 0, 0, pnlKart.Width - 1, pnlKart.Height - 1);
                };

                // Adds a caption at x 16 and a right-aligned value at x 220 on the same row y of
                // the card panel.
                void AlanEkle(string baslik, string deger, int y, Color renk, bool kalin = false)
                {
                    pnlKart.Controls.Add(new Label { Text = baslik, Location = new Point(16, y), AutoSize = true, Font = new Font("Segoe UI", 9.5f, FontStyle.Bold), ForeColor = Color.FromArgb(71, 85, 105) });
                    pnlKart.Controls.Add(new Label { Text = deger, Location = new Point(220, y), Size = new Size(210, 22), TextAlign = ContentAlignment.MiddleRight, Font = new Font("Consolas", kalin ? 11.5f : 10.5f, FontStyle.Bold), ForeColor = renk });
                }

                AlanEkle("📊 MEVCUT BAKİYE (BORÇ):", musteri.Bakiye.ToString("F2") + " ₺", 14, Form1.RenkYaziKoyu);
                AlanEkle("🏦 MAKSİMUM KREDİ LİMİTİ:", musteri.KrediLimiti.ToString("F2") + " ₺", 44, Form1.RenkAktifTab);
                AlanEkle("✅ KULLANILABİLİR KALAN LİMİT:", kullanilabilirLimit.ToString("F2") + " ₺", 74, Form1.RenkYesil);
                AlanEkle("🛒 YENİ İŞLEM BEDELİ (ADİSYON):", $"+ {eklenecekBorc:F2} ₺", 104, Form1.RenkTuruncu);
                AlanEkle("🔴 LİMİTİ AŞAN TUTAR (EK YÜK):", limitAsimMiktari.ToString("F2") + " ₺", 138, Form1.RenkKirmizi, true);
                Label lblNot = new Label { Text = "👉 Not: Devam ederseniz borç ve sistem logları limit aşımı raporu olarak kaydedilecektir.", Location = new Point(22, 202), Size = new Size(446, 26), Font = new Font("Segoe UI", 9f, FontStyle.Bold), ForeColor = Color.FromArgb(153, 27, 27), TextAlign = ContentAlignment.MiddleCenter };
                pnlIcerik.Controls.AddRange(new Control[] { pnlKart, lblNot });

                Panel pnlAlt = new Panel { Dock = DockStyle.Bottom, Height = 66, BackColor = Form1.RenkArkaPlan, Padding = new Padding(22, 11, 22, 11) };
                Button btnIptal = new Button { Text = "XIPTAL ET & UYARILI ADİSYONU KAPAT", Location = new Point(22, 11), Size = new Size(215, 44), BackColor = Form1.RenkKirmizi, ForeColor = Color.White, Font = new Font("Segoe UI", 9.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
                btnIptal.FlatAppearance.BorderSize = 0;
                btnIptal.Click += (s, e) => { devamEdilsinMi = false; frm.Close(); };

                Button btnDevam = new Button { Text = "FİŞİ YİNE DE KAYDET", Location = new Point(253, 11), Size = new Size(215, 44), BackColor = Form1.RenkTuruncu, ForeColor = Color.White, Font = new Font("Segoe UI", 9.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
                btnDevam.FlatAppearance.BorderSize = 0;
                btnDevam.Click += (s, e) =>
                {
                    devamEdilsinMi = true;
                    string logTuru = "Veresiye Limit Aşımı";
                    string logDetay = $"{musteri.AdSoyad} (Limit: {musteri.KrediLimiti:F2}₺) işlemi {eklenecekBorc:F2}₺ olup limitin AŞILMASINA rağmen işlem yine de yapıldı/onaylandı.";
                    MarketVeritabani.LogEkle(logTuru, logDetay, "Yüksek");
                    frm.Close();
                };

                pnlAlt.Controls.AddRange(new Control[] { btnIptal, btnDevam });
                // WinForms docks controls from the back of the z-order. Adding the Fill panel
                // first and the top panel last lets the top and bottom panels claim their heights
                // before the content panel takes the remaining space.
                frm.Controls.Add(pnlIcerik);
                frm.Controls.Add(pnlAlt);
                frm.Controls.Add(pnlUst);
                // Esc triggers the cancel button's click, which sets the result to false.
                frm.CancelButton = btnIptal;
                // Blocks until the dialog closes; the using block disposes the form afterwards,
                // and the captured flag carries the choice out.
                frm.ShowDialog();
            }
            return devamEdilsinMi;
        }

        /// <summary>
        /// Unlike the customer ledger, the amount is stored with the caller's sign and no balance
        /// is recalculated. The firm name fills both name fields and the description fills both
        /// text fields.
        /// </summary>
        public static void ToptanciHareketEkle(int topId, string firma, string tur, string aciklama, decimal tutar)
        {
            int yeni = Veri.ToptanciHareketleri.Count > 0 ? Veri.ToptanciHareketleri.Max(x => x.ID) + 1 : 1;
            Veri.ToptanciHareketleri.Add(new ToptanciHareket { ID = yeni, ToptanciID = topId, ToptanciAdi = firma, FirmaAdi = firma, Tarih = DateTime.Now, IslemTuru = tur, Detay = aciklama, Aciklama = aciklama, Tutar = tutar });
            Kaydet();
        }

        /// <summary>
        /// The actor is the signed-in user's name and role, or a system label when no one is signed
        /// in. Every call saves the whole store.
        /// </summary>
        public static void LogEkle(string islemTuru, string detay, string kritiklik = "Normal")
        {
            Veri.SistemLoglari ??= new List<SistemLog>();
            int yeni = Veri.SistemLoglari.Count > 0 ? Veri.SistemLoglari.Max(x => x.ID) + 1 : 1;
            string aktifAd = Form1.AktifKullanici != null ? Form1.AktifKullanici.AdSoyad + " (" + Form1.AktifKullanici.Rol + ")" : "Sistem / Otomatik";
            Veri.SistemLoglari.Add(new SistemLog { ID = yeni, Tarih = DateTime.Now, Kasiyer = aktifAd, IslemTuru = islemTuru, Detay = detay, Kritiklik = kritiklik });
            // Keeps the newest 2500 entries by removing from the front of the list. With 2501
            // entries, one is removed at index 0. New IDs still come from the maximum that
            // remains, so numbering keeps growing.
            if (Veri.SistemLoglari.Count > 2500) Veri.SistemLoglari.RemoveRange(0, Veri.SistemLoglari.Count - 2500);
            Kaydet();
        }

        // Kasa satışını fiş olarak yazar: stok düşer (iadede artar), veresiye kısmı müşterinin cari hesabına işlenir.
        // İade fişinde tutarlar eksi, kalemler artı miktarla durur (fiş iptali ve raporlar IadeMi ile işaret verir).
        public static SatisFisi SatisYap(List<SepetKalemi> sepet, string odemeTuru, string aciklama, decimal nakit, decimal kart, decimal veresiye, VeresiyeMusteri musteri, bool iadeMi, decimal paraUstu = 0)
        {
            // The multiplier makes return receipts carry negative amounts and profit.
            int carpan = iadeMi ? -1 : 1;
            decimal toplam = nakit + kart + veresiye;
            // Discount is the cart total minus the sum paid, floored at 0. A cart of 120 paid with
            // 50 cash and 50 card gives a total of 100 and a discount of 20, while overpayment
            // gives a discount of 0.
            decimal iskonto = Math.Max(0, sepet.Sum(x => x.Toplam) - toplam);
            int yeniId = Veri.SatisFisleri.Count > 0 ? Veri.SatisFisleri.Max(x => x.ID) + 1 : 1;

            SatisFisi fis = new SatisFisi
            {
                ID = yeniId,
                FisNo = $"F{DateTime.Now:yyMMdd}-{yeniId:D5}",
                Tarih = DateTime.Now,
                KasiyerAdi = Form1.AktifKullanici != null ? Form1.AktifKullanici.AdSoyad : "Sistem / Otomatik",
                OdemeTuru = iadeMi ? "İADE (" + odemeTuru + ")" : odemeTuru,
                MusteriID = musteri != null ? musteri.ID : 0,
                MusteriAdi = musteri != null ? musteri.AdSoyad : "Perakende Müşteri",
                Iskonto = iskonto,
                NakitTutar = nakit * carpan,
                KartTutar = kart * carpan,
                VeresiyeTutar = veresiye * carpan,
                ToplamTutar = toplam * carpan,
                AlinanPara = nakit + paraUstu,
                ParaUstu = paraUstu,
                NetKar = (sepet.Sum(x => (x.BirimFiyat - x.AlisFiyati) * x.Miktar) - iskonto) * carpan,
                IadeMi = iadeMi,
                Kalemler = sepet.ToList()
            };

            // Sales subtract and returns add each line's quantity to the stock; lines whose
            // product ID no longer exists are skipped.
            foreach (SepetKalemi k in fis.Kalemler)
            {
                MarketUrun urun = Veri.Urunler.FirstOrDefault(x => x.ID == k.UrunID);
                if (urun != null) urun.StokMiktari += iadeMi ? k.Miktar : -k.Miktar;
            }
            Veri.SatisFisleri.Add(fis);

            // The stored customer instance is used when present, so the balance read after
            // CariHareketEkle reflects the rebuild. If the passed customer is not in the list, the
            // rebuild finds nothing and the old and new balances stay equal.
            if (musteri != null && veresiye != 0)
            {
                VeresiyeMusteri m = Veri.Musteriler.FirstOrDefault(x => x.ID == musteri.ID) ?? musteri;
                fis.EskiBakiye = m.Bakiye;
                // CariHareketEkle decides the sign from the type: "Veresiye İade" is stored
                // negative and "Veresiye Satış" positive, whatever sign the multiplier gives the
                // amount.
                CariHareketEkle(m.ID, m.AdSoyad, iadeMi ? "Veresiye İade" : "Veresiye Satış", fis.FisNo + (iadeMi ? " nolu iade fişi" : " nolu satış fişi"), veresiye * carpan, fis.KasiyerAdi);
                fis.YeniBakiye = m.Bakiye;
            }

            // CariHareketEkle already saved, but before YeniBakiye was set. This save records that
            // value, and for sales without credit it is the only save of the stock and receipt
            // changes.
            Kaydet();
            return fis;
        }

        // Başlık, ayrıntı ve tür sistem günlüğüne yazılır; tutar ve fiş numarası ayrıntı metninde de geçer.
        public static void LoglaKaydet(string baslik, string detay, string tur, decimal tutar = 0, string fisNo = "")
        {
            // The tur argument is passed as LogEkle's severity, so it becomes the entry's
            // Kritiklik.
            LogEkle(baslik, detay, tur);
        }
    }
}
