/*
 * Edits the scale settings kept in MarketVeritabani.Veri: the TeraziOtomatikSor flag, a port name
 * and a baud rate, each shown with its stored value. The save button writes all three back,
 * persists them with MarketVeritabani.Kaydet, shows a message and closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalroRa
{
    public class TeraziAyarlariForm : MarketDialogBase
    {
        public TeraziAyarlariForm()
        {
            Kur(va.aff.NQ(), va.aff.Nq(), 560, 440, Color.FromArgb(202, 138, 4));

            var chkOto = new CheckBox
            {
                Text = va.aff.NR(),
                Checked = MarketVeritabani.Veri.TeraziOtomatikSor,
                Location = new Point(20, 16),
                AutoSize = true,
                Font = new Font(va.aff.K(), 9.25f, FontStyle.Bold),
                ForeColor = Form1.RenkKoyuBar
            };

            var tPort = Alan(va.aff.Nr(), 55, MarketVeritabani.Veri.TeraziComPort);
            var tBaud = Alan(va.aff.NS(), 118, MarketVeritabani.Veri.TeraziBaudRate.ToString());

            Label z = new Label { Text = va.aff.Ns(), Location = new Point(20, 190), AutoSize = true, Font = new Font(va.aff.K(), 8.75f, FontStyle.Bold), ForeColor = Color.FromArgb(71, 85, 105) };

            PnlGovde.Controls.AddRange(new Control[] { chkOto, z });

            var btn = AltButonlar(va.aff.NT(), 0, Form1.RenkYesil);
            btn.Click += (s, e) =>
            {
                MarketVeritabani.Veri.TeraziOtomatikSor = chkOto.Checked;
                // Trimmed and upper-cased, so " com3 " is stored as COM3.
                MarketVeritabani.Veri.TeraziComPort = tPort.Text.Trim().ToUpper();

                // Unparsable text leaves baud at 0, which falls back to 9600 like any negative
                // value; a valid entry such as 19200 is kept as typed.
                int.TryParse(tBaud.Text.Trim(), out int baud);
                MarketVeritabani.Veri.TeraziBaudRate = baud > 0 ? baud : 9600;

                MarketVeritabani.Kaydet();

                MessageBox.Show(va.aff.tp(), va.aff.h(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
            };
        }
    }
}
