// YER TUTUCU (stand-in): e-fatura sağlayıcısının yerine 127.0.0.1 üzerinde çalışan küçük HTTP sunucusu.
// E-fatura penceresinin (Form1.EFaturaCekme.cs SaglayicidanFaturalariCekAsync) kullandığı üç biçimi konuşur:
//  1) SOAP (Izibiz/EDM; adres ".svc" ya da ".../SOAP" ile biter): SOAPAction "LoginRequest" -> SESSION_ID,
//     "GetInvoiceRequest" (SESSION_ID, START_DATE, END_DATE) -> INVOICE düğümleri; kalemler CONTENT içinde
//     Base64 UBL-TR olarak gelir.
//  2) JSON giriş (Luca/Uyumsoft): POST .../login {username,password,...} -> {"token": ...}; ardından GET.
//  3) Düz GET: Authorization: Bearer <jeton> ile GET ...?baslangic=yyyy-MM-dd&bitis=yyyy-MM-dd ->
//     {"kalemler":[{barkod, urunAdi, miktar, birimFiyat}]} (aralıktaki faturaların kalemleri).
// Faturalar veri olarak tutulur (Faturalar listesi); elle çalıştırmada çalışma klasöründe efatura_faturalar.json
// varsa ondan okunur, yoksa iki örnek fatura ile başlar. Giriş bilgileri: Kullanici / Parola; düz GET jetonu: Parola.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;

namespace Sunucular
{
    public sealed class EFaturaSunucusu : IDisposable
    {
        public sealed class Kalem { public string Barkod { get; set; } = ""; public string UrunAdi { get; set; } = ""; public decimal Miktar { get; set; } public decimal BirimFiyat { get; set; } }
        public sealed class Fatura { public string FaturaNo { get; set; } = ""; public string Tarih { get; set; } = ""; public string GonderenUnvan { get; set; } = ""; public string GonderenVkn { get; set; } = ""; public List<Kalem> Kalemler { get; set; } = new List<Kalem>(); }

        public string Kullanici = "demo";
        public string Parola = "demo123";
        public readonly List<Fatura> Faturalar = new List<Fatura>();
        public readonly List<string> Istekler = new List<string>();

        private readonly HashSet<string> _oturumlar = new HashSet<string>();
        private readonly KucukHttpSunucusu _dinleyici;
        private readonly object _kilit = new object();

        public static IDisposable Baslat(int port) => new EFaturaSunucusu(port);

        public EFaturaSunucusu(int port)
        {
            if (File.Exists("efatura_faturalar.json"))
                Faturalar.AddRange(JsonSerializer.Deserialize<List<Fatura>>(File.ReadAllText("efatura_faturalar.json")) ?? new List<Fatura>());
            else
            {
                string bugun = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                Faturalar.Add(new Fatura { FaturaNo = "ABC2026000000101", Tarih = bugun, GonderenUnvan = "Anadolu Gıda Toptan A.Ş.", GonderenVkn = "1234567890",
                    Kalemler = { new Kalem { Barkod = "8690000000010", UrunAdi = "Ayran 290 ml", Miktar = 24, BirimFiyat = 7.75m },
                                 new Kalem { Barkod = "8691234500017", UrunAdi = "Beyaz Peynir 500 g", Miktar = 6, BirimFiyat = 92.40m },
                                 new Kalem { Barkod = "", UrunAdi = "Nakliye Bedeli", Miktar = 1, BirimFiyat = 50m } } });
                Faturalar.Add(new Fatura { FaturaNo = "TMZ2026000000044", Tarih = bugun, GonderenUnvan = "Marmara Temizlik Ltd.", GonderenVkn = "9876543210",
                    Kalemler = { new Kalem { Barkod = "8690000000041", UrunAdi = "Deterjan 3 kg", Miktar = 10, BirimFiyat = 138.50m } } });
            }
            // Ortak küçük HTTP çekirdeği (KucukHttpSunucusu.cs): HttpListener Mono'da istek almaz.
            _dinleyici = new KucukHttpSunucusu(port, "EFaturaSunucusu", Isle, (ctx, ex) => Yaz(ctx, 500, "text/plain", ex.Message));
        }

        public void Dispose() => _dinleyici.Dispose();

        private static void Yaz(KucukHttpIstegi ctx, int kod, string tur, string govde) => ctx.Yanitla(kod, tur, govde);

        private static string Zarf(string icerik) =>
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" + icerik + "</s:Body></s:Envelope>";

        private static string Hata(string mesaj) =>
            Zarf("<s:Fault><faultcode>s:Client</faultcode><faultstring>" + SecurityElement.Escape(mesaj) + "</faultstring></s:Fault>");

        private IEnumerable<Fatura> Aralikta(string bas, string bit)
        {
            DateTime b = DateTime.TryParseExact(bas ?? "", "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var x) ? x : DateTime.MinValue;
            DateTime e = DateTime.TryParseExact(bit ?? "", "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var y) ? y : DateTime.MaxValue;
            return Faturalar.Where(f => DateTime.TryParseExact(f.Tarih, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var t) && t >= b && t <= e);
        }

        /// <summary>
        /// Ubl builds only ID, IssueDate, the supplier name and the invoice lines. It leaves out
        /// AccountingCustomerParty and LegalMonetaryTotal, which the UBL 2.1 Invoice schema
        /// requires, so this CONTENT is thinner than a real UBL-TR invoice.
        /// </summary>
        private static string Ubl(Fatura f)
        {
            XNamespace cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2";
            XNamespace cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";
            XNamespace inv = "urn:oasis:names:specification:ubl:schema:xsd:Invoice-2";
            var kok = new XElement(inv + "Invoice",
                new XAttribute(XNamespace.Xmlns + "cac", cac), new XAttribute(XNamespace.Xmlns + "cbc", cbc),
                new XElement(cbc + "ID", f.FaturaNo),
                new XElement(cbc + "IssueDate", f.Tarih),
                new XElement(cac + "AccountingSupplierParty", new XElement(cac + "Party", new XElement(cac + "PartyName", new XElement(cbc + "Name", f.GonderenUnvan)))),
                f.Kalemler.Select((k, i) => new XElement(cac + "InvoiceLine",
                    new XElement(cbc + "ID", i + 1),
                    new XElement(cbc + "InvoicedQuantity", new XAttribute("unitCode", "C62"), k.Miktar.ToString(CultureInfo.InvariantCulture)),
                    new XElement(cbc + "LineExtensionAmount", new XAttribute("currencyID", "TRY"), (k.Miktar * k.BirimFiyat).ToString("0.00", CultureInfo.InvariantCulture)),
                    new XElement(cac + "Item", new XElement(cbc + "Name", k.UrunAdi),
                        new XElement(cac + "SellersItemIdentification", new XElement(cbc + "ID", k.Barkod))),
                    new XElement(cac + "Price", new XElement(cbc + "PriceAmount", new XAttribute("currencyID", "TRY"), k.BirimFiyat.ToString("0.00", CultureInfo.InvariantCulture))))));
            return new XDocument(kok).ToString();
        }

        private void Isle(KucukHttpIstegi ctx)
        {
            string govde = ctx.Govde;
            string yol = ctx.Yol;
            string eylem = (ctx.Basliklar["SOAPAction"] ?? "").Trim('"');

            lock (_kilit)
            {
                Istekler.Add(ctx.Yontem + " " + yol + (eylem.Length > 0 ? " " + eylem : ""));

                if (ctx.Yontem == "POST" && eylem.Length > 0)
                {
                    var doc = XDocument.Parse(govde);
                    string Deger(string ad) => doc.Descendants().FirstOrDefault(x => x.Name.LocalName == ad)?.Value ?? "";
                    if (eylem == "LoginRequest")
                    {
                        if (Deger("USER_NAME") != Kullanici || Deger("PASSWORD") != Parola) { Yaz(ctx, 500, "text/xml", Hata("Kullanıcı adı veya şifre hatalı.")); return; }
                        string oturum = Guid.NewGuid().ToString("N");
                        _oturumlar.Add(oturum);
                        Yaz(ctx, 200, "text/xml", Zarf("<LoginResponse><SESSION_ID>" + oturum + "</SESSION_ID></LoginResponse>"));
                        return;
                    }
                    if (eylem == "GetInvoiceRequest")
                    {
                        if (!_oturumlar.Contains(Deger("SESSION_ID"))) { Yaz(ctx, 500, "text/xml", Hata("Oturum geçersiz.")); return; }
                        var sb = new StringBuilder("<GetInvoiceResponse><REQUEST_RETURN><RETURN_CODE>0</RETURN_CODE></REQUEST_RETURN>");
                        foreach (var f in Aralikta(Deger("START_DATE"), Deger("END_DATE")))
                        {
                            decimal toplam = f.Kalemler.Sum(k => k.Miktar * k.BirimFiyat);
                            sb.Append("<INVOICE ID=\"" + SecurityElement.Escape(f.FaturaNo) + "\"><HEADER>")
                              .Append("<SENDER>" + SecurityElement.Escape(f.GonderenVkn) + "</SENDER>")
                              .Append("<SUPPLIER>" + SecurityElement.Escape(f.GonderenUnvan) + "</SUPPLIER>")
                              .Append("<ISSUE_DATE>" + f.Tarih + "</ISSUE_DATE>")
                              .Append("<PAYABLE_AMOUNT>" + toplam.ToString("0.00", CultureInfo.InvariantCulture) + "</PAYABLE_AMOUNT>")
                              .Append("</HEADER><CONTENT>" + Convert.ToBase64String(Encoding.UTF8.GetBytes(Ubl(f))) + "</CONTENT></INVOICE>");
                        }
                        sb.Append("</GetInvoiceResponse>");
                        Yaz(ctx, 200, "text/xml", Zarf(sb.ToString()));
                        return;
                    }
                    Yaz(ctx, 500, "text/xml", Hata("Bilinmeyen işlem: " + eylem));
                    return;
                }

                if (ctx.Yontem == "POST" && yol.TrimEnd('/').EndsWith("/login", StringComparison.OrdinalIgnoreCase))
                {
                    using var doc = JsonDocument.Parse(string.IsNullOrWhiteSpace(govde) ? "{}" : govde);
                    string Alan(string ad) => doc.RootElement.TryGetProperty(ad, out var d) ? d.GetString() ?? "" : "";
                    if (Alan("username") != Kullanici || Alan("password") != Parola) { Yaz(ctx, 401, "application/json", "{\"hata\":\"Kullanıcı adı veya şifre hatalı.\"}"); return; }
                    string jeton = Guid.NewGuid().ToString("N");
                    _oturumlar.Add(jeton);
                    Yaz(ctx, 200, "application/json", JsonSerializer.Serialize(new { token = jeton }));
                    return;
                }

                if (ctx.Yontem == "GET")
                {
                    string yetki = ctx.Basliklar["Authorization"] ?? "";
                    string jeton = yetki.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? yetki.Substring(7).Trim() : "";
                    if (jeton != Parola && !_oturumlar.Contains(jeton)) { Yaz(ctx, 401, "application/json", "{\"hata\":\"Yetkisiz.\"}"); return; }
                    var kalemler = Aralikta(ctx.Sorgu["baslangic"], ctx.Sorgu["bitis"])
                        .SelectMany(f => f.Kalemler)
                        .Select(k => new { barkod = k.Barkod, urunAdi = k.UrunAdi, miktar = k.Miktar, birimFiyat = k.BirimFiyat });
                    Yaz(ctx, 200, "application/json", JsonSerializer.Serialize(new { kalemler }));
                    return;
                }

                Yaz(ctx, 404, "text/plain", "Bulunamadı");
            }
        }
    }
}
