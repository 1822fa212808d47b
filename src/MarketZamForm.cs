/*
 * Adjusts the selling price of one product, or of every product in MarketVeritabani.Veri.Urunler
 * when none is passed, by a percentage or by a fixed amount. The raise and lower buttons share one
 * local routine. It parses the entered value, changes SatisFiyati in place on each target, writes
 * a log entry and closes the dialog. The cancel button closes without changing anything.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalroRa
{
    public class MarketZamForm : MarketDialogBase
    {
        public MarketZamForm(MarketUrun tekUrun)
        {
            Kur(tekUrun != null ? va.aff.pu() + tekUrun.UrunAdi : va.aff.pU(), va.aff.pV(), 460, 310, Form1.RenkMor);

            RadioButton rbYuzde = new RadioButton { Text = va.aff.pv(), Location = new Point(20, 15), AutoSize = true, Checked = true, Font = new Font(va.aff.K(), 9.5f, FontStyle.Bold) };
            RadioButton rbTL = new RadioButton { Text = va.aff.pW(), Location = new Point(190, 15), AutoSize = true, Font = new Font(va.aff.K(), 9.5f, FontStyle.Bold) };
            TextBox txtDeger = Alan(va.aff.pw(), 52, va.aff.Ka());

            Button btnOrtalama = new Button { Text = va.aff.pX(), Location = new Point(20, 120), Size = new Size(195, 44), BackColor = Form1.RenkYesil, ForeColor = Color.White, Font = new Font(va.aff.K(), 9.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat };
            Button btnDusur = new Button { Text = va.aff.px(), Location = new Point(225, 120), Size = new Size(195, 44), BackColor = Form1.RenkKirmizi, ForeColor = Color.White, Font = new Font(va.aff.K(), 9.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat };

            // zam set to true raises prices and false lowers them. If the input does not parse, or
            // is zero or negative, the routine returns silently and the dialog stays open.
            void TopluZamUygula(bool zam)
            {
                if (!decimal.TryParse(txtDeger.Text.Replace(va.aff.Cu(), va.aff.CL()), out decimal x) || x <= 0) return;
                // A null tekUrun targets the whole product list. Otherwise tekUrun is wrapped in a
                // one-item list so the same loop serves both cases.
                var hedefler = tekUrun == null ? MarketVeritabani.Veri.Urunler : new System.Collections.Generic.List<MarketUrun> { tekUrun };
                // Percent mode scales by each product's own price: 25.00 at 10 gives 2.50, so a
                // raise yields 27.50. Fixed mode applies x directly, so lowering 25.00 by 30 gives
                // -5, which is clamped to 0. Math.Round on decimals uses banker's rounding, so
                // 10.005 becomes 10.00.
                foreach (var p in hedefler) { var artis = rbYuzde.Checked ? (p.SatisFiyati * (x / 100m)) : x; p.SatisFiyati = zam ? Math.Round(p.SatisFiyati + artis, 2) : Math.Max(0m, Math.Round(p.SatisFiyati - artis, 2)); }
                
                var logKey = va.aff.uJ();
                MarketVeritabani.LogEkle(logKey, $"{(zam ? va.aff.uK() : va.aff.uj())}{va.aff.uk()}{x}{(rbYuzde.Checked ? va.aff.Ks() : va.aff.cd())}{va.aff.Lo()}", va.aff.BM());
                this.Close();
            }

            btnOrtalama.Click += (s, e) => TopluZamUygula(true);
            btnDusur.Click += (s, e) => TopluZamUygula(false);
            PnlGovde.Controls.AddRange(new Control[] { rbYuzde, rbTL, btnOrtalama, btnDusur });
            
            Button btnIptal = AltButonlar(va.aff.aN(), 0, Color.Gray); 
            // Closes without touching any prices or writing a log entry.
            btnIptal.Click += (s, e) => this.Close();
        }
    }
}
