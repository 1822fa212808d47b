/*
 * Shows a settings dialog for customer credit cloud sync: the sync URL, the read-only device code
 * and a masked API key, loaded through VeresiyeBulutServisi. Saving validates the URL, stores the
 * settings, then tests the connection by syncing the first customer (or placeholder test values
 * when there is none) with an empty movement list. It reports the result and closes with
 * DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RalroRa
{
    public class VeresiyeBulutAyarForm : System.Windows.Forms.Form
    {
        public VeresiyeBulutAyarForm()
        {
            Text = Metinler.VeresiyeEkranlariMetinleri.VBA_FORM_BASLIK;
            Size = new Size(460, 270);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            BackColor = Color.White;

            RalroRa.Servisler.VeresiyeBulutAyarModel ayarlar = RalroRa.Servisler.VeresiyeBulutServisi.AyarlariYukle();
            // Read once and used both for the read-only box and as the saved MarketKodu, so the
            // stored code always matches the one shown.
            string cKod = MarketLisans.CihazKoduAl();
            // A blank or whitespace-only stored key is replaced by the default constant, so the
            // masked box is never empty. A stored key is trimmed.
            string aktifAnahtar = string.IsNullOrWhiteSpace(ayarlar.ApiAnahtari)
                ? RalroRa.Servisler.VeresiyeBulutAyarModel.VarsayilanSyncApiAnahtari
                : ayarlar.ApiAnahtari.Trim();

            Label lblUrl = new Label { Text = Metinler.VeresiyeEkranlariMetinleri.VBA_LBL_URL, Left = 20, Top = 22, Width = 110, Font = new Font(TemaRenkleri.AnaFont, 9.5f, FontStyle.Bold) };
            TextBox txtUrl = new TextBox { Text = ayarlar.SyncUrl, Left = 135, Top = 20, Width = 290, Font = new Font(TemaRenkleri.AnaFont, 9.5f) };

            Label lblCihaz = new Label { Text = Metinler.VeresiyeEkranlariMetinleri.VBA_LBL_CIHAZ_KODU, Left = 20, Top = 62, Width = 110, Font = new Font(TemaRenkleri.AnaFont, 9.5f, FontStyle.Bold) };
            TextBox txtCihaz = new TextBox { Text = cKod, Left = 135, Top = 60, Width = 290, ReadOnly = true, BackColor = Form1.RenkArkaPlan, Font = new Font(TemaRenkleri.AcikFontAdi, 9.5f, FontStyle.Bold) };

            Label lblAnahtar = new Label { Text = Metinler.VeresiyeEkranlariMetinleri.VBA_LBL_API_ANAHTAR, Left = 20, Top = 102, Width = 110, Font = new Font(TemaRenkleri.AnaFont, 9.5f, FontStyle.Bold) };
            // UseSystemPasswordChar hides the key on screen; Text still holds the plain value.
            TextBox txtAnahtar = new TextBox
            {
                Text = aktifAnahtar,
                Left = 135,
                Top = 100,
                Width = 290,
                Font = new Font(TemaRenkleri.AnaFont, 9.5f),
                UseSystemPasswordChar = true
            };

            Button btnKaydet = new Button { Text = Metinler.VeresiyeEkranlariMetinleri.VBA_BTN_KAYDET_BAGLAN, Left = 135, Top = 155, Width = 170, Height = 38, BackColor = Form1.RenkYesil, ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font(TemaRenkleri.AnaFont, 9.5f, FontStyle.Bold), Cursor = Cursors.Hand };
            btnKaydet.FlatAppearance.BorderSize = 0;
            btnKaydet.Click += async (s, e) =>
            {
                // Only the URL is required. A blank key falls back to the default exactly as it
                // does on load.
                if (string.IsNullOrWhiteSpace(txtUrl.Text))
                {
                    MessageBox.Show(Metinler.VeresiyeEkranlariMetinleri.VBA_URL_BOS, Metinler.VeresiyeEkranlariMetinleri.VBA_HATA_BASLIK, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                string anahtarKaydet = string.IsNullOrWhiteSpace(txtAnahtar.Text)
                    ? RalroRa.Servisler.VeresiyeBulutAyarModel.VarsayilanSyncApiAnahtari
                    : txtAnahtar.Text.Trim();

                // Settings are saved before the test, so the entered values are kept even when the
                // test fails or throws.
                RalroRa.Servisler.VeresiyeBulutServisi.AyarlariKaydet(new RalroRa.Servisler.VeresiyeBulutAyarModel
                {
                    SyncUrl = txtUrl.Text.Trim(),
                    MarketKodu = cKod,
                    ApiAnahtari = anahtarKaydet
                });

                // Disabled during the await to block repeated clicks.
                btnKaydet.Enabled = false;
                try
                {
                    // The test uses the first customer, or fixed values when the list is empty.
                    // With no customers the values are "TEST1", the placeholder name, an empty
                    // phone and balance 0.
                    VeresiyeMusteri? ilk = MarketVeritabani.Veri.Musteriler.FirstOrDefault();
                    string externalId = ilk?.ID.ToString() ?? "TEST1";
                    // When ilk is null, ilk?.AdSoyad is null and IsNullOrWhiteSpace returns true,
                    // so the ilk! branch only runs when a customer exists.
                    string ad = string.IsNullOrWhiteSpace(ilk?.AdSoyad) ? "Test Müşteri" : ilk!.AdSoyad;
                    string tel = ilk?.Telefon ?? "";
                    decimal bakiye = ilk?.Bakiye ?? 0m;

                    var sonuc = await RalroRa.Servisler.VeresiyeBulutServisi.SenkronizeEtAsync(externalId, ad, tel, bakiye, new System.Collections.Generic.List<RalroRa.Servisler.VeresiyeHareketDto>());
                    if (sonuc.Ok)
                    {
                        MessageBox.Show(Metinler.VeresiyeEkranlariMetinleri.VBA_BAGLANTI_OK + cKod, Metinler.VeresiyeEkranlariMetinleri.VBA_BASARILI_BASLIK, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        // Hata may be null on failure; the general error text is shown in that
                        // case.
                        MessageBox.Show(Metinler.VeresiyeEkranlariMetinleri.VBA_BAGLANTI_FAIL + (sonuc.Hata ?? Metinler.VeresiyeEkranlariMetinleri.VBA_HATA_GENEL), Metinler.VeresiyeEkranlariMetinleri.VBA_HATA_BASLIK, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Metinler.VeresiyeEkranlariMetinleri.VBA_HATA_DETAY + ex.Message, Metinler.VeresiyeEkranlariMetinleri.VBA_HATA_BASLIK, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                finally
                {
                    // The form can be closed while the sync is awaited, which disposes the button,
                    // so it is only re-enabled while it still exists.
                    if (!btnKaydet.IsDisposed) btnKaydet.Enabled = true;
                }

                // Reached after success, a reported failure or a caught exception alike.
                DialogResult = DialogResult.OK;
                Close();
            };

            Button btnKapat = new Button { Text = Metinler.VeresiyeEkranlariMetinleri.VBA_BTN_KAPAT, Left = 315, Top = 155, Width = 110, Height = 38, BackColor = Color.FromArgb(100, 116, 139), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font(TemaRenkleri.AnaFont, 9.5f, FontStyle.Bold), Cursor = Cursors.Hand };
            btnKapat.FlatAppearance.BorderSize = 0;
            // Closes without saving anything; values typed here are discarded.
            btnKapat.Click += (s, e) => Close();

            Controls.AddRange(new Control[] { lblUrl, txtUrl, lblCihaz, txtCihaz, lblAnahtar, txtAnahtar, btnKaydet, btnKapat });
        }
    }
}
