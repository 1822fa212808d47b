/*
 * Edits the shelf-label settings held in the shared MarketVeritabani.Veri object and can size a
 * print page and draw one label from those same values. The constructor fills the fields from the
 * stored values, and the save button checks them, writes them back and persists them with
 * MarketVeritabani.Kaydet. EtiketOlcuVeSayfaAyarla turns the millimetre width and height into a
 * borderless paper size. EtiketIcerikCiz reads the angle, offsets and font sizes to draw the store
 * name, product, barcode and price inside a given rectangle.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO.Ports;
using System.Windows.Forms;
using static RalroRa.Form1;
using System.Linq;
using System.Drawing.Text;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text.Json;
namespace RalroRa
{
    public class EtiketOlcuAyarForm : MarketDialogBase
    {
        public EtiketOlcuAyarForm()
        {
            Kur("Etiket Tasarım ve Ölçü Ayarı", "Termal etiket genişlik/yüksekliği, yazı boyutu ve baskı açısı ayarlarını buradan yönetin", 450, 440, Color.FromArgb(37, 99, 235));

            var v = MarketVeritabani.Veri;
            var tGen = Alan("Etiket Genişlik (mm)", 12, v.EtiketGenislikMm.ToString(GenelGorunumAyarlari.RaporTurkceKulturu));
            var tYuk = Alan("Etiket Yükseklik (mm)", 74, v.EtiketYukseklikMm.ToString(GenelGorunumAyarlari.RaporTurkceKulturu));

            Label lblAci = new Label { Text = "Baskı Açısı (Sağdan Sola Yazdırma):", Location = new Point(16, 138), Size = new Size(180, 20), Font = new Font(GenelGorunumAyarlari.KullaniciArayuzuFontAdi, 8.5f, FontStyle.Bold), ForeColor = Color.FromArgb(51, 65, 85) };
            var cmbAci = new ComboBox { Location = new Point(16, 160), Size = new Size(400, 28), DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font(GenelGorunumAyarlari.KullaniciArayuzuFontAdi, 9.5f, FontStyle.Bold) };
            cmbAci.Items.AddRange(new object[] { "0 Derece (Sola Akar - Normal Otomasyon)", "90 Derece (Sağdan Sola - Termal Yazıcı Rulosu)", "270 Derece (Ters Baskı - Soldan Sağa)" });
            // Only stored angles of 90 and 270 get their own entries; any other value shows the 0
            // entry and is saved back as 0.
            cmbAci.SelectedIndex = v.EtiketAciDerece == 90 ? 1 : v.EtiketAciDerece == 270 ? 2 : 0;

            var tX = Alan("X Kayma Telafisi (px)", 196, v.EtiketKaydirX.ToString());
            var tY = Alan("Y Kayma Telafisi (px)", 258, v.EtiketKaydirY.ToString());
            var tFiyatPunt = Alan("Fiyat Yazı Puntosu (pt)", 312, v.EtiketFiyatPunt.ToString(GenelGorunumAyarlari.RaporTurkceKulturu));
            // The two font boxes are moved after creation so they sit side by side, at x 16 and x
            // 226, each 190 wide.
            tFiyatPunt.Location = new Point(16, 332); tFiyatPunt.Size = new Size(190, 28);
            var tAdPunt = Alan("Ürün Adı Puntosu (pt)", 312, v.EtiketAdPunt.ToString(GenelGorunumAyarlari.RaporTurkceKulturu));
            tAdPunt.Location = new Point(226, 332); tAdPunt.Size = new Size(190, 28);

            Controls.Add(lblAci); Controls.Add(cmbAci);
            // Added after the Alan fields, so raising them keeps them drawn above any control that
            // overlaps them.
            lblAci.BringToFront(); cmbAci.BringToFront();
            var btnKaydet = AltButonlar("Ayarları Kaydet ve Kapat", 0, Form1.RenkYesil);
            AcceptButton = btnKaydet;

            btnKaydet.Click += (s, e) =>
            {
                double gen = (double)MarketVeritabani.GuvenliTutarOku(tGen.Text);
                double yuk = (double)MarketVeritabani.GuvenliTutarOku(tYuk.Text);
                // The check runs before anything is written, so a 12 mm wide label is rejected,
                // nothing is saved and the dialog stays open.
                if (gen < 15 || yuk < 10)
                {
                    MessageBox.Show("Etiket ölçüleri en az Genişlik=15mm, Yükseklik=10mm olmalıdır!", "Uyarı", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                v.EtiketGenislikMm = gen; v.EtiketYukseklikMm = yuk;
                v.EtiketAciDerece = cmbAci.SelectedIndex == 1 ? 90 : cmbAci.SelectedIndex == 2 ? 270 : 0;
                // Math.Round uses banker's rounding, so an offset of 2.5 is stored as 2 and 3.5 as
                // 4.
                v.EtiketKaydirX = (int)Math.Round(MarketVeritabani.GuvenliTutarOku(tX.Text));
                v.EtiketKaydirY = (int)Math.Round(MarketVeritabani.GuvenliTutarOku(tY.Text));

                float fPunt = (float)MarketVeritabani.GuvenliTutarOku(tFiyatPunt.Text);
                float aPunt = (float)MarketVeritabani.GuvenliTutarOku(tAdPunt.Text);
                // A font size outside its range is skipped without a message and the old value
                // stays, while all other fields are still saved. For example, a price size of 60
                // keeps the previous size.
                if (fPunt >= 8 && fPunt <= 48) v.EtiketFiyatPunt = fPunt;
                if (aPunt >= 6 && aPunt <= 28) v.EtiketAdPunt = aPunt;

                MarketVeritabani.Kaydet();
                DialogResult = DialogResult.OK; Close();
            };
        }

        /// <summary>
        /// PaperSize takes hundredths of an inch, so millimetres are divided by 25.4 and multiplied
        /// by 100. For example, 50 mm gives 196.85, which rounds to 197. Anything under 100, one
        /// inch, is raised to 100, so a 20 mm side (79) prints as 100.
        /// </summary>
        private void EtiketOlcuVeSayfaAyarla(PrintDocument pd)
        {
            MarketVeriDeposu v = MarketVeritabani.Veri;
            int tGenislik = Math.Max(100, (int)Math.Round((v.EtiketGenislikMm / 25.4) * 100.0));
            int tYukseklik = Math.Max(100, (int)Math.Round((v.EtiketYukseklikMm / 25.4) * 100.0));
            pd.DefaultPageSettings.PaperSize = new PaperSize("Marka Etiketi", tGenislik, tYukseklik);
            pd.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
        }

        private void EtiketIcerikCiz(Graphics g, RectangleF alan, string firmaAdi, string urunAdi, string barkod, decimal fiyat, bool kiloMu)
        {
            MarketVeriDeposu v = MarketVeritabani.Veri;
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

            // The transform is restored in finally even if drawing throws. The smoothing and text
            // hints are set before Save, so they stay on the Graphics afterwards.
            var st = g.Save();
            try
            {
                float cx = alan.X + (alan.Width / 2.0f);
                float cy = alan.Y + (alan.Height / 2.0f);
                g.TranslateTransform(cx, cy);
                if (v.EtiketAciDerece != 0) g.RotateTransform(v.EtiketAciDerece);
                // GDI+ prepends each transform, so points are shifted by the offset first and then
                // rotated about the label centre. At 90 degrees, an X offset therefore moves the
                // content along the page's vertical axis.
                g.TranslateTransform(-cx + v.EtiketKaydirX, -cy + v.EtiketKaydirY);

                float p = 6;
                float gx = alan.X + p;
                float gy = alan.Y + p;
                // The minimums keep the layout positive on tiny areas, but a 30-wide area still
                // gets 40 of content width and can spill past its edge.
                float cW = Math.Max(40, alan.Width - (p * 2));
                float cH = Math.Max(30, alan.Height - (p * 2));

                // The store-name font is 1.5 pt smaller than the product font but never below 7. A
                // product size of 8 gives 7, not 6.5.
                using (Font fFirma = new Font(GenelGorunumAyarlari.KullaniciArayuzuFontAdi, Math.Max(7f, v.EtiketAdPunt - 1.5f), FontStyle.Bold))
                using (Font fUrun = new Font(GenelGorunumAyarlari.KullaniciArayuzuFontAdi, v.EtiketAdPunt, FontStyle.Bold))
                using (Font fFiyat = new Font(GenelGorunumAyarlari.KullaniciArayuzuFontAdi, v.EtiketFiyatPunt, FontStyle.Bold))
                using (Font fBarkod = new Font(GenelGorunumAyarlari.SayiFontAdi, 8.5f, FontStyle.Bold))
                using (SolidBrush br = new SolidBrush(Color.FromArgb(15, 23, 42)))
                using (SolidBrush bf = new SolidBrush(Form1.RenkYesil))
                {
                    // The rows use fixed heights: the name is 16 high at the top and the product
                    // is 28 high from +18. The barcode starts at +48 and is limited to the left 52
                    // percent of the width so it stays clear of the right-aligned price.
                    g.DrawString(firmaAdi, fFirma, br, new RectangleF(gx, gy, cW, 16));
                    g.DrawString(urunAdi, fUrun, br, new RectangleF(gx, gy + 18, cW, 28));

                    if (!string.IsNullOrWhiteSpace(barkod))
                        g.DrawString(GenelGorunumAyarlari.BarkodEtiketi + barkod, fBarkod, br, new RectangleF(gx, gy + 48, cW * 0.52f, 18));

                    string tm = kiloMu ? $"{fiyat.ToString(GenelGorunumAyarlari.ParaBicimi)}{GenelGorunumAyarlari.KiloSimge}" : $"{fiyat.ToString(GenelGorunumAyarlari.ParaBicimi)}{GenelGorunumAyarlari.TL}";
                    using (var sfSag = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center })
                    {
                        // The price box is anchored 34 above the content bottom and inset 4 from the
                        // right edge.
                        g.DrawString(tm, fFiyat, bf, new RectangleF(gx, gy + cH - 34, cW - 4, 32), sfSag);
                    }
                }
            }
            finally
            {
                g.Restore(st);
            }
        }
    }
}
