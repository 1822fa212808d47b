// 0.cs'ten taşındı: lisans anahtarı üreticisi; derlemeye girmez, programdan açılmaz.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RalroRa
{
    #region KEYGEN & FİRMA MÜHÜRLEYİCİ MODÜLÜ

    /// <summary>
    /// The dialog generates activation keys from a device code, firm name and tax number, and it
    /// can also license the computer it runs on.
    /// </summary>
    public class MarketKeygenForm : MarketDialogBase
    {
        public MarketKeygenForm()
        {
            Kur("⚡ ÖRNEK BİLİŞİM - KEYGEN & FİRMA MÜHÜRLEYİCİ", "Firma Adı + Vergi No + Donanım ID Birleşimli Şifre Üretici ve Doğrudan Lisanslayıcı", 560, 650, Form1.RenkMor);
            TextBox tPass = Alan("Örnek Bilişim Yönetici Şifresi:", 10, "");
            tPass.PasswordChar = '●';
            // The device code field is prefilled with this computer's code, but it can be edited
            // so that a customer's code is used instead.
            TextBox tCihaz = Alan("Müşterinin Cihaz Kodu:", 66, MarketLisans.CihazKoduAl());
            // The firm, tax and address fields start with the values currently stored in
            // MarketVeritabani.Veri.
            TextBox tFirma = Alan("Müşterinin Firma / Market Ünvanı (Fiş ve Ekran Başlığı):", 122, MarketVeritabani.Veri.MarketAdi);
            TextBox tVergi = Alan("Müşterinin Vergi Dairesi ve Vergi No:", 178, MarketVeritabani.Veri.MarketVergiNo);
            TextBox tAdres = Alan("Müşterinin Adresi ve Telefonu:", 234, MarketVeritabani.Veri.MarketAdresTel);
            Label l = new Label { Text = "Üretilecek Lisans / Modül Türü:", Location = new Point(20, 292), AutoSize = true, Font = new Font("Segoe UI", 9.25f, FontStyle.Bold) };
            // DropDownList limits the choice to the five listed types; their index order is what
            // the key branches further down switch on.
            ComboBox cmbTip = new ComboBox { Location = new Point(20, 314), Width = ClientSize.Width - 45, Font = new Font("Segoe UI", 10, FontStyle.Bold), DropDownStyle = ComboBoxStyle.DropDownList };
            cmbTip.Items.AddRange(new object[] { 
                "1. Ana Program + Firma Mührü Lisansı (ORNK-XXXX-POS)", 
                "2. Ortak Ağ / 2. Kasa Bağlantı Modülü Kilidi (NET-XXXX)",
                "3. Yazarkasa POS (ÖKC) Entegrasyon Modülü Kilidi (OKC-XXXX)",
                "4. Dijital Terazi (COM / Barkodlu Terazi) Modülü Kilidi (TRZ-XXXX)",
                "5. SelbeRel Bulut Online Yedekleme Aboneliği Kilidi (CLD-XXXX)"
            });
            cmbTip.SelectedIndex = 0;

            // The result box is read-only, so the key can be copied from it but not typed in.
            TextBox tUretilen = Alan("Üretilen Aktivasyon Anahtarı:", 356, "");
            tUretilen.ReadOnly = true;
            tUretilen.BackColor = Color.FromArgb(254, 249, 195);
            tUretilen.Font = new Font("Consolas", 11.5f, FontStyle.Bold);

            Button btnMuhurle = new Button 
            { 
                Text = "🚀 BU BİLGİSAYARA FİRMA BİLGİLERİNİ GÖM VE TAM LİSANLA", 
                Location = new Point(20, 422), 
                Size = new Size(ClientSize.Width - 45, 44), 
                BackColor = Form1.RenkYesil, 
                ForeColor = Color.White, 
                Font = new Font("Segoe UI", 9.5f, FontStyle.Bold), 
                FlatStyle = FlatStyle.Flat, 
                Cursor = Cursors.Hand 
            };
            btnMuhurle.FlatAppearance.BorderSize = 0;
            btnMuhurle.Click += (s, e) =>
            {
                // Both buttons check this same literal before they do anything else.
                if (tPass.Text != "<YONETICI_SIFRESI>")
                {
                    MessageBox.Show("⛔ Hatalı yönetici şifresi!", "Yetkisiz İşlem", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // Licensing this machine needs both the firm name and the tax number.
                if (string.IsNullOrWhiteSpace(tFirma.Text) || string.IsNullOrWhiteSpace(tVergi.Text))
                {
                    MessageBox.Show("Lütfen Firma Ünvanı ve Vergi Numarasını giriniz!", "Eksik Bilgi", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // This computer is licensed first, and only then is a key generated from the
                // device code in the box, which can differ from this machine's code. The message
                // below reads firm, tax and address back from MarketVeritabani.Veri after
                // licensing, not from the text boxes.
                MarketLisans.BuBilgisayariLisansla(tFirma.Text, tVergi.Text, tAdres.Text);
                string sifre = MarketLisans.LisansUret(tCihaz.Text, tFirma.Text, tVergi.Text);
                tUretilen.Text = sifre;

                MessageBox.Show($"✓ BU BİLGİSAYAR BAŞARIYLA MÜHÜRLENDİ VE LİSANSLANDI!\n\n" +
                                $"• Firma: {MarketVeritabani.Veri.MarketAdi}\n" +
                                $"• Vergi No: {MarketVeritabani.Veri.MarketVergiNo}\n" +
                                $"• Adres/Tel: {MarketVeritabani.Veri.MarketAdresTel}\n" +
                                $"• Anahtar: {sifre}\n\n" +
                                $"Ayarlar menüsündeki kutular otomatik olarak kilitlenmiştir.", "ÖRNEK BİLİŞİM KEYGEN", MessageBoxButtons.OK, MessageBoxIcon.Information);
                DialogResult = DialogResult.OK;
                Close();
            };

            PnlGovde.Controls.AddRange(new Control[] { l, cmbTip, btnMuhurle });

            // This bottom button only generates and copies a key; it does not license the machine.
            // As AcceptButton it also runs when Enter is pressed.
            Button btnGecici = AltButonlar("⚡ ANAHTARI ÜRET VE KOPYALA", isSave: false, renk: Form1.RenkMor);
            AcceptButton = btnGecici;
            btnGecici.Click += (s, e) =>
            {
                if (tPass.Text != "<YONETICI_SIFRESI>")
                {
                    MessageBox.Show("⛔ Hatalı yönetici şifresi!", "Yetkisiz İşlem", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                string key = "";
                // Index 0 builds the full license from device, firm and tax. Indexes 1 to 3 build
                // module keys with their prefixes, and any other index, including 4, falls through
                // to the "CLD" key.
                if (cmbTip.SelectedIndex == 0) key = MarketLisans.LisansUret(tCihaz.Text, tFirma.Text, tVergi.Text);
                else if (cmbTip.SelectedIndex == 1) key = MarketLisans.ModulSifresiUret(tCihaz.Text, "NET");
                else if (cmbTip.SelectedIndex == 2) key = MarketLisans.ModulSifresiUret(tCihaz.Text, "OKC");
                else if (cmbTip.SelectedIndex == 3) key = MarketLisans.ModulSifresiUret(tCihaz.Text, "TRZ");
                else key = MarketLisans.ModulSifresiUret(tCihaz.Text, "CLD");
                
                tUretilen.Text = key;
                // The key is shown in the box and also placed on the clipboard.
                Clipboard.SetText(key);
                MessageBox.Show("Anahtar Üretildi ve Panoya Kopyalandı:\n\n" + key, "ÖRNEK BİLİŞİM KEYGEN", MessageBoxButtons.OK, MessageBoxIcon.Information);
            };
        }
    }

    #endregion
}
