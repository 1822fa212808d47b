/*
 * Yer tutucu (stand-in): Hugin yazarkasanın PC-Link HTTP servisi. Gerçek cihaz burada yok; bu sunucu
 * 127.0.0.1 üzerinde aynı işi yapar ve stubs/CylaNix.Hugin/HuginPcLinkClient.cs'teki istemcinin yollarını
 * karşılar (taban yolu ne olursa olsun, örn. /backend/v1/...):
 *   POST .../pair                   yazılım ve donanım kimliğini eşler, cihazın seri numarasını verir
 *   POST .../documents              satış belgesi açar (aynı anda tek açık belge)
 *   PUT  .../documents/{id}         kalemleri ve ödemeleri alır; ödeme toplamı kalem toplamını karşılıyorsa
 *                                   belgeyi kapatır ve fişi basar, karşılamıyorsa reddeder (belge açık kalır)
 *   POST .../documents/{id}/cancel  açık belgeyi iptal eder ve iptal fişi basar
 *   GET  .../status                 cihaz durumu
 * Belge işlemleri eşlenmiş donanım kimliği ve cihazın seri numarasıyla gelmelidir (X-Hardware-Id,
 * X-Serial-No). Basılan her fiş Basilanlar listesinde tutulur ve konsola yazılır.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace Sunucular
{
    public class PcLinkSunucusu : IDisposable
    {
        public class Belge
        {
            public string Id { get; set; } = "";
            public string Durum { get; set; } = "Open";
            public List<(string Ad, decimal Tutar, int Kdv)> Kalemler { get; } = new List<(string, decimal, int)>();
            public List<(string Tur, decimal Tutar)> Odemeler { get; } = new List<(string, decimal)>();
        }

        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase };

        private readonly KucukHttpSunucusu _dinleyici;
        private readonly object _kilit = new object();
        private readonly HashSet<string> _eslesenler = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private int _sonBelge, _sonFis;

        public string SeriNo { get; }
        public List<Belge> Belgeler { get; } = new List<Belge>();
        /// <summary>Cihazın bastığı fişlerin metni, basılış sırasıyla.</summary>
        public List<string> Basilanlar { get; } = new List<string>();

        public static IDisposable Baslat(int port) => new PcLinkSunucusu(port);

        // Ortak küçük HTTP çekirdeği (KucukHttpSunucusu.cs) üzerinde: HttpListener Mono'da istek almaz.
        private PcLinkSunucusu(int port)
        {
            SeriNo = "HGN" + port.ToString("D5", CultureInfo.InvariantCulture) + "01";
            _dinleyici = new KucukHttpSunucusu(port, "PcLinkSunucusu", Isle, (c, ex) => Yanitla(c, Hata(400, "İstek okunamadı: " + ex.Message, null)));
        }

        private void Isle(KucukHttpIstegi c)
        {
            (int, object) yanit;
            lock (_kilit) yanit = Yonlendir(c.Yontem, c.Yol, c.Basliklar, c.Govde);
            Yanitla(c, yanit);
        }

        private static void Yanitla(KucukHttpIstegi c, (int Kod, object Zarf) y) => c.Yanitla(y.Kod, "application/json", JsonSerializer.Serialize(y.Zarf, Json));

        private (int, object) Yonlendir(string yontem, string yol, System.Collections.Specialized.NameValueCollection basliklar, string govde)
        {
            string[] p = yol.Trim('/').Split('/');
            string son = p[p.Length - 1];

            if (yontem == "GET" && son == "status")
                return Tamam(new { serialNo = SeriNo, openDocument = Belgeler.FirstOrDefault(b => b.Durum == "Open")?.Id });

            if (yontem == "POST" && son == "pair")
            {
                JsonElement j = Oku(govde);
                string yazilim = Metin(j, "softwareId"), donanim = Metin(j, "hardwareId");
                if (string.IsNullOrWhiteSpace(yazilim) || string.IsNullOrWhiteSpace(donanim))
                    return Hata(400, "SoftwareId ve HardwareId gerekli.", null);
                _eslesenler.Add(donanim.Trim());
                return Tamam(new { serialNo = SeriNo });
            }

            // Belge işlemleri: eşlenmiş donanım ve bu cihazın seri numarası
            int d = Array.LastIndexOf(p, "documents");
            if (d < 0) return Hata(404, "Bilinmeyen yol: " + yol, null);
            if (!_eslesenler.Contains((basliklar["X-Hardware-Id"] ?? "").Trim()) || !string.Equals((basliklar["X-Serial-No"] ?? "").Trim(), SeriNo, StringComparison.OrdinalIgnoreCase))
                return Hata(401, "Cihaz eşleşmemiş veya seri numarası uyuşmuyor.", null);

            if (yontem == "POST" && d == p.Length - 1)
            {
                Belge acik = Belgeler.FirstOrDefault(b => b.Durum == "Open");
                if (acik != null) return Hata(409, "Cihazda açık belge var: " + acik.Id, BelgeVerisi(acik));
                var yeni = new Belge { Id = "DOC" + (++_sonBelge).ToString("D6", CultureInfo.InvariantCulture) };
                Belgeler.Add(yeni);
                return Tamam(BelgeVerisi(yeni));
            }

            Belge belge = d + 1 < p.Length ? Belgeler.FirstOrDefault(b => b.Id == Uri.UnescapeDataString(p[d + 1])) : null;
            if (belge == null) return Hata(404, "Belge bulunamadı.", null);

            if (yontem == "PUT" && d + 2 == p.Length)
            {
                if (belge.Durum != "Open") return Hata(409, "Belge açık değil: " + belge.Durum, BelgeVerisi(belge));
                JsonElement j = Oku(govde);
                var kalemler = Dizi(j, "items").Select(x => (Ad: Metin(x, "name"), Tutar: Tutar(x), Kdv: x.TryGetProperty("vatRate", out JsonElement k) && k.ValueKind == JsonValueKind.Number ? k.GetInt32() : 0)).ToList();
                var odemeler = Dizi(j, "payments").Select(x => (Tur: Metin(x, "type").ToUpperInvariant(), Tutar: Tutar(x))).ToList();
                if (kalemler.Count == 0 || kalemler.Any(k => k.Tutar <= 0)) return Hata(400, "Fişte geçerli kalem yok.", BelgeVerisi(belge));
                if (odemeler.Any(o => (o.Tur != "CASH" && o.Tur != "BANK") || o.Tutar <= 0)) return Hata(400, "Geçersiz ödeme.", BelgeVerisi(belge));
                decimal toplam = kalemler.Sum(k => k.Tutar), odenen = odemeler.Sum(o => o.Tutar);
                if (odenen < toplam)
                    return Hata(400, $"Ödeme eksik: toplam {toplam.ToString("0.00", CultureInfo.InvariantCulture)}, ödenen {odenen.ToString("0.00", CultureInfo.InvariantCulture)}. Belge kapatılmadı.", BelgeVerisi(belge));
                belge.Kalemler.AddRange(kalemler);
                belge.Odemeler.AddRange(odemeler);
                belge.Durum = "Closed";
                Bas(FisMetni(belge, toplam, odenen));
                return Tamam(BelgeVerisi(belge));
            }

            if (yontem == "POST" && d + 3 == p.Length && son == "cancel")
            {
                if (belge.Durum != "Open") return Hata(409, "Yalnız açık belge iptal edilir: " + belge.Durum, BelgeVerisi(belge));
                belge.Durum = "Cancelled";
                Bas($"SERİ NO: {SeriNo}\nBELGE: {belge.Id}\n*** BELGE İPTAL ***");
                return Tamam(BelgeVerisi(belge));
            }

            return Hata(405, "Desteklenmeyen istek: " + yontem + " " + yol, null);
        }

        private string FisMetni(Belge b, decimal toplam, decimal odenen)
        {
            var sb = new StringBuilder();
            sb.Append("SERİ NO: ").Append(SeriNo).Append('\n');
            sb.Append("MALİ FİŞ NO: ").Append(++_sonFis).Append("  BELGE: ").Append(b.Id).Append('\n');
            foreach (var k in b.Kalemler) sb.Append($"{k.Ad}  %{k.Kdv}  *{k.Tutar.ToString("0.00", CultureInfo.InvariantCulture)}\n");
            sb.Append("TOPLAM *").Append(toplam.ToString("0.00", CultureInfo.InvariantCulture)).Append('\n');
            foreach (var o in b.Odemeler) sb.Append(o.Tur == "BANK" ? "KART" : "NAKİT").Append(" *").Append(o.Tutar.ToString("0.00", CultureInfo.InvariantCulture)).Append('\n');
            sb.Append("PARA ÜSTÜ *").Append((odenen - toplam).ToString("0.00", CultureInfo.InvariantCulture));
            return sb.ToString();
        }

        private void Bas(string fis)
        {
            Basilanlar.Add(fis);
            Console.WriteLine("---- PC-Link fiş ----\n" + fis);
        }

        private static object BelgeVerisi(Belge b) => new { documentId = b.Id, status = b.Durum };
        private static (int, object) Tamam(object veri) => (200, new { status = "success", message = "", data = veri });
        private static (int, object) Hata(int kod, string mesaj, object veri) => (kod, new { status = "error", message = mesaj, data = veri });

        private static JsonElement Oku(string govde) => string.IsNullOrWhiteSpace(govde) ? default : JsonDocument.Parse(govde).RootElement;
        private static string Metin(JsonElement j, string ad) => j.ValueKind == JsonValueKind.Object && j.TryGetProperty(ad, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : "";
        private static IEnumerable<JsonElement> Dizi(JsonElement j, string ad) => j.ValueKind == JsonValueKind.Object && j.TryGetProperty(ad, out JsonElement v) && v.ValueKind == JsonValueKind.Array ? v.EnumerateArray().ToList() : new List<JsonElement>();
        private static decimal Tutar(JsonElement j)
        {
            if (!j.TryGetProperty("amount", out JsonElement v)) return 0;
            if (v.ValueKind == JsonValueKind.Number) return v.GetDecimal();
            return decimal.TryParse(v.GetString(), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal t) ? t : 0;
        }

        public void Dispose() => _dinleyici.Dispose();
    }
}
