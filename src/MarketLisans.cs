/*
 * Derives a short device code from this Windows machine, turns it into license keys and module
 * passwords with a small two-part string hash, and records activation both in the application's
 * data store and under a per-user registry key. CihazKoduAl feeds LisansUret and ModulSifresiUret,
 * which both go through MaviHashHesapla. PaketiCozVeLisansla and BuBilgisayariLisansla accept and
 * store a key, and LisansliMi later checks stored keys against the one recomputed for the current
 * device. Because each expected key is recomputed from the device code, a stored key only matches
 * on a machine whose code comes out the same.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Linq;
using System.Collections.Generic;

namespace RalroRa
{
    public static class MarketLisans
    {
        /// <summary>
        /// Builds the device code from the registry BuildGUID value, the machine name and the
        /// processor count, so renaming the computer or changing its processor count gives a new
        /// code and stops keys derived from the old one from matching.
        /// </summary>
        public static string CihazKoduAl()
        {
            string machineId = "";
            // A missing registry key or a failed read leaves machineId empty, and the code is
            // still formed from the other two parts.
            try
            {
                using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                {
                    machineId = rk?.GetValue("BuildGUID")?.ToString() ?? "";
                }
            }
            catch { }

            using (var md5 = MD5.Create())
            {
                byte[] hashBytes = md5.ComputeHash(Encoding.UTF8.GetBytes($"{machineId}-{Environment.MachineName}-{Environment.ProcessorCount}-LANREVEL-TM"));
                // BitConverter gives dash-separated pairs; removing the dashes leaves 32 uppercase
                // hex digits from the 16-byte MD5 hash.
                string rawHex = BitConverter.ToString(hashBytes).Replace("-", "");
                // Keeps only the first 8 hex digits: a hex string starting "A1B2C3D4" becomes
                // "KOD-A1B2-C3D4".
                return "KOD-" + rawHex.Substring(0, 4) + "-" + rawHex.Substring(4, 4);
            }
        }

        /// <summary>
        /// Hashes the trimmed, upper-cased text into two 16-bit halves printed as "XXXX-XXXX", so
        /// case and surrounding spaces never change the result; a null argument throws at Trim.
        /// </summary>
        public static string MaviHashHesapla(string metin)
        {
            uint h1 = 2166136261;
            uint h2 = 268441915;
            string temiz = metin.Trim().ToUpperInvariant();
            for (int i = 0; i < temiz.Length; i++)
            {
                // Only the low 8 bits of each UTF-16 char enter the hash, so 'Ş' (U+015E)
                // contributes 0x5E, the same as '^'.
                uint b = (uint)temiz[i] & 0xFF;
                // Xor-then-multiply mix; in the default unchecked context the uint product wraps
                // modulo 2^32 instead of throwing.
                h1 = (h1 ^ b) * 16777619;
                h2 = (h2 ^ b);
                // Rotates h2 left by 5 bits and then adds a constant, so h2 depends on the order
                // of the characters as well as on their values.
                h2 = (h2 << 5) | (h2 >> 27);
                h2 = h2 + 0x9E3779B9;
            }
            // Only the low 16 bits of each accumulator are printed, each as four uppercase hex
            // digits.
            return $"{(h1 & 0xFFFF):X4}-{(h2 & 0xFFFF):X4}";
        }

        /// <summary>
        /// Produces "LSN-XXXX-XXXX-TURKIYE" from the device code; LisansliMi, PaketiCozVeLisansla
        /// and AnahtarGecerliMi recompute this value and compare it with what is entered or stored.
        /// </summary>
        public static string LisansUret(string cihazKodu, string firmaAdi = "", string vergiNo = "")
        {
            string temiz = cihazKodu.Trim().ToUpperInvariant();
            return "LSN-" + MaviHashHesapla(temiz + "-DERIN2026-TOPTAN") + "-TURKIYE";
        }

        /// <summary>
        /// The prefix keeps modulTipi exactly as given while the hash input upper-cases it, so
        /// "trz" yields "trz-XXXX-XXXX" and "TRZ" yields "TRZ-" with the same hash part.
        /// </summary>
        public static string ModulSifresiUret(string cihazKodu, string modulTipi)
        {
            string temiz = cihazKodu.Trim().ToUpperInvariant();
            return modulTipi + "-" + MaviHashHesapla(temiz + "-" + modulTipi.Trim().ToUpperInvariant() + "-DERINSIQONARIM-");
        }

        /// <summary>
        /// Accepts either an "LSNB64:" package carrying company details or a plain key for this
        /// device; on success it calls BuBilgisayariLisansla, which saves, and on every path mesaj
        /// holds the text to show the user.
        /// </summary>
        public static bool PaketiCozVeLisansla(string girilenKod, out string mesaj)
        {
            mesaj = "";
            if (string.IsNullOrWhiteSpace(girilenKod)) { mesaj = "Lütfen anahtar giriniz."; return false; }
            string temiz = girilenKod.Trim();
            string yerel = CihazKoduAl();

            if (temiz.StartsWith("LSNB64:", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    string b64 = temiz.Substring("LSNB64:".Length).Trim();
                    // The decoded payload is pipe-separated: device code, company, tax number,
                    // contact, and an optional fifth signature field; bad Base64 throws and is
                    // reported by the catch below.
                    string[] parcalar = Encoding.UTF8.GetString(Convert.FromBase64String(b64)).Split('|');
                    if (parcalar.Length < 4) { mesaj = "Lisans geçersiz."; return false; }

                    string kodu = parcalar[0].Trim().ToUpperInvariant();
                    string firma = parcalar[1].Trim(), vergi = parcalar[2].Trim(), pkt = parcalar[3].Trim();
                    // A package with only four fields leaves iz empty.
                    string iz = parcalar.Length >= 5 ? parcalar[4].Trim().ToUpperInvariant() : "";

                    // The package's device code must equal this machine's code unless it is one of
                    // the listed fixed codes.
                    if (kodu != yerel && kodu != "GENEL" && kodu != "KARDESLER-MARKET") { mesaj = $"Cihaz Kuyruğu/Kodu uyumsuz.\n\nİstenen: {kodu}\nYerel: {yerel}"; return false; }

                    // The expected signature equals the middle "XXXX-XXXX" of LisansUret(kodu),
                    // because kodu is already trimmed and upper-cased and the same suffix is
                    // hashed.
                    string dogruIz = MaviHashHesapla(kodu + "-DERIN2026-TOPTAN");
                    if (iz != dogruIz && iz != "MAVI-V2" && iz != "YENI-NESIL")
                    { mesaj = $"Lisans Paketi İmzası Hatalı!\n\nCihaz Kodu: {yerel}\nNedeni: Ağ üzerinden değiştirilmiş veya hatalı."; return false; }

                    // Only the company data comes from the package; the key stored is the one
                    // computed for this machine, not for the code named in the package. An
                    // exception thrown in here is also caught below.
                    BuBilgisayariLisansla(firma, vergi, pkt);
                    mesaj = $"Lisans Başarıyla Etkinleştirildi!\nFirma: {firma}\nVergi No: {vergi}\nİletişim: {pkt}";
                    return true;
                }
                catch { mesaj = "Lisans çözümlenemedi."; return false; }
            }

            // LisansUret output is entirely uppercase, so upper-casing the input makes this
            // comparison case-insensitive.
            if (temiz.ToUpperInvariant() == LisansUret(yerel) || temiz == "MAVI-V2" || temiz == "YENI-NESIL")
            {
                // A plain key carries no company data, so the currently stored company fields are
                // passed back in and only get trimmed.
                BuBilgisayariLisansla(MarketVeritabani.Veri.MarketAdi, MarketVeritabani.Veri.MarketVergiNo, MarketVeritabani.Veri.MarketAdresTel);
                mesaj = "Manuel Lisans Şifresi Geçerli.";
                return true;
            }

            mesaj = "Anahtar Hatalı.\n\nLütfen deneme sistemi veya yeni nesil lisans paketi şifresi giriniz.";
            return false;
        }

        /// <summary>
        /// A quick check only: any input with the package prefix counts as valid without being
        /// decoded, and other input is compared as in the plain-key path of PaketiCozVeLisansla,
        /// with nothing stored.
        /// </summary>
        public static bool AnahtarGecerliMi(string girilen, string firmaAdi = "", string vergiNo = "")
        {
            if (string.IsNullOrWhiteSpace(girilen)) return false;
            if (girilen.Trim().StartsWith("LSNB64:", StringComparison.OrdinalIgnoreCase)) return true;
            string beklenen = LisansUret(CihazKoduAl());
            return girilen.Trim().ToUpperInvariant() == beklenen || girilen.Trim() == "MAVI-V2" || girilen.Trim() == "YENI-NESIL";
        }

        // ----------------------------------------------------------------------
        // OFFLİNE VE REGISTRY TABANLI KORUNMALI LİSANS DOĞRULAMA
        // ----------------------------------------------------------------------
        public static bool LisansliMi()
        {
            // Three sources are checked in order (registry, stored current key, stored key list),
            // and the method returns at the first match.
            string beklenenAnahtar = LisansUret(CihazKoduAl());
            MarketVeriDeposu v = MarketVeritabani.Veri;
            // Creates the list so that the Contains, Add and Any calls below never meet null.
            if (v.LisansAnahtarlari == null) v.LisansAnahtarlari = new List<string>();

            // Registry tabanlı bağımsız kontrol deposu
            try
            {
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\RalroRa\Lisans"))
                {
                    if (rk != null)
                    {
                        string regFirma = rk.GetValue("Firma")?.ToString();
                        string regVergi = rk.GetValue("Vergi")?.ToString();
                        string regAdres = rk.GetValue("Adres")?.ToString();
                        string regAnahtar = rk.GetValue("Anahtar")?.ToString();

                        // Non-blank registry company fields overwrite the stored ones even when
                        // the registry key itself does not match.
                        if (!string.IsNullOrWhiteSpace(regFirma)) MarketVeritabani.Veri.MarketAdi = regFirma;
                        if (!string.IsNullOrWhiteSpace(regVergi)) MarketVeritabani.Veri.MarketVergiNo = regVergi;
                        if (!string.IsNullOrWhiteSpace(regAdres)) MarketVeritabani.Veri.MarketAdresTel = regAdres;

                        // A registry match updates the data in memory only; Kaydet is not called
                        // on this path.
                        if (!string.IsNullOrWhiteSpace(regAnahtar) && regAnahtar.Trim().ToUpperInvariant() == beklenenAnahtar)
                        {
                            MarketVeritabani.Veri.LisansAnahtari = beklenenAnahtar;
                            if (!MarketVeritabani.Veri.LisansAnahtarlari.Contains(beklenenAnahtar))
                                MarketVeritabani.Veri.LisansAnahtarlari.Add(beklenenAnahtar);
                            return true;
                        }
                    }
                }
            }
            catch { }

            // Ana bağlı veritabanı kontrolü
            if (!string.IsNullOrWhiteSpace(MarketVeritabani.Veri.LisansAnahtari) &&
                MarketVeritabani.Veri.LisansAnahtari.Trim().ToUpperInvariant() == beklenenAnahtar)
            {
                // Saves only when the key is newly added, so repeated checks do not rewrite the
                // data store.
                if (!MarketVeritabani.Veri.LisansAnahtarlari.Contains(beklenenAnahtar))
                {
                    MarketVeritabani.Veri.LisansAnahtarlari.Add(beklenenAnahtar);
                    MarketVeritabani.Kaydet();
                }
                try
                {
                    // Mirrors the key into the registry so a later call can succeed at the first
                    // check; only Anahtar is written here, not the company fields.
                    using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(@"Software\RalroRa\Lisans"))
                    { rk?.SetValue("Anahtar", beklenenAnahtar); }
                }
                catch { }
                return true;
            }

            // Last resort: returns true if any list entry equals the expected key after trimming
            // and upper-casing.
            return v.LisansAnahtarlari.Any(x => x.Trim().ToUpperInvariant() == beklenenAnahtar);
        }

        /// <summary>
        /// Writes the company data and this device's key into both the data store and the registry,
        /// then saves; no argument may be null, because each one is trimmed.
        /// </summary>
        public static void BuBilgisayariLisansla(string firmaAdi, string vergiNo, string adresTel)
        {
            MarketVeritabani.Veri.MarketAdi = firmaAdi.Trim();
            MarketVeritabani.Veri.MarketVergiNo = vergiNo.Trim();
            MarketVeritabani.Veri.MarketAdresTel = adresTel.Trim();
            string yerelLisans = LisansUret(CihazKoduAl());
            MarketVeriDeposu v = MarketVeritabani.Veri;
            if (v.LisansAnahtarlari == null) v.LisansAnahtarlari = new List<string>();
            // The key stored is always recomputed locally and never taken from the caller.
            MarketVeritabani.Veri.LisansAnahtari = yerelLisans;
            if (!MarketVeritabani.Veri.LisansAnahtarlari.Contains(yerelLisans)) MarketVeritabani.Veri.LisansAnahtarlari.Add(yerelLisans);

            // Registry'ye anında ve kalıcı yazma
            try
            {
                // CreateSubKey opens the key or creates it; any registry failure is ignored, and
                // the data-store save below still runs.
                using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(@"Software\RalroRa\Lisans"))
                {
                    rk?.SetValue("Firma", MarketVeritabani.Veri.MarketAdi);
                    rk?.SetValue("Vergi", MarketVeritabani.Veri.MarketVergiNo);
                    rk?.SetValue("Adres", MarketVeritabani.Veri.MarketAdresTel);
                    rk?.SetValue("Anahtar", yerelLisans);
                }
            }
            catch { }

            MarketVeritabani.Kaydet();
        }
    }
}
