/*
 * Reports the service connection state on the main window and switches the e-document controls to
 * match. It also decides whether service replies, given either as dynamic objects or as JSON text,
 * mean success, and finds a display name for a stock movement by reflection.
 * BaglantiDurumunuGoster moves its work onto the UI thread, styles this window, then copies the
 * title and status indicator to every Form1 in Panellistesi. The two reply checkers test the same
 * fixed marker strings. CariAdiniGetir reads suppliers from MarketVeritabani.Veri.Toptancilar. The
 * static colours and fields are shared by every form that reads them.
 */
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using SocketIOClient;
using TextRegex = System.Text.RegularExpressions.Regex;
using TextRegexOptions = System.Text.RegularExpressions.RegexOptions;
namespace RalroRa
{
    public partial class Form1 : Form
    {
        public static readonly Color RenkKoyuBar = Color.FromArgb(15, 23, 42);
        public static readonly Color RenkAktifTab = Color.FromArgb(37, 99, 235);
        /// <summary>
        /// Mutable static that stays null until some other code assigns it, so readers must handle
        /// null.
        /// </summary>
        public static Icon? UygulamaIkonu = null;
        /// <summary>
        /// Unlike the neighbouring colours this one is not readonly, so a reassignment affects
        /// every form that reads it afterwards.
        /// </summary>
        public static Color RenkTabloBaslik = Color.FromArgb(30, 41, 59);
        public static readonly Color RenkArkaPlan = Color.FromArgb(241, 245, 249);
        public static readonly Color RenkYesil = Color.FromArgb(22, 163, 74);
        public static readonly Color RenkKirmizi = Color.FromArgb(220, 38, 38);
        public static readonly Color RenkTuruncu = Color.FromArgb(234, 88, 12);
        public static readonly Color RenkMor = Color.FromArgb(124, 58, 237);
        public static readonly Color RenkTeal = Color.FromArgb(13, 148, 136);
        public static readonly Color RenkYaziKoyu = Color.FromArgb(30, 41, 59);
        /// <summary>
        /// Built once when the type is first used, from the culture name returned by va.aff.eo();
        /// an unknown name would make that type initialisation throw.
        /// </summary>
        private static readonly CultureInfo TrKultur = new CultureInfo(va.aff.eo());
        /// <summary>
        /// Shared by all forms; it stays null until a user is assigned, so every reader must check
        /// for null.
        /// </summary>
        public static Kullanici? AktifKullanici = null;
        public static MusteriIkinciEkranForm? MusteriEkrani = null;

        /// <summary>
        /// The 107 entries are kept in a fixed order, so inserting, removing or reordering one
        /// would shift the position of every later entry.
        /// </summary>
        private static readonly string[] Code128Desenler = new string[]
        {
            va.aff.eP(), va.aff.ep(), va.aff.eQ(), va.aff.eq(), va.aff.eR(), va.aff.er(), va.aff.eS(), va.aff.es(),
            va.aff.eT(), va.aff.et(), va.aff.eU(), va.aff.eu(), va.aff.eV(), va.aff.ev(), va.aff.eW(), va.aff.ew(),
            va.aff.eX(), va.aff.ex(), va.aff.eY(), va.aff.ey(), va.aff.eZ(), va.aff.ez(), va.aff.FA(), va.aff.Fa(),
            va.aff.FB(), va.aff.Fb(), va.aff.FC(), va.aff.Fc(), va.aff.FD(), va.aff.Fd(), va.aff.FE(), va.aff.Fe(),
            va.aff.FF(), va.aff.Ff(), va.aff.FG(), va.aff.Fg(), va.aff.FH(), va.aff.Fh(), va.aff.FI(), va.aff.Fi(),
            va.aff.FJ(), va.aff.Fj(), va.aff.FK(), va.aff.Fk(), va.aff.FL(), va.aff.Fl(), va.aff.FM(), va.aff.Fm(),
            va.aff.FN(), va.aff.Fn(), va.aff.FO(), va.aff.Fo(), va.aff.FP(), va.aff.Fp(), va.aff.FQ(), va.aff.Fq(),
            va.aff.FR(), va.aff.Fr(), va.aff.FS(), va.aff.Fs(), va.aff.FT(), va.aff.Ft(), va.aff.FU(), va.aff.Fu(),
            va.aff.FV(), va.aff.Fv(), va.aff.FW(), va.aff.Fw(), va.aff.FX(), va.aff.Fx(), va.aff.FY(), va.aff.Fy(),
            va.aff.FZ(), va.aff.Fz(), va.aff.fA(), va.aff.fa(), va.aff.fB(), va.aff.fb(), va.aff.fC(), va.aff.fc(),
            va.aff.fD(), va.aff.fd(), va.aff.fE(), va.aff.fe(), va.aff.fF(), va.aff.ff(), va.aff.fG(), va.aff.fg(),
            va.aff.fH(), va.aff.fh(), va.aff.fI(), va.aff.fi(), va.aff.fJ(), va.aff.fj(), va.aff.fK(), va.aff.fk(),
            va.aff.fL(), va.aff.fl(), va.aff.fM(), va.aff.fm(), va.aff.fN(), va.aff.fn(), va.aff.fO(), va.aff.fo(),
            va.aff.fP(), va.aff.fp(), va.aff.fQ()
        };

        /// <summary>
        /// Returns true as soon as the text contains any of nine fixed fragments, compared
        /// ordinally and ignoring case; null, empty or whitespace text always returns false.
        /// </summary>
        internal static bool BilinenHataMetniVar(string metin)
        {
            if (string.IsNullOrWhiteSpace(metin))
                return false;

            return
                metin.Contains(va.aff.fq(), StringComparison.OrdinalIgnoreCase) ||
                metin.Contains(va.aff.fR(), StringComparison.OrdinalIgnoreCase) ||
                metin.Contains(va.aff.fr(), StringComparison.OrdinalIgnoreCase) ||
                metin.Contains(va.aff.fS(), StringComparison.OrdinalIgnoreCase) ||
                metin.Contains(va.aff.fs(), StringComparison.OrdinalIgnoreCase) ||
                metin.Contains(va.aff.fT(), StringComparison.OrdinalIgnoreCase) ||
                metin.Contains(va.aff.ft(), StringComparison.OrdinalIgnoreCase) ||
                metin.Contains(va.aff.fU(), StringComparison.OrdinalIgnoreCase) ||
                metin.Contains(va.aff.fu(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Members are resolved at runtime, and a non-string value becomes null through the as
        /// cast. Success markers are tested first, then failure fragments, and any remaining
        /// non-blank durum counts as success. For example, a durum with no failure fragment returns
        /// true, while a null durum with no marker returns false.
        /// </summary>
        internal static bool YanitBasariliMi(dynamic payRes)
        {
            if (payRes == null)
                return false;

            string payDurum = payRes.durum as string;
            string payHataDurum = payRes.hata?.durum as string;
            string payMesaj = payRes.mesaj as string;

            if (string.Equals(payDurum, va.aff.ab(), StringComparison.OrdinalIgnoreCase) ||
                string.Equals(payHataDurum, va.aff.fw(), StringComparison.OrdinalIgnoreCase) ||
                string.Equals(payHataDurum, va.aff.ab(), StringComparison.OrdinalIgnoreCase))
                return true;

            // Null parts concatenate as empty strings, so the combined text can always be searched
            // even when all three members are null.
            string payTam = payDurum + va.aff.cC() + payHataDurum + va.aff.cC() + payMesaj;

            if (payTam.Contains(va.aff.fX(), StringComparison.OrdinalIgnoreCase) ||
                payTam.Contains(va.aff.fx(), StringComparison.OrdinalIgnoreCase) ||
                payTam.Contains(va.aff.fY(), StringComparison.OrdinalIgnoreCase) ||
                payTam.Contains(va.aff.fy(), StringComparison.OrdinalIgnoreCase) ||
                BilinenHataMetniVar(payTam))
                return false;

            return !string.IsNullOrWhiteSpace(payDurum);
        }

        /// <summary>
        /// Reads durum from the root and hataDurum and mesaj only from a nested object. Unlike the
        /// dynamic check, nothing counts as success by default, so any reply without a known
        /// success marker ends as false.
        /// </summary>
        internal static bool JsonYanitBasariliMi(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                return false;

            try
            {
                using JsonDocument doc = JsonDocument.Parse(json);
                JsonElement root = doc.RootElement;

                // GetString returns null for a JSON null but throws for numbers or objects; that
                // exception reaches the catch and the method returns false.
                string durum = root.TryGetProperty(va.aff.fZ(), out JsonElement durE) ? durE.GetString() : null;
                string hataDurum = null;
                string mesaj = null;

                if (root.TryGetProperty(va.aff.fz(), out JsonElement hataE) && hataE.ValueKind == JsonValueKind.Object)
                {
                    if (hataE.TryGetProperty(va.aff.fZ(), out JsonElement hataDurE))
                        hataDurum = hataDurE.GetString();

                    if (hataE.TryGetProperty(va.aff.GA(), out JsonElement hataMsg))
                        mesaj = hataMsg.GetString();
                }

                // mesaj is compared with the same marker as hataDurum, so a success marker found
                // only in the nested message text is enough.
                if (string.Equals(durum, va.aff.ab(), StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(hataDurum, va.aff.fw(), StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(hataDurum, va.aff.ab(), StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(mesaj, va.aff.fw(), StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                if (string.Equals(durum, va.aff.Ga(), StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(durum, va.aff.GB(), StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(hataDurum, va.aff.Ga(), StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(hataDurum, va.aff.Gb(), StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            catch
            {
            }

            // Reached on malformed JSON, a root that is not an object, values of the wrong kind,
            // or when no success marker matched.
            return false;
        }

      

        /// <summary>
        /// Tries three id property names in order; only a positive int id triggers a supplier
        /// lookup. Otherwise, or when the supplier has no usable name, it falls back to the
        /// movement's own name properties, then to a fixed default. For example, id 7 whose
        /// supplier name is blank falls through to the movement's own name.
        /// </summary>
        internal static string CariAdiniGetir(object tHareket)
        {
            int firmaId = 0;

            if (tHareket == null)
                return va.aff.GC();

            Type tipi = tHareket.GetType();

            PropertyInfo idProp =
                tipi.GetProperty(va.aff.Gc()) ??
                tipi.GetProperty(va.aff.GD()) ??
                tipi.GetProperty(va.aff.Gd());

            if (idProp != null)
            {
                object idDeger = idProp.GetValue(tHareket);
                // A long or string id fails this pattern, so the supplier lookup is skipped and
                // the fallback is used; a boxed int? holding a value still matches.
                if (idDeger is int idInt)
                {
                    firmaId = idInt;                    if (firmaId > 0)
                    {
                        // If several suppliers share an Id, the first one in list order wins.
                        var firma = MarketVeritabani.Veri.Toptancilar.FirstOrDefault(x => x.ID == firmaId);
                        if (firma != null)
                        {
                            // The first property name that exists is used even if its value is
                            // blank; later candidate names are not tried.
                            PropertyInfo adProp =
                                firma.GetType().GetProperty(va.aff.GE()) ??
                                firma.GetType().GetProperty(va.aff.Ge()) ??
                                firma.GetType().GetProperty(va.aff.GF()) ??
                                firma.GetType().GetProperty(va.aff.Gf());

                            if (adProp != null)
                            {
                                string cariAdi = adProp.GetValue(firma)?.ToString();
                                if (!string.IsNullOrWhiteSpace(cariAdi))
                                    return cariAdi;
                            }
                        }
                    }
                }
            }

            // Uses three of the four supplier name candidates, leaving out the first one, so a
            // movement property with that name is never read here.
            PropertyInfo progressProp =
                tipi.GetProperty(va.aff.Ge()) ??
                tipi.GetProperty(va.aff.GF()) ??
                tipi.GetProperty(va.aff.Gf());

            if (progressProp != null)
            {
                string gosterilecekAd = progressProp.GetValue(tHareket)?.ToString();
                if (!string.IsNullOrWhiteSpace(gosterilecekAd))
                    return gosterilecekAd;
            }

            // The same default is returned for a null movement and for the case where no name was
            // found.
            return va.aff.GC();
        }

        /// <summary>
        /// Plain settings holder with no validation. New instances start with the provider from
        /// va.aff.iz(), the four text fields from va.aff.h(), VarsayilanKarYuzde of 25 and
        /// ElleFiyatiKoru set to true.
        /// </summary>
        public class EFaturaApiAyarlari
        {
            public string Saglayici { get; set; } = va.aff.iz();
            public string ServisUrl { get; set; } = va.aff.h();
            public string KullaniciAdi { get; set; } = va.aff.h();
            public string SifreOrToken { get; set; } = va.aff.h();
            public string FirmaKodu { get; set; } = va.aff.h();
            public decimal VarsayilanKarYuzde { get; set; } = 25m;
            public bool ElleFiyatiKoru { get; set; } = true;
        }

        public partial class EFaturaEntegrasyonForm : MarketDialogBase
        {
            private const string MusteriParolasi = "<MUSTERI_PAROLASI>";
            private const string TeknikServisParolasi = "<TEKNIK_SERVIS_PAROLASI>";
        }
    }
}
