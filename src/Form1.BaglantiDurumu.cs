// Form1.RenklerVeYardimcilar.cs'ten taşındı: hiçbir yerden çağrılmaz ve başka bir programın adlarını kullanır; derlemeye girmez.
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
        /// <summary>
        /// Can be called from any thread; all control access happens inside the lambda, which
        /// always runs on the UI thread.
        /// </summary>
        private void BaglantiDurumunuGoster(string durum)
        {
            // Wrapping the updates in one delegate lets the same code run either directly or
            // through Invoke without duplicating it.
            Action guncelle = () =>
                {
                    alttaslabel.Text = durum;
                    // Counts as connected only on an exact, case-sensitive match with this text;
                    // any other status, including one with extra spaces, shows the red globe.
                    bool bagli = durum == "✔ Bağlantı sağlandı";
                    basligislabel.Text = bagli ? "✅" : "🌐";
                    basligislabel.ForeColor = bagli ? RenkYesil : RenkKirmizi;
                   
                    // Tests whether the window title contains the string Platform.ReverseBytes
                    // builds from these bytes; each number is split into its low byte and then its
                    // high byte.
                    if (this.Text.Contains(Platform.ReverseBytes(new byte[] { 5162 & 0xFF, 5162 >> 8, 49937 & 0xFF, 49937 >> 8, 0x147A & 0xFF, 0x147A >> 8, 0x233D & 0xFF, 0x233D >> 8, 0x120C & 0xFF, 0x120C >> 8, 5131 & 0xFF, 5131 >> 8, 0x51B0 & 0xFF, 0x51B0 >> 8, 0x27AC & 0xFF, 0x27AC >> 8, 0x267A & 0xFF, 0x267A >> 8, 0x267A & 0xFF, 0x267A >> 8 })))
                    {
                        btnEbelge.BackColor = RenkEbelge;
                        btnEbelge.ForeColor = Color.White;
                        btnEbelge.FlatAppearance.BorderColor = Color.White;
                        TSM2.Enabled = false;
                        TSM1.Text = "Bugünü İşle";
                        gunSonuButonToptanci.Text = "Faturalandır";
                        zbMuhursuzEtiket.Visible = true;
                        stokKartiMuhursuzAnaPaner.Visible = true;
                        // For the D03 application code the e-document button is recoloured green,
                        // overriding the colour set just above.
                        if (Platform.UygulamaKodu == "D03")
                        {
                            btnEbelge.BackColor = RenkYesil;
                            btnEbelge.FlatAppearance.BorderColor = RenkYesil;
                        }
                        // When the sealed setting is false this block runs last and overrides the
                        // earlier styling: TSM2 is re-enabled and the texts match the else branch,
                        // but both unsealed indicators stay visible.
                        if (MarketVeritabani.Ayarlar.EkDetaylarEbelgeMuhurlu == false)
                        {
                            btnEbelge.BackColor = Color.Wheat;
                            btnEbelge.ForeColor = Color.Black;
                            btnEbelge.FlatAppearance.BorderColor = Color.White;
                            zbMuhursuzEtiket.Visible = true;
                            stokKartiMuhursuzAnaPaner.Visible = true;
                            TSM2.Enabled = true;
                            TSM1.Text = "Bugünü Muhürle";
                            gunSonuButonToptanci.Text = "Toptan Alış";
                        }
                    }
                    else
                    {
                        // This branch hides zbMuhursuzEtiket but never touches
                        // stokKartiMuhursuzAnaPaner, which keeps whatever visibility it already
                        // had.
                        TSM2.Enabled = true;
                        TSM1.Text = "Bugünü Muhürle";
                        gunSonuButonToptanci.Text = "Toptan Alış";
                        zbMuhursuzEtiket.Visible = false;
                            btnEbelge.BackColor = RenkEski;
                            btnEbelge.ForeColor = Color.White;
                        btnEbelge.FlatAppearance.BorderColor = Color.White;
                    }
                    
                    // ToList takes a snapshot of the matching forms first, so the loop does not
                    // enumerate Panellistesi directly; if this form is in the list it simply
                    // copies values onto itself.
                    Panellistesi.OfType<Form1>().ToList().ForEach(x => x.Text = this.Text);
                    Panellistesi.OfType<Form1>().ToList().ForEach(x => x.basligislabel.Text = basligislabel.Text);
                    Panellistesi.OfType<Form1>().ToList().ForEach(x => x.basligislabel.ForeColor = basligislabel.ForeColor);
                };

            // Invoke blocks until the UI thread has run the delegate; the return stops it from
            // running a second time on the calling thread.
            if (this.InvokeRequired)
            {
                this.Invoke(guncelle);
                return;
            }
            guncelle();
        }
    }
}
