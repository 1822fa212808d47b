// Form1.FisTasarimi.cs'ten taşındı: BtnBulut_Click (başka bir ana pencerenin sayfaKonteyner ve btnBulut'u) ve GunSonuRaporlaOtomatikBas (başka bir veri modelinin TahsilatGecmisi ve GiderKayitlari); derlemeye girmez.
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Printing;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// An async void event handler: disabling the button across the await stops a second click
        /// from starting another status query while the first is still pending.
        /// </summary>
        private async void BtnBulut_Click(object? sender, EventArgs e)
        {
            btnBulut.Enabled = false;
            var durum = await MaviBulutYedekMotoru.AbonelikDurumuSorgulaAsync();
            btnBulut.Enabled = true;

            // Item1 holds the status and Item2 the message shown to the user. On this status the
            // backup centre is never opened, and the page container is switched before returning.
            if (durum.Item1 == va.aff.fy())
            {
                MessageBox.Show(durum.Item2, va.aff.tI(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                sayfaKonteyner.SayfaGoster(va.aff.ax());
                return;
            }

            // The lock dialog is only shown when the status differs from Rl() and the backup
            // module flag is off; if either condition fails, the code goes straight to the backup
            // centre.
            if (durum.Item1 != va.aff.Rl() && !MarketVeritabani.Veri.BulutYedekModuluAktif)
            {
                ServisModulKilitForm kilitForm = new ServisModulKilitForm(va.aff.ti(), va.aff.tJ());
                // Both a non-OK dialog result and an unconfirmed dialog abort here, and the page
                // container is left as it was.
                if (kilitForm.ShowDialog() != DialogResult.OK || !kilitForm.Onaylandi) return;
            }

            // ShowDialog blocks until the backup centre closes, and then the same page is shown as
            // on the error path.
            new BulutYedekMerkeziForm().ShowDialog();
            sayfaKonteyner.SayfaGoster(va.aff.ax());
        }

        /// <summary>
        /// Computes today's totals once when the method is called; both the preview and the
        /// printout then draw those same figures through pageHandler. Totals stay frozen while the
        /// window is open, but the header clock is read at each draw.
        /// </summary>
        void GunSonuRaporlaOtomatikBas()
        {
            // bas is today's midnight and bit is the last tick before the next midnight, so the
            // inclusive comparisons below cover exactly one calendar day.
            DateTime bas = DateTime.Now.Date;
            DateTime bit = bas.AddDays(1).AddTicks(-1);


            int fisSayisi = MarketVeritabani.Veri.SatisFisleri.Count(f => f.Tarih >= bas && f.Tarih <= bit);
            decimal nakit = MarketVeritabani.Veri.SatisFisleri.Where(f => f.Tarih >= bas && f.Tarih <= bit).Sum(f => f.NakitTutar);
            decimal tahsilat = MarketVeritabani.Veri.TahsilatGecmisi.Where(t => t.Tarih >= bas && t.Tarih <= bit).Sum(t => t.NakitTutar);
            // Only expenses whose payment type equals the Oj() value are counted against the cash
            // drawer.
            decimal gider = MarketVeritabani.Veri.GiderKayitlari.Where(x => x.Tarih >= bas && x.Tarih <= bit && x.OdemeTuru == va.aff.Oj()).Sum(x => x.Tutar);
            // For example, cash sales 1000, cash collections 200 and counted expenses 150 give a
            // net cash of 1050.
            decimal netKasa = nakit + tahsilat - gider;

            decimal kart = MarketVeritabani.Veri.SatisFisleri.Where(f => f.Tarih >= bas && f.Tarih <= bit).Sum(f => f.KartTutar);
            decimal veresiye = MarketVeritabani.Veri.SatisFisleri.Where(f => f.Tarih >= bas && f.Tarih <= bit).Sum(f => f.VeresiyeTutar);
            // Turnover counts cash and card sales only; credit sales are shown on their own line
            // but are not added in.
            decimal ciro = nakit + kart;


            // Uses a fixed layout starting at x = 100 with a 380-wide column. Page bounds are
            // never read, so the panel and the printer get identical positions.
            PrintPageEventHandler pageHandler = (s, ev) =>
            {
                if (ev.Graphics == null) return;
                Graphics g = ev.Graphics;
                g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

                int x = 100;
                int cizgiGenisligi = 380;
                int y = 40;
                StringFormat ortala = new StringFormat { Alignment = StringAlignment.Center };
                StringFormat sag = new StringFormat { Alignment = StringAlignment.Far };

                using (Font? fBaslik = new Font(va.aff.K(), 12.5f, FontStyle.Bold))
                using (Font fAlt = new Font(va.aff.K(), 8.5f))
                using (Font fNormal = new Font(va.aff.ah(), 10f))
                using (Font fBold = new Font(va.aff.ah(), 10.5f, FontStyle.Bold))
                using (Pen kesikCizgi = new Pen(Color.Black, 1) { DashStyle = DashStyle.Dot })
                {
                    // DateTime.Now is read at each draw, so the header time changes on every
                    // repaint or print while the totals do not.
                    g.DrawString($"{va.aff.LO()}{DateTime.Now.ToString(va.aff.Ez())}", fBaslik, Brushes.Black, new RectangleF(x, y, cizgiGenisligi, 26), ortala);
                    y += 30;

                    g.DrawString($"FİŞ SAYISI: {fisSayisi}", fNormal, Brushes.Black, new RectangleF(x, y, cizgiGenisligi, 18));
                    y += 20;

                    g.DrawLine(kesikCizgi, x, y, x + cizgiGenisligi, y);
                    y += 20;

                    g.DrawString($"{va.aff.lr()}{nakit.ToString(va.aff.cD())}{va.aff.cd()}", fNormal, Brushes.Black, new RectangleF(x, y, cizgiGenisligi, 18));
                    y += 20;
                    g.DrawString($"{va.aff.ls()}{tahsilat.ToString(va.aff.cD())}{va.aff.cd()}", fNormal, Brushes.Black, new RectangleF(x, y, cizgiGenisligi, 18));
                    y += 20;
                    g.DrawString($"{va.aff.lt()}{gider.ToString(va.aff.cD())}{va.aff.cd()}", fNormal, Brushes.Black, new RectangleF(x, y, cizgiGenisligi, 18));
                    y += 24;
                    g.DrawString($"{va.aff.JG()}{netKasa.ToString(va.aff.cD())}{va.aff.cd()}", fBold, Brushes.Black, new RectangleF(x, y, cizgiGenisligi, 20));
                    y += 30;

                    g.DrawLine(kesikCizgi, x, y, x + cizgiGenisligi, y);
                    y += 20;

                    g.DrawString($"{va.aff.lu()}{kart.ToString(va.aff.cD())}{va.aff.cd()}", fNormal, Brushes.Black, new RectangleF(x, y, cizgiGenisligi, 18));
                    y += 20;
                    g.DrawString($"{va.aff.lv()}{veresiye.ToString(va.aff.cD())}{va.aff.cd()}", fNormal, Brushes.Black, new RectangleF(x, y, cizgiGenisligi, 18));
                    y += 20;
                    g.DrawString($"{va.aff.lw()}{ciro.ToString(va.aff.cD())}{va.aff.cd()}", fBold, Brushes.Black, new RectangleF(x, y, cizgiGenisligi, 20));
                    y += 30;

                    g.DrawLine(kesikCizgi, x, y, x + cizgiGenisligi, y);
                    y += 20;
                    g.DrawString($"{va.aff.lx()}", fBold, Brushes.Black, new RectangleF(x, y, cizgiGenisligi, 20), ortala);
                }
                // The report always fits on a single page.
                ev.HasMorePages = false;
            };

            Form frm = new Form
            {
                Text = "GÜN SONU RAPORU",
                Size = new Size(640, 640),
                StartPosition = FormStartPosition.CenterScreen,
                FormBorderStyle = FormBorderStyle.FixedSingle
            };

            ComboBox cmbYazici = new ComboBox
            {
                Location = new Point(20, 15),
                Width = 220,
                DropDownStyle = ComboBoxStyle.DropDownList,
                Cursor = Cursors.Hand
            };
            foreach (string p in PrinterSettings.InstalledPrinters) cmbYazici.Items.Add(p);
            // The default selection comes from the receipt printer setting, FisYazicisi.
            cmbYazici.SelectedItem = MarketVeritabani.Veri.FisYazicisi;

            Panel pnlKagit = new Panel
            {
                Location = new Point(20, 55),
                Size = new Size(580, 520),
                BackColor = Color.White
            };

            Button btnYazdir = new Button
            {
                Text = "YAZDIR",
                Cursor = Cursors.Hand,
                Location = new Point(250, 12),
                Width = 110,
                Height = 30,
                FlatStyle = FlatStyle.Flat
            };
            Button btnIptal = new Button
            {
                Text = "İPTAL",
                Cursor = Cursors.Hand,
                Location = new Point(370, 12),
                Width = 110,
                Height = 30,
                FlatStyle = FlatStyle.Flat
            };

            btnYazdir.Click += (s, e) =>
            {
                using (PrintDocument doc = new PrintDocument())
                {
                    if (cmbYazici.SelectedItem != null)
                    {
                        doc.PrinterSettings.PrinterName = cmbYazici.SelectedItem.ToString() ?? va.aff.h();
                    }
                    doc.PrintPage += pageHandler;
                    // The copy count is taken straight from the saved FisKopya and cast to short.
                    doc.PrinterSettings.Copies = (short)MarketVeritabani.Veri.FisKopya;
                    doc.Print();
                }
                // Closes the report after Print returns.
                frm.Close();
            };

            btnIptal.Click += (s, e) => frm.Close();

            // Reuses the print handler for the preview by wrapping the panel's Graphics in a
            // PrintPageEventArgs. The client rectangle stands in for both the margins and the page
            // bounds, and the handler's HasMorePages setting lands on this throwaway object.
            pnlKagit.Paint += (s, e) =>
                pageHandler(pnlKagit, new PrintPageEventArgs(e.Graphics, pnlKagit.ClientRectangle, pnlKagit.ClientRectangle, new PageSettings()));

            frm.Controls.AddRange([cmbYazici, btnYazdir, btnIptal, pnlKagit]);
            frm.ShowDialog();
        }
    }
}
