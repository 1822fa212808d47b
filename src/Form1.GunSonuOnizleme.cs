// ===== Form1.cs — Ana Form (Modüler) =====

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
        // ===== FİŞ ÖNİZLEME (FİŞ GRAFİĞİ) =====

        // ===== YENİ GÜN SONU RAPORU ÖNİZLEME (GERÇEK VERİ!) =====
        private void GunSonuOnizle(DateTime bas, DateTime bit, int fisSayisi, decimal nakit, decimal kart, decimal veresiye, decimal tahsilat, decimal gider, decimal netKasa, decimal ciro)
        {
            // Shows a modal dialog that previews an end-of-day cash report built from the totals
            // passed in, with a printer picker and buttons to print or close. One local drawing
            // routine renders the same layout on the white preview panel and on the printed page,
            // so the preview and the printout share their layout. Only the drawing width changes:
            // the panel's own width on screen and a fixed 295 on paper. The dialog stays open
            // until Kapat is pressed or a print call returns without an exception.
            var frm = new Form
            {
                Text = "🖨️ Gün Sonu Raporu Önizleme",
                Size = new Size(430, 530),
                StartPosition = FormStartPosition.CenterParent,
                BackColor = RenkArkaPlan,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MaximizeBox = false,
                MinimizeBox = false
            };

            var pnlKagit = new Panel
            {
                Location = new Point(20, 20),
                Size = new Size(386, 355),
                BackColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle
            };

            var cmbYazici = new ComboBox
            {
                Location = new Point(20, 387),
                Size = new Size(386, 28),
                Font = new Font("Segoe UI", 9f),
                Cursor = Cursors.Hand
            };
            // The combo lists every installed printer by name, so the chosen printer can be
            // applied directly as a PrinterName.
            foreach (string p in PrinterSettings.InstalledPrinters) cmbYazici.Items.Add(p);
            cmbYazici.SelectedItem = Veri.VarsayilanYazici;

            // The panel is redrawn from scratch on each Paint event, using its own width (386), so
            // no drawn image is kept between repaints.
            pnlKagit.Paint += (s, e) =>
            {
                GunSonuCiz(e.Graphics, pnlKagit.Width);
            };

            var btnYazdir = new Button
            {
                Text = "✓ Termal Yazıcıya Ver",
                Location = new Point(20, 425),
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
                try
                {
                    using var pd = new PrintDocument();
                    // With nothing selected, the PrintDocument keeps its default PrinterSettings,
                    // which point at the system default printer.
                    if (cmbYazici.SelectedItem != null) pd.PrinterSettings.PrinterName = cmbYazici.SelectedItem.ToString() ?? "";
                    pd.PrintPage += (snd, ev) =>
                    {
                        // The PrintPage Graphics is checked for null before drawing, and the whole
                        // report always goes on a single page.
                        if (ev.Graphics != null)
                            GunSonuCiz(ev.Graphics, 295);
                        ev.HasMorePages = false;
                    };
                    pd.Print();
                    // The dialog closes only after Print returns; if printing throws, the message
                    // is shown and the dialog stays open so another printer can be chosen.
                    frm.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Yazıcı hatası:\n" + ex.Message);
                }
            };

            var btnIptal = new Button
            {
                Text = "Kapat",
                Location = new Point(20, 480),
                Size = new Size(386, 35),
                BackColor = Color.FromArgb(226, 232, 240),
                ForeColor = Color.FromArgb(71, 85, 105),
                Font = new Font("Segoe UI", 9.25f, FontStyle.Bold),
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand
            };
            btnIptal.FlatAppearance.BorderSize = 0;
            btnIptal.Click += (s, e) => frm.Close();

            frm.Controls.Add(pnlKagit);
            frm.Controls.Add(cmbYazici);
            frm.Controls.Add(btnYazdir);
            frm.Controls.Add(btnIptal);
            // ShowDialog blocks here until the form closes. GunSonuCiz is a local function, so the
            // handlers above can call it even though it is declared below.
            frm.ShowDialog();

            void GunSonuCiz(Graphics g, int w)
            {
                // Margins are 10 on each side: for the 386 preview, sol is 10, sag is 376 and the
                // text width is 366; on paper (295) sag is 285.
                int sol = 10, sag = w - 10;
                int panelGenislik = w - 20;
                // y is the running vertical position shared with Satir, and each Satir call moves
                // it down by 16.
                float y = 15;
                using var fBold = new Font("Segoe UI", 11f, FontStyle.Bold);
                using var fNorm = new Font("Consolas", 9f, FontStyle.Regular);
                using var fKalin = new Font("Consolas", 9.5f, FontStyle.Bold);
                using var fDev = new Font("Consolas", 12f, FontStyle.Bold);
                var sC = new StringFormat { Alignment = StringAlignment.Center };
                // Far alignment with a point origin right-aligns the text so that it ends at the
                // given x, which lines amounts up on the right margin.
                var sY = new StringFormat { Alignment = StringAlignment.Far };

                g.DrawString(Veri.MarketAdi, fBold, Brushes.Black, new RectangleF(sol, y, panelGenislik, 22), sC); y += 22;
                g.DrawString("GÜN SONU NET KASA RAPORU", fKalin, Brushes.DimGray, new RectangleF(sol, y, panelGenislik, 18), sC); y += 22;
                g.DrawLine(Pens.Black, sol, y, sag, y); y += 8;

                g.DrawString($"TARİH: {bas:dd.MM.yyyy} - {bit:dd.MM.yyyy}", fNorm, Brushes.Black, sol, y); y += 16;
                g.DrawString($"İŞLEM: {fisSayisi} Adet Satış Fişi", fNorm, Brushes.Black, sol, y);
                y += 18;
                g.DrawLine(Pens.Black, sol, y, sag, y); y += 8;

                // Only cash sales, collections and expenses sit above the net box, since these are
                // the items that make up the cash the till should hold.
                Satir("Nakit Satışlar:", $"{nakit:N2} ₺");
                Satir("Veresiye Tahsilat:", $"+{tahsilat:N2} ₺");
                Satir("Kasadan Çıkan Gider:", $"-{gider:N2} ₺");

                g.DrawLine(Pens.Black, sol, y, sag, y); y += 8;
                g.DrawString("KASADA OLMASI GEREKEN:", fKalin, Brushes.Black, sol, y);
                // The net amount is drawn on the same line as its label in the larger font, so y
                // then moves by 26 instead of 16.
                g.DrawString($"{netKasa:N2} ₺", fDev, Brushes.Black, sag, y, sY);
                y += 26;

                using (var kesik = new Pen(Color.Black, 1) { DashStyle = DashStyle.Dash })
                    g.DrawLine(kesik, sol, y, sag, y);

                // Card and credit amounts come after the dashed line as information only; they are
                // not part of the net cash above.
                Satir("Kredi Kartı (POS):", $"{kart:N2} ₺");
                Satir("Veresiye (Deftere):", $"{veresiye:N2} ₺");
                Satir("Toplam Ciro:", $"{ciro:N2} ₺", true);

                // Draws the label 4 pixels in from the left and the amount right-aligned 4 pixels
                // inside the right margin, then optionally draws a dashed rule under the row.
                void Satir(string etiket, string tutar, bool altCizgi = false)
                {
                    g.DrawString(etiket, fNorm, Brushes.Black, sol + 4, y);
                    g.DrawString(tutar, fKalin, Brushes.Black, sag - 4, y, sY);
                    y += 16;
                    if (altCizgi)
                    {
                        using var kesik = new Pen(Color.Black, 1) { DashStyle = DashStyle.Dash };
                        g.DrawLine(kesik, sol, y, sag, y);
                    }
                }
            }
        }
    }
}
