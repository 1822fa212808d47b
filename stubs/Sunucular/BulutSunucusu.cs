// YER TUTUCU (stand-in): programın bulut sunucusunun yerine 127.0.0.1 üzerinde çalışan küçük HTTP sunucusu.
// İki istemciye hizmet eder:
//  1) MaviBulutYedekMotoru (Veri.BulutSunucuUrl): POST ?islem=abonelik | yedekle | geri_yukle | sinyal (JSON).
//     Yedekleri cihaz koduna göre saklar, geri yüklemede en sonuncusunu verir; abonelik sorgusunu kendi kaydından
//     (Abonelikler: cihaz kodu -> "yyyy-MM-dd" bitiş tarihi ya da "IPTAL") yanıtlar; sinyalleri kaydeder.
//  2) VeresiyeBulutServisi (veresiye_bulut.json'daki sync_url): veresiye müşteri eşitleme gönderileri
//     (yerel_musteri_id ...), bakiyeyi kendi aldığı hareketlerden hesaplayıp döner (GET /ekstre/<jeton> ekstreyi
//     verir); kasa durumu gönderilerini kaydeder.
// Elle çalıştırma: Sunucular.exe bulut <port>. Abonelik kaydı boş başlar (ödenmemiş); yalnızca testler kayıt ekler.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace Sunucular
{
    public sealed class BulutSunucusu : IDisposable
    {
        public sealed class Yedek { public string CihazKodu; public string MarketAdi; public string Tarih; public byte[] Veri; }
        public sealed class VeresiyeHareketi { public string Anahtar; public string Tip; public decimal Tutar; }
        public sealed class VeresiyeMusterisi { public string MarketKodu; public string MusteriId; public string AdSoyad; public decimal BildirilenBakiye; public List<VeresiyeHareketi> Hareketler = new List<VeresiyeHareketi>(); }

        public readonly Dictionary<string, string> Abonelikler = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public readonly List<Yedek> Yedekler = new List<Yedek>();
        public readonly List<string> Sinyaller = new List<string>();
        public readonly List<string> DurumKayitlari = new List<string>();
        public readonly Dictionary<string, VeresiyeMusterisi> VeresiyeMusterileri = new Dictionary<string, VeresiyeMusterisi>();
        public readonly int Port;

        private readonly KucukHttpSunucusu _dinleyici;
        private readonly object _kilit = new object();

        public static IDisposable Baslat(int port) => new BulutSunucusu(port);

        public BulutSunucusu(int port)
        {
            Port = port;
            // Ortak küçük HTTP çekirdeği (KucukHttpSunucusu.cs): HttpListener Mono'da istek almaz.
            _dinleyici = new KucukHttpSunucusu(port, "BulutSunucusu", Isle, (ctx, ex) => Yaz(ctx, 500, new { ok = false, mesaj = ex.Message }));
        }

        public void Dispose() => _dinleyici.Dispose();

        private static void Yaz(KucukHttpIstegi ctx, int kod, object govde) => ctx.Yanitla(kod, "application/json", JsonSerializer.Serialize(govde));

        private static string Oku(JsonElement e, string ad)
        {
            foreach (var p in e.EnumerateObject())
                if (p.Name.Equals(ad, StringComparison.OrdinalIgnoreCase))
                    return p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.ToString();
            return "";
        }

        private static decimal Sayi(string s) =>
            decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : 0m;

        private static string Jeton(string kimlik) => Convert.ToBase64String(Encoding.UTF8.GetBytes(kimlik)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        // Borç (BORC/BORÇ/SATIS) bakiyeyi artırır, ödeme (ODEME/ALACAK) azaltır.
        private static decimal Bakiye(VeresiyeMusterisi m) => m.Hareketler.Count == 0 ? m.BildirilenBakiye
            : m.Hareketler.Sum(x => x.Tip == "ODEME" || x.Tip == "ÖDEME" || x.Tip == "ALACAK" ? -x.Tutar : x.Tutar);

        private void Isle(KucukHttpIstegi ctx)
        {
            if (ctx.Yontem == "GET" && ctx.Yol.StartsWith("/ekstre/"))
            {
                lock (_kilit)
                {
                    string jeton = ctx.Yol.Substring(8);
                    var mus = VeresiyeMusterileri.Values.FirstOrDefault(x => Jeton(x.MarketKodu + "/" + x.MusteriId) == jeton);
                    if (mus == null) { Yaz(ctx, 404, new { ok = false, hata = "Ekstre bulunamadı." }); return; }
                    Yaz(ctx, 200, new { ok = true, ad_soyad = mus.AdSoyad, guncel_bakiye = Bakiye(mus), hareketler = mus.Hareketler.Select(h => new { h.Anahtar, h.Tip, h.Tutar }) });
                    return;
                }
            }

            string metin = ctx.Govde;
            if (string.IsNullOrWhiteSpace(metin)) metin = "{}";
            using var doc = JsonDocument.Parse(metin);
            var kok = doc.RootElement;
            string islem = ctx.Sorgu["islem"];

            lock (_kilit)
            {
                if (!string.IsNullOrEmpty(islem))
                {
                    string cihaz = Oku(kok, "cihaz_kodu");
                    if (string.IsNullOrWhiteSpace(cihaz)) { Yaz(ctx, 400, new { ok = false, mesaj = "Cihaz kodu yok." }); return; }
                    switch (islem)
                    {
                        case "abonelik":
                        {
                            if (!Abonelikler.TryGetValue(cihaz, out var kayit))
                            { Yaz(ctx, 200, new { ok = true, durum = "PASIF", mesaj = "Bu cihaz için bulut aboneliği yok.", bitis_tarihi = "" }); return; }
                            if (kayit.Equals("IPTAL", StringComparison.OrdinalIgnoreCase))
                            { Yaz(ctx, 200, new { ok = true, durum = "IPTAL", mesaj = "Bu cihazın bulut aboneliği iptal edilmiş.", bitis_tarihi = "" }); return; }
                            DateTime bitis = DateTime.ParseExact(kayit, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                            int kalan = (bitis.Date - DateTime.Today).Days;
                            Yaz(ctx, 200, new { ok = true, durum = kalan > 0 ? "AKTIF" : "SURESI_DOLDU", mesaj = kalan > 0 ? $"Abonelik {kalan} gün daha geçerli." : "Abonelik süresi dolmuş.", bitis_tarihi = kayit, kalan_gun = kalan });
                            return;
                        }
                        case "yedekle":
                        {
                            byte[] veri = Convert.FromBase64String(Oku(kok, "veri"));
                            if (veri.Length == 0) { Yaz(ctx, 400, new { ok = false, mesaj = "Boş yedek." }); return; }
                            string tarih = Oku(kok, "tarih");
                            Yedekler.Add(new Yedek { CihazKodu = cihaz, MarketAdi = Oku(kok, "market_adi"), Tarih = tarih, Veri = veri });
                            Yaz(ctx, 200, new { ok = true, mesaj = $"Yedek alındı ({veri.Length} bayt, {tarih}).", tarih });
                            return;
                        }
                        case "geri_yukle":
                        {
                            var son = Yedekler.LastOrDefault(y => y.CihazKodu.Equals(cihaz, StringComparison.OrdinalIgnoreCase));
                            if (son == null) { Yaz(ctx, 404, new { ok = false, mesaj = "Bu cihaz için yedek yok." }); return; }
                            Yaz(ctx, 200, new { ok = true, mesaj = "Son yedek.", tarih = son.Tarih, veri = Convert.ToBase64String(son.Veri) });
                            return;
                        }
                        case "sinyal":
                            Sinyaller.Add(cihaz + "|" + Oku(kok, "zaman") + "|" + Oku(kok, "kullanici"));
                            Yaz(ctx, 200, new { ok = true });
                            return;
                        default:
                            Yaz(ctx, 400, new { ok = false, mesaj = "Bilinmeyen işlem: " + islem });
                            return;
                    }
                }

                // Veresiye eşitleme / kasa durumu gönderileri
                string market = Oku(kok, "market_kodu");
                if (string.IsNullOrEmpty(market)) market = Oku(kok, "MarketKodu");
                string anahtar = Oku(kok, "api_anahtari");
                if (string.IsNullOrEmpty(anahtar)) anahtar = Oku(kok, "ApiAnahtari");
                if (string.IsNullOrWhiteSpace(market) || string.IsNullOrWhiteSpace(anahtar))
                { Yaz(ctx, 401, new { ok = false, hata = "Market kodu veya API anahtarı eksik." }); return; }

                string musteriId = Oku(kok, "yerel_musteri_id");
                if (string.IsNullOrEmpty(musteriId))
                {
                    DurumKayitlari.Add(market + "|kasa_acik=" + Oku(kok, "KasaAcik"));
                    Yaz(ctx, 200, new { ok = true });
                    return;
                }
                if (musteriId == "__STATUS_CHECK__")
                {
                    DurumKayitlari.Add(market + "|bulut_aktif=" + Oku(kok, "bulut_aktif"));
                    Yaz(ctx, 200, new { ok = true });
                    return;
                }

                string kimlik = market + "/" + musteriId;
                if (!VeresiyeMusterileri.TryGetValue(kimlik, out var m))
                    VeresiyeMusterileri[kimlik] = m = new VeresiyeMusterisi { MarketKodu = market, MusteriId = musteriId };
                m.AdSoyad = Oku(kok, "ad_soyad");
                m.BildirilenBakiye = Sayi(Oku(kok, "guncel_bakiye"));

                foreach (var p in kok.EnumerateObject().Where(x => x.Name == "hareketler" && x.Value.ValueKind == JsonValueKind.Array))
                    foreach (var h in p.Value.EnumerateArray())
                    {
                        string tip = Oku(h, "tip").ToUpperInvariant();
                        decimal tutar = Math.Abs(Sayi(Oku(h, "tutar")));
                        string tarihMetni = Oku(h, "tarih");
                        string tarih = DateTime.TryParseExact(tarihMetni, new[] { "yyyy-MM-dd HH:mm:ss", "dd.MM.yyyy HH:mm" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var t)
                            ? t.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) : tarihMetni;
                        string hAnahtar = tarih + "|" + tutar.ToString(CultureInfo.InvariantCulture) + "|" + Oku(h, "aciklama") + "|" + Oku(h, "fis_detay");
                        if (m.Hareketler.Any(x => x.Anahtar == hAnahtar)) continue;
                        m.Hareketler.Add(new VeresiyeHareketi { Anahtar = hAnahtar, Tip = tip, Tutar = tutar });
                    }

                decimal bakiye = Bakiye(m);
                string jeton = Jeton(kimlik);
                Yaz(ctx, 200, new
                {
                    ok = true,
                    hata = "",
                    token = jeton,
                    link = $"http://127.0.0.1:{Port}/ekstre/{jeton}",
                    guncel_bakiye = Math.Round(bakiye, 2).ToString("0.00", CultureInfo.InvariantCulture)
                });
            }
        }
    }
}
