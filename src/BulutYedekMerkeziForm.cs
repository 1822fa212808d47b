/*
 * Builds the cloud backup dialog: a status panel with the market name and last backup time, a
 * checkbox that stores the back-up-on-close setting, and two buttons that run an immediate backup
 * or a restore through MaviBulutYedekMotoru. All values are read from and written to the shared
 * MarketVeritabani.Veri object, and the status label is re-read from it after each backup. A
 * successful restore sets DialogResult.OK, which closes the dialog when it was opened with
 * ShowDialog and reports OK to the caller.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalroRa
{
    public class BulutYedekMerkeziForm : MarketDialogBase
    {
        public BulutYedekMerkeziForm()
        {
            // Read once so the subtitle and the status label show the same value when the dialog
            // opens.
            string sonY = MarketVeritabani.Veri.SonBulutYedekTarihi;
            // The subtitle is built here only; after a backup lblSonYedek is refreshed but this
            // text is not.
            Kur(Metinler.BulutMerkez.BASLIK, Metinler.BulutMerkez.CihazAltSatir(MarketLisans.CihazKoduAl(), sonY), 600, 420, Color.FromArgb(2, 132, 199));

            // Every block is placed at fixed coordinates, and the lowest one ends at y = 278 (230
            // + 48), so the body is not made scrollable.
            PnlGovde.AutoScroll = false;
            // Shared width for all four blocks. At x = 20 each one spans 20 to 580, which leaves a
            // 20 px margin on both sides of the 600 width passed to Kur.
            int w = 560;

            Panel pnlDurum = new Panel
            {
                Location = new Point(20, 16),
                Size = new Size(w, 92),
                BackColor = Color.FromArgb(240, 249, 255)
            };
            // The border is drawn at Width - 1 and Height - 1 so its right and bottom edges stay
            // inside the client area. The 6 px accent stripe covers the left edge. The pen and
            // brush are disposed after every paint.
            pnlDurum.Paint += (s, e) =>
            {
                using (Pen pen = new Pen(Color.FromArgb(56, 189, 248), 1.5f))
                    e.Graphics.DrawRectangle(pen, 0, 0, pnlDurum.Width - 1, pnlDurum.Height - 1);
                using (SolidBrush accent = new SolidBrush(Color.FromArgb(2, 132, 199)))
                    e.Graphics.FillRectangle(accent, 0, 0, 6, pnlDurum.Height);
            };

            Label lblDurumBaslik = new Label
            {
                Text = Metinler.BulutMerkez.DurumBaslik,
                Location = new Point(16, 12),
                AutoSize = true,
                Font = new Font(TemaRenkleri.AnaFont, 9.75f, FontStyle.Bold),
                ForeColor = Color.FromArgb(3, 105, 161),
                UseMnemonic = false
            };
            Label lblMarket = new Label
            {
                Text = Metinler.BulutMerkez.DurumMarket(MarketVeritabani.Veri.MarketAdi),
                Location = new Point(18, 38),
                AutoSize = true,
                Font = new Font(TemaRenkleri.AnaFont, 9.0f, FontStyle.Bold),
                ForeColor = Color.FromArgb(15, 23, 42),
                UseMnemonic = false
            };
            Label lblSonYedek = new Label
            {
                Text = Metinler.BulutMerkez.DurumSon(sonY),
                Location = new Point(18, 62),
                AutoSize = true,
                Font = new Font(TemaRenkleri.AnaFont, 9.0f, FontStyle.Bold),
                ForeColor = Form1.RenkYesil,
                UseMnemonic = false
            };
            pnlDurum.Controls.AddRange(new Control[] { lblDurumBaslik, lblMarket, lblSonYedek });

            Panel pnlOtoKutu = new Panel
            {
                Location = new Point(20, 118),
                Size = new Size(w, 40),
                BackColor = Color.FromArgb(248, 250, 252)
            };
            pnlOtoKutu.Paint += (s, e) =>
            {
                using (Pen pen = new Pen(Color.FromArgb(226, 232, 240), 1f))
                    e.Graphics.DrawRectangle(pen, 0, 0, pnlOtoKutu.Width - 1, pnlOtoKutu.Height - 1);
            };
            CheckBox chkOto = new CheckBox
            {
                Text = Metinler.BulutMerkez.OtoModalTam(),
                Checked = MarketVeritabani.Veri.KapanistaOtomatikBulutYedek,
                Location = new Point(12, 9),
                AutoSize = true,
                Font = new Font(TemaRenkleri.AnaFont, 9.25f, FontStyle.Bold),
                ForeColor = Form1.RenkKoyuBar,
                Cursor = Cursors.Hand
            };
            // Checked was set in the initializer before this handler was attached, so loading the
            // dialog does not trigger a save. After that, every toggle writes to the shared data
            // and saves at once.
            chkOto.CheckedChanged += (s, e) =>
            {
                MarketVeritabani.Veri.KapanistaOtomatikBulutYedek = chkOto.Checked;
                MarketVeritabani.Kaydet();
            };
            pnlOtoKutu.Controls.Add(chkOto);

            Button btnSimdiYedekle = new Button
            {
                Text = Metinler.BulutMerkez.YEDEKLE_SIMDI,
                Location = new Point(20, 170),
                Size = new Size(w, 50),
                BackColor = Form1.RenkYesil,
                ForeColor = Color.White,
                Font = new Font(TemaRenkleri.AnaFont, 10f, FontStyle.Bold),
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand,
                UseMnemonic = false
            };
            btnSimdiYedekle.FlatAppearance.BorderSize = 0;
            // The button stays disabled while the await runs, so repeated clicks cannot start a
            // second backup in parallel. It is re-enabled before the result is shown.
            btnSimdiYedekle.Click += async (s, e) =>
            {
                btnSimdiYedekle.Enabled = false;
                btnSimdiYedekle.Text = Metinler.BulutMerkez.YEDEKLENIYOR;
                (bool ok, string mesaj) = await MaviBulutYedekMotoru.SimdiBulutaYedekleAsync(false, false);
                btnSimdiYedekle.Enabled = true;
                btnSimdiYedekle.Text = Metinler.BulutMerkez.YEDEKLE_SIMDI;
                // Taken from the shared data rather than from the returned message, so the label
                // shows whatever timestamp the backup stored there.
                lblSonYedek.Text = Metinler.BulutMerkez.DurumSon(MarketVeritabani.Veri.SonBulutYedekTarihi);
                // A failed backup is shown with a warning icon, not an error icon.
                MessageBox.Show(mesaj, Metinler.BulutMerkez.BASLIK, MessageBoxButtons.OK,
                    ok ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
            };

            Button btnBuluttanIndir = new Button
            {
                Text = Metinler.BulutMerkez.GERI_YUKLE_YEDEK_SATIR1,
                Location = new Point(20, 230),
                Size = new Size(w, 48),
                BackColor = Form1.RenkTuruncu,
                ForeColor = Color.White,
                Font = new Font(TemaRenkleri.AnaFont, 9.5f, FontStyle.Bold),
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand,
                UseMnemonic = false
            };
            btnBuluttanIndir.FlatAppearance.BorderSize = 0;
            btnBuluttanIndir.Click += async (s, e) =>
            {
                // Any answer except Yes returns before the button is touched, so it keeps its
                // normal text and state.
                if (MessageBox.Show(Metinler.BulutMerkez.GeriYukleOnay, Metinler.BulutMerkez.BulutBaslik,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes) return;

                btnBuluttanIndir.Enabled = false;
                btnBuluttanIndir.Text = Metinler.BulutMerkez.GERI_YUKLENIYOR;
                (bool ok, string mesaj) = await MaviBulutYedekMotoru.BuluttanGeriYukleAsync();
                btnBuluttanIndir.Enabled = true;
                btnBuluttanIndir.Text = Metinler.BulutMerkez.GERI_YUKLE_YEDEK_SATIR1;

                MessageBox.Show(mesaj, Metinler.BulutMerkez.BulutBaslik, MessageBoxButtons.OK,
                    ok ? MessageBoxIcon.Information : MessageBoxIcon.Error);
                // Only a successful restore ends the dialog. A failed one leaves it open so the
                // user can try again.
                if (ok) DialogResult = DialogResult.OK;
            };

            PnlGovde.Controls.AddRange(new Control[] { pnlDurum, pnlOtoKutu, btnSimdiYedekle, btnBuluttanIndir });

            Button btnKapat = AltButonlar(Metinler.Ortak.KAPAT, 0, Color.FromArgb(71, 85, 105));
            // Close without a DialogResult makes a modal form report Cancel, so only a successful
            // restore reports OK.
            btnKapat.Click += (s, e) => Close();
        }
    }
}
