/*
 * Yer tutucu (stand-in): Hugin yazarkasa SDK'sı "CylaNix.Hugin" programda yok ve hiçbir paket deposunda
 * bulunmuyor. Bu dosya, programın çağırdığı üyeleri (YazarkasaEntegrasyonForm.cs, Form1.Yazarkasa.cs) çağıranlardan
 * yazılmış gerçek bir HTTP istemcisiyle verir: yazarkasanın PC-Link servisi HuginBaseUrl adresindedir
 * (örn. http://127.0.0.1:8007/backend/v1). Yollar ve JSON alanları bu istemci ile
 * stubs/Sunucular/PcLinkSunucusu.cs'teki yer tutucu cihaz arasında tanımlıdır:
 *   POST {BaseUrl}/pair                    {softwareId, hardwareId}  -> data {serialNo}
 *   POST {BaseUrl}/documents               (satış belgesi aç)        -> data {documentId, status:"Open"}
 *   PUT  {BaseUrl}/documents/{id}          {items, payments}        -> data {documentId, status:"Closed"} (tam ödemede)
 *   POST {BaseUrl}/documents/{id}/cancel   (belge iptal)            -> data {documentId, status:"Cancelled"}
 *   GET  {BaseUrl}/status                  (cihaz durumu)
 * Her yanıt bir zarftır: {status:"success"|"error", message, data}. Kimlik başlıkları: X-Software-Id,
 * X-Hardware-Id, X-Serial-No.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace CylaNix.Hugin
{
    public class HuginOptions
    {
        public string BaseUrl { get; set; } = "";
        public string SoftwareId { get; set; } = "";
        public string HardwareId { get; set; } = "";
        public string SerialNo { get; set; } = "";
        /// <summary>Yerel denemede cihazın kendi imzalı sertifikası kabul edilir.</summary>
        public bool AllowUntrustedCertForLocalTest { get; set; }
    }

    public class HuginEnvelope<T>
    {
        public string Status { get; set; } = "";
        public string Message { get; set; } = "";
        public T Data { get; set; }
    }

    public class DocumentData
    {
        public string DocumentId { get; set; } = "";
        public string Status { get; set; } = "";
    }

    public class DeviceSettingsData
    {
        public string SerialNo { get; set; } = "";
    }

    public class HuginItem
    {
        public string Name { get; set; } = "";
        public string Amount { get; set; } = "0.00";
        public int VatRate { get; set; }
    }

    public class HuginPayment
    {
        /// <summary>"CASH" (nakit) veya "BANK" (kart).</summary>
        public string Type { get; set; } = "CASH";
        public string Amount { get; set; } = "0.00";
    }

    public class UpdateDocumentRequest
    {
        public List<HuginItem> Items { get; set; } = new List<HuginItem>();
        public List<HuginPayment> Payments { get; set; } = new List<HuginPayment>();
    }

    public class HuginPcLinkClient : IDisposable
    {
        internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase, PropertyNameCaseInsensitive = true };

        private readonly HuginOptions _options;
        private readonly HttpClient _http;

        public HuginPcLinkClient(HuginOptions options)
        {
            _options = options ?? throw new ArgumentNullException(nameof(options));
            if (string.IsNullOrWhiteSpace(options.BaseUrl)) throw new ArgumentException("PC-Link adresi (BaseUrl) boş.", nameof(options));
            var handler = new HttpClientHandler();
            if (options.AllowUntrustedCertForLocalTest)
                handler.ServerCertificateCustomValidationCallback = (m, c, ch, e) => true;
            _http = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(15) };
        }

        /// <summary>Tutarı cihazın beklediği metne çevirir: iki ondalık, nokta ayraçlı (12.5 → "12.50").</summary>
        public static string FormatAmount(decimal tutar) => Math.Round(tutar, 2, MidpointRounding.AwayFromZero).ToString("0.00", CultureInfo.InvariantCulture);

        public Task<HuginEnvelope<DeviceSettingsData>> PairAndGetSettingsAsync() =>
            GonderAsync<DeviceSettingsData>(HttpMethod.Post, "pair", new { softwareId = _options.SoftwareId, hardwareId = _options.HardwareId });

        public Task<HuginEnvelope<DocumentData>> StartSaleDocumentAsync() =>
            GonderAsync<DocumentData>(HttpMethod.Post, "documents", new { type = "SALE" });

        public Task<HuginEnvelope<DocumentData>> SendItemsAndPaymentAsync(string documentId, UpdateDocumentRequest request) =>
            GonderAsync<DocumentData>(HttpMethod.Put, "documents/" + Uri.EscapeDataString(documentId), request);

        public Task<HuginEnvelope<DocumentData>> CancelDocumentAsync(string documentId) =>
            GonderAsync<DocumentData>(HttpMethod.Post, "documents/" + Uri.EscapeDataString(documentId) + "/cancel", new { });

        private async Task<HuginEnvelope<T>> GonderAsync<T>(HttpMethod yontem, string yol, object govde)
        {
            using (var istek = new HttpRequestMessage(yontem, _options.BaseUrl.TrimEnd('/') + "/" + yol))
            {
                istek.Headers.Add("X-Software-Id", _options.SoftwareId ?? "");
                istek.Headers.Add("X-Hardware-Id", _options.HardwareId ?? "");
                istek.Headers.Add("X-Serial-No", _options.SerialNo ?? "");
                istek.Content = new StringContent(JsonSerializer.Serialize(govde, govde.GetType(), Json), Encoding.UTF8, "application/json");
                using (HttpResponseMessage yanit = await _http.SendAsync(istek).ConfigureAwait(false))
                {
                    string metin = await yanit.Content.ReadAsStringAsync().ConfigureAwait(false);
                    HuginEnvelope<T> zarf = null;
                    try { if (!string.IsNullOrWhiteSpace(metin)) zarf = JsonSerializer.Deserialize<HuginEnvelope<T>>(metin, Json); }
                    catch (JsonException) { }
                    // Cihazın kendi ret yanıtı (zarf) olduğu gibi döner; zarfsız bir HTTP hatası istisnadır.
                    if (zarf == null)
                        throw new HttpRequestException($"PC-Link yanıtı okunamadı: HTTP {(int)yanit.StatusCode} {yanit.ReasonPhrase}");
                    return zarf;
                }
            }
        }

        public void Dispose() => _http.Dispose();
    }

    /// <summary>
    /// Cihazla doğrudan (yerel sürücü üzerinden) konuşan istemcinin yerine: yerel PC-Link servisinin
    /// durum adresini yoklar.
    /// </summary>
    public static class HuginOkcNativeClient
    {
        public static string BaseUrl { get; set; } = "http://127.0.0.1:8007/backend/v1";

        public static bool TestConnection2(Action<string> log)
        {
            try
            {
                using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(3) })
                using (HttpResponseMessage yanit = http.GetAsync(BaseUrl.TrimEnd('/') + "/status").GetAwaiter().GetResult())
                {
                    log?.Invoke($"PC-Link durum: HTTP {(int)yanit.StatusCode}");
                    return yanit.IsSuccessStatusCode;
                }
            }
            catch (Exception ex)
            {
                log?.Invoke("PC-Link durum hatası: " + ex.Message);
                return false;
            }
        }
    }
}
