/*
 * Turns invoice data into line items and backs the invoice-integration dialog with small helpers.
 * EdmFaturalariCoz walks a SOAP XML reply for INVOICE elements, and for any embedded Base64
 * CONTENT it hands the decoded text to YanitAyristir. YanitAyristir reads JSON or UBL XML bodies
 * into FaturaSatirDto lines, using KalemDizileriniBul, JsonAlanOku and JsonSayiOku for the JSON
 * side. Two modal dialogs handle the UI: one copies chosen rows into a caller's grid, the other
 * checks a password and reports the access level. AyarYukle and AyarKaydet round-trip the API
 * settings as JSON in a file beside the executable.
 */
using System.Data;
using System.Drawing.Printing;
using System.Linq;
using System.Net.Http;
using System.Text.Json;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        public partial class EFaturaEntegrasyonForm : MarketDialogBase
        {
            /// <summary>
            /// Settings file in the application base directory; AyarYukle and AyarKaydet both read
            /// and write this one path.
            /// </summary>
            private static readonly string AyarDosyaYolu = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "efatura_api_ayarlari.json");
            /// <summary>
            /// One invoice line. Every parser here replaces a missing or non-positive quantity with
            /// 1 before building it.
            /// </summary>
            private sealed record FaturaSatirDto(string Barkod, string UrunAdi, decimal Miktar, decimal AlisFiyat);
            /// <summary>
            /// One invoice taken from a SOAP reply. String properties start as "" and Kalemler
            /// starts as an empty list.
            /// </summary>
            private sealed class CekilenFaturaDto { public string FaturaNo { get; set; } = ""; public string Tarih { get; set; } = ""; public string GonderenUnvan { get; set; } = ""; public string GonderenVkn { get; set; } = ""; public decimal GenelToplam { get; set; } public List<FaturaSatirDto> Kalemler { get; set; } = new(); }

            /// <summary>
            /// Elements are matched by LocalName, so namespace prefixes do not matter. The outer
            /// catch swallows any parse error and returns the invoices added before the failure;
            /// empty or whitespace input returns an empty list.
            /// </summary>
            private static List<CekilenFaturaDto> EdmFaturalariCoz(string soapXml)
            {
                var liste = new List<CekilenFaturaDto>();
                if (string.IsNullOrWhiteSpace(soapXml)) return liste;

                try
                {
                    var doc = System.Xml.Linq.XDocument.Parse(soapXml);
                    var invoices = doc.Descendants().Where(x => x.Name.LocalName == "INVOICE").ToList();

                    foreach (var inv in invoices)
                    {
                        var header = inv.Elements().FirstOrDefault(x => x.Name.LocalName == "HEADER");
                        // The ID attribute on INVOICE wins over a HEADER/ID child; with neither,
                        // the number is "".
                        string faturaNo = inv.Attribute("ID")?.Value?.Trim() ?? header?.Elements().FirstOrDefault(x => x.Name.LocalName == "ID")?.Value?.Trim() ?? "";
                        string tarih = header?.Elements().FirstOrDefault(x => x.Name.LocalName == "ISSUE_DATE")?.Value?.Trim() ?? "";
                        // SUPPLIER is tried first, then FROM; this may be filled later from the
                        // embedded UBL content.
                        string unvan = header?.Elements().FirstOrDefault(x => x.Name.LocalName == "SUPPLIER")?.Value?.Trim() ?? header?.Elements().FirstOrDefault(x => x.Name.LocalName == "FROM")?.Value?.Trim() ?? "";
                        string vkn = header?.Elements().FirstOrDefault(x => x.Name.LocalName == "SENDER")?.Value?.Trim() ?? "";

                        // Dots become commas before decimal.TryParse, which uses the current
                        // culture; "1250.75" is parsed as "1250,75". On failure, toplam stays 0.
                        decimal.TryParse(header?.Elements().FirstOrDefault(x => x.Name.LocalName == "PAYABLE_AMOUNT")?.Value?.Replace(".", ","), out decimal toplam);

                        var kalemler = new List<FaturaSatirDto>();

                        // Kalemleri INVOICE elementi altındaki INVOICELINE düğümlerinden oku
                        var invoiceLines = inv.Descendants().Where(x => x.Name.LocalName == "INVOICELINE");
                        // Descendants, not Elements, so INVOICELINE nodes nested at any depth
                        // under this INVOICE are read.
                        foreach (var line in invoiceLines)
                        {
                            string urunAdi = line.Elements().FirstOrDefault(x => x.Name.LocalName == "NAME")?.Value?.Trim() ?? "";
                            // Takes whichever of CODE or ID comes first in document order as the
                            // barcode.
                            string barkod = line.Elements().FirstOrDefault(x => x.Name.LocalName == "CODE" || x.Name.LocalName == "ID")?.Value?.Trim() ?? "";
                            decimal.TryParse(line.Elements().FirstOrDefault(x => x.Name.LocalName == "QUANTITY")?.Value?.Replace(".", ","), out decimal miktar);
                            decimal.TryParse(line.Elements().FirstOrDefault(x => x.Name.LocalName == "PRICE")?.Value?.Replace(".", ","), out decimal fiyat);
                            // A missing, unparsable, zero or negative quantity becomes 1, e.g. an
                            // empty QUANTITY gives 1.
                            if (miktar <= 0) miktar = 1;

                            // A line with neither barcode nor name is dropped; one of them is
                            // enough to keep it.
                            if (!string.IsNullOrWhiteSpace(barkod) || !string.IsNullOrWhiteSpace(urunAdi))
                                kalemler.Add(new FaturaSatirDto(barkod, urunAdi, miktar, fiyat));
                        }

                        // Zengin UBL-TR yapısı XML içinden BASE64 olarak da geliyorsa onu da ayrıştırıp kalemlere ekle
                        var contentNode = inv.Elements().FirstOrDefault(x => x.Name.LocalName == "CONTENT")?.Value?.Trim() ?? "";
                        // The decoded CONTENT lines are appended after the INVOICELINE lines. Bad
                        // Base64 or bad XML is swallowed by the inner catch, so the invoice is
                        // still kept with what was already read.
                        if (!string.IsNullOrWhiteSpace(contentNode))
                        {
                            try
                            {
                                byte[] htmlVeyaXml = Convert.FromBase64String(contentNode);
                                string faturaIcerigi = System.Text.Encoding.UTF8.GetString(htmlVeyaXml);

                                kalemler.AddRange(YanitAyristir(faturaIcerigi));

                                // Only when the header gave no supplier name is it taken from the
                                // first Name under AccountingSupplierParty in the embedded
                                // document.
                                if (string.IsNullOrWhiteSpace(unvan))
                                {
                                    var supplierNode = System.Xml.Linq.XDocument.Parse(faturaIcerigi).Descendants().FirstOrDefault(x => x.Name.LocalName == "AccountingSupplierParty");
                                    unvan = supplierNode?.Descendants().FirstOrDefault(x => x.Name.LocalName == "Name")?.Value?.Trim() ?? "";
                                }
                            }
                            catch { }
                        }

                        // An invoice is kept if it has lines, a number or a supplier name;
                        // otherwise it is skipped silently.
                        if (kalemler.Count > 0 || !string.IsNullOrWhiteSpace(faturaNo) || !string.IsNullOrWhiteSpace(unvan))
                        {
                            liste.Add(new CekilenFaturaDto
                            {
                                FaturaNo = faturaNo,
                                Tarih = tarih,
                                GonderenUnvan = unvan,
                                GonderenVkn = vkn,
                                GenelToplam = toplam,
                                Kalemler = kalemler
                            });
                        }
                    }
                }
                catch {}

                return liste;
            }

            /// <summary>
            /// Collapses every whitespace run to one space and then cuts to maxUzunluk characters
            /// plus "...". A 350-character reply gives 303 characters; a blank one gives the fixed
            /// "(boş yanıt)" text.
            /// </summary>
            private static string KisaMetin(string metin, int maxUzunluk = 300)
            {
                if (string.IsNullOrWhiteSpace(metin)) return "(boş yanıt)";
                var temiz = System.Text.RegularExpressions.Regex.Replace(metin.Trim(), "\\s+", " ");
                return temiz.Length <= maxUzunluk ? temiz : temiz. Substring(0, maxUzunluk) + "...";
            }

            /// <summary>
            /// The format is chosen from the first non-whitespace character: '{' or '[' means JSON,
            /// '&lt;' means XML, and anything else gives an empty list. Parse errors are swallowed
            /// and the lines collected so far are returned.
            /// </summary>
            private static List<FaturaSatirDto> YanitAyristir(string icerik)
            {
                var liste = new List<FaturaSatirDto>();
                if (string.IsNullOrWhiteSpace(icerik)) return liste;

                string govde = icerik.TrimStart();

                // 1. ADIM: JSON FORMATI AYRIŞTIRMA
                if (govde.StartsWith("{") || govde.StartsWith("["))
                {
                    try
                    {
                        // KalemDizileriniBul yields lazily, so its results must be enumerated
                        // inside this using scope while the JsonDocument is still alive.
                        using var doc = JsonDocument.Parse(icerik);
                        var kalemDizileri = KalemDizileriniBul(doc.RootElement);
                        
                        foreach (var kalem in kalemDizileri)
                        {
                            // JsonAlanOku returns the first property, in the object's own order,
                            // whose name matches any candidate, ignoring case; candidate order
                            // does not set priority.
                            string barkod = JsonAlanOku(kalem, "barkod", "barcode", "stokKodu", "itemCode", "id");
                            string urunAdi = JsonAlanOku(kalem, "urunAdi", "ad", "name", "description", "malHizmet");
                            decimal miktar = JsonSayiOku(kalem, "miktar", "quantity", "adet");
                            decimal fiyat = JsonSayiOku(kalem, "birimFiyat", "alisFiyati", "price", "unitPrice");

                            if (miktar <= 0) miktar = 1;
                            if (!string.IsNullOrWhiteSpace(barkod) || !string.IsNullOrWhiteSpace(urunAdi))
                                liste.Add(new FaturaSatirDto(barkod, urunAdi, miktar, fiyat));
                        }
                    }
                    catch { }
                    // The JSON branch returns here, so a JSON-looking body is never tried as XML.
                    return liste;
                }

                // 2. ADIM: UBL XML FORMATI AYRIŞTIRMA (Tr-UBL Namespace Prefixlerinden Bağımsız!)
                if (govde.StartsWith("<"))
                {
                    try
                    {
                        var doc = System.Xml.Linq.XDocument.Parse(icerik);
                        // UBL lines are found by LocalName, whatever prefix the namespace uses.
                        var invoiceLines = doc.Descendants().Where(x => x.Name.LocalName == "InvoiceLine");
                        
                        foreach (var line in invoiceLines)
                        {
                            // Takes the first Name anywhere inside the line, in document order.
                            string urunAdi = line.Descendants().FirstOrDefault(x => x.Name.LocalName == "Name")?.Value?.Trim() ?? "";
                            // Whichever of SellersItemIdentification or StandardItemIdentification
                            // appears first supplies the barcode ID.
                            var itemIdNode = line.Descendants().FirstOrDefault(x => x.Name.LocalName == "SellersItemIdentification" || x.Name.LocalName == "StandardItemIdentification");
                            string barkod = itemIdNode?.Descendants().FirstOrDefault(x => x.Name.LocalName == "ID")?.Value?.Trim() ?? "";

                            decimal.TryParse(line.Descendants().FirstOrDefault(x => x.Name.LocalName == "InvoicedQuantity")?.Value?.Replace(".", ","), out decimal miktar);
                            decimal.TryParse(line.Descendants().FirstOrDefault(x => x.Name.LocalName == "PriceAmount")?.Value?.Replace(".", ","), out decimal fiyat);

                            if (miktar <= 0) miktar = 1;
                            if (!string.IsNullOrWhiteSpace(barkod) || !string.IsNullOrWhiteSpace(urunAdi))
                                liste.Add(new FaturaSatirDto(barkod, urunAdi, miktar, fiyat));
                        }
                    }
                    catch { }
                }

                return liste;
            }

            /// <summary>
            /// Recursively finds item objects. Objects follow only properties named in
            /// diziAnahtarlari, ignoring case. In arrays, an object that has such a key is
            /// descended into and any other element is yielded as an item; scalars at the root
            /// yield nothing. Example: {"data":{"items":[{..},{..}]}} goes data, then items, and
            /// yields the two inner objects.
            /// </summary>
            private static IEnumerable<JsonElement> KalemDizileriniBul(JsonElement kok)
            {
                var diziAnahtarlari = new[] { "kalemler", "satirlar", "items", "lines", "detaylar", "data", "faturalar" };
                if (kok.ValueKind == JsonValueKind.Array)
                {
                    foreach (var item in kok.EnumerateArray())
                    {
                        if (item.ValueKind == JsonValueKind.Object && item.EnumerateObject().Any(p => diziAnahtarlari.Contains(p.Name, StringComparer.OrdinalIgnoreCase)))
                        {
                            // This lets a list of invoices, each with its own "kalemler", be
                            // flattened into one stream of lines.
                            foreach (var alt in KalemDizileriniBul(item)) yield return alt;
                        }
                        else yield return item;
                    }
                }
                else if (kok.ValueKind == JsonValueKind.Object)
                {
                    foreach (var prop in kok.EnumerateObject())
                    {
                        if (diziAnahtarlari.Contains(prop.Name, StringComparer.OrdinalIgnoreCase))
                        {
                            foreach (var item in KalemDizileriniBul(prop.Value)) yield return item;
                        }
                    }
                }
            }

            /// <summary>
            /// Looks up candidates on the root object only. Invalid JSON, or a root that is not an
            /// object, gives "".
            /// </summary>
            private static string JsonStringDegerAl(string json, params string[] adaylar)
            {
                try
                {
                    using var doc = JsonDocument.Parse(json);
                    return JsonAlanOku(doc.RootElement, adaylar);
                }
                catch { return ""; }
            }

            private static string JsonAlanOku(JsonElement obj, params string[] adaylar)
            {
                if (obj.ValueKind != JsonValueKind.Object) return "";
                foreach (var prop in obj.EnumerateObject())
                {
                    if (adaylar.Any(a => a.Equals(prop.Name, StringComparison.OrdinalIgnoreCase)))
                    {
                        // JsonElement.ToString gives the text of a string, the raw text of a
                        // number, and raw JSON for objects or arrays.
                        return prop.Value.ToString().Trim();
                    }
                }
                return "";
            }

            /// <summary>
            /// Example: 12.5 is read as "12.5", becomes "12,5", and is parsed with the current
            /// culture. A missing field or failed parse gives 0.
            /// </summary>
            private static decimal JsonSayiOku(JsonElement obj, params string[] adaylar)
            {
                string val = JsonAlanOku(obj, adaylar);
                if (string.IsNullOrWhiteSpace(val)) return 0;
                return decimal.TryParse(val.Replace(".", ","), out decimal d) ? d : 0;
            }

            /// <summary>
            /// Opens a modal picker filled with fixed sample rows, then appends the selected rows
            /// to hedefGrid. hedefGrid must accept six values per row in this order: barcode, name,
            /// quantity, purchase price, varsayilanOran as "0.00", and "0.00".
            /// </summary>
            private static void FisVeUrunSecPenceresiAc(DataGridView hedefGrid, decimal varsayilanOran, Action hesaplaCallback)
            {
                using var secFrm = new Form { Text = "Fiş / Ürün Seçimi", Size = new Size(760, 440), StartPosition = FormStartPosition.CenterParent, FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false, BackColor = Color.White };
                var cmbFis = new ComboBox { Location = new Point(16, 16), Width = 470, DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font("Segoe UI", 9.5F, FontStyle.Bold) };
                cmbFis.Items.AddRange(new object[] { "Fiş #FTR-2026-001 — Toptancı Gıda Faturası (3 Kalem)", "Fiş #FTR-2026-002 — Temizlik & Reyon Faturası (2 Kalem)", "Kayıtlı Ürünlerden Seç (Stok Listesi)" });
                cmbFis.SelectedIndex = 0;

                var btnGetir = new Button { Text = "Seçilenleri Tabloya Al", Location = new Point(502, 14), Size = new Size(226, 32), BackColor = RenkYesil, ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 9F, FontStyle.Bold), Cursor = Cursors.Hand };
                btnGetir.FlatAppearance.BorderSize = 0;

                var secGrid = new DataGridView { Location = new Point(16, 58), Size = new Size(712, 324), AllowUserToAddRows = false, ReadOnly = true, SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = true, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, BackgroundColor = Color.White };
                secGrid.Columns.Add("Barkod", "Barkod"); secGrid.Columns.Add("Ad", "Ürün / Kalem Adı"); secGrid.Columns.Add("Miktar", "Miktar"); secGrid.Columns.Add("Alis", "Alış (₺)");

                // Clears and rebuilds the list for the current combo index. Index 2, or any other
                // index, shows the single stock-list row.
                void FisListesiniDoldur()
                {
                    secGrid.Rows.Clear();
                    if (cmbFis.SelectedIndex == 0) { secGrid.Rows.Add("8680225667037", "Toptancı Gıda Zeytinyağı 1LT", "5", "142.50"); secGrid.Rows.Add("3015990010135", "Solimo Nane Limon 2KG", "12", "84.90"); secGrid.Rows.Add("1001", "Danone Sütlü Tatlı", "24", "45.00"); }
                    else if (cmbFis.SelectedIndex == 1) { secGrid.Rows.Add("1113043850019", "Solio Aya Deterjanı", "8", "35.00"); secGrid.Rows.Add("8680225668058", "Yudum Zeytinyağı 500ML", "10", "78.00"); }
                    else { secGrid.Rows.Add("11000111", "Demo Kayıtlı Ürün (Korundu)", "15", "12.50"); }
                }

                cmbFis.SelectedIndexChanged += (s, e) => FisListesiniDoldur();
                // SelectedIndex was set before the handler was attached, so the first fill has to
                // be called directly.
                FisListesiniDoldur();

                btnGetir.Click += (s, e) =>
                {
                    foreach (DataGridViewRow sr in secGrid.SelectedRows)
                    {
                        if (sr.IsNewRow) continue;
                        // Empty cells fall back to "", "1" and "0.00" so the target row always
                        // gets six string values.
                        hedefGrid.Rows.Add(sr.Cells["Barkod"].Value?.ToString() ?? "", sr.Cells["Ad"].Value?.ToString() ?? "", sr.Cells["Miktar"].Value?.ToString() ?? "1", sr.Cells["Alis"].Value?.ToString() ?? "0.00", varsayilanOran.ToString("0.00"), "0.00");
                    }
                    // The callback runs and the dialog closes even when no row is selected.
                    hesaplaCallback();
                    secFrm.DialogResult = DialogResult.OK;
                    secFrm.Close();
                };

                secFrm.Controls.AddRange(new Control[] { cmbFis, btnGetir, secGrid });
                secFrm.ShowDialog();
            }

            // MODÜLE ÖZEL AÇILIŞ KİLİDİ (MÜŞTERİ VEYA TEKNİK SERVİS ŞİFRESİ)
            private static bool GirisKontrolAl(out bool teknikYetki)
            {
                // Stays false if the dialog is cancelled or closed.
                teknikYetki = false;
                using Form frm = new Form { Text = "Modül Erişim Şifresi", Size = new Size(360, 175), StartPosition = FormStartPosition.CenterParent, FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false, BackColor = Color.White };
                Label lbl = new Label { Text = "Müşteri veya Teknik Servis şifresini girin:", Location = new Point(18, 16), AutoSize = true, Font = new Font("Segoe UI", 9F, FontStyle.Bold) };
                TextBox txt = new TextBox { Location = new Point(18, 44), Width = 308, Font = new Font("Segoe UI", 10F), UseSystemPasswordChar = true };
                Button btnOk = new Button { Text = "Giriş Yap", Location = new Point(226, 88), Size = new Size(100, 32), BackColor = RenkAktifTab, ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 9F, FontStyle.Bold), Cursor = Cursors.Hand };
                btnOk.FlatAppearance.BorderSize = 0;
                // Out parameters cannot be used inside a lambda, so the click handler writes this
                // local, which is copied to teknikYetki after the dialog closes.
                bool yetkiSonuc = false;
                btnOk.Click += (s, e) => {
                    // The technical-service password is checked first, so if both passwords were
                    // equal it would grant technical access.
                    if (txt.Text == TeknikServisParolasi) { yetkiSonuc = true; frm.DialogResult = DialogResult.OK; frm.Close(); }
                    else if (txt.Text == MusteriParolasi) { yetkiSonuc = false; frm.DialogResult = DialogResult.OK; frm.Close(); }
                    else { MessageBox.Show("Şifre hatalı!", "Uyarı", MessageBoxButtons.OK, MessageBoxIcon.Warning); txt.Clear(); txt.Focus(); }
                };
                // Enter triggers the same check as the button.
                frm.AcceptButton = btnOk;
                frm.Controls.AddRange(new Control[] { lbl, txt, btnOk });
                // Only a matching password sets DialogResult.OK; closing the window any other way
                // returns false.
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    teknikYetki = yetkiSonuc;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// A missing file, read error, invalid JSON or a literal null all give a new default
            /// settings object. Errors are swallowed without notice.
            /// </summary>
            private static EFaturaApiAyarlari AyarYukle()
            {
                try {
                    if (File.Exists(AyarDosyaYolu))
                    {
                        var okunan = JsonSerializer.Deserialize<EFaturaApiAyarlari>(File.ReadAllText(AyarDosyaYolu));
                        if (okunan != null) return okunan;
                    }
                } catch { }
                return new EFaturaApiAyarlari();
            }

            /// <summary>
            /// Overwrites the file with indented JSON. On any error, it shows a message box and
            /// returns false instead of throwing.
            /// </summary>
            private static bool AyarKaydet(EFaturaApiAyarlari ayar)
            {
                try {
                    var json = JsonSerializer.Serialize(ayar, new JsonSerializerOptions { WriteIndented = true });
                    File.WriteAllText(AyarDosyaYolu, json);
                    return true;
                } catch (Exception ex) { MessageBox.Show("Ayarlar kaydedilemedi: " + ex.Message, "Hata", MessageBoxButtons.OK, MessageBoxIcon.Error); return false; }
            }
        }
    }
}
