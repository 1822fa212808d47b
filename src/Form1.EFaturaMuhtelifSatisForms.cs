/*
 * Fetches supplier invoices for a date range over HTTP, and defines a small dialog that captures a
 * one-off sale. The fetch method first normalises the endpoint and the dates, then takes one of
 * two paths. The first path is for one provider whose endpoint contains a marker: it may post a
 * login body to read a title, then posts a query body and parses the reply with EdmFaturalariCoz.
 * The second path sets an Authorization header, may swap in a token from a token endpoint, appends
 * query parameters and parses a GET reply with YanitAyristir into at most one invoice.
 * KalemDizileriniBul walks JSON to yield item elements, and the dialog stores its values only when
 * OK passes its checks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        public partial class EFaturaEntegrasyonForm : MarketDialogBase
        {
            /// <summary>
            /// Returns an empty list when ServisUrl is blank. The provider-specific path either
            /// returns a non-empty list or throws, while the generic path returns zero or one
            /// invoice.
            /// </summary>
            private async Task<List<CekilenFaturaDto>> EFaturaFaturalariniCekAsync(EFaturaApiAyarlari ayar, DateTime? baslangicTarihi, DateTime? bitisTarihi)
            {
                List<CekilenFaturaDto> sonuc = new List<CekilenFaturaDto>();
                if (string.IsNullOrWhiteSpace(ayar.ServisUrl)) return sonuc;

                string endpoint = ayar.ServisUrl.Trim();
                // The prefix check ignores case. If the URL starts with neither the va.aff.ip()
                // value nor the va.aff.IM() value, the va.aff.IM() value is prepended.
                if (!endpoint.StartsWith(va.aff.ip(), StringComparison.OrdinalIgnoreCase)
                    && !endpoint.StartsWith(va.aff.IM(), StringComparison.OrdinalIgnoreCase))
                    endpoint = va.aff.IM() + endpoint;

                // One cookie container serves every request sent through this client, so cookies
                // set by the login response go out again with the later query request.
                CookieContainer cookieContainer = new CookieContainer();
                using var handler = new HttpClientHandler
                {
                    CookieContainer = cookieContainer,
                    UseCookies = true,
                    AllowAutoRedirect = true
                };
                // The 30-second timeout applies to every send on this client, including the login
                // and token calls. The client and the handler are both disposed when the method
                // returns.
                using var http = new HttpClient(handler);
                http.Timeout = TimeSpan.FromSeconds(30);
                http.DefaultRequestHeaders.Add(va.aff.RF(), va.aff.Td());
                http.DefaultRequestHeaders.Add(va.aff.TE(), va.aff.Te());

                // Missing dates default to the last 30 days, and both dates are cut to midnight. A
                // reversed range is swapped, so a start of the 10th and an end of the 3rd becomes
                // the 3rd to the 10th.
                DateTime fromDate = (baslangicTarihi ?? DateTime.Today.AddDays(-30)).Date;
                DateTime toDate = (bitisTarihi ?? DateTime.Today).Date;
                if (toDate < fromDate)
                {
                    DateTime tmp = toDate;
                    toDate = fromDate;
                    fromDate = tmp;
                }

                // This branch needs both the provider match and the endpoint marker. It never
                // falls through to the generic path below, because it always returns or throws.
                if (ayar.Saglayici.Equals(va.aff.JB(), StringComparison.OrdinalIgnoreCase)
                    && endpoint.Contains(va.aff.TF(), StringComparison.OrdinalIgnoreCase))
                {
                    // Each value is XML-escaped before it goes into a request body. The machine
                    // name is used for the code unless it is blank, in which case the va.aff.Tf()
                    // value is used.
                    string anaHesap = SecurityElement.Escape(ayar.KullaniciAdi.Trim()) ?? va.aff.h();
                    string anaSifre = SecurityElement.Escape(ayar.SifreOrToken) ?? va.aff.h();
                    string kullaniciSifreKod = SecurityElement.Escape(string.IsNullOrWhiteSpace(Environment.MachineName) ? va.aff.Tf() : Environment.MachineName) ?? va.aff.Tf();
                    // The default title from va.aff.bm() is replaced only by a non-blank value
                    // read from the login response.
                    string userUnvan = va.aff.bm();

                    if (!string.IsNullOrWhiteSpace(anaHesap))
                    {
                        // The nonce is the first 16 characters of a new GUID formatted with
                        // va.aff.RP(), and the timestamp uses local time.
                        string nonceLogin = Guid.NewGuid().ToString(va.aff.RP()).Substring(0, 16);
                        string timestampLogin = DateTime.Now.ToString(va.aff.TG());
                        string loginPasswordDigest = $"{va.aff.Tg()}{nonceLogin}{va.aff.TH()}{timestampLogin}{va.aff.Th()}{kullaniciSifreKod}{va.aff.TI()}{anaHesap}{va.aff.Ti()}{anaSifre}{va.aff.TJ()}";

                        using var loginRequest = new HttpRequestMessage(HttpMethod.Post, endpoint);
                        loginRequest.Headers.Add(va.aff.Tj(), va.aff.TK());
                        loginRequest.Content = new StringContent(loginPasswordDigest, Encoding.UTF8, va.aff.Tk());
                        HttpResponseMessage loginResponse = await http.SendAsync(loginRequest);
                        string loginResponseText = await loginResponse.Content.ReadAsStringAsync();
                        // A non-success login status aborts the whole fetch. The message carries
                        // the status code and the response text shortened by KisaMetin with a
                        // limit of 300.
                        if (!loginResponse.IsSuccessStatusCode)
                            throw new Exception($"{va.aff.TL()}{(int)loginResponse.StatusCode}{va.aff.aB()}{KisaMetin(loginResponseText, 300)}");

                        // The response is searched for the first element, in any namespace, whose
                        // local name matches va.aff.Sz(). If parsing fails, the default title is
                        // kept.
                        try
                        {
                            string extractedUnvan = XDocument.Parse(loginResponseText)
                                .Descendants()
                                .FirstOrDefault(x => x.Name.LocalName == va.aff.Sz())
                                ?.Value?.Trim();
                            if (!string.IsNullOrWhiteSpace(extractedUnvan))
                                userUnvan = extractedUnvan;
                        }
                        catch { }
                    }

                    // A new nonce and timestamp are generated for the query rather than reusing
                    // the login ones. Both dates are formatted with va.aff.rr().
                    string nonce = Guid.NewGuid().ToString(va.aff.RP()).Substring(0, 16);
                    string timestamp = DateTime.Now.ToString(va.aff.TG());
                    string startDate = fromDate.ToString(va.aff.rr());
                    string endDate = toDate.ToString(va.aff.rr());
                    // The title is escaped here because it may come from the login response rather
                    // than the default.
                    string soapBody = $"{va.aff.Tl()}{SecurityElement.Escape(userUnvan)}{va.aff.TM()}{nonce}{va.aff.TH()}{timestamp}{va.aff.Tm()}{kullaniciSifreKod}{va.aff.TN()}{startDate}{va.aff.Tn()}{endDate}{va.aff.TO()}";

                    using var edmRequest = new HttpRequestMessage(HttpMethod.Post, endpoint);
                    edmRequest.Headers.Add(va.aff.Tj(), va.aff.To());
                    edmRequest.Content = new StringContent(soapBody, Encoding.UTF8, va.aff.Tk());
                    HttpResponseMessage edmResponse = await http.SendAsync(edmRequest);
                    string edmText = await edmResponse.Content.ReadAsStringAsync();
                    if (!edmResponse.IsSuccessStatusCode)
                        throw new Exception($"{va.aff.TP()}{(int)edmResponse.StatusCode}{va.aff.aB()}{KisaMetin(edmText, 300)}");

                    // An empty parse result counts as failure, and the exception reports the date
                    // range and the shortened reply.
                    List<CekilenFaturaDto> edmSonuc = EdmFaturalariCoz(edmText);
                    if (edmSonuc.Count > 0)
                        return edmSonuc;

                    throw new Exception($"{va.aff.Tp()}{fromDate.ToString(va.aff.eG())}{va.aff.aE()}{toDate.ToString(va.aff.eG())}{va.aff.TQ()}{KisaMetin(edmText, 300)}");
                }

                // The stored secret becomes the initial Authorization value, with scheme
                // va.aff.Tq(). A successful token call below replaces it.
                if (!string.IsNullOrWhiteSpace(ayar.SifreOrToken))
                    http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(va.aff.Tq(), ayar.SifreOrToken.Trim());

                string tokenUrl = endpoint.TrimEnd('/');
                // A token is requested only for this provider and only when both the user name and
                // the secret are set. Errors or non-success statuses leave the earlier header in
                // place.
                if (ayar.Saglayici.Equals(va.aff.iz(), StringComparison.OrdinalIgnoreCase)
                    && !string.IsNullOrWhiteSpace(ayar.KullaniciAdi)
                    && !string.IsNullOrWhiteSpace(ayar.SifreOrToken))
                {
                    try
                    {
                        // If the URL already contains the va.aff.TR() marker it is used as it is.
                        // Otherwise the va.aff.Tr() value is appended to the URL with its trailing
                        // slash removed.
                        string tokenEndpoint = tokenUrl.Contains(va.aff.TR(), StringComparison.OrdinalIgnoreCase) ? tokenUrl : tokenUrl + va.aff.Tr();
                        string tokenBody = JsonSerializer.Serialize(new
                        {
                            username = ayar.KullaniciAdi.Trim(),
                            password = ayar.SifreOrToken,
                            companyCode = ayar.FirmaKodu.Trim(),
                            tenant = ayar.FirmaKodu.Trim()
                        });
                        using var tokenContent = new StringContent(tokenBody, Encoding.UTF8, va.aff.z());
                        HttpResponseMessage tokenResponse = await http.PostAsync(tokenEndpoint, tokenContent);
                        if (tokenResponse.IsSuccessStatusCode)
                        {
                            string tokenText = await tokenResponse.Content.ReadAsStringAsync();
                            // Four candidate key names are passed to JsonStringDegerAl, and only a
                            // non-blank result becomes the bearer value.
                            string bearerToken = JsonStringDegerAl(tokenText, new[] { va.aff.TS(), va.aff.Ts(), va.aff.TT(), va.aff.Tt() });
                            if (!string.IsNullOrWhiteSpace(bearerToken))
                                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(va.aff.Tq(), bearerToken);
                        }
                    }
                    catch { }
                }

                string endpointWeb = tokenUrl;
                // Query parameters are added when either the firm code or the user name is set.
                // The separator depends on whether the URL already holds a question mark, and each
                // value is URL-escaped.
                if (!string.IsNullOrWhiteSpace(ayar.FirmaKodu) || !string.IsNullOrWhiteSpace(ayar.KullaniciAdi))
                {
                    string q = endpointWeb.Contains('?') ? va.aff.SE() : va.aff.Sd();
                    endpointWeb += $"{q}{va.aff.TU()}{Uri.EscapeDataString(ayar.FirmaKodu.Trim())}{va.aff.Tu()}{Uri.EscapeDataString(ayar.KullaniciAdi.Trim())}{va.aff.TV()}{Uri.EscapeDataString(ayar.Saglayici.Trim())}{va.aff.Tv()}{fromDate.ToString(va.aff.rr())}{va.aff.TW()}{toDate.ToString(va.aff.rr())}";
                }

                // GetStringAsync throws on a non-success status, so an HTTP error surfaces to the
                // caller here instead of producing an empty list.
                string yanit = await http.GetStringAsync(endpointWeb);
                List<FaturaSatirDto> kalemler = YanitAyristir(yanit);
                if (kalemler.Count > 0)
                {
                    sonuc.Add(new CekilenFaturaDto
                    {
                        FaturaNo = va.aff.Tw(),
                        Tarih = DateTime.Today.ToString(va.aff.eG()),
                        GonderenUnvan = ayar.Saglayici,
                        GonderenVkn = ayar.FirmaKodu,
                        GenelToplam = kalemler.Sum(x => x.Miktar * x.AlisFiyat),
                        Kalemler = kalemler
                    });
                }
                return sonuc;
            }

            /// <summary>
            /// An array yields its elements directly, while an object is searched only under
            /// properties whose names match one of seven candidates, ignoring case. The search
            /// recurses into each match, and any other value kind yields nothing. For example, an
            /// object x holding an object y that holds an array [a, b] yields a and b only if both
            /// x and y are candidate names.
            /// </summary>
            private static IEnumerable<JsonElement> KalemDizileriniBul(JsonElement kok)
            {
                if (kok.ValueKind == JsonValueKind.Array)
                {
                    foreach (JsonElement eleman in kok.EnumerateArray())
                        yield return eleman;
                    yield break;
                }

                if (kok.ValueKind == JsonValueKind.Object)
                {
                    string[] anahtarAdayi = new[] { va.aff.Ta(), va.aff.TB(), va.aff.Tb(), va.aff.TC(), va.aff.Tc(), va.aff.fz(), va.aff.TD() };
                    foreach (JsonProperty p in kok.EnumerateObject())
                    {
                        if (!anahtarAdayi.Contains(p.Name, StringComparer.OrdinalIgnoreCase)) continue;
                        foreach (JsonElement alt in KalemDizileriniBul(p.Value))
                            yield return alt;
                    }
                }
            }
        }


        /// <summary>
        /// The properties keep their constructor defaults unless OK succeeds: the va.aff.js() name,
        /// a quantity of one, and zero prices.
        /// </summary>
        public class MuhtelifSatisForm : MarketDialogBase
        {
            public string UrunAdi { get; private set; }
            public decimal AlisFiyati { get; private set; }
            public decimal SatisFiyati { get; private set; }
            public decimal Miktar { get; private set; }

            public MuhtelifSatisForm()
            {
                UrunAdi = va.aff.js(); Miktar = decimal.One;
                Kur(va.aff.jT(), va.aff.jt(), 460, 390, RenkTuruncu);
                TextBox tAd = Alan(va.aff.jU(), 12, va.aff.js()), tAlis = Alan(va.aff.ju(), 76, va.aff.bm()), tSatis = Alan(va.aff.jV(), 140, va.aff.jv()), tMiktar = Alan(va.aff.jW(), 204, va.aff.Cj());
                // The sale price box gets a distinct background, colour and bold font.
                tSatis.BackColor = Color.FromArgb(220, 252, 231); tSatis.ForeColor = RenkYesil; tSatis.Font = new Font(va.aff.ah(), 11.5F, FontStyle.Bold);
                Button tamam = AltButonlar(va.aff.jw(), 0, RenkYesil); this.AcceptButton = tamam;
                // A blank name falls back to the default, and amounts are read through
                // MarketVeritabani.GuvenliTutarOku. A sale price of zero or less shows a warning
                // and keeps the dialog open. Otherwise a quantity of zero or less becomes one, and
                // a negative purchase price becomes zero. So a sale price of 12, quantity of 0 and
                // purchase price of -3 are saved as 12, 1 and 0.
                tamam.Click += (s, e) => { string ad = string.IsNullOrWhiteSpace(tAd.Text) ? va.aff.js() : tAd.Text.Trim(); decimal al = MarketVeritabani.GuvenliTutarOku(tAlis.Text), sat = MarketVeritabani.GuvenliTutarOku(tSatis.Text), miktar = MarketVeritabani.GuvenliTutarOku(tMiktar.Text); if (sat <= 0) { MessageBox.Show(va.aff.TX(), va.aff.Lp(), MessageBoxButtons.OK, MessageBoxIcon.Warning); tSatis.Focus(); return; } if (miktar <= 0) miktar = decimal.One; if (al < 0) al = 0; UrunAdi = ad; AlisFiyati = al; SatisFiyati = sat; Miktar = miktar; DialogResult = DialogResult.OK; Close(); };
                // On show, the sale price text is focused and selected, so that typing replaces
                // it.
                this.Shown += (s, e) => { tSatis.Focus(); tSatis.SelectAll(); };
            }
        }
    }
}
