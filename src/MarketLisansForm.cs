/*
 * Shows the license dialog with the read-only device code, a field for the license package or key,
 * and the company details tied to the license, and passes the entered text to
 * MarketLisans.PaketiCozVeLisansla when the button is pressed.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace RalroRa
{
    public class MarketLisansForm : MarketDialogBase
    {
        public MarketLisansForm()
        {
            if (MarketVeritabani.Veri.LisansAnahtarlari == null) MarketVeritabani.Veri.LisansAnahtarlari = new List<string>();
            // The count is read before LisansliMi runs, and LisansliMi can add the expected key to
            // the list, so the header may show one fewer than is stored afterwards.
            int aktifLisansSayisi = MarketVeritabani.Veri.LisansAnahtarlari.Count;
            bool lisansliMi = MarketLisans.LisansliMi();

            Kur("DerinPOS Kurumsal Lisanslama & Cihaz Aktivasyon", $"Durum: {(lisansliMi ? "LİSANSLI TİCARİ KOPYA" : "DENEME SÜRÜMÜ")}  |  Bu bilgisayarda aktif kayıtlı {aktifLisansSayisi} ayrı satış modülü bulunuyor.", 560, 470, Form1.RenkAktifTab);

            var tKod = Alan("BİLGİSAYARINIZIN CİHAZ KODU (LİSANS ANAHTARI):", 12, MarketLisans.CihazKoduAl());
            // Read-only so the user copies the code to request a key instead of editing it.
            tKod.ReadOnly = true;
            tKod.BackColor = Color.FromArgb(254, 249, 195);
            tKod.Font = new Font("Consolas", 12f, FontStyle.Bold);

            var tKey = Alan("LİSANS PAKETİ ŞİFRESİ (NEW NESIL LSNB64 ANAHTARI)", 76, "");
            tKey.PlaceholderText = "Mesajdaki LSNB64:eyJrb2R1... şifresini buraya yapıştırın";
            tKey.Font = new Font("Consolas", 10f, FontStyle.Bold);

            var pnlMuhurBilgi = new Panel
            {
                Location = new Point(20, 145),
                Size = new Size(ClientSize.Width - 45, 135),
                BackColor = Color.FromArgb(241, 245, 249),
                Padding = new Padding(12)
            };
            pnlMuhurBilgi.Paint += (s, e) =>
            {
                using (Pen pkalem = new Pen(Color.FromArgb(203, 213, 225), 1))
                {
                    // Width - 1 and Height - 1 keep the right and bottom edges of the 1-pixel
                    // border inside the panel.
                    e.Graphics.DrawRectangle(pkalem, 0, 0, pnlMuhurBilgi.Width - 1, pnlMuhurBilgi.Height - 1);
                }
            };

            Label lblMuhurBilgi = new Label();
            // Built after LisansliMi has run, so company fields that LisansliMi restored from the
            // registry already appear here.
            lblMuhurBilgi.Text = $"LİSANSA BAĞLI TİCARİ ÜNVAN BİLGİLERİ (SATIŞ FİŞ MÜHRÜ):\nFİRMA ÜNVANI: {MarketVeritabani.Veri.MarketAdi}\nVERGİ / T.C. NO: {MarketVeritabani.Veri.MarketVergiNo}\nADRES / TEL: {MarketVeritabani.Veri.MarketAdresTel}";
            lblMuhurBilgi.Dock = DockStyle.Fill;
            lblMuhurBilgi.Font = new Font("Segoe UI", 9.25f, FontStyle.Bold);
            lblMuhurBilgi.ForeColor = Color.FromArgb(30, 41, 59);
            pnlMuhurBilgi.Controls.Add(lblMuhurBilgi);
            PnlGovde.Controls.Add(pnlMuhurBilgi);

            var btnLisansla = AltButonlar("PAKETİ ÇÖZ VE LİSANSI AKTİF ET", 0, Form1.RenkYesil);
            // Pressing Enter in the dialog triggers activation.
            AcceptButton = btnLisansla;
            btnLisansla.Click += (s, e) =>
            {
                // On success the dialog closes with DialogResult.OK; on failure it stays open and
                // shows the message, so the user can correct the entry.
                if (MarketLisans.PaketiCozVeLisansla(tKey.Text, out string msj))
                {
                    MessageBox.Show(msj, "SİSTEM LİSANS YÖNETİMİ", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
                else MessageBox.Show(msj, "GÜVENLİK VE ŞİFRE HATASI!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            };
        }
    }
}
