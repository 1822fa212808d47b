/*
 * Derives a per-machine code from registry and environment values, turns it into license and
 * module keys with a small two-lane string hash, and checks the keys or encoded packages a user
 * pastes. A successful activation writes the company name, tax number and address into the shared
 * MarketVeritabani.Veri, stores this machine's key in its key list, copies the company fields to
 * the current user's registry and saves. LisansliMi reloads those registry fields first and then
 * compares the stored keys with the one recomputed for this machine. The dialogs show the machine
 * code, collect a package or module password and call these helpers; the last dialog edits and
 * saves fiscal cash register connection settings.
 */
using static RalroRa.Form1;

using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using WinFormsTimer = System.Windows.Forms.Timer;

namespace RalroRa
{
    public static class MarketLisans
    {
        /// <summary>
        /// Hashes the registry MachineGuid, the machine name and the processor count with MD5 and
        /// keeps the first 8 hex digits as "MB-XXXX-XXXX". The same machine gives the same code on
        /// every call, but renaming the machine or changing its processor count changes it, and
        /// with it every key derived below.
        /// </summary>
        public static string CihazKoduAl()
        {
            string machineGuid = "";
            // Any failure to read the key is swallowed and leaves the GUID empty, so the code then
            // rests only on the machine name and processor count.
            try { using var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"); machineGuid = key?.GetValue("MachineGuid")?.ToString() ?? ""; } catch { }
            using var md5 = System.Security.Cryptography.MD5.Create();
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes($"{machineGuid}_{Environment.MachineName}_{Environment.ProcessorCount}_MAVI_POS"));
            // BitConverter gives upper-case pairs joined by dashes; without the dashes it is 32
            // hex digits, so both Substring calls stay in range.
            string hex = BitConverter.ToString(hash).Replace("-", "");
            return "MB-" + hex.Substring(0, 4) + "-" + hex.Substring(4, 4);
        }

        /// <summary>
        /// Trims and upper-cases the text, then runs two independent 32-bit lanes over it: one XORs
        /// each byte and multiplies, the other XORs, rotates and adds a constant. The result has
        /// the form "XXXX-XXXX". An empty string leaves both seeds untouched, giving "9DC5-193B".
        /// </summary>
        public static string MaviHashHesapla(string metin)
        {
            uint h1 = 0x811c9dc5;
            uint h2 = 0x1000193B;
            string normal = metin.Trim().ToUpperInvariant();
            foreach (char c in normal)
            {
                // Only the low byte of each character is used, so characters above U+00FF collide
                // with lower ones; 'İ' (U+0130) adds 0x30, the same as '0'.
                uint ch = (uint)(c & 0xFF);
                h1 ^= ch;
                // Unsigned multiplication wraps modulo 2^32 in the default unchecked context, so
                // long inputs do not overflow into an exception.
                h1 *= 16777619; 
                h2 ^= ch;
                // Rotates the lane left by 5 bits, so no bits are lost before the addition.
                h2 = (h2 << 5) | (h2 >> 27); 
                h2 += 0x9e3779b9; 
            }
            // Only the low 16 bits of each lane are kept, which gives 8 hex digits in all.
            return $"{(h1 & 0xFFFF):X4}-{(h2 & 0xFFFF):X4}";
        }

        /// <summary>
        /// Produces "MAVI-XXXX-XXXX-POS" from the normalized device code plus a fixed suffix. The
        /// result is upper-case hex, so callers compare it with upper-cased input.
        /// </summary>
        public static string LisansUret(string cihazKodu, string firmaAdi = "", string vergiNo = "")
        {
            string normal = cihazKodu.Trim().ToUpperInvariant();
            return "MAVI-" + MaviHashHesapla(normal + "_POS_2026") + "-POS";
        }

        /// <summary>
        /// Prefixes the module type as given, for example "NET" gives "NET-XXXX-XXXX", and hashes
        /// the device code together with the normalized module type, so each module on each machine
        /// has its own password.
        /// </summary>
        public static string ModulSifresiUret(string cihazKodu, string modulTipi)
        {
            return modulTipi + "-" + MaviHashHesapla(cihazKodu.Trim().ToUpperInvariant() + "_" + modulTipi.Trim().ToUpperInvariant() + "_2026");
        }

        /// <summary>
        /// Accepts two forms: a package "MVL1-" + Base64 of UTF-8
        /// "code|company|tax|address|signature", or a plain key that is compared with LisansUret
        /// for this machine. It returns false with a user message on every rejection and activates
        /// through BuBilgisayariLisansla on success.
        /// </summary>
        public static bool PaketiCozVeLisansla(string girilenKod, out string mesaj)
        {
            mesaj = "";
            if (string.IsNullOrWhiteSpace(girilenKod))
            {
                mesaj = "Lütfen lisans kodunu girin!";
                return false;
            }

            string temiz = girilenKod.Trim();
            string cihazKodu = CihazKoduAl();

            if (temiz.StartsWith("MVL1-", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    // Substring(5) removes the prefix. Invalid Base64 throws FormatException,
                    // which lands in the catch below, as does any exception thrown during
                    // activation.
                    string base64 = temiz.Substring(5).Trim();
                    byte[] data = Convert.FromBase64String(base64);
                    string icerik = Encoding.UTF8.GetString(data);
                    string[] p = icerik.Split('|');
                    // The signature field is optional when splitting, but without it kurulanImza
                    // stays empty and cannot match any accepted value below.
                    if (p.Length < 4) { mesaj = "⛔ Eksik veya bozuk lisans paketi!"; return false; }

                    string kod = p[0].Trim().ToUpperInvariant();
                    string firma = p[1].Trim();
                    string vergi = p[2].Trim();
                    string adres = p[3].Trim();
                    string kurulanImza = p.Length >= 5 ? p[4].Trim().ToUpperInvariant() : "";

                    // The package code must be this machine's code or one of the two wildcard
                    // words. CihazKoduAl returns upper-case text, so upper-casing kod makes the
                    // match case-insensitive.
                    if (kod != cihazKodu && kod != "MASTER" && kod != "GENEL")
                    {
                        mesaj = "⛔ Bu lisans paketi başka bir bilgisayara (" + kod + ") aittir!\nBu bilgisayarın kodu: " + cihazKodu;
                        return false;
                    }

                    // The signature is checked against the hash of the package's own code, so a
                    // wildcard package needs the hash of that word, not of this machine's code.
                    string beklenenHashKodu = MaviHashHesapla(kod + "_POS_2026");
                    if (kurulanImza != beklenenHashKodu && kurulanImza != "YOUR_MASTER_CODE" && kurulanImza != "YOUR_SERVICE_PASSWORD")
                    {
                        mesaj = "⛔ Lisans imzası eşleşmedi! Lütfen Cihaz Kodunu (" + cihazKodu + ") doğru girdiğinizden emin olun.";
                        return false;
                    }

                    // Company fields come from the package, while the stored key is always
                    // recomputed from this machine's code, even for wildcard packages.
                    BuBilgisayariLisansla(firma, vergi, adres);
                    mesaj = $"✓ FİRMA MÜHRÜ VE LİSANS BAŞARIYLA AKTİF EDİLDİ!\n\n• Firma Ünvanı: {firma}\n• Vergi No: {vergi}\n• Adres / Tel: {adres}";
                    return true;
                }
                catch
                {
                    mesaj = "⛔ Lisans paketi çözülemedi! Kodu tam kopyaladığınızdan emin olun.";
                    return false;
                }
            }
            else
            {
                string normal = temiz.ToUpperInvariant();
                string uretilen = LisansUret(cihazKodu, "", "");
                // The generated key is compared after upper-casing, but the two literal codes are
                // compared case-sensitively with the trimmed input.
                if (normal == uretilen || temiz == "YOUR_MASTER_CODE" || temiz == "your_service_password")
                {
                    // Re-activates with the company fields already held, so they are only trimmed,
                    // copied to the registry and saved together with the key.
                    BuBilgisayariLisansla(MarketVeritabani.Veri.MarketAdi, MarketVeritabani.Veri.MarketVergiNo, MarketVeritabani.Veri.MarketAdresTel);
                    mesaj = "✓ Lisans başarıyla aktif edildi!";
                    return true;
                }
                mesaj = "⛔ Geçersiz Lisans Kodu!";
                return false;
            }
        }

        /// <summary>
        /// Checks without activating anything. Any text starting with the package prefix returns
        /// true without being decoded; such input is fully checked only in PaketiCozVeLisansla.
        /// </summary>
        public static bool AnahtarGecerliMi(string girilen, string firmaAdi = "", string vergiNo = "")
        {
            if (string.IsNullOrWhiteSpace(girilen)) return false;
            if (girilen.Trim().StartsWith("MVL1-", StringComparison.OrdinalIgnoreCase)) return true;
            string beklenen = LisansUret(CihazKoduAl(), "", "");
            return girilen.Trim().ToUpperInvariant() == beklenen || girilen.Trim() == "YOUR_MASTER_CODE" || girilen.Trim() == "your_service_password";
        }

        /// <summary>
        /// Has side effects: non-blank company values from the registry overwrite the in-memory
        /// data, and a matching single key missing from the list is added and saved. Returns true
        /// when either the single key or any list entry equals this machine's key after trim and
        /// upper-casing; entries for other machine codes are ignored.
        /// </summary>
        public static bool LisansliMi()
        {
            try
            {
                using (RegistryKey? key = Registry.CurrentUser.OpenSubKey(@"Software\SolteTec\RalroRa"))
                {
                    if (key != null)
                    {
                        string? kaydedilenFirma = key.GetValue("MuhurluFirma")?.ToString();
                        string? kaydedilenVergi = key.GetValue("MuhurluVergi")?.ToString();
                        string? kaydedilenAdres = key.GetValue("MuhurluAdres")?.ToString();
                        if (!string.IsNullOrWhiteSpace(kaydedilenFirma)) MarketVeritabani.Veri.MarketAdi = kaydedilenFirma;
                        if (!string.IsNullOrWhiteSpace(kaydedilenVergi)) MarketVeritabani.Veri.MarketVergiNo = kaydedilenVergi;
                        if (!string.IsNullOrWhiteSpace(kaydedilenAdres)) MarketVeritabani.Veri.MarketAdresTel = kaydedilenAdres;
                    }
                }
            }
            catch { }

            string beklenenAnahtar = LisansUret(CihazKoduAl(), "", "");

            // Keeps the list non-null for the Contains and Any calls that follow.
            MarketVeritabani.Veri.LisansAnahtarlari ??= new System.Collections.Generic.List<string>();
            // The single key field is checked first; copying it into the list keeps both stores
            // consistent for later checks.
            if (!string.IsNullOrWhiteSpace(MarketVeritabani.Veri.LisansAnahtari) && MarketVeritabani.Veri.LisansAnahtari.Trim().ToUpperInvariant() == beklenenAnahtar)
            {
                if (!MarketVeritabani.Veri.LisansAnahtarlari.Contains(beklenenAnahtar))
                {
                    MarketVeritabani.Veri.LisansAnahtarlari.Add(beklenenAnahtar);
                    MarketVeritabani.Kaydet();
                }
                return true;
            }

            return MarketVeritabani.Veri.LisansAnahtarlari.Any(x => x.Trim().ToUpperInvariant() == beklenenAnahtar);
        }

        /// <summary>
        /// Sets the company fields, stores this machine's key in both the single field and the list
        /// without duplicates, copies the fields to the registry and saves. A registry failure is
        /// swallowed, and the database save still runs.
        /// </summary>
        public static void BuBilgisayariLisansla(string firmaAdi, string vergiNo, string adresTel)
        {
            MarketVeritabani.Veri.MarketAdi = firmaAdi.Trim();
            MarketVeritabani.Veri.MarketVergiNo = vergiNo.Trim();
            MarketVeritabani.Veri.MarketAdresTel = adresTel.Trim();
            string lisans = LisansUret(CihazKoduAl(), "", "");
            MarketVeritabani.Veri.LisansAnahtarlari ??= new System.Collections.Generic.List<string>();
            MarketVeritabani.Veri.LisansAnahtari = lisans;
            if (!MarketVeritabani.Veri.LisansAnahtarlari.Contains(lisans)) MarketVeritabani.Veri.LisansAnahtarlari.Add(lisans);
            
            try
            {
                // CreateSubKey opens the key or creates it; LisansliMi reads these three values
                // back on the next check.
                using (RegistryKey? key = Registry.CurrentUser.CreateSubKey(@"Software\SolteTec\RalroRa"))
                {
                    key?.SetValue("MuhurluFirma", MarketVeritabani.Veri.MarketAdi);
                    key?.SetValue("MuhurluVergi", MarketVeritabani.Veri.MarketVergiNo);
                    key?.SetValue("MuhurluAdres", MarketVeritabani.Veri.MarketAdresTel);
                }
            }
            catch { }

            MarketVeritabani.Kaydet();
        }
    }

    public class MarketLisansForm : MarketDialogBase
    {
        public MarketLisansForm()
        {
            MarketVeritabani.Veri.LisansAnahtarlari ??= new System.Collections.Generic.List<string>();
            // Counts every stored key, which can include keys of other machine codes, not just
            // this one.
            int kayitliKasa = MarketVeritabani.Veri.LisansAnahtarlari.Count;
            // Called before the label text is built, because LisansliMi loads the company fields
            // from the registry into the data shown below.
            bool lisanslimi = MarketLisans.LisansliMi();

            Kur("🔒 MAVİ BİLİŞİM - Kurumsal Lisans & Firma Mührü",
                "Durum: " + (lisanslimi ? "✓ LİSANSLI VE MÜHÜRLÜ TERMİNAL" : "⚠️ DEMO SÜRÜM") + $"  |  Ağdaki Kasa: {kayitliKasa} PC",
                560, 470, Form1.RenkAktifTab);

            // The device code is shown read-only so it can be copied and sent off to obtain a
            // package.
            var tDonanim = Alan("1. Bu Bilgisayarın Donanım Kodu (Mavi Bilişim'e İletin):", 12, MarketLisans.CihazKoduAl());
            tDonanim.ReadOnly = true; tDonanim.BackColor = Color.FromArgb(254, 249, 195); tDonanim.Font = new Font("Consolas", 12, FontStyle.Bold);

            var tKey = Alan("2. MAVİ BİLİŞİM Lisans & Firma Mühür Kodunu Buraya Yapıştırın:", 76, "");
            tKey.PlaceholderText = "MVL1-... ile başlayan Mühür Kodunu buraya yapıştırın...";
            tKey.Font = new Font("Consolas", 10, FontStyle.Bold);

            Panel pnlMuhurBilgi = new Panel { Location = new Point(20, 145), Size = new Size(ClientSize.Width - 45, 135), BackColor = Color.FromArgb(241, 245, 249), Padding = new Padding(12) };
            pnlMuhurBilgi.Paint += (s, e) => {
                using (Pen p = new Pen(Color.FromArgb(203, 213, 225), 1f)) e.Graphics.DrawRectangle(p, 0, 0, pnlMuhurBilgi.Width - 1, pnlMuhurBilgi.Height - 1);
            };
            // The text is built once at construction; it is not refreshed, and the dialog closes
            // after a successful activation.
            var lblMuhurBilgi = new Label { Text = $"🏢 LİSANSLI FİRMA BİLGİLERİ (OTOMATİK GÖMÜLÜR):\n\n• Firma Ünvanı : {MarketVeritabani.Veri.MarketAdi}\n• Vergi No     : {MarketVeritabani.Veri.MarketVergiNo}\n• Adres / Tel  : {MarketVeritabani.Veri.MarketAdresTel}", Dock = DockStyle.Fill, Font = new Font("Segoe UI", 9.25f, FontStyle.Bold), ForeColor = Color.FromArgb(30, 41, 59) };
            pnlMuhurBilgi.Controls.Add(lblMuhurBilgi);
            PnlGovde.Controls.Add(pnlMuhurBilgi);

            var btn = AltButonlar("🔑 KODU ÇÖZ, FİRMAYI MÜHÜRLE VE LİSANLA", 0, Form1.RenkYesil);
            this.AcceptButton = btn;

            // On success the dialog closes with OK; on failure it stays open so the code can be
            // corrected and tried again.
            btn.Click += (s, e) =>
            {
                if (MarketLisans.PaketiCozVeLisansla(tKey.Text, out string sonucMesaj))
                {
                    MessageBox.Show(sonucMesaj, "MAVİ BİLİŞİM LİSANS MERKEZİ", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    this.DialogResult = DialogResult.OK; this.Close();
                }
                else MessageBox.Show(sonucMesaj, "Lisans Hatası", MessageBoxButtons.OK, MessageBoxIcon.Error);
            };
        }
    }

    /// <summary>
    /// Onaylandi becomes true only after a password is accepted, so callers can check it once the
    /// dialog closes.
    /// </summary>
    public class ServisModulKilitForm : MarketDialogBase
    {
        public bool Onaylandi { get; private set; }
        public ServisModulKilitForm(string modulAdi, string modulKodu)
        {
            Kur("🔒 " + modulAdi + " - Yetkili Servis Kilidi", "Bu gelişmiş modül MAVİ BİLİŞİM ek lisans / servis paketine tabidir", 540, 390, Form1.RenkKirmizi);

            Panel pnlUyari = new Panel { Location = new Point(20, 12), Size = new Size(495, 85), BackColor = Color.FromArgb(254, 242, 242), Padding = new Padding(12) };
            pnlUyari.Paint += (s, e) => { using (Pen p = new Pen(Form1.RenkKirmizi, 1.5f)) e.Graphics.DrawRectangle(p, 0, 0, pnlUyari.Width - 1, pnlUyari.Height - 1); };
            var lblUyari = new Label { Text = "⛔ " + modulAdi.ToUpper() + " MODÜLÜ KİLİTLİ!\nBu özelliği aktif etmek için lütfen MAVİ BİLİŞİM teknik servisi ile\niletişime geçerek Ek Modül / Servis Aktivasyonu talep ediniz.", Location = new Point(12, 10), AutoSize = true, Font = new Font("Segoe UI", 9f, FontStyle.Bold), ForeColor = Form1.RenkKirmizi };
            pnlUyari.Controls.Add(lblUyari);
            PnlGovde.Controls.Add(pnlUyari);

            var tCihazKodu = Alan("Teknik Servise İletilecek Cihaz Kodu:", 112, MarketLisans.CihazKoduAl());
            tCihazKodu.ReadOnly = true; tCihazKodu.BackColor = Color.FromArgb(254, 249, 195);
            var tSifre = Alan("MAVİ BİLİŞİM Servis Şifresi veya Modül Anahtarı:", 175, "");

            var btn = AltButonlar("🔓 MODÜL KİLİDİNİ AÇ VE AKTİF ET", 0, Form1.RenkYesil);
            this.AcceptButton = btn;

            btn.Click += (s, e) =>
            {
                string girilen = tSifre.Text.Trim();
                // Recomputed on each click from this machine's code and the module code given to
                // the constructor.
                string beklenen = MarketLisans.ModulSifresiUret(MarketLisans.CihazKoduAl(), modulKodu);
                
                // The module key is compared after upper-casing the input; the two literal
                // passwords are compared case-sensitively.
                if (girilen == "your_service_password" || girilen == "YOUR_MASTER_CODE" || (girilen.ToUpperInvariant() == beklenen))
                {
                    // Only these four module codes set a flag; any other code is still saved and
                    // reported as unlocked without changing any flag.
                    if (modulKodu == "NET") MarketVeritabani.Veri.CokluKasaModuluAktif = true;
                    if (modulKodu == "OKC") MarketVeritabani.Veri.YazarkasaModuluAktif = true;
                    if (modulKodu == "TRZ") MarketVeritabani.Veri.TeraziModuluAktif = true;
                    if (modulKodu == "CLD") MarketVeritabani.Veri.BulutYedekModuluAktif = true;
                    
                    MarketVeritabani.Kaydet();
                    Onaylandi = true;
                    MessageBox.Show("✓ " + modulAdi + " servis kilidi başarıyla açıldı!", "MAVİ BİLİŞİM YETKİLİ SERVİS", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    this.DialogResult = DialogResult.OK; this.Close();
                }
                else MessageBox.Show("⛔ Hatalı Servis Şifresi veya Modül Anahtarı!\nBu işlem yalnızca MAVİ BİLİŞİM yetkilisi tarafından yapılabilir.", "Yetkisiz Erişim", MessageBoxButtons.OK, MessageBoxIcon.Error);
            };
        }
    }

    /// <summary>
    /// Edits the cash register settings; nothing reaches the database until the save button is
    /// pressed.
    /// </summary>
    public class YazarkasaEntegrasyonForm : MarketDialogBase
    {
        public YazarkasaEntegrasyonForm()
        {
            Kur("🏧 Yeni Nesil Yazarkasa POS (ÖKC / GMP3) Entegrasyonu", "Beko, Ingenico, Hugin, Paygo ve Inpos haberleşme parametreleri", 560, 480, Form1.RenkTeal);
            var chkAktif = new CheckBox { Text = "⚡ Satış Sonunda Yazarkasa POS Cihazına Otomatik Mali Fiş Gönder", Checked = MarketVeritabani.Veri.YazarkasaAktif, Location = new Point(20, 14), AutoSize = true, Font = new Font("Segoe UI", 9.5f, FontStyle.Bold), ForeColor = Form1.RenkTeal };
            var l1 = new Label { Text = "Yazarkasa POS (ÖKC) Cihaz Markası:", Location = new Point(20, 50), AutoSize = true, Font = new Font("Segoe UI", 9f, FontStyle.Bold) };
            var cmbMarka = new ComboBox { Location = new Point(20, 72), Width = 500, Font = new Font("Segoe UI", 10f, FontStyle.Bold), DropDownStyle = ComboBoxStyle.DropDownList };
            cmbMarka.Items.AddRange(new object[] { "Hugin (GMP3 / Ethernet & COM SDK)", "Ingenico (Move 5000F / iWE280 - GMP3 Eşleştirme)", "Beko / Token (220TR / 300TR / X30TR - GMP3)", "Inpos (M530 / M550 - Seri Port & Ethernet)", "Paygo / Profilo / Vera (Standart ÖKC Protokolü)" });
            // Restores the saved brand by matching text against the fixed items of the drop-down
            // list.
            cmbMarka.Text = MarketVeritabani.Veri.YazarkasaMarka;

            var l2 = new Label { Text = "Haberleşme / Bağlantı Türü:", Location = new Point(20, 114), AutoSize = true, Font = new Font("Segoe UI", 9f, FontStyle.Bold) };
            var cmbTur = new ComboBox { Location = new Point(20, 136), Width = 240, Font = new Font("Segoe UI", 10f), DropDownStyle = ComboBoxStyle.DropDownList };
            cmbTur.Items.AddRange(new object[] { "Ethernet (TCP/IP)", "USB / Seri Port (COM1-COM9)" });
            cmbTur.Text = MarketVeritabani.Veri.YazarkasaBaglantiTuru;

            var l3 = new Label { Text = "Cihaz IP:Port veya COM Port:", Location = new Point(275, 114), AutoSize = true, Font = new Font("Segoe UI", 9f, FontStyle.Bold) };
            var tIpPort = new TextBox { Text = MarketVeritabani.Veri.YazarkasaIpPort, Location = new Point(275, 136), Width = 245, Font = new Font("Consolas", 11f, FontStyle.Bold), BackColor = Color.FromArgb(254, 249, 195) };

            var btnTest = new Button { Text = "📡 YAZARKASA BAĞLANTI & EŞLEŞTİRME TESTİ YAP (PING / GMP3)", Location = new Point(20, 185), Size = new Size(500, 42), BackColor = Color.FromArgb(30, 41, 59), ForeColor = Color.White, Font = new Font("Segoe UI", 9.25f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            btnTest.FlatAppearance.BorderSize = 0;
            btnTest.Click += (s, e) => {
                // The test uses the current, unsaved field values, so settings can be tried before
                // they are saved.
                bool basarili = EvrenselYazarkasaMotoru.BaglantiTestiYap(cmbTur.Text, tIpPort.Text.Trim(), out string rapor);
                MessageBox.Show(rapor, "Yazarkasa POS Canlı Bağlantı Testi | MAVİ BİLİŞİM", MessageBoxButtons.OK, basarili ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
            };

            var lblNotlar = new Label { Text = "💡 BİLGİ: Mahalle marketi ve şarküterilerde bilgi fişi termal yazıcıdan basılır.\nResmi ÖKC bağlantısı istendiğinde ilgili markanın GMP3 .dll dosyası program klasörüne\natılarak bu ekrandan tek tıkla devreye alınır.", Location = new Point(20, 242), AutoSize = true, Font = new Font("Segoe UI", 8.5f), ForeColor = Color.DimGray };

            PnlGovde.Controls.AddRange(new Control[] { chkAktif, l1, cmbMarka, l2, cmbTur, l3, tIpPort, btnTest, lblNotlar });
            var btn = AltButonlar("✓ YAZARKASA AYARLARINI KAYDET", 0, Form1.RenkYesil);
            // Copies all four fields into the shared data, saves and closes without setting a
            // DialogResult.
            btn.Click += (s, e) => {
                MarketVeritabani.Veri.YazarkasaAktif = chkAktif.Checked;
                MarketVeritabani.Veri.YazarkasaMarka = cmbMarka.Text;
                MarketVeritabani.Veri.YazarkasaBaglantiTuru = cmbTur.Text;
                MarketVeritabani.Veri.YazarkasaIpPort = tIpPort.Text.Trim();
                MarketVeritabani.Kaydet();
                MessageBox.Show("Yazarkasa POS (ÖKC) parametreleri kaydedildi!", "MAVİ BİLİŞİM");
                this.Close();
            };
        }
    }
}
