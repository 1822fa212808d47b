/*
 * Edits the scale settings held in MarketVeritabani.Veri: the auto-open option, the serial port
 * name and the baud rate. The constructor loads the current values into a checkbox and two text
 * boxes. Saving writes them back, persists them with MarketVeritabani.Kaydet, shows a confirmation
 * and closes. The information label is static text only.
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
            Kur("⚖️ Dijital Terazi & Barkodlu Terazi Entegrasyon Merkezi", "RS232/COM Port Online Terazi ve 27-28-29 EAN13 Barkodlu Terazi ayarları", 560, 440, Color.FromArgb(202, 138, 4));

            CheckBox chkOto = new CheckBox
            {
                Text = "⚡ POS Ekranında 'Kg' Birimli Ürüne Tıklanınca Dijital Terazi Penceresini Aç",
                Checked = MarketVeritabani.Veri.TeraziOtomatikSor,
                Location = new Point(20, 16),
                AutoSize = true,
                Font = new Font("Segoe UI", 9.25F, FontStyle.Bold),
                ForeColor = Form1.RenkKoyuBar
            };

            TextBox tPort = Alan("Online Terazi Seri Portu (Örn: COM1, COM3):", 55, MarketVeritabani.Veri.TeraziComPort);
            TextBox tBaud = Alan("Haberleşme Hızı (Baud Rate - Varsayılan: 9600):", 118, MarketVeritabani.Veri.TeraziBaudRate.ToString());

            Label lblBilgi = new Label
            {
                Text = "ℹ️ BARKODLU TERAZİ FORMATI (OTOMATİK AKTİF):\n• Şarküteri/Manav terazilerinden basılan 27, 28 ve 29 ile başlayan 13 haneli\n  barkodlar (Format: 27 + 5 Hane Ürün Kodu + 5 Hane Gramaj + 1 Kontrol)\n  kasada okutulduğu an gramajı otomatik çözülerek sepete eklenir.\n• Kasada [F7] tuşuna basarak da istediğiniz an Terazi Ekranını açabilirsiniz.",
                Location = new Point(20, 190),
                AutoSize = true,
                Font = new Font("Segoe UI", 8.75F, FontStyle.Bold),
                ForeColor = Color.FromArgb(71, 85, 105)
            };

            PnlGovde.Controls.AddRange(new Control[] { chkOto, lblBilgi });

            Button btn = AltButonlar("✓ TERAZİ AYARLARINI KAYDET", 0, Form1.RenkYesil);
            btn.Click += (s, e) =>
            {
                MarketVeritabani.Veri.TeraziOtomatikSor = chkOto.Checked;
                // Surrounding spaces are trimmed and the name is uppercased, so " com3 " is stored
                // as "COM3".
                MarketVeritabani.Veri.TeraziComPort = tPort.Text.Trim().ToUpper();
                // A failed parse leaves baud at 0. The next line then stores 9600 for that case
                // and for any negative entry, so "abc" gives 9600 while "19200" is kept.
                int.TryParse(tBaud.Text.Trim(), out int baud);
                MarketVeritabani.Veri.TeraziBaudRate = baud > 0 ? baud : 9600;
                MarketVeritabani.Kaydet();
                MessageBox.Show("✓ Terazi entegrasyon ayarları kaydedildi!", "ÖRNEK YAZILIM", MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
            };
        }
    }
}
