/*
 * Synchronises credit customers and their recent account movements with a cloud backup server
 * through JSON POST requests. Settings live in a JSON file next to the executable. On every load
 * or save, the market code is replaced by the device code, and a blank or non-HTTP URL is replaced
 * by the default. Each customer send first calls BulutModuluAktifMi, which recomputes the
 * remaining subscription days from the stored end date and flips the stored active flag, saving
 * only when the flag changes. While the module is inactive, a background status post is sent
 * instead of customer data. Live updates and till status run as fire-and-forget tasks whose
 * failures are swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace RalroRa.Servisler
{
    /// <summary>
    /// Market müşterilerini bulut yedek sunucusu ile senkronize eder.
    /// Ayarlar veresiye_bulut.json dosyasında tutulur.
    ///
    /// Market kodu Market Lisans ekranındaki cihaz kodundan otomatik alınır.
    /// </summary>
    public static class VeresiyeBulutServisi
    {
        /// <summary>
        /// Shared client for the sync and status posts; the 15-second timeout makes a hung server
        /// surface as an exception that the callers catch.
        /// </summary>
        private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        internal const string VarsayilanSyncUrl =
            "https://sync.example/veresiye/veresiye_sync.php";

        private static string AyarDosyaYolu =>
            System.IO.Path.Combine(AppContext.BaseDirectory, "veresiye_bulut.json");

        private static string GecerliUrlVeyaVarsayilan(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return VarsayilanSyncUrl;

            var u = url.Trim();
            if (!u.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
                !u.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return VarsayilanSyncUrl;

            return u;
        }

        /// <summary>
        /// Lisansın bitiş tarihini okuyup aktiflik durumunu otomatik günceller.
        /// </summary>
        private static void BulutAktiflikDurumunuGuncelle()
        {
            // Starts from the stored day count, so an unparseable end date keeps the last known
            // value instead of resetting it.
            int kalanGun = MarketVeritabani.Veri.BulutKalanGun;

            if (DateTime.TryParse(MarketVeritabani.Veri.BulutBitisTarihi, out var bitisTarihi))
            {
                var simdi = DateTime.Today;
                // Counts whole calendar days and ignores the time of day: an end date of tomorrow
                // gives 1, today gives 0 and yesterday gives -1, so the module stays active only
                // while at least one day remains.
                kalanGun = (bitisTarihi.Date - simdi).Days;
                MarketVeritabani.Veri.BulutKalanGun = kalanGun;
            }

            // The database is saved only when the flag actually changes, so a repeated check does
            // not write every time.
            if (kalanGun > 0)
            {
                if (!MarketVeritabani.Veri.BulutYedekModuluAktif)
                {
                    MarketVeritabani.Veri.BulutYedekModuluAktif = true;
                    MarketVeritabani.Kaydet();
                }
            }
            else if (kalanGun <= 0 && MarketVeritabani.Veri.BulutYedekModuluAktif)
            {
                MarketVeritabani.Veri.BulutYedekModuluAktif = false;
                MarketVeritabani.Kaydet();
            }
        }

        /// <summary>
        /// Bulut hesap modülü AKTİF mi?
        /// </summary>
        public static bool BulutModuluAktifMi(out string mesaj)
        {
            mesaj = string.Empty;

            // Refreshes the active flag first so the check below sees the current subscription
            // state; this call may write to the database.
            BulutAktiflikDurumunuGuncelle();

            var ayar = AyarlariYukle();
            // The URL loaded by AyarlariYukle is never blank, so in practice this guards against
            // an empty device code.
            if (string.IsNullOrWhiteSpace(ayar.SyncUrl) || string.IsNullOrWhiteSpace(ayar.MarketKodu))
            {
                mesaj = "Bağlantı ayarı eksik.";
                return false;
            }

            if (!MarketVeritabani.Veri.BulutYedekModuluAktif)
            {
                mesaj = "Bulut hesap modülü şu an PASİF / KAPALI.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Yerel aktif/pasif durumunu sunucuya arka planda bildirir; yanıt beklenmez.
        /// </summary>
        public static void BulutDurumunuSenkronizeEt()
        {
            // Status and settings are read on the calling thread before the task starts, so the
            // flag update and any file write happen synchronously.
            bool aktif = BulutModuluAktifMi(out _);
            var ayar = AyarlariYukle();

            _ = Task.Run(async () => 
            {
                try
                {
                    // A placeholder customer with the __STATUS_CHECK__ id, an empty phone, zero
                    // balance and no movements carries only the BulutAktif flag to the server.
                    var istek = new VeresiyeSyncIstek
                    {
                        MarketKodu = ayar.MarketKodu,
                        MarketAdi = string.IsNullOrWhiteSpace(MarketVeritabani.Veri.MarketAdi) ? "" : MarketVeritabani.Veri.MarketAdi.Trim(),
                        ApiAnahtari = ayar.ApiAnahtari,
                        BulutAktif = aktif ? 1 : 0,
                        YerelMusteriId = "__STATUS_CHECK__",
                        AdSoyad = "Sistem Kontrol",
                        Telefon = "",
                        GuncelBakiye = 0,
                        Hareketler = new List<VeresiyeHareketDto>()
                    };

                    string json = JsonSerializer.Serialize(istek);
                    using var content = new StringContent(json, Encoding.UTF8, "application/json");
                    await _http.PostAsync(ayar.SyncUrl, content); // Ignore result and errors
                }
                catch { }
            });
        }

        // ───────── Ayar okuma / yazma ─────────

        public static VeresiyeBulutAyarModel AyarlariYukle()
        {
            // Called outside the try, so an exception while reading the device code reaches the
            // caller instead of producing defaults.
            string marketKodu = MarketLisans.CihazKoduAl().Trim();

            try
            {
                // On first run a default file is written and returned; if that write fails, the
                // catch returns the same defaults without saving them.
                if (!System.IO.File.Exists(AyarDosyaYolu))
                {
                    var varsayilan = new VeresiyeBulutAyarModel
                    {
                        SyncUrl = VarsayilanSyncUrl,
                        MarketKodu = marketKodu,
                        ApiAnahtari = "YOUR_API_KEY"
                    };
                    AyarlariKaydet(varsayilan);
                    return varsayilan;
                }

                string json = System.IO.File.ReadAllText(AyarDosyaYolu, Encoding.UTF8);
                // A JSON document that is literally null deserialises to null and is replaced by
                // an empty model; the fields are then normalised below.
                var ayar = JsonSerializer.Deserialize<VeresiyeBulutAyarModel>(json) ?? new VeresiyeBulutAyarModel();

                ayar.SyncUrl = GecerliUrlVeyaVarsayilan(ayar.SyncUrl);
                // Any market code stored in the file is ignored in favour of the device code.
                ayar.MarketKodu = marketKodu;
                ayar.ApiAnahtari = string.IsNullOrWhiteSpace(ayar.ApiAnahtari) ? "YOUR_API_KEY" : ayar.ApiAnahtari.Trim();
                
                return ayar;
            }
            catch
            {
                // A read or parse error returns in-memory defaults and leaves the file untouched,
                // so an unreadable file stays as it is until AyarlariKaydet runs.
                return new VeresiyeBulutAyarModel
                {
                    SyncUrl = VarsayilanSyncUrl,
                    MarketKodu = marketKodu,
                    ApiAnahtari = "YOUR_API_KEY"
                };
            }
        }

        /// <summary>
        /// Normalises the passed model in place, so the caller's object also ends up with the
        /// device code, a valid URL and a trimmed or placeholder key; file write errors are not
        /// caught.
        /// </summary>
        public static void AyarlariKaydet(VeresiyeBulutAyarModel ayar)
        {
            ayar.MarketKodu = MarketLisans.CihazKoduAl().Trim();
            ayar.SyncUrl = GecerliUrlVeyaVarsayilan(ayar.SyncUrl);
            ayar.ApiAnahtari = string.IsNullOrWhiteSpace(ayar.ApiAnahtari) ? "YOUR_API_KEY" : ayar.ApiAnahtari.Trim();

            string json = JsonSerializer.Serialize(ayar, new JsonSerializerOptions { WriteIndented = true });
            System.IO.File.WriteAllText(AyarDosyaYolu, json, Encoding.UTF8);
        }

        // ───────── Ana senkron istemcisi ─────────

        public static async Task<VeresiyeSyncYanit> SenkronizeEtAsync(
            string yerelMusteriId,
            string adSoyad,
            string telefon,
            decimal guncelBakiye,
            List<VeresiyeHareketDto> hareketler)
        {
            // When the module is inactive, no customer data is sent: the server only receives the
            // current state in the background, and the caller gets the reason in Hata.
            if (!BulutModuluAktifMi(out var mesaj))
            {
                BulutDurumunuSenkronizeEt();
                return new VeresiyeSyncYanit { Ok = false, Hata = mesaj };
            }

            var yanit = new VeresiyeSyncYanit { Ok = false, Hata = "" };

            try
            {
                var ayar = AyarlariYukle();

                var istek = new VeresiyeSyncIstek
                {
                    MarketKodu = ayar.MarketKodu,
                    MarketAdi = string.IsNullOrWhiteSpace(MarketVeritabani.Veri.MarketAdi) ? "" : MarketVeritabani.Veri.MarketAdi.Trim(),
                    ApiAnahtari = ayar.ApiAnahtari,
                    BulutAktif = 1,
                    YerelMusteriId = yerelMusteriId,
                    AdSoyad = adSoyad,
                    Telefon = telefon,
                    GuncelBakiye = guncelBakiye,
                    Hareketler = hareketler ?? new List<VeresiyeHareketDto>()
                };

                string json = JsonSerializer.Serialize(istek);

                using var content = new StringContent(json, Encoding.UTF8, "application/json");

                // A non-success status code does not throw here; the body is still read and
                // parsed.
                using var response = await _http.PostAsync(ayar.SyncUrl, content);

                string body = await response.Content.ReadAsStringAsync();

                // A body that is not valid JSON throws and is reported by the catch below, so only
                // a literal null body reaches the parsed == null branch.
                var parsed = JsonSerializer.Deserialize<VeresiyeSyncYanit>(body);

                if (parsed == null)
                {
                    yanit.Ok = false;
                    yanit.Hata = "Sunucu geçersiz yanıt döndü. HTTP " + (int)response.StatusCode;
                }
                else
                {
                    yanit = parsed;
                    // The server's own Ok and Hata are kept, and the HTTP code is filled in only
                    // when the server gave no error text; for example, a 500 response with body
                    // {"Ok":false} yields Hata "HTTP 500".
                    if (!response.IsSuccessStatusCode && string.IsNullOrWhiteSpace(yanit.Hata))
                        yanit.Hata = "HTTP " + (int)response.StatusCode;
                }
            }
            catch (Exception ex)
            {
                yanit.Ok = false;
                yanit.Hata = "Bulut hesap sunucusuna bağlanırken hata oluştu: " + ex.Message;
            }

            return yanit;
        }


        /// <summary>
        /// Kasa açık/kapalı bilgisini sunucuya gönderir.
        /// </summary>
        public static void KasaDurumuGonder(bool acik, bool bekle = false)
        {
            // Unlike the customer sync, this path does not check whether the module is active;
            // only a missing URL or market code stops it.
            var ayar = AyarlariYukle();
            if (string.IsNullOrWhiteSpace(ayar.SyncUrl) || string.IsNullOrWhiteSpace(ayar.MarketKodu))
                return;

            Task ana = Task.Run(async () =>
            {
                try
                {
                    // Uses its own client with a 2-second timeout, so a call with bekle set blocks
                    // the caller only briefly when the server does not answer.
                    using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(2) };
                    // The anonymous object's property names become the JSON keys; CihazKodu and
                    // Islem are sent empty and KasaAcik is sent as 1 or 0.
                    var istek = new
                    {
                        MarketKodu  = ayar.MarketKodu.Trim(),
                        MarketAdi   = MarketVeritabani.Veri.MarketAdi ?? "",
                        ApiAnahtari = ayar.ApiAnahtari.Trim(),
                        CihazKodu   = "",
                        Islem       = "",
                        KasaAcik    = acik ? 1 : 0
                    };
                    string json = JsonSerializer.Serialize(istek);
                    using var content = new StringContent(json, Encoding.UTF8, "application/json");
                    await http.PostAsync(ayar.SyncUrl.Trim(), content);
                }
                catch { /* sessizce geç */ }
            });

            // With bekle true, the caller blocks until the post finishes or fails, and errors are
            // swallowed either way.
            if (bekle)
            {
                try { ana.GetAwaiter().GetResult(); }
                catch { }
            }
        }

        /// <summary>
        /// Müşteri borç/ödeme/bakiye değişince anlık fire-and-forget gönderim.
        /// </summary>
        public static void CanliGuncelleArkaPlanda(VeresiyeMusteri m)
        {
            if (m == null)
                return;

            // While inactive, only the background status post goes out and this customer is
            // skipped.
            if (!BulutModuluAktifMi(out _))
            {
                BulutDurumunuSenkronizeEt();
                return;
            }

            // A movement matches when its customer ID equals this customer's. The newest 25,
            // ordered by date and then ID, are sent newest first. A
            // negative amount (a payment in the ledger) is sent as ODEME and zero or positive (a
            // debt) as BORC, always as an absolute value; for example, -40 becomes ODEME 40.
            var hareketler = MarketVeritabani.Veri.CariHareketler
                .Where(x => x.MusteriID == m.ID)
                .OrderByDescending(x => x.Tarih)
                .ThenByDescending(x => x.ID)
                .Take(25)
                .Select(h => new VeresiyeHareketDto
                {
                    Tarih = h.Tarih.ToString("yyyy-MM-dd HH:mm:ss"),
                    Tip = h.Tutar < 0 ? "ODEME" : "BORC",
                    Tutar = Math.Abs(h.Tutar),
                    Aciklama = string.IsNullOrWhiteSpace(h.Aciklama) ? h.IslemTuru : h.Aciklama,
                    FisDetay = h.IslemTuru
                })
                .ToList();

            // Copies the customer's values on the calling thread, so the background send uses the
            // state at this moment rather than later changes to the object.
            string mid = m.ID.ToString();
            string ad = m.AdSoyad;
            string tel = m.Telefon ?? "";
            decimal bakiye = m.Bakiye;

            _ = Task.Run(async () =>
            {
                try
                {
                    // The result is discarded because SenkronizeEtAsync already turns failures
                    // into a response; the catch covers anything that still escapes.
                    await SenkronizeEtAsync(mid, ad, tel, bakiye, hareketler);
                }
                catch { }
            });
        }
    }
}
