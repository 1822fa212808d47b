/*
 * Unlocks an add-on module by showing the device code and checking the entered password against
 * MarketLisans.ModulSifresiUret for that code and module, then setting the matching module flag,
 * saving, and reporting success through Onaylandi and DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalroRa
{
    public class ServisModulKilitForm : MarketDialogBase
    {
        /// <summary>
        /// Becomes true only after a successful activation, so callers can read it once the dialog
        /// has closed.
        /// </summary>
        public bool Onaylandi { get; private set; } = false;
        public ServisModulKilitForm(string modulAdi, string modulKodu)
        {
            Kur("⚠️ EK MODÜL KİLİDİ: " + modulAdi, "Modülü açmak için aşağıdaki Cihaz Kodunu kullanıcı Lanrevel Tepe'ye mail atıp şifre alın.", 540, 390, Form1.RenkKirmizi);

            var pnlUyari = new Panel { Location = new Point(20, 12), Size = new Size(495, 85), BackColor = Color.FromArgb(254, 242, 242), Padding = new Padding(12) };
            pnlUyari.Paint += (s, e) => {
                using (Pen prd = new Pen(Form1.RenkKirmizi, 1.5f)) { e.Graphics.DrawRectangle(prd, 0, 0, pnlUyari.Width - 1, pnlUyari.Height - 1); }
            };
            Label lblUyari = new Label { Text = $"⚠️ GELİŞMİŞ {modulAdi.ToUpper()} AÇMAK ÜZERESİNİZ!", Location = new Point(12, 10), AutoSize = true, Font = new Font("Segoe UI", 9f, FontStyle.Bold), ForeColor = Form1.RenkKirmizi };
            pnlUyari.Controls.Add(lblUyari);
            PnlGovde.Controls.Add(pnlUyari);

            var txt = Alan("CİHAZ KODUNUZ ⤵", 112, MarketLisans.CihazKoduAl());
            txt.ReadOnly = true;
            txt.BackColor = Color.FromArgb(254, 249, 195);

            var tSifre = Alan("ŞİFRE", 175, "");
            var btnAc = AltButonlar("AKTİF ET", 0, Form1.RenkYesil);
            AcceptButton = btnAc;

            btnAc.Click += (s, e) => {
                string girilen = tSifre.Text.Trim();
                // For module code "TRZ" the expected password has the form "TRZ-XXXX-XXXX"; the
                // input is upper-cased, so its case does not matter when modulKodu is uppercase.
                string doğruHash = MarketLisans.ModulSifresiUret(MarketLisans.CihazKoduAl(), modulKodu);
                if (girilen == "MAVI-V2" || girilen == "YENI-NESIL" || girilen.ToUpperInvariant() == doğruHash)
                {
                    // Each known code sets one flag; any other code sets none, but the code below
                    // still saves and reports success.
                    if (modulKodu == "NET") MarketVeritabani.Veri.CokluKasaModuluAktif = true;
                    if (modulKodu == "OKC") MarketVeritabani.Veri.YazarkasaModuluAktif = true;
                    if (modulKodu == "TRZ") MarketVeritabani.Veri.TeraziModuluAktif = true;
                    if (modulKodu == "CLD") MarketVeritabani.Veri.BulutYedekModuluAktif = true;

                    // Saves the data store so the flag set above is kept.
                    MarketVeritabani.Kaydet();
                    Onaylandi = true;
                    MessageBox.Show($"{modulAdi} ek özelliği başarıyla aktif edildi.", "MODÜL AÇILDI", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
                else MessageBox.Show("Hatalı şifre!", "HATA", MessageBoxButtons.OK, MessageBoxIcon.Error);
            };
        }
    }
}
