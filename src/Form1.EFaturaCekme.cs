/*
 * Fetches purchase invoices from an e-invoice provider for a date range and returns them as
 * invoice objects with their lines. EDM or Izibiz settings whose address looks like a SOAP
 * endpoint take the SOAP path. That path sends an optional login to get a session ID, then one
 * GetInvoiceRequest whose reply EdmFaturalariCoz parses. Every other case takes the REST path: a
 * bearer header, an optional JSON login for Luca or Uyumsoft that may swap in a returned token,
 * then one GET whose reply YanitAyristir turns into lines. All requests of one call share a single
 * HttpClient and cookie container.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RalroRa;

public partial class Form1 : Form
{
    public partial class EFaturaEntegrasyonForm : MarketDialogBase
    {

        private static async Task<List<CekilenFaturaDto>> SaglayicidanFaturalariCekAsync(EFaturaApiAyarlari ayar, DateTime? baslangicTarihi = null, DateTime? bitisTarihi = null)
        {
            var faturalar = new List<CekilenFaturaDto>();
            // With no service address there is nothing to call, so the caller gets an empty list
            // and no request is made.
            if (string.IsNullOrWhiteSpace(ayar.ServisUrl)) return faturalar;

            string hamUrl = ayar.ServisUrl.Trim();
            if (!hamUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !hamUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) hamUrl = "https://" + hamUrl;

            // Cookies set by the SOAP or JSON login response are stored here and sent again with
            // the later invoice request on the same client.
            var cookieJar = new System.Net.CookieContainer();
            var handler = new System.Net.Http.HttpClientHandler { CookieContainer = cookieJar, UseCookies = true, AllowAutoRedirect = true };
            // The 30-second timeout applies to each request separately. Disposing the client at
            // the end of the method also ends the handler's use.
            using var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) };
            client.DefaultRequestHeaders.Add("User-Agent", "RalroRa-EFatura/1.0");
            client.DefaultRequestHeaders.Add("Accept", "text/xml, application/xml, application/json, */*");

            // With no dates, the range is the last 30 days up to today. Only the date part is
            // kept, so times picked in the dialog do not matter.
            DateTime baslangic = baslangicTarihi?.Date ?? DateTime.Today.AddDays(-30);
            DateTime bitis = bitisTarihi?.Date ?? DateTime.Today;
            // A reversed range is swapped rather than rejected. For example, start on the 10th and
            // end on the 1st becomes the 1st to the 10th.
            if (bitis < baslangic) (baslangic, bitis) = (bitis, baslangic);

            // Pencerenin listesindeki Izibiz, EDM ile aynı SOAP servisini kullanır; adresi ".svc" ya da ".../SOAP" ile biter.
            if ((ayar.Saglayici.Equals("EDM", StringComparison.OrdinalIgnoreCase) || ayar.Saglayici.Equals("Izibiz", StringComparison.OrdinalIgnoreCase))
                && (hamUrl.Contains(".svc", StringComparison.OrdinalIgnoreCase) || hamUrl.TrimEnd('/').EndsWith("/SOAP", StringComparison.OrdinalIgnoreCase)))
            {
                // User, password and host are XML-escaped because they are placed straight into
                // the envelope text; a character such as & would otherwise break the XML. The null
                // fallbacks cover Escape returning null.
                string soapUser = System.Security.SecurityElement.Escape(ayar.KullaniciAdi.Trim()) ?? "";
                string soapPass = System.Security.SecurityElement.Escape(ayar.SifreOrToken) ?? "";
                string hostAdi = System.Security.SecurityElement.Escape(string.IsNullOrWhiteSpace(Environment.MachineName) ? "localhost" : Environment.MachineName) ?? "localhost";
                // Stays "0" when no username is set or when the login reply carries no usable
                // SESSION_ID. The invoice request is then sent with that value.
                string sessionId = "0";

                if (!string.IsNullOrWhiteSpace(soapUser))
                {
                    // The first 16 hex characters of a new GUID serve as the transaction ID, so
                    // each request gets a fresh one.
                    string loginClientTxn = Guid.NewGuid().ToString("N").Substring(0, 16);
                    // Local time with no zone offset, in the sortable date-time pattern.
                    string loginActionDate = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                    string loginXml = $@"<?xml version=""1.0"" encoding=""utf-8""?>
<soapenv:Envelope xmlns:soapenv=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:tns=""http://tempuri.org/"">
   <soapenv:Header/>
   <soapenv:Body>
      <tns:LoginRequest>
         <REQUEST_HEADER>
            <SESSION_ID>0</SESSION_ID>
            <CLIENT_TXN_ID>{loginClientTxn}</CLIENT_TXN_ID>
            <ACTION_DATE>{loginActionDate}</ACTION_DATE>
            <REASON>RalroRa Entegrasyon</REASON>
            <APPLICATION_NAME>RalroRa</APPLICATION_NAME>
            <HOSTNAME>{hostAdi}</HOSTNAME>
            <CHANNEL_NAME>RalroRa</CHANNEL_NAME>
            <COMPRESSED>N</COMPRESSED>
         </REQUEST_HEADER>
         <USER_NAME>{soapUser}</USER_NAME>
         <PASSWORD>{soapPass}</PASSWORD>
      </tns:LoginRequest>
   </soapenv:Body>
</soapenv:Envelope>";
                    using (var loginReq = new HttpRequestMessage(HttpMethod.Post, hamUrl))
                    {
                        // The SOAPAction value is sent wrapped in double quotes.
                        loginReq.Headers.Add("SOAPAction", "\"LoginRequest\"");
                        loginReq.Content = new StringContent(loginXml, Encoding.UTF8, "text/xml");
                        var loginResp = await client.SendAsync(loginReq);
                        var loginBody = await loginResp.Content.ReadAsStringAsync();
                        // A non-success status stops the fetch with the status code and the reply
                        // body passed through KisaMetin with 300. The caller turns this into a
                        // warning dialog.
                        if (!loginResp.IsSuccessStatusCode)
                            throw new Exception($"EDM Login HTTP {(int)loginResp.StatusCode}: {KisaMetin(loginBody, 300)}");
                        try
                        {
                            var loginDoc = System.Xml.Linq.XDocument.Parse(loginBody);
                            // Takes the first SESSION_ID element anywhere in the reply, matched by
                            // local name only, so the namespace prefix the server uses does not
                            // matter.
                            var sesEl = loginDoc.Descendants().FirstOrDefault(x => x.Name.LocalName == "SESSION_ID");
                            if (!string.IsNullOrWhiteSpace(sesEl?.Value)) sessionId = sesEl!.Value.Trim();
                        }
                        catch { }
                    }
                }

                string clientTxn = Guid.NewGuid().ToString("N").Substring(0, 16);
                string actionDate = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                // Start and end are sent as dates only in yyyy-MM-dd form, so both whole days are
                // covered.
                string startDateStr = baslangic.ToString("yyyy-MM-dd");
                string endDateStr = bitis.ToString("yyyy-MM-dd");
                string soapXml = $@"<?xml version=""1.0"" encoding=""utf-8""?>
<soapenv:Envelope xmlns:soapenv=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:tns=""http://tempuri.org/"">
   <soapenv:Header/>
   <soapenv:Body>
      <tns:GetInvoiceRequest>
         <REQUEST_HEADER>
            <SESSION_ID>{System.Security.SecurityElement.Escape(sessionId)}</SESSION_ID>
            <CLIENT_TXN_ID>{clientTxn}</CLIENT_TXN_ID>
            <ACTION_DATE>{actionDate}</ACTION_DATE>
            <REASON>Fatura Kalem Cekme</REASON>
            <APPLICATION_NAME>RalroRa</APPLICATION_NAME>
            <HOSTNAME>{hostAdi}</HOSTNAME>
            <CHANNEL_NAME>RalroRa</CHANNEL_NAME>
            <COMPRESSED>N</COMPRESSED>
         </REQUEST_HEADER>
         <INVOICE_SEARCH_KEY>
            <LIMIT>100</LIMIT>
            <START_DATE>{startDateStr}</START_DATE>
            <END_DATE>{endDateStr}</END_DATE>
            <READ_INCLUDED>true</READ_INCLUDED>
         </INVOICE_SEARCH_KEY>
         <HEADER_ONLY>N</HEADER_ONLY>
         <INVOICE_CONTENT_TYPE>XML</INVOICE_CONTENT_TYPE>
      </tns:GetInvoiceRequest>
   </soapenv:Body>
</soapenv:Envelope>";

                using var req = new HttpRequestMessage(HttpMethod.Post, hamUrl);
                req.Headers.Add("SOAPAction", "\"GetInvoiceRequest\"");
                req.Content = new StringContent(soapXml, Encoding.UTF8, "text/xml");
                var resp = await client.SendAsync(req);
                var body = await resp.Content.ReadAsStringAsync();
                if (!resp.IsSuccessStatusCode)
                    throw new Exception($"EDM GetInvoice HTTP {(int)resp.StatusCode}: {KisaMetin(body, 300)}");

                // The SOAP branch never returns an empty list. Zero parsed invoices raise an
                // exception that names the date range, so the caller shows why nothing came back.
                var soapFaturalar = EdmFaturalariCoz(body);
                if (soapFaturalar.Count > 0) return soapFaturalar;
                throw new Exception($"EDM giriş başarılı; ancak {baslangic:dd.MM.yyyy} - {bitis:dd.MM.yyyy} aralığında fatura bulunamadı. Yanıt: {KisaMetin(body, 300)}");
            }

            // The stored secret goes in as a bearer token for the REST path, and a successful JSON
            // login below can replace it.
            if (!string.IsNullOrWhiteSpace(ayar.SifreOrToken))
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", ayar.SifreOrToken.Trim());

            string baseUrl = hamUrl.TrimEnd('/');

            // Pencerenin listesindeki Uyumsoft, Luca gibi JSON girişle jeton alır.
            if ((ayar.Saglayici.Equals("Luca", StringComparison.OrdinalIgnoreCase) || ayar.Saglayici.Equals("Uyumsoft", StringComparison.OrdinalIgnoreCase)) && !string.IsNullOrWhiteSpace(ayar.KullaniciAdi) && !string.IsNullOrWhiteSpace(ayar.SifreOrToken))
            {
                try
                {
                    // An address that already contains "login" is used as the login endpoint
                    // itself; otherwise /login is appended to the trimmed base.
                    string loginUrl = baseUrl.Contains("login", StringComparison.OrdinalIgnoreCase) ? baseUrl : baseUrl + "/login";
                    // The company code is sent under both appKey and firmcode.
                    string jsonPayload = System.Text.Json.JsonSerializer.Serialize(new { username = ayar.KullaniciAdi.Trim(), password = ayar.SifreOrToken, appKey = ayar.FirmaKodu.Trim(), firmcode = ayar.FirmaKodu.Trim() });
                    using var loginContent = new StringContent(jsonPayload, Encoding.UTF8, "application/json");
                    var loginResp = await client.PostAsync(loginUrl, loginContent);
                    if (loginResp.IsSuccessStatusCode)
                    {
                        string respStr = await loginResp.Content.ReadAsStringAsync();
                        // JsonStringDegerAl is given four candidate key names for the token in the
                        // login reply.
                        string token = JsonStringDegerAl(respStr, "token", "accessToken", "access_token", "sessionId");
                        // Only a non-blank token replaces the header set from the secret. A failed
                        // or non-success login leaves the earlier header in place.
                        if (!string.IsNullOrWhiteSpace(token)) client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
                    }
                }
                catch { }
            }

            string probeUrl = baseUrl;
            // Query parameters are added only when a company code or user name is set; otherwise
            // the bare base address is requested.
            if (!string.IsNullOrWhiteSpace(ayar.FirmaKodu) || !string.IsNullOrWhiteSpace(ayar.KullaniciAdi))
            {
                // If the address already has a query string, the parameters are appended with &
                // instead of starting a new one with ?.
                string aract = probeUrl.Contains('?') ? "&" : "?";
                probeUrl = $"{probeUrl}{aract}vkn={Uri.EscapeDataString(ayar.FirmaKodu.Trim())}&kullanici={Uri.EscapeDataString(ayar.KullaniciAdi.Trim())}&saglayici={Uri.EscapeDataString(ayar.Saglayici.Trim())}&baslangic={baslangic:yyyy-MM-dd}&bitis={bitis:yyyy-MM-dd}";
            }

            // GetStringAsync throws on a non-success status, so an HTTP error reaches the caller
            // as an exception rather than an empty list.
            string yanit = await client.GetStringAsync(probeUrl);
            var raporFaturalar = YanitAyristir(yanit);
            if (raporFaturalar.Count > 0)
            {
                // All parsed lines are wrapped in one API-FATURA invoice dated today. The total is
                // the sum of quantity times price; for example, 2 at 10 and 1 at 5 give 25.
                faturalar.Add(new CekilenFaturaDto { FaturaNo = "API-FATURA", Tarih = DateTime.Today.ToString("dd.MM.yyyy"), GonderenUnvan = ayar.Saglayici, GonderenVkn = ayar.FirmaKodu, GenelToplam = raporFaturalar.Sum(x => x.Miktar * x.AlisFiyat), Kalemler = raporFaturalar });
            }
            // Empty when the reply yields no lines. The caller then opens the receipt/product
            // picker without a warning.
            return faturalar;
        }
    }
}
