/*
 * Builds a cloud backup dialog on top of MarketDialogBase, laid out at fixed coordinates inside
 * PnlGovde. It shows a status card and an auto-backup checkbox, plus two buttons that await
 * MaviBulutYedekMotoru to upload or restore. The checkbox writes its setting straight into the
 * shared MarketVeritabani.Veri store and saves it. The upload handler then reads the last-backup
 * date back from that store. A successful restore sets DialogResult to OK, so a caller can tell a
 * restore happened.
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
            // The subtitle's last-backup date is read once here, so an upload made while the
            // dialog is open updates only the card label below, not this header.
            Kur("☁️ DRATERA BULUT - Veri Koruma Merkezi", "Mühürlü Cihaz ID: " + MarketLisans.CihazKoduAl() + "   |   Son Yedek: " + MarketVeritabani.Veri.SonBulutYedekTarihi, 600, 420, Color.FromArgb(2, 132, 199));
            PnlGovde.AutoScroll = false;

            // Content width is the 600-pixel dialog width minus 20 pixels on each side: left edge
            // 20 plus 560 ends at 580.
            int w = 560;

            // BULUT DURUM BİLGİ KARTI
            Panel pnlDurum = new Panel { Location = new Point(20, 16), Size = new Size(w, 92), BackColor = Color.FromArgb(240, 249, 255) };
            // The border is drawn at Width-1 and Height-1 so its right and bottom edges fall
            // inside the panel. A 6-pixel accent strip is then filled along the left edge.
            pnlDurum.Paint += (s, e) => {
                using (Pen p = new Pen(Color.FromArgb(56, 189, 248), 1.5f)) e.Graphics.DrawRectangle(p, 0, 0, pnlDurum.Width - 1, pnlDurum.Height - 1);
                using (SolidBrush b = new SolidBrush(Color.FromArgb(2, 132, 199))) e.Graphics.FillRectangle(b, 0, 0, 6, pnlDurum.Height);
            };
            // UseMnemonic is off on these labels so an ampersand, for example in the market name,
            // is shown literally instead of becoming an underlined access key.
            Label lblGüvenlik = new Label { Text = "🛡️ DRATERA BULUT KORUMASI AKTİF (256-Bit Şifreli)", Location = new Point(16, 12), AutoSize = true, Font = new Font("Segoe UI", 9.75f, FontStyle.Bold), ForeColor = Color.FromArgb(3, 105, 161), UseMnemonic = false };
            Label lblFirma = new Label { Text = "• Lisanslı Firma : " + MarketVeritabani.Veri.MarketAdi, Location = new Point(18, 38), AutoSize = true, Font = new Font("Segoe UI", 9f, FontStyle.Bold), ForeColor = Color.FromArgb(15, 23, 42), UseMnemonic = false };
            Label lblSonYedek = new Label { Text = "• Son Yedekleme  : " + MarketVeritabani.Veri.SonBulutYedekTarihi, Location = new Point(18, 62), AutoSize = true, Font = new Font("Segoe UI", 9f, FontStyle.Bold), ForeColor = Form1.RenkYesil, UseMnemonic = false };
            pnlDurum.Controls.AddRange(new Control[] { lblGüvenlik, lblFirma, lblSonYedek });

            // OTOMATİK YEDEK SEÇENEĞİ PANELİ
            Panel pnlOtoKutu = new Panel { Location = new Point(20, 118), Size = new Size(w, 40), BackColor = Color.FromArgb(248, 250, 252) };
            pnlOtoKutu.Paint += (s, e) => { using (Pen p = new Pen(Color.FromArgb(226, 232, 240), 1f)) e.Graphics.DrawRectangle(p, 0, 0, pnlOtoKutu.Width - 1, pnlOtoKutu.Height - 1); };
            CheckBox chkOto = new CheckBox { Text = "⚡ Program Kapatılırken Veritabanını Otomatik Olarak Buluta Yedekle", Checked = MarketVeritabani.Veri.KapanistaOtomatikBulutYedek, Location = new Point(12, 9), AutoSize = true, Font = new Font("Segoe UI", 9.25f, FontStyle.Bold), ForeColor = Form1.RenkKoyuBar, Cursor = Cursors.Hand };
            // Each toggle saves the whole database at once, so the dialog needs no separate save
            // step for this option.
            chkOto.CheckedChanged += (s, e) => {
                MarketVeritabani.Veri.KapanistaOtomatikBulutYedek = chkOto.Checked;
                MarketVeritabani.Kaydet();
            };
            pnlOtoKutu.Controls.Add(chkOto);

            // BÜYÜK ANINDA BULUT YEDEĞİ BUTONU
            Button btnSimdiYedekle = new Button { 
                Text = "☁️ ŞİMDİ DRATERA BULUTLARINA YEDEK GÖNDER", 
                Location = new Point(20, 170), Size = new Size(w, 50), BackColor = Form1.RenkYesil, ForeColor = Color.White, Font = new Font("Segoe UI", 10f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand, UseMnemonic = false 
            };
            btnSimdiYedekle.FlatAppearance.BorderSize = 0;

            // BULUT KURTARMA / GERİ YÜKLEME BUTONU
            Button btnBuluttanIndir = new Button { 
                Text = "📥 BULUTTAKİ SON YEDEĞİ BİLGİSAYARA GERİ YÜKLE (KURTAR)", 
                Location = new Point(20, 230), Size = new Size(w, 48), BackColor = Form1.RenkTuruncu, ForeColor = Color.White, Font = new Font("Segoe UI", 9.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand, UseMnemonic = false 
            };
            btnBuluttanIndir.FlatAppearance.BorderSize = 0;

            // Click Olayları
            btnSimdiYedekle.Click += async (s, e) => {
                // The button is disabled while the upload is awaited so a second click cannot
                // start another upload. WinForms resumes the handler on the UI thread, so touching
                // controls afterwards is allowed.
                btnSimdiYedekle.Enabled = false;
                btnSimdiYedekle.Text = "⏳ DRATERA BULUTLARINA YÜKLENİYOR...";
                // silentMode false and the restore flag false mark this as a user-started upload
                // rather than one that follows a restore.
                var sonuc = await MaviBulutYedekMotoru.SimdiBulutaYedekleAsync(silentMode: false, buluttanGeriYuklemeSonrasiMu: false);
                btnSimdiYedekle.Enabled = true;
                btnSimdiYedekle.Text = "☁️ ŞİMDİ DRATERA BULUTLARINA YEDEK GÖNDER";
                // The label shows whatever date the shared store holds once the upload call has
                // finished.
                lblSonYedek.Text = "• Son Yedekleme  : " + MarketVeritabani.Veri.SonBulutYedekTarihi;
                // A failed result is shown with a warning icon instead of the information icon.
                MessageBox.Show(sonuc.Mesaj, "SelbeRel Bulut Yedekleme | PrisaRix", MessageBoxButtons.OK, sonuc.Basarili ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
            };

            btnBuluttanIndir.Click += async (s, e) => {
                // Any answer other than Yes leaves the data untouched and does nothing.
                if (MessageBox.Show("DİKKAT!\nSelbeRel Bulut Sunucularındaki en son yedek indirilecek ve şu anki verilerin üzerine yazılacaktır.\n\nDevam edilsin mi?", "SelbeRel Bulut Veri Kurtarma", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    btnBuluttanIndir.Enabled = false;
                    btnBuluttanIndir.Text = "⏳ BULUT SUNUCUDAN İNDİRİLİYOR...";
                    var sonuc = await MaviBulutYedekMotoru.BuluttanGeriYukleAsync();
                    btnBuluttanIndir.Enabled = true;
                    btnBuluttanIndir.Text = "📥 BULUTTAKİ SON YEDEĞİ BİLGİSAYARA GERİ YÜKLE (KURTAR)";
                    MessageBox.Show(sonuc.Mesaj, "SelbeRel Bulut Kurtarma | PrisaRix", MessageBoxButtons.OK, sonuc.Basarili ? MessageBoxIcon.Information : MessageBoxIcon.Error);
                    // Setting DialogResult closes a form shown with ShowDialog and reports the
                    // successful restore to the caller. A failed restore leaves the dialog open.
                    if (sonuc.Basarili) DialogResult = DialogResult.OK;
                }
            };

            PnlGovde.Controls.AddRange(new Control[] { pnlDurum, pnlOtoKutu, btnSimdiYedekle, btnBuluttanIndir });
            Button btnIptal = AltButonlar("✓ TAMAM / KAPAT", 0, Color.FromArgb(71, 85, 105));
            // Closing through this button leaves DialogResult unset here, so only a successful
            // restore reports OK.
            btnIptal.Click += (s, e) => Close();
        }
    }
}
