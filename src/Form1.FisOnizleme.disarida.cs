// Derlemeye girmez: FisOnizle çağrılmaz; yazıcı denetimleri (cmbYazicilar, nudKopya, chkDirektBas) Form1.FisTasarimi.cs ikizinde kaldı
using static RalroRa.MarketVeritabani;
using System;
using System.IO.Ports;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Builds a modal preview that draws the receipt on a white panel and offers printing or
        /// closing. All drawing goes through the local function FisCizGorsel, which both the
        /// panel's Paint handler and the print handler call, so screen and paper get the same
        /// layout at different widths.
        /// </summary>
        private void FisOnizle(SatisFisi f)
        {
            // The fixed 440x660 size fits the 386x530 paper panel at (20,20) and the two buttons
            // stacked below it at y 565 and 615.
            var frm = new Form
            {
                Text = $"🖨️ Fiş Ödeme Onayı - {f.FisNo}",
                Size = new Size(440, 660),
                StartPosition = FormStartPosition.CenterParent,
                BackColor = Color.FromArgb(241, 245, 249),
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MaximizeBox = false,
                MinimizeBox = false
            };

            // Kağıt Üstü Görseli Paneli
            var pnlFisKagidi = new Panel
            {
                Location = new Point(20, 20),
                Size = new Size(386, 530),
                BackColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle
            };

            // Kağıt üzerine FİŞ GRAFİĞİNİ ÇİZEN Paint Olayı!
            pnlFisKagidi.Paint += (s, e) =>
            {
                // Noktalı yırtma çizgileri
                using (var kesikCizgi = new Pen(Color.FromArgb(148, 163, 184), 2) { DashStyle = DashStyle.Dot })
                {
                    // The dotted lines sit at y 2 and Height-3, so the 2-pixel pen stays inside
                    // the panel's top and bottom borders.
                    e.Graphics.DrawLine(kesikCizgi, 0, 2, pnlFisKagidi.Width, 2); // Üst
                    e.Graphics.DrawLine(kesikCizgi, 0, pnlFisKagidi.Height - 3, pnlFisKagidi.Width, pnlFisKagidi.Height - 3); // Alt
                }

                // The preview lays out at the panel's 386-pixel width, while printing passes 215
                // or 295 instead, so line breaks and truncation can differ between screen and
                // paper.
                FisCizGorsel(e.Graphics, pnlFisKagidi.Width); // Kağıt genişliği panel genişliğine eşit
            };

            // Butonlar
            var btnYazdir = new Button
            {
                Text = "✓ Yazdır & Kaydet",
                Location = new Point(20, 565),
                Size = new Size(386, 45),
                BackColor = Color.FromArgb(142, 68, 173),
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 9.25f, FontStyle.Bold),
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand
            };
            btnYazdir.FlatAppearance.BorderSize = 0;
            btnYazdir.Click += (s, e) =>
            {
                // Any exception from printer setup, the print dialog or printing is shown in a
                // message box. In that case the preview stays open, because Close is reached only
                // after printing returns.
                try
                {
                    using System.Drawing.Printing.PrintDocument pd = new System.Drawing.Printing.PrintDocument();
                    // With nothing selected in the printer list, PrinterName is left as a new
                    // PrintDocument sets it, which is the system default printer.
                    if (cmbYazicilar.SelectedItem != null)
                        pd.PrinterSettings.PrinterName = cmbYazicilar.SelectedItem.ToString() ?? "";
                    // The decimal spinner value is cast to short, so a value of 2 requests two
                    // copies.
                    pd.PrinterSettings.Copies = (short)nudKopya.Value;

                    // Any paper setting that starts with "58" gives 215 pixels, and every other
                    // value gives 295.
                    int kagitPx = Veri.FisKagitBoyutu.StartsWith("58") ? 215 : 295; // 58mm -> ~215px, 80mm -> ~295px

                    // Each page is drawn by the same routine and HasMorePages is set to false, so
                    // the whole receipt goes onto one page however many lines it has.
                    pd.PrintPage += (snd, ev) =>
                    {
                        if (ev.Graphics != null)
                            FisCizGorsel(ev.Graphics, kagitPx);
                        ev.HasMorePages = false;
                    };

                    // Ayar: Önizleme Yerine Doğrudan Yazdır
                    if (chkDirektBas.Checked)
                    {
                        // When direct printing is checked, the job is sent without showing any
                        // dialog.
                        pd.Print();
                    }
                    else
                    {
                        using var pd2 = new System.Windows.Forms.PrintDialog { Document = pd };
                        // Printing happens only on OK; a cancelled dialog prints nothing.
                        if (pd2.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            pd.Print();
                        }
                    }
                    // The preview closes after either path, including when the print dialog was
                    // cancelled.
                    frm.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Yazıcıya gönderilirken hata oluştu:\n" + ex.Message, "Yazıcı Hatası", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            };

            var btnIptal = new Button
            {
                Text = "Kapat (Yazdırmadan)",
                Location = new Point(20, 615),
                Size = new Size(386, 35),
                BackColor = Color.FromArgb(226, 232, 240),
                ForeColor = Color.FromArgb(71, 85, 105),
                Font = new Font("Segoe UI", 9.25f, FontStyle.Bold),
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand
            };
            btnIptal.FlatAppearance.BorderSize = 0;
            btnIptal.Click += (s, e) => frm.Close();

            frm.Controls.Add(pnlFisKagidi);
            frm.Controls.Add(btnYazdir);
            frm.Controls.Add(btnIptal);
            // The call blocks until the preview closes. The local function below can still be used
            // by the lambdas above, because a local function is in scope throughout its enclosing
            // method.
            frm.ShowDialog();

            // ===== FİŞ GRAFİĞİNİ KAĞIDA ÇİZEN MOTOR (SAHTE METİN YOK, GERÇEK VERİ VAR!) =====
            void FisCizGorsel(System.Drawing.Graphics g, int kagitGenislik)
            {
                // Yüksek Kaliteli Render (ClearType & Anti-Aliasing)
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

                // Margins are 12 pixels on each side. For a paper width of 295 this gives sol 12,
                // sag 283 and w 271.
                int sol = 12, sag = kagitGenislik - 12;
                int w = kagitGenislik - 24;
                // y is a running vertical cursor that each row advances by a fixed step, so the
                // layout relies on these increments rather than on measured text heights.
                float y = 18; // Üst boşluk

                using var fHeader = new Font("Segoe UI", 12.5f, FontStyle.Bold);
                using var fInfo = new Font("Segoe UI", 8.5f, FontStyle.Regular);
                using var fNormal = new Font("Consolas", 9f, FontStyle.Regular);
                using var fBold = new Font("Consolas", 9.5f, FontStyle.Bold);
                using var fSection = new Font("Segoe UI", 9.25f, FontStyle.Bold);
                using var fTotal = new Font("Consolas", 14f, FontStyle.Bold);
                using var pDash = new Pen(Color.Black, 1) { DashStyle = DashStyle.Dash };
                using var pSolid = new Pen(Color.Black, 2);
                // sC centres text inside a rectangle. When sR is used with a point, that point
                // becomes the right edge, so amounts drawn at sag end on the right margin.
                var sC = new StringFormat { Alignment = StringAlignment.Center };
                var sR = new StringFormat { Alignment = StringAlignment.Far };

                // 1. Market Bilgileri (Merkezde)
                g.DrawString(Veri.MarketAdi, fHeader, Brushes.Black, new RectangleF(sol, y, w, 26), sC);
                y += 24;
                g.DrawString(Veri.MarketAdresTel, fInfo, Brushes.DimGray, new RectangleF(sol, y, w, 32), sC);
                y += 30;
                g.DrawLine(pDash, sol, y, sag, y);
                y += 8;

                // 2. Gerçek Satış Fişi Bilgileri
                g.DrawString($"TARİH  : {f.Tarih:dd.MM.yyyy HH:mm}", fNormal, Brushes.Black, sol, y); y += 16;
                g.DrawString("FİŞ NO : " + f.FisNo, fBold, Brushes.Black, sol, y); y += 16;
                g.DrawString("KASİYER: " + f.KasiyerAdi, fNormal, Brushes.Black, sol, y); y += 16;
                g.DrawString("MÜŞTERİ: " + f.MusteriAdi, fBold, Brushes.Black, sol, y); y += 16;
                // Split payments, meaning a payment type that contains "Parçalı", show their three
                // parts without decimals. Cash 100, card 50 and credit 0 become "N:100 | K:50 |
                // V:0".
                string odemeAciklamasi = f.OdemeTuru.Contains("Parçalı") ? $"N:{f.NakitTutar:N0} | K:{f.KartTutar:N0} | V:{f.VeresiyeTutar:N0}" : f.OdemeTuru;
                g.DrawString("ÖDEME  : " + odemeAciklamasi, fBold, Brushes.Black, sol, y); y += 20;
                g.DrawLine(pDash, sol, y, sag, y); y += 6;

                // 3. Kalemleri Gerçek Sepet Kalemlerinden Döngüyle Çiz
                g.DrawString("ÜRÜN / MİKTAR x FİYAT", fInfo, Brushes.DimGray, sol, y);
                g.DrawString("TUTAR", fInfo, Brushes.DimGray, sag, y, sR); y += 16;
                g.DrawLine(pDash, sol, y, sag, y); y += 8;

                foreach (var k in f.Kalemler)
                {
                    // Names longer than 28 characters are cut to 27 and end with a dot, so a
                    // 30-character name prints as 28 characters.
                    string urunAdi = k.UrunAdi.Length > 28 ? k.UrunAdi.Substring(0, 27) + "." : k.UrunAdi;
                    g.DrawString(urunAdi, fSection, Brushes.Black, sol, y);
                    y += 16;

                    // The line's VAT rate is appended only when the receipt settings enable it;
                    // otherwise the suffix is empty.
                    string kdvBilgisi = Veri.FisteKdvGoster ? $" (%{k.SatisKdvOrani})" : "";
                    g.DrawString($"{k.Miktar:0.##} {k.Birim} x {k.BirimFiyat:N2} ₺{kdvBilgisi}", fNormal, Brushes.DimGray, sol + 4, y);
                    g.DrawString($"{k.Toplam:N2} ₺", fBold, Brushes.Black, sag, y, sR);
                    y += 20;
                }

                g.DrawLine(pSolid, sol, y, sag, y);
                y += 8;

                // 4. Gerçek Toplam Tutarı ve Ödemeleri
                if (f.Iskonto > 0)
                {
                    // The discount row appears only for a positive Iskonto, and it adds 18 pixels
                    // before the total.
                    g.DrawString("İSKONTO / İNDİRİM:", fNormal, Brushes.Black, sol, y);
                    g.DrawString($"-{f.Iskonto:N2} ₺", fBold, Brushes.Black, sag, y, sR); y += 18;
                }
                g.DrawString("TOPLAM:", fTotal, Brushes.Black, sol, y);
                g.DrawString($"{f.ToplamTutar:N2} ₺", fTotal, Brushes.Black, sag, y, sR); y += 28;

                g.DrawLine(pSolid, sol, y, sag, y); y += 8;
                // The cash received and change rows are drawn only when AlinanPara is positive.
                if (f.AlinanPara > 0)
                {
                    g.DrawString("Alınan Nakit:", fNormal, Brushes.Black, sol, y);
                    g.DrawString($"{f.AlinanPara:N2} ₺", fNormal, Brushes.Black, sag, y, sR); y += 16;
                    g.DrawString("Para Üstü:", fBold, Brushes.Black, sol, y);
                    g.DrawString($"{f.ParaUstu:N2} ₺", fBold, Brushes.Black, sag, y, sR); y += 20;
                }

                // 5. CARİ HESAP MUTABAKATI (Müşteri veya veresiye varsa)
                if (f.MusteriID > 0 || f.VeresiyeTutar != 0 || f.OdemeTuru.Contains("Veresiye"))
                {
                    var ilgiliMusteri = Veri.Musteriler.FirstOrDefault(x => x.ID == f.MusteriID);
                    // If either stored balance on the receipt is nonzero, the receipt's own
                    // snapshot is used. Otherwise the customer's current balance is used, or the
                    // credit amount when no customer matches.
                    decimal guncelBakiye = f.YeniBakiye != 0 || f.EskiBakiye != 0 ? f.YeniBakiye : (ilgiliMusteri?.Bakiye ?? f.VeresiyeTutar);
                    // Without a snapshot, the previous balance is worked back from the current
                    // one. A current balance of 150 with 50 of credit shows a previous balance of
                    // 100.
                    decimal oncekiBakiye = f.YeniBakiye != 0 || f.EskiBakiye != 0 ? f.EskiBakiye : guncelBakiye - f.VeresiyeTutar;

                    using var bgBox = new SolidBrush(Color.FromArgb(241, 245, 249));
                    // The box has a fixed height of 74 pixels, enough for the heading and three
                    // balance rows drawn inside it.
                    g.FillRectangle(bgBox, sol, y, w, 74);
                    g.DrawRectangle(Pens.Black, sol, y, w, 74);
                    y += 5;

                    g.DrawString("CARİ / VERESİYE HESAP ÖZETİ", fBold, Brushes.Black, new RectangleF(sol, y, w, 16), sC);
                    y += 18;

                    g.DrawString("Önceki Bakiye :", fNormal, Brushes.Black, sol + 6, y);
                    g.DrawString($"{oncekiBakiye:N2} ₺", fBold, Brushes.Black, sag - 6, y, sR); y += 16;

                    // For a receipt flagged IadeMi the label changes and the plus sign is dropped.
                    // VeresiyeTutar itself is printed as stored, so its own sign shows.
                    g.DrawString(f.IadeMi ? "İade Düşülen  :" : "Bu Fiş Eklenen:", fNormal, Brushes.Black, sol + 6, y);
                    g.DrawString($"{(f.IadeMi ? "" : "+")}{f.VeresiyeTutar:N2} ₺", fBold, Brushes.Black, sag - 6, y, sR); y += 17;

                    g.DrawLine(pDash, sol + 6, y - 2, sag - 6, y - 2);
                    g.DrawString(" YENİ BAKİYE   :", fBold, Brushes.Black, sol + 4, y);
                    g.DrawString($"{guncelBakiye:N2} ₺", fBold, Brushes.Black, sag - 6, y, sR); y += 24;
                }

                // 6. Alt Kısım ve Barkod Belgesi
                y += 6;
                // This text is drawn in the header font and centred across the paper width.
                g.DrawString("║▌║█║▌│║▌║▌█║▌│║▌║", fHeader, Brushes.Black, new RectangleF(sol, y, w, 22), sC);
                y += 22;
                g.DrawString(f.FisNo, fInfo, Brushes.Black, new RectangleF(sol, y, w, 16), sC);
                y += 20;
                // The footer note gets a 34-pixel rectangle so that a two-line note can wrap
                // inside it.
                g.DrawString(Veri.FisAltNotu, fInfo, Brushes.DimGray, new RectangleF(sol, y, w, 34), sC);
                y += 32;
                // The quantity sum uses up to two decimals, so lines with quantities of 1.5 and 2
                // give "Toplam 2 Çeşit (3.5 Adet)".
                g.DrawString($"Toplam {f.Kalemler.Count} Çeşit ({f.Kalemler.Sum(x => x.Miktar):0.##} Adet) Ürün", fInfo, Brushes.Gray, new RectangleF(sol, y, w, 18), sC);
            }
        }
    }
}
