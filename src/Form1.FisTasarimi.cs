/*
 * Builds modal preview windows at runtime for sales receipts and shelf labels (the backup-centre
 * gate and the day-end cash report moved to Form1.BulutVeGunSonu.disarida.cs). Each window pairs a panel
 * Paint handler with a PrintDocument PrintPage handler that call the same drawing code, so the
 * preview and the printout share one layout. Default printer, copy count and direct-print choices
 * are read from MarketVeritabani.Veri when a window opens. Every window is shown with ShowDialog,
 * and its print button closes it once Print returns.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Drawing.Printing;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Builds a maximized receipt preview for one sale. The local FisVeriCizGdi draws the whole
        /// receipt and is called both from the panel's Paint at the panel's 380 width and from
        /// PrintPage at a 215 or 295 paper width, so only the width differs.
        /// </summary>
        private void FisTasarimiOlustur(SatisFisi f)
        {
            Form frm = new Form
            {
                Text = va.aff.Es(),
                WindowState = FormWindowState.Maximized,
                StartPosition = FormStartPosition.CenterScreen,
                FormBorderStyle = FormBorderStyle.FixedSingle
            };

            // Right shift by one halves the form width as read while the form is being built.
            // Subtracting 190, half of the 380 panel width, centres the panel on that point; anchored
            // to the top alone, the panel and the two buttons stay centred once the form is maximized.
            Panel pnlFisKagidi = new Panel
            {
                Size = new Size(380, 496),
                Location = new Point((frm.Width >> 1) - 190, 70),
                Anchor = AnchorStyles.Top,
                BackColor = Color.Empty,
                BorderStyle = BorderStyle.None
            };

            ComboBox cmbYazicilar = new ComboBox
            {
                Name = va.aff.Ev(),
                Location = new Point(150, 15),
                Width = 150,
                DropDownStyle = ComboBoxStyle.DropDownList,
                Cursor = Cursors.Hand
            };
            // If the saved printer name is not among the installed printers, the DropDownList
            // keeps no selection and the print path leaves the document's default printer in
            // place.
            foreach (string p in PrinterSettings.InstalledPrinters) cmbYazicilar.Items.Add(p);
            cmbYazicilar.SelectedItem = MarketVeritabani.Veri.FisYazicisi;

            // Math.Max keeps a saved copy count of zero or less from going below the control's
            // minimum of 1.
            NumericUpDown nudKopya = new NumericUpDown
            {
                Minimum = 1,
                Maximum = 10,
                Value = Math.Max(1, MarketVeritabani.Veri.FisKopya),
                Width = 40,
                Location = new Point(310, 15),
                Cursor = Cursors.Hand
            };
            // The initial state comes from the saved FisDirektBas flag. When checked, printing
            // skips the print dialog.
            CheckBox chkDirektBas = new CheckBox
            {
                Text = va.aff.qd(),
                Height = 15,
                Checked = MarketVeritabani.Veri.FisDirektBas,
                Width = frm.Width / 2 - 78,
                Location = new Point(3, 14),
                Anchor = AnchorStyles.Right | AnchorStyles.Top,
                UseVisualStyleBackColor = true,
                Cursor = Cursors.Hand,
            };

            // The two 220-wide buttons sit on either side of the form's centre: this one ends 220
            // left of it and cancel starts 20 right of it, leaving a 40 pixel gap.
            Button btnYazdir = new Button
            {
                Text = va.aff.kG(),
                Cursor = Cursors.Hand,
                Location = new Point((frm.Width >> 1) - 220, 505),
                Anchor = AnchorStyles.Top,
                Width = 220,
                Height = 40,
                BackColor = Color.White,
                ForeColor = Color.Black,
                FlatStyle = FlatStyle.Flat,
                Font = new System.Drawing.Font(va.aff.ah(), 10.5f, FontStyle.Bold)
            };
            btnYazdir.FlatAppearance.BorderColor = Color.Black;
            btnYazdir.FlatAppearance.BorderSize = 1;


            // Each click builds a fresh PrintDocument that the using block disposes, so no print
            // state carries over between clicks.
            btnYazdir.Click += (s, e) =>
            {
                try
                {
                    using (PrintDocument doc = new PrintDocument())
                    {
                        // The printer name is only assigned when something is selected; otherwise
                        // the document's default printer is used.
                        if (cmbYazicilar.SelectedItem != null)
                        {
                            doc.PrinterSettings.PrinterName = cmbYazicilar.SelectedItem.ToString() ?? va.aff.h();
                        }
                        // The control is limited to 1–10, so the cast from decimal to short cannot
                        // overflow.
                        doc.PrinterSettings.Copies = (short)nudKopya.Value;


                        // The receipt width depends only on the prefix of the saved paper size: a
                        // match gives 215, anything else gives 295. Both are narrower than the 380
                        // preview, so the printout uses tighter columns than the screen.
                        int kagitPx = MarketVeritabani.Veri.FisKagitBoyutu.StartsWith(va.aff.li()) ? 215 : 295;


                        // The whole receipt is drawn in one call and HasMorePages is always false,
                        // so a receipt is always a single page whatever its item count.
                        doc.PrintPage += (sender, ev) =>
                        {
                            if (ev.Graphics != null) FisVeriCizGdi(ev.Graphics, kagitPx);
                            ev.HasMorePages = false;
                        };


                        // Binding the dialog to doc means any printer or copy changes made in the
                        // dialog are written into doc.PrinterSettings. Cancelling prints nothing,
                        // but the preview still closes below.
                        if (!chkDirektBas.Checked)
                        {
                            using (PrintDialog dialog = new PrintDialog())
                            {
                                dialog.Document = doc;
                                if (dialog.ShowDialog() == DialogResult.OK)
                                {
                                    doc.Print();
                                }
                            }
                        }
                        else
                        {
                            doc.Print();
                        }

                        // Reached after printing or after a cancelled dialog. An exception skips
                        // this line, so the preview stays open behind the error message.
                        frm!.Close();
                    }
                }
                catch (Exception ex)
                {
                    // The exception text is appended to a fixed prefix so the printer error
                    // reaches the user.
                    MessageBox.Show(va.aff.lJ() + ex.Message, va.aff.lj(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            };



            Button btnIptal = new Button
            {
                Text = va.aff.PY(),
                Cursor = Cursors.Hand,
                Location = new Point((frm!.Width >> 1) + 20, 505),
                Anchor = AnchorStyles.Top,
                Width = 220,
                Height = 40,
                BackColor = Color.White,
                ForeColor = Color.Black,
                FlatStyle = FlatStyle.Flat,
                Font = new System.Drawing.Font(va.aff.ah(), 10.5f, FontStyle.Bold)
            };
            btnIptal.FlatAppearance.BorderColor = Color.Black;
            btnIptal.FlatAppearance.BorderSize = 1;
            btnIptal.Click += (s, e) => frm.Close();

            // Runs on every repaint: dotted rules are drawn 2 pixels from the top and 3 from the
            // bottom as paper edges, then the receipt at the full panel width.
            pnlFisKagidi.Paint += (s, e) =>
            {
                using (Pen cerceve = new Pen(Color.FromArgb(148, 163, 184), 2) { DashStyle = DashStyle.Dot })
                {
                    e.Graphics.DrawLine(cerceve, 0, 2, pnlFisKagidi.Width, 2);
                    e.Graphics.DrawLine(cerceve, 0, pnlFisKagidi.Height - 3, pnlFisKagidi.Width, pnlFisKagidi.Height - 3);
                    FisVeriCizGdi(e.Graphics, pnlFisKagidi.Width);
                }
            };

            frm.Controls.AddRange([btnYazdir, chkDirektBas, btnIptal, cmbYazicilar, nudKopya, pnlFisKagidi]); // added last, the paper lies behind the buttons

            // Blocks until the preview closes. The local function below can be called from the
            // handlers above because local functions are in scope for the whole method.
            frm.ShowDialog();

            // Draws top to bottom with a running y that each block advances by fixed steps. With x
            // = 12 on both sides, a 215 width gives a right edge of 203 and a content width of
            // 191.
            void FisVeriCizGdi(Graphics g, int kagitGenislik)
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;

                g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                int x = 12, sagSınır = kagitGenislik - 12, cizgiGenisligi = kagitGenislik - 24;
                float y = 18;



                // All fonts and pens are created per call and disposed when it ends, so each
                // repaint or print page allocates its own.
                using (Font fBaslik = new Font(va.aff.K(), 12.5f, FontStyle.Bold),
                    fAlt = new Font(va.aff.K(), 8.5f),
                    fNormal = new Font(va.aff.ah(), 9f),
                    fBold = new Font(va.aff.ah(), 9.5f, FontStyle.Bold),
                    fTablo = new Font(va.aff.K(), 9.25f, FontStyle.Bold),
                    fToplamBuyuk = new Font(va.aff.ah(), 14f, FontStyle.Bold))
                using (Pen kesikCizgi = new Pen(Color.Black, 1)
                {
                    DashStyle = DashStyle.Dash
                })
                using (Pen dikCizgi = new Pen(Color.Black, 2))
                {
                    // Far alignment with a point anchor makes text end at that x, which is how
                    // every amount is right-aligned to sagSınır.
                    // NoClip: Mono's printout places text in points but clips it in 1/100 inch, so clipped
                    // centred text (footer, receipt number) fell off the printed receipt.
                    StringFormat ortala = new StringFormat { Alignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoClip };
                    StringFormat sag = new StringFormat { Alignment = StringAlignment.Far };

                    // The name and address are drawn in fixed-height rectangles so they centre and
                    // wrap within the content width. y still advances by a fixed amount whether or
                    // not the text wraps.
                    g.DrawString(MarketVeritabani.Veri.MarketAdi, fBaslik, Brushes.Black, new RectangleF(x, y, cizgiGenisligi, 26), ortala);
                    y += 24;
                    g.DrawString(MarketVeritabani.Veri.MarketAdresTel, fAlt, Brushes.DimGray, new RectangleF(x, y, cizgiGenisligi, 32), ortala);
                    y += 30;


                    g.DrawLine(kesikCizgi, x, y, sagSınır, y);
                    y += 8;

                    g.DrawString($"{va.aff.LY()}{f.Tarih.ToString(va.aff.Ez())}", fNormal, Brushes.Black, x, y);
                    y += 16;
                    g.DrawString($"{va.aff.Ly()}{f.FisNo}", fBold, Brushes.Black, x, y);
                    y += 16;
                    g.DrawString($"{va.aff.LZ()}{f.KasiyerAdi}", fNormal, Brushes.Black, x, y);
                    y += 16;
                    g.DrawString($"{va.aff.Lz()}{f.MusteriAdi}", fBold, Brushes.Black, x, y);
                    y += 16;


                    string gosterilecekOdemeTuru;
                    // If the payment type contains the kQ() marker (case ignored), a breakdown of
                    // the non-zero cash, card and credit amounts is built. For example, cash 50,
                    // card 0 and credit 20 give two parts joined by ES(). If all three are zero,
                    // the raw OdemeTuru is shown instead.
                    if (f.OdemeTuru.Contains(va.aff.kQ(), StringComparison.OrdinalIgnoreCase))
                    {
                        List<string> parcalar = new List<string>();
                        if (f.NakitTutar != 0) parcalar.Add($"{va.aff.kq()}{f.NakitTutar.ToString(va.aff.cD())}{va.aff.CF()}");
                        if (f.KartTutar != 0) parcalar.Add($"{va.aff.kR()}{f.KartTutar.ToString(va.aff.cD())}{va.aff.CF()}");
                        if (f.VeresiyeTutar != 0) parcalar.Add($"{va.aff.kr()}{f.VeresiyeTutar.ToString(va.aff.cD())}{va.aff.CF()}");

                        gosterilecekOdemeTuru = parcalar.Count > 0 ? string.Join(va.aff.ES(), parcalar) : f.OdemeTuru;
                    }
                    else
                    {
                        gosterilecekOdemeTuru = f.OdemeTuru;
                    }

                    g.DrawString($"{va.aff.lA()}{gosterilecekOdemeTuru}", fBold, Brushes.Black, x, y);
                    y += 20;





                    // A column header band between two dashed rules, with one label on the left
                    // and one right-aligned.
                    g.DrawLine(kesikCizgi, x, y, sagSınır, y);
                    y += 6;
                    g.DrawString(va.aff.la(), fAlt, Brushes.DimGray, x, y);
                    g.DrawString(va.aff.lB(), fAlt, Brushes.DimGray, sagSınır, y, sag);
                    y += 16;
                    g.DrawLine(kesikCizgi, x, y, sagSınır, y);
                    y += 8;



                    // Each item takes two rows: the name row advances 16 and the detail row 20, so
                    // every item adds 36 to y.
                    foreach (SepetKalemi kalem in f.Kalemler)
                    {

                        // Names over 28 characters are cut to their first 27 plus the Cu() suffix,
                        // so a 30-character name prints 27 of them. A name of exactly 28
                        // characters stays whole.
                        string kisaAd = (kalem.UrunAdi.Length > 28) ? kalem.UrunAdi.Substring(0, 27) + va.aff.Cu() : kalem.UrunAdi;

                        g.DrawString(kisaAd, fTablo, Brushes.Black, x, y);


                        y += 16;

                        // The tax fragment is only built when FisteKdvGoster is set; otherwise h()
                        // is used in its place.
                        string kdvMetni = MarketVeritabani.Veri.FisteKdvGoster
                            ? $"{va.aff.lb()}{kalem.SatisKdvOrani}{va.aff.aP()}"
                            : va.aff.h();

                        // The detail row shows quantity, unit, unit price and the tax fragment in
                        // grey, indented by 4. The line total sits right-aligned on the same row.
                        g.DrawString($"{kalem.Miktar.ToString(va.aff.cb())}{va.aff.cC()}{kalem.Birim}{va.aff.lC()}{kalem.BirimFiyat.ToString(va.aff.cD())}{va.aff.cd()}{kdvMetni}", fNormal, Brushes.DimGray, x + 4, y);

                        g.DrawString($"{kalem.Toplam.ToString(va.aff.cD())}{va.aff.cd()}", fBold, Brushes.Black, sagSınır, y, sag);

                        y += 20;
                    }
                    // A solid 2-pixel rule closes the item list, as opposed to the dashed section
                    // rules.
                    g.DrawLine(dikCizgi, x, y, sagSınır, y);
                    y += 8;


                    // The discount row is only drawn for a positive discount; zero or negative
                    // discounts add nothing and leave y unchanged.
                    if (f.Iskonto > 0)
                    {
                        g.DrawString(va.aff.lc(), fNormal, Brushes.Black, x, y);
                        g.DrawString($"{va.aff.bh()}{f.Iskonto.ToString(va.aff.cD())}{va.aff.cd()}", fBold, Brushes.Black, sagSınır, y, sag);
                        y += 18;
                    }


                    g.DrawString(va.aff.lD(), fToplamBuyuk, Brushes.Black, x, y);

                    g.DrawString($"{f.ToplamTutar.ToString(va.aff.cD())}{va.aff.cd()}", fToplamBuyuk, Brushes.Black, sagSınır, y, sag);
                    y += 28;
                    g.DrawLine(dikCizgi, x, y, sagSınır, y);
                    y += 8;


                    // The received-money and change rows only appear when AlinanPara is positive.
                    // ParaUstu is printed as stored and is not computed here.
                    if (f.AlinanPara > 0)
                    {
                        g.DrawString(va.aff.ld(), fNormal, Brushes.Black, x, y);
                        g.DrawString($"{f.AlinanPara.ToString(va.aff.cD())}{va.aff.cd()}", fNormal, Brushes.Black, sagSınır, y, sag);
                        y += 16;
                        g.DrawString(va.aff.lE(), fBold, Brushes.Black, x, y);
                        g.DrawString($"{f.ParaUstu.ToString(va.aff.cD())}{va.aff.cd()}", fBold, Brushes.Black, sagSınır, y, sag);
                        y += 20;
                    }


                    // The balance box appears when there is a customer ID, any non-zero credit
                    // amount, or the payment type contains the Bd() text.
                    if (f.MusteriID > 0 || f.VeresiyeTutar != 0 || f.OdemeTuru.Contains(va.aff.Bd()))
                    {
                        // Yields null when no customer has this ID, for example when MusteriID is
                        // 0.
                        var musteri = MarketVeritabani.Veri.Musteriler.FirstOrDefault(m => m.ID == f.MusteriID);
                        // If either stored balance is non-zero, both stored values are used as
                        // they are. Otherwise the new balance is the customer's current balance,
                        // or the credit amount when there is no customer, and the old balance is
                        // the new one minus the credit. For example, Bakiye 150 and credit 40 give
                        // new 150 and old 110.
                        decimal yeniBakiye = f.YeniBakiye != 0 || f.EskiBakiye != 0 ? f.YeniBakiye : (musteri?.Bakiye ?? f.VeresiyeTutar);
                        decimal eskiBakiye = f.YeniBakiye != 0 || f.EskiBakiye != 0 ? f.EskiBakiye : (yeniBakiye - f.VeresiyeTutar);

                        using (SolidBrush svBrush = new SolidBrush(Color.FromArgb(241, 245, 249)))
                        {
                            // The box is a fixed 74 high. The rows inside advance y by 5 + 18 + 16
                            // + 17 + 24 = 80 in total, which leaves 6 below the box.
                            g.FillRectangle(svBrush, x, y, cizgiGenisligi, 74);
                            g.DrawRectangle(Pens.Black, x, y, cizgiGenisligi, 74);
                            y += 5;

                            g.DrawString(va.aff.le(), fBold, Brushes.Black, new RectangleF(x, y, cizgiGenisligi, 16), ortala);
                            y += 18;


                            g.DrawString(va.aff.lF(), fNormal, Brushes.Black, x + 6, y);
                            g.DrawString($"{eskiBakiye.ToString(va.aff.cD())}{va.aff.cd()}", fBold, Brushes.Black, sagSınır - 6, y, sag);
                            y += 16;


                            // IadeMi swaps the row label and the sign prefix: h() for a return and
                            // bG() otherwise, placed before the same VeresiyeTutar amount.
                            g.DrawString(f.IadeMi ? va.aff.lG() : va.aff.lf(), fNormal, Brushes.Black, x + 6, y);
                            g.DrawString($"{(f.IadeMi ? va.aff.h() : va.aff.bG())}{f.VeresiyeTutar.ToString(va.aff.cD())}{va.aff.cd()}", fBold, Brushes.Black, sagSınır - 6, y, sag);
                            y += 17;


                            // The dashed rule is drawn 2 pixels above the new-balance row to
                            // separate it from the two rows above.
                            g.DrawLine(kesikCizgi, x + 6, y - 2, sagSınır - 6, y - 2);
                            g.DrawString(va.aff.lg(), fBold, Brushes.Black, x + 4, y);
                            g.DrawString($"{yeniBakiye.ToString(va.aff.cD())}{va.aff.cd()}", fBold, Brushes.Black, sagSınır - 6, y, sag);
                            y += 24;
                        }
                    }

                    // The footer shows a centred title, the receipt number, the saved footer note
                    // and a summary line.
                    y += 6;
                    g.DrawString(va.aff.lH(), fBaslik, Brushes.Black, new RectangleF(x, y, cizgiGenisligi, 22), ortala);
                    y += 22;
                    g.DrawString(f.FisNo, fAlt, Brushes.Black, new RectangleF(x, y, cizgiGenisligi, 16), ortala);
                    y += 20;
                    g.DrawString(MarketVeritabani.Veri.FisAltNotu, fAlt, Brushes.DimGray, new RectangleF(x, y, cizgiGenisligi, 34), ortala);
                    y += 32;


                    // The summary shows the number of lines and the sum of quantities across them.
                    // For example, lines of 1.5 and 3 give a count of 2 and a total of 4.5,
                    // formatted with cb().
                    g.DrawString($"{va.aff.Jp()}{f.Kalemler.Count}{va.aff.lh()}{f.Kalemler.Sum(k => k.Miktar).ToString(va.aff.cb())}{va.aff.lI()}", fAlt, Brushes.Gray, new RectangleF(x, y, cizgiGenisligi, 18), ortala);
                }
            }
        }

        /// <summary>
        /// Shows up to ten products once each at the preview size onizW × onizH, one under another.
        /// Printing instead repeats each product kopyaAdet times at etW × etH, either one label per
        /// page on a thermal roll or in a grid on sheets. The style arguments are passed unchanged
        /// to ProfesyonelEtiketCiz in both cases.
        /// </summary>
        private void EtiketOnizlemeGoster(List<MarketUrun> urunListesi, int kopyaAdet, bool termalRuloModu, int etW, int etH, int onizW, int onizH, string bgHex, bool barkodGoster, bool altGoster, int tip)
        {
            // The window is at least 500 wide, or 100 wider than a preview label when that is
            // larger. AutoScroll lets a tall preview panel scroll.
            Form frm = new Form
            {
                Text = "ETİKET ÖNİZLEME",
                Size = new Size(Math.Max(onizW + 100, 500), 700),
                StartPosition = FormStartPosition.CenterScreen,
                FormBorderStyle = FormBorderStyle.FixedSingle,
                AutoScroll = true
            };

            ComboBox cmbYazici = new ComboBox
            {
                Location = new Point(20, 15),
                Width = 220,
                DropDownStyle = ComboBoxStyle.DropDownList,
                Cursor = Cursors.Hand
            };
            foreach (string p in PrinterSettings.InstalledPrinters) cmbYazici.Items.Add(p);
            cmbYazici.SelectedItem = MarketVeritabani.Veri.EtiketYazicisi;

            // The height fits ten preview labels: 25 at the top plus 18 spacing per label. For
            // example, onizH 100 gives 25 + 10 × 118 = 1205.
            Panel pnlKagit = new Panel
            {
                Location = new Point(20, 55),
                Size = new Size(Math.Max(onizW + 40, 400), 25 + 10 * (onizH + 18)),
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
                try
                {
                    // Copies of a product stay next to each other. For example, three products
                    // with kopyaAdet 2 give six entries in the order A, A, B, B, C, C.
                    List<MarketUrun> tumListe = new List<MarketUrun>();
                    foreach (MarketUrun u in urunListesi)
                    {
                        for (int i = 0; i < kopyaAdet; i++) tumListe.Add(u);
                    }
                    // Shared by all PrintPage calls of this print job so that each page continues
                    // where the last one stopped. It is declared per click, so every print starts
                    // from the first label.
                    int basilanIndex = 0;

                    using (PrintDocument doc = new PrintDocument())
                    {
                        if (cmbYazici.SelectedItem != null)
                        {
                            doc.PrinterSettings.PrinterName = cmbYazici.SelectedItem.ToString() ?? va.aff.h();
                        }
                        // On a thermal roll the page is set to exactly one label, with PaperSize
                        // in hundredths of an inch, and zero margins so drawing can start at the
                        // label's edge.
                        if (termalRuloModu)
                        {
                            doc.DefaultPageSettings.PaperSize = new PaperSize(va.aff.lK(), etW, etH);
                            doc.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
                        }

                        doc.PrintPage += (snd, ev) =>
                        {
                            if (ev.Graphics == null) return;

                            if (termalRuloModu)
                            {
                                // Draws one label inset by 2 on every side (its size minus 4) and
                                // asks for another page while labels remain.
                                ProfesyonelEtiketCiz(ev.Graphics, tumListe[basilanIndex], 2, 2, etW - 4, etH - 4, bgHex, barkodGoster, altGoster, tip);
                                basilanIndex++;
                                ev.HasMorePages = basilanIndex < tumListe.Count;
                                return;
                            }

                            // Sheet mode fills a grid from (20, 20) with 15-unit gaps and wraps
                            // when the next label would pass 20 from the right edge. For example,
                            // a page width of 850 with etW 200 places labels at x 20, 235 and 450;
                            // the next, at 665, would reach 865 > 830, so three fit per row.
                            int x = 20;
                            int y = 20;
                            while (basilanIndex < tumListe.Count)
                            {
                                ProfesyonelEtiketCiz(ev.Graphics, tumListe[basilanIndex], x, y, etW, etH, bgHex, barkodGoster, altGoster, tip);
                                basilanIndex++;
                                x += etW + 15;
                                if (x + etW > ev.PageBounds.Width - 20)
                                {
                                    x = 20;
                                    y += etH + 15;
                                    // A new page is only requested at a row break, when the next
                                    // row would pass 20 from the bottom edge and labels remain.
                                    // basilanIndex then carries the position into the next
                                    // PrintPage call.
                                    if (y + etH > ev.PageBounds.Height - 20 && basilanIndex < tumListe.Count)
                                    {
                                        ev.HasMorePages = true;
                                        return;
                                    }
                                }
                            }
                            // Reached once every label has been drawn, which ends the job.
                            ev.HasMorePages = false;
                        };

                        // Prints straight to the chosen printer without a print dialog.
                        doc.Print();
                        frm.Close();
                    }
                }
                catch (Exception ex)
                {
                    // The exception text is appended to a fixed prefix.
                    MessageBox.Show(va.aff.lk() + ex.Message);
                }
            };

            btnIptal.Click += (s, e) => frm.Close();

            // Only the first ten products are previewed, each once whatever kopyaAdet is, and each
            // is centred horizontally in the panel.
            pnlKagit.Paint += (s, e) =>
            {
                int y = 25;
                foreach (MarketUrun u in urunListesi.Take(10))
                {
                    ProfesyonelEtiketCiz(e.Graphics, u, (pnlKagit.Width - onizW) / 2, y, onizW, onizH, bgHex, barkodGoster, altGoster, tip);
                    y += onizH + 18;
                }
            };

            frm.Controls.AddRange([cmbYazici, btnYazdir, btnIptal, pnlKagit]);
            frm.ShowDialog();
        }
    }
}
