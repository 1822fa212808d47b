/*
 * Builds two modal print dialogs on Form1 and the GDI+ drawing code they share: one previews and
 * prints a sales receipt on a narrow thermal page, the other previews and prints product labels.
 * Each dialog puts printer choice and buttons in a left panel and an on-screen preview in a
 * scrolling right panel. Its Print button builds a PrintDocument whose PrintPage handler redraws
 * the content with the same layout. Label printing goes through ProfesyonelEtiketCiz, which calls
 * Code128Ciz for barcodes. HtmlTopluRafEtiketiBas is a shortcut into the label dialog with fixed
 * options.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.Drawing.Drawing2D;
using System.Linq;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Shows the receipt dialog for one sale and blocks until it closes; the preview and the
        /// printed page are drawn separately, so a layout change must be made in both handlers.
        /// </summary>
        private void HtmlTermalFisYazdir(SatisFisi f) {
            // The using declaration disposes the dialog once ShowDialog below returns, after
            // either button or the window's close box has ended it.
            using var frm = new Form {
                Text = "\U0001F9FE Termal Bilgi Fişi Önizleme & Yazdırma - [" + f.FisNo + "] | ÖRNEKSOFT",
                Size = new System.Drawing.Size(760, 680),
                StartPosition = FormStartPosition.CenterScreen,
                BackColor = System.Drawing.Color.FromArgb(15, 23, 42),
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MaximizeBox = false,
                MinimizeBox = false
            };

            // --- SOL KONTROL PANELİ ---
            var pnlKontrol = new Panel {
                Dock = DockStyle.Left,
                Width = 310,
                BackColor = System.Drawing.Color.FromArgb(30, 41, 59),
                Padding = new Padding(20)
            };

            var lblBaslik = new Label {
                Text = "\U0001F5A8\uFE0F TERMAL YAZICI\nKONTROL MERKEZİ",
                Font = new System.Drawing.Font("Segoe UI", 13f, System.Drawing.FontStyle.Bold),
                ForeColor = System.Drawing.Color.FromArgb(56, 189, 248),
                Location = new System.Drawing.Point(20, 20),
                AutoSize = true
            };

            // Summary block shown beside the preview; the total is formatted with N2, so it shows
            // two decimals and the current culture's group separators.
            var lblFisBilgi = new Label {
                Text = $"Fiş No: {f.FisNo}\nTarih: {f.Tarih:dd.MM.yyyy HH:mm}\nKasiyer: {f.KasiyerAdi}\nToplam: {f.ToplamTutar:N2} ₺",
                Font = new System.Drawing.Font("Segoe UI", 9.5f, System.Drawing.FontStyle.Bold),
                ForeColor = System.Drawing.Color.FromArgb(203, 213, 225),
                Location = new System.Drawing.Point(20, 80),
                AutoSize = true
            };

            var lblYazici = new Label {
                Text = "Hedef Yazıcıyı Seçin:",
                Font = new System.Drawing.Font("Segoe UI", 9.5f, System.Drawing.FontStyle.Bold),
                ForeColor = System.Drawing.Color.White,
                Location = new System.Drawing.Point(20, 185),
                AutoSize = true
            };
            // DropDownList lets the user pick only installed printers, so the name passed to
            // PrinterSettings always comes from the system list.
            var cmbYazicilar = new ComboBox {
                Location = new System.Drawing.Point(20, 210),
                Width = 270,
                Font = new System.Drawing.Font("Segoe UI", 10f),
                DropDownStyle = ComboBoxStyle.DropDownList
            };
            // If the printer list can't be read, the exception is swallowed and the combo stays
            // empty; printing then goes to whatever printer a new PrintDocument uses by default.
            try {
                foreach (string p in System.Drawing.Printing.PrinterSettings.InstalledPrinters) {
                    cmbYazicilar.Items.Add(p);
                }
                // A freshly created PrinterSettings reports the system default printer, which is
                // preselected when it is in the list; otherwise the first listed printer is
                // chosen.
                string varsPrinter = new System.Drawing.Printing.PrinterSettings().PrinterName;
                if (cmbYazicilar.Items.Contains(varsPrinter)) cmbYazicilar.SelectedItem = varsPrinter;
                else if (cmbYazicilar.Items.Count > 0) cmbYazicilar.SelectedIndex = 0;
            }
            catch { }

            var lblKopya = new Label {
                Text = "Baskı Adedi (Kopya):",
                Font = new System.Drawing.Font("Segoe UI", 9.5f, System.Drawing.FontStyle.Bold),
                ForeColor = System.Drawing.Color.White,
                Location = new System.Drawing.Point(20, 255),
                AutoSize = true
            };
            // Copies are limited to 1–5, so the cast to short below can't overflow.
            var nudKopya = new NumericUpDown {
                Location = new System.Drawing.Point(20, 280),
                Width = 120,
                Minimum = 1,
                Maximum = 5,
                Value = 1,
                Font = new System.Drawing.Font("Segoe UI", 11f, System.Drawing.FontStyle.Bold)
            };

            // Checked by default, so pressing Enter (the form's AcceptButton) prints at once
            // without a printer dialog.
            var chkDirektBas = new CheckBox {
                Text = "Yazıcı diyaloğu sormadan\ndoğrudan kağıda bas",
                Checked = true,
                ForeColor = System.Drawing.Color.FromArgb(74, 222, 128),
                Font = new System.Drawing.Font("Segoe UI", 9f, System.Drawing.FontStyle.Bold),
                Location = new System.Drawing.Point(20, 325),
                AutoSize = true
            };

            var btnYazdir = new Button {
                Text = "\U0001F5A8\uFE0F TERMAL FİŞİ YAZDIR\n[ ENTER ]",
                Location = new System.Drawing.Point(20, 390),
                Size = new System.Drawing.Size(270, 64),
                BackColor = Form1.RenkYesil,
                ForeColor = System.Drawing.Color.White,
                Font = new System.Drawing.Font("Segoe UI", 11f, System.Drawing.FontStyle.Bold),
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand
            };
            btnYazdir.FlatAppearance.BorderSize = 0;
            // The whole print job is built inside the click handler, so each click makes a new
            // document with the current combo, copy and checkbox values.
            btnYazdir.Click += (s, e) => {
                try {
                    using var pdK = new System.Drawing.Printing.PrintDocument();
                    // With no selection, the printer name is left as the document's default.
                    if (cmbYazicilar.SelectedItem != null) pdK.PrinterSettings.PrinterName = cmbYazicilar.SelectedItem.ToString()!;
                    // Copies are passed to the driver as a single job setting rather than
                    // repeating the page in PrintPage.
                    pdK.PrinterSettings.Copies = (short)nudKopya.Value;
                    // Termal sıcak bir fişin alt kısmı kesilip yapışmasın diye paper boyu içeriğe göre uzatıldı
                    int fisYuksekligi = 360 + (f.Kalemler.Count * 30);
                    // PaperSize is in hundredths of an inch, so the page is 3.2 inches wide; for 3
                    // items the height is 360 + 90 = 450, plus 60, giving 510.
                    pdK.DefaultPageSettings.PaperSize = new System.Drawing.Printing.PaperSize("TermalFis", 320, fisYuksekligi + 60);
                    // Draws the whole receipt on one page; y is a running cursor advanced after
                    // every row, so the rows are drawn strictly top to bottom.
                    pdK.PrintPage += (sndK, evK) => {
                        // PrintPage can hand over no Graphics, and then nothing is drawn for that
                        // page.
                        if (evK.Graphics == null) return;
                        var gK = evK.Graphics;
                        int y = 15;
                        int margin = 15;
                        int width = 290;
                        
                        using var fBaslik = new System.Drawing.Font("Consolas", 12f, System.Drawing.FontStyle.Bold);
                        using var fBold = new System.Drawing.Font("Consolas", 10f, System.Drawing.FontStyle.Bold);
                        using var fNormal = new System.Drawing.Font("Consolas", 9f, System.Drawing.FontStyle.Bold);
                        using var penCizgi = new System.Drawing.Pen(System.Drawing.Color.Black, 1.5f) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash };

                        // The store name comes from the shared MarketVeritabani data and is
                        // upper-cased for the header.
                        gK.DrawString(MarketVeritabani.Veri.MarketAdi.ToUpper(), fBaslik, System.Drawing.Brushes.Black, margin, y);
                        y += 26;
                        gK.DrawString($"Tarih: {f.Tarih:dd.MM.yyyy  HH:mm:ss}", fNormal, System.Drawing.Brushes.Black, margin, y);
                        y += 18;
                        gK.DrawString($"Fiş No: {f.FisNo}", fNormal, System.Drawing.Brushes.Black, margin, y);
                        y += 18;
                        gK.DrawString($"Personel: {f.KasiyerAdi}", fNormal, System.Drawing.Brushes.Black, margin, y);
                        y += 24;

                        gK.DrawLine(penCizgi, margin, y, margin + width, y);
                        y += 8;

                        // Column x positions are fixed (15, 180, 245), set for the 290-unit
                        // printable width used by the dashed lines.
                        gK.DrawString("ÜRÜN ADI", fNormal, System.Drawing.Brushes.Black, margin, y);
                        gK.DrawString("FİYAT", fNormal, System.Drawing.Brushes.Black, 180, y);
                        gK.DrawString("TUTAR", fNormal, System.Drawing.Brushes.Black, 245, y);
                        y += 22;
                        gK.DrawLine(penCizgi, margin, y, margin + width, y);
                        y += 10;

                        // Each item takes 22 units of height, or 40 when its name spills onto a
                        // second line.
                        foreach (var k in f.Kalemler) {
                            // A null product name prints as the placeholder text instead of
                            // failing.
                            string raw = (k.UrunAdi ?? "Urun").ToUpper();
                            // The first 15 characters share the row with price and total; a
                            // 20-character name prints 15 here and 5 on the next row.
                            string raw1 = raw.Length > 15 ? raw.Substring(0, 15) : raw;
                            gK.DrawString(raw1, fNormal, System.Drawing.Brushes.Black, margin, y);
                            gK.DrawString($"{k.BirimFiyat:N2}", fNormal, System.Drawing.Brushes.Black, 180, y);
                            gK.DrawString($"{k.Toplam:N2}", fNormal, System.Drawing.Brushes.Black, 230, y);
                            y += 18;

                            // Only one continuation row is drawn, holding the whole remainder, so
                            // very long names are not wrapped further.
                            if (raw.Length > 15) {
                                string raw2 = raw.Substring(15);
                                gK.DrawString(raw2, fNormal, System.Drawing.Brushes.Black, margin, y);
                                y += 18;
                            }
                            y += 4;
                        }

                        gK.DrawLine(penCizgi, margin, y, margin + width, y);
                        y += 12;
                        gK.DrawString($"TOPLAM TUTAR : {f.ToplamTutar:N2} TL", fBaslik, System.Drawing.Brushes.Black, margin, y);
                        // One page per receipt; the item list is assumed to fit the paper height
                        // computed above.
                        evK.HasMorePages = false;
                    };
                    // With direct printing turned off, a PrintDialog is shown first; cancelling
                    // returns early and leaves the receipt dialog open.
                    if (!chkDirektBas.Checked) {
                        using var dlgYazdir = new PrintDialog { Document = pdK };
                        if (dlgYazdir.ShowDialog() != DialogResult.OK) return;
                    }
                    // Print runs the PrintPage handler; the dialog closes only if no exception was
                    // thrown.
                    pdK.Print();
                    frm.Close();
                }
                catch (Exception exK) {
                    // Any failure while building or sending the job is shown in a message box, and
                    // the dialog stays open so the user can pick another printer.
                    System.Windows.Forms.MessageBox.Show("Yazdırma Motoru Hatası:\n" + exK.Message);
                }
            };

            var btnIptal = new Button {
                Text = "✖ Kapat [ ESC ]",
                Location = new System.Drawing.Point(20, 470),
                Size = new System.Drawing.Size(270, 44),
                BackColor = System.Drawing.Color.FromArgb(71, 85, 105),
                ForeColor = System.Drawing.Color.White,
                Font = new System.Drawing.Font("Segoe UI", 10f, System.Drawing.FontStyle.Bold),
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand
            };
            btnIptal.FlatAppearance.BorderSize = 0;
            // Also the form's CancelButton, so Esc closes the dialog without printing.
            btnIptal.Click += (s, e) => frm.Close();

            pnlKontrol.Controls.AddRange(new System.Windows.Forms.Control[] { lblBaslik, lblFisBilgi, lblYazici, cmbYazicilar, lblKopya, nudKopya, chkDirektBas, btnYazdir, btnIptal });

            // --- SAĞ TERMAL FİŞ ÖNİZLEME ALANI ---
            var pnlScroll = new Panel {
                Dock = DockStyle.Fill,
                BackColor = System.Drawing.Color.FromArgb(203, 213, 225),
                Padding = new Padding(45, 25, 45, 25),
                AutoScroll = true
            };

            // The preview panel grows by 42 per item from a 520 minimum, e.g. 4 items give
            // max(520, 538) = 538; the scrolling parent lets taller receipts scroll.
            int gercekFisYukseklik = Math.Max(520, 370 + (f.Kalemler.Count * 42));
            var pnlFisKagidi = new Panel {
                Size = new System.Drawing.Size(320, gercekFisYukseklik),
                BackColor = System.Drawing.Color.White,
                Location = new System.Drawing.Point(55, 20)
            };

            // Repaints the preview on every Paint event with Segoe UI and slightly different
            // offsets from the printed Consolas layout, so the screen is close to the paper but
            // not an exact copy.
            pnlFisKagidi.Paint += (s2, e) => {
                var gr = e.Graphics;
                gr.SmoothingMode = SmoothingMode.AntiAlias;
                gr.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

                int baseX = 15;
                int y = 20;
                int width = 290;

                // Termal Fiş Firma Başlığı (Ters Çizgi Logolu)
                using var fBaslik = new System.Drawing.Font("Segoe UI", 15f, System.Drawing.FontStyle.Bold);
                // The header is framed with block characters on each side; long store names can
                // run past the 320-wide panel and are clipped.
                gr.DrawString("████ " + MarketVeritabani.Veri.MarketAdi.ToUpper() + " ████", fBaslik, System.Drawing.Brushes.Black, baseX, y);
                y += 36;

                using var fSub = new System.Drawing.Font("Segoe UI", 9f, System.Drawing.FontStyle.Bold);
                gr.DrawString($"Tarih: {f.Tarih:dd.MM.yyyy  HH:mm:ss}", fSub, System.Drawing.Brushes.Black, baseX, y);
                y += 16;
                gr.DrawString($"Fiş No: {f.FisNo}", fSub, System.Drawing.Brushes.Black, baseX, y);
                y += 16;
                gr.DrawString($"Personel: {f.KasiyerAdi}", fSub, System.Drawing.Brushes.Black, baseX, y);
                y += 26;

                // Kesik çizgi
                using var penCizgi = new System.Drawing.Pen(System.Drawing.Color.Black, 1.5f) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash };
                gr.DrawLine(penCizgi, baseX, y, baseX + width, y);
                y += 12;

                // Kalem Başlıkları
                using var fKalemBaslik = new System.Drawing.Font("Segoe UI", 8.5f, System.Drawing.FontStyle.Bold);
                gr.DrawString("ÜRÜN ADI", fKalemBaslik, System.Drawing.Brushes.Black, baseX, y);
                gr.DrawString("FİYAT", fKalemBaslik, System.Drawing.Brushes.Black, baseX + 168, y);
                gr.DrawString("TUTAR", fKalemBaslik, System.Drawing.Brushes.Black, baseX + 235, y);
                y += 18;
                gr.DrawLine(penCizgi, baseX, y, baseX + width, y);
                y += 10;

                using var fKalem = new System.Drawing.Font("Segoe UI", 8f, System.Drawing.FontStyle.Bold);
                // Same 15-character split and spacing as the printed receipt, so the items take
                // the same rows in both.
                foreach (var k in f.Kalemler) {
                    string tamUrunAdi = (k.UrunAdi ?? "Urun").ToUpper();
                    string urunAdi1Satir = tamUrunAdi.Length > 15 ? tamUrunAdi.Substring(0, 15) : tamUrunAdi;
                    
                    gr.DrawString(urunAdi1Satir, fKalem, System.Drawing.Brushes.Black, baseX, y);
                    gr.DrawString($"{k.BirimFiyat:N2}", fKalem, System.Drawing.Brushes.Black, baseX + 160, y);
                    gr.DrawString($"{k.Toplam:N2}", fKalem, System.Drawing.Brushes.Black, baseX + 235, y);
                    y += 18;
                    
                    if (tamUrunAdi.Length > 15) {
                        string urunAdi2Satir = tamUrunAdi.Substring(15);
                        gr.DrawString(urunAdi2Satir, fKalem, System.Drawing.Brushes.Black, baseX, y);
                        y += 18;
                    }
                    y += 4;
                }

                // Extra gap before the closing rule that the printed receipt doesn't have.
                y += 8;
                gr.DrawLine(penCizgi, baseX, y, baseX + width, y);
                y += 14;

                using var fToplamBuyuk = new System.Drawing.Font("Segoe UI", 11f, System.Drawing.FontStyle.Bold);
                // The ",18" alignment right-pads the total into an 18-character field so the
                // figure lines up to the right of the label.
                gr.DrawString($"TOPLAM TUTAR : {f.ToplamTutar,18:N2} TL", fToplamBuyuk, System.Drawing.Brushes.Black, baseX, y);
                y += 26;

                using var fTeslim = new System.Drawing.Font("Segoe UI", 9f, System.Drawing.FontStyle.Bold);
                gr.DrawString("      ███ TEMİNAT İÇİN KASA HESABI ███", fTeslim, System.Drawing.Brushes.Black, baseX, y);
            };
            // The paper panel sits inside the AutoScroll panel, so scroll bars appear when its
            // height exceeds the visible area.
            pnlScroll.Controls.Add(pnlFisKagidi);

            // The Fill panel is added before the Left panel; WinForms docks later-added controls
            // first, so the control panel claims its left strip before the preview fills the rest.
            frm.Controls.Add(pnlScroll);
            frm.Controls.Add(pnlKontrol);
            // Enter triggers btnYazdir and Esc triggers btnIptal from anywhere in the dialog.
            frm.AcceptButton = btnYazdir;
            frm.CancelButton = btnIptal;
            // Modal call; execution returns here only after the dialog closes, and then the using
            // declaration disposes it.
            frm.ShowDialog();
        }

        private void HtmlTopluRafEtiketiBas(List<MarketUrun> urunler, string bgHex) {
            // Raf topluca basımı doğrudan seçili ürünlerin barkod etiketi ekranını getirir
            GdiEtiketOnizlemeFormAc(urunler, 1, bgHex, barkodGoster: true, altGoster: true, tip: 2);
        }

        // --- PROFESYONEL, TARAYICI GİBİ DOĞRUDAN BASAN GDI+ ÇİZİM MOTORU ---
        private void Code128Ciz(System.Drawing.Graphics g, string veri, float x, float y, float w, float h) {
            // Empty or whitespace-only data draws nothing.
            if (string.IsNullOrWhiteSpace(veri)) return;
            // Symbol values are collected here, starting with the Code 128 Start B value 104, and
            // turned into bar patterns below.
            var noktalar = new System.Collections.Generic.List<int> { 104 }; // Start B
            // The checksum starts with the start symbol's value; each data symbol adds its value
            // times its 1-based position.
            int checksum = 104;
            int idx = 1;

            // Leading and trailing spaces are trimmed, so they never become barcode symbols.
            string temizVeri = veri.Trim();
            for (int j = 0; j < temizVeri.Length; j++) {
                // In code set B a character's symbol value is its code minus 32, so printable
                // ASCII 32–126 maps to 0–94.
                int cVal = (int)temizVeri[j] - 32;
                // Characters outside that range are skipped without using up a position, so the
                // checksum covers only the characters actually encoded.
                if (cVal >= 0 && cVal <= 94) {
                    noktalar.Add(cVal);
                    // Worked example for "AB": A=33, B=34, checksum = 104 + 33·1 + 34·2 = 205.
                    checksum += cVal * idx++;
                }
            }
            // If every character was skipped, only the start symbol remains and nothing is drawn.
            if (noktalar.Count == 1) return;
            // The check symbol is the sum modulo 103; for "AB" that is 205 % 103 = 102.
            noktalar.Add(checksum % 103);
            // Stop symbol, after which the list is complete: start, data, check, stop.
            noktalar.Add(106); // Stop

            // Each entry of Code128Desenler, indexed by symbol value, is a string of digits; each
            // digit is an element width in modules, and their total across all symbols gives the
            // module count.
            int toplamBirim = 0;
            foreach (int v in noktalar) {
                string d = Code128Desenler[v];
                for (int k = 0; k < d.Length; k++) toplamBirim += (d[k] - '0');
            }
            // One module's width is the available width divided evenly by the module count, so the
            // barcode always fills exactly w.
            float bW = (float)w / toplamBirim;
            // A zero or negative w gives a module width of zero or less, and nothing is drawn.
            if (bW <= 0) return;

            // Anti-aliasing is turned off while filling so bar edges stay sharp for scanners, then
            // restored at the end.
            var smOld = g.SmoothingMode;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;

            float currX = x;
            foreach (int v in noktalar) {
                string d = Code128Desenler[v];
                for (int k = 0; k < d.Length; k++) {
                    float width = (d[k] - '0') * bW;
                    // Elements alternate bar and space starting with a bar, so even positions are
                    // filled and odd ones are left as gaps.
                    if (k % 2 == 0) {
                        // Very thin bars are widened to at least 1 unit so they stay visible, but
                        // currX still advances by the true width so the total length stays the
                        // same.
                        g.FillRectangle(System.Drawing.Brushes.Black, currX, y, Math.Max(1f, width), h);
                    }
                    currX += width;
                }
            }
            g.SmoothingMode = smOld;
        }

        /// <summary>
        /// Draws one label in the given rectangle. tip 0 and 1 give a small sticker and return
        /// early; every other tip value gives the large shelf label with header strip, red price
        /// and optional footer.
        /// </summary>
        private void ProfesyonelEtiketCiz(System.Drawing.Graphics g, MarketUrun u, int x, int y, int w, int h, string bgHex, bool barkodGoster, bool altGoster, int tip = 2) {
            // These quality settings are left on the Graphics afterwards, so later drawing on the
            // same page also uses them.
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

            // Only the two exact hex strings below change the background; any other bgHex value
            // gives a white label.
            System.Drawing.Color etiketArkaPlan = System.Drawing.Color.White;
            if (bgHex == "#FEF08A") etiketArkaPlan = System.Drawing.Color.FromArgb(254, 240, 138); // Sarı
            else if (bgHex == "#FED7AA") etiketArkaPlan = System.Drawing.Color.FromArgb(254, 215, 170); // Turuncu

            using var fonArkaPlani = new System.Drawing.SolidBrush(etiketArkaPlan);
            g.FillRectangle(fonArkaPlani, x, y, w, h);

            // ============================================================
            // 🔲 KASA İÇİ MİNİ ETİKET TİPLERİ (Kesilip Raf Cebine Girecek Sticker)
            // ============================================================
            if (tip == 0 || tip == 1) {
                // Sticker path: a light gray frame, then name, optional barcode, barcode text and
                // price; altGoster isn't used here.
                using var penCerceve = new System.Drawing.Pen(System.Drawing.Color.FromArgb(200, 200, 200), 1f);
                g.DrawRectangle(penCerceve, x, y, w, h);

                // tip 0 is the smaller sticker and uses smaller fonts and tighter vertical offsets
                // throughout this branch.
                bool yazilabilirMod = (tip == 0);
                using var fUrunMini = new System.Drawing.Font("Segoe UI", yazilabilirMod ? 7.2f : 8.5f, System.Drawing.FontStyle.Bold);
                using var fStokKodMini = new System.Drawing.Font("Consolas", yazilabilirMod ? 7f : 8f, System.Drawing.FontStyle.Bold);
                using var fFiyatMini = new System.Drawing.Font("Segoe UI", yazilabilirMod ? 9.5f : 12f, System.Drawing.FontStyle.Bold);

                // The name is centered on a single line and cut with an ellipsis instead of
                // wrapping into the barcode area.
                var sfUrun = new System.Drawing.StringFormat { Alignment = System.Drawing.StringAlignment.Center, Trimming = System.Drawing.StringTrimming.EllipsisCharacter, FormatFlags = System.Drawing.StringFormatFlags.NoWrap };
                g.DrawString(u.UrunAdi.ToUpper(), fUrunMini, System.Drawing.Brushes.Black, new System.Drawing.RectangleF(x + 4, y + 3, w - 8, yazilabilirMod ? 15 : 18), sfUrun);

                if (barkodGoster) {
                    // The barcode fills the space between the name and the bottom text; for a
                    // 114-high tip 1 label barH = 114 − 52 = 62, with a floor of 18 on very short
                    // labels.
                    float barY = y + (yazilabilirMod ? 19 : 24);
                    float barH = h - (yazilabilirMod ? 42 : 52);
                    Code128Ciz(g, u.Barkod, x + 8, barY, w - 16, Math.Max(18, barH));
                }
                // The barcode value is printed as text at the bottom left even when the bars are
                // hidden.
                g.DrawString(u.Barkod, fStokKodMini, System.Drawing.Brushes.Black, x + 6, y + h - (yazilabilirMod ? 18 : 22));

                var sfFiyat = new System.Drawing.StringFormat { Alignment = System.Drawing.StringAlignment.Far };
                // Right-aligned at the label's right edge so the price grows leftwards as its
                // digits increase.
                g.DrawString($"{u.SatisFiyati:N2} ₺", fFiyatMini, System.Drawing.Brushes.Black, x + w - 5, y + h - (yazilabilirMod ? 20 : 25), sfFiyat);
                // Ends the sticker path so none of the large-label drawing below is applied.
                return;
            }

            // Large-label path: a thick black border, then the header strip drawn one unit inside
            // it so the border stays visible.
            using var penSiyah = new System.Drawing.Pen(System.Drawing.Color.Black, 2.2f);
            g.DrawRectangle(penSiyah, x, y, w, h);

            // --- ZİP FÖYÜ ÜST BİLGİ ŞERİDİ ---
            using var fonUstZemin = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(15, 23, 42));
            g.FillRectangle(fonUstZemin, x + 1, y + 1, w - 2, 22);

            using var fUstBaslik = new System.Drawing.Font("Segoe UI", 7.75f, System.Drawing.FontStyle.Bold);
            g.DrawString(MarketVeritabani.Veri.MarketAdi, fUstBaslik, System.Drawing.Brushes.White, x + 8, y + 4);

            // Sağ üst köşede ürünün kategorisi yazar
            var sfSagUst = new System.Drawing.StringFormat { Alignment = System.Drawing.StringAlignment.Far };
            // The category is right-aligned against the strip's right edge, opposite the store
            // name.
            g.DrawString(u.Kategori, fUstBaslik, System.Drawing.Brushes.LightSkyBlue, x + w - 8, y + 4, sfSagUst);

            // --- URUN ADI (Dinamik Boyutlu Font) ---
            float urunFontBoyut = u.UrunAdi.Length > 24 ? 10.5f : 12.5f;
            // Names longer than 24 characters use the smaller 10.5 pt font to fit more text into
            // the 38-high box.
            using var fUrunAdi = new System.Drawing.Font("Segoe UI", urunFontBoyut, System.Drawing.FontStyle.Bold);
            var rectUrunAdi = new System.Drawing.RectangleF(x + 8, y + 27, w - 16, 38);
            var sfWrap = new System.Drawing.StringFormat { Trimming = System.Drawing.StringTrimming.EllipsisCharacter };
            // Drawn into a rectangle so the name wraps inside the box and is cut with an ellipsis
            // when it still doesn't fit.
            g.DrawString(u.UrunAdi.ToUpper(), fUrunAdi, System.Drawing.Brushes.Black, rectUrunAdi, sfWrap);

            // Ürün ile Barkodu kesen kesik ayraç çizgisi (zipfoy profili)
            using var penKesik = new System.Drawing.Pen(System.Drawing.Color.FromArgb(180, 180, 180), 1f) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot };
            g.DrawLine(penKesik, x + 8, y + 66, x + w - 8, y + 66);

            // --- ÜRÜN BARKODU ---
            if (barkodGoster) {
                // The barcode sits 72 units above the bottom and is 48% of the label width but
                // never narrower than 110; on a 315-wide label that is 151.2.
                Code128Ciz(g, u.Barkod, x + 10, y + h - 72, Math.Max(110, w * 0.48f), 28);
                
                using var fStokKod = new System.Drawing.Font("Consolas", 9f, System.Drawing.FontStyle.Bold);
                // The human-readable barcode line goes just below the 28-high bars.
                g.DrawString(u.Barkod, fStokKod, System.Drawing.Brushes.Black, x + 10, y + h - 42);
            }

            // --- ALT SAĞ FİYAT (KIRMIZI DEV YAZI) ---
            using var fFiyatDev = new System.Drawing.Font("Segoe UI", 24f, System.Drawing.FontStyle.Bold);
            using var fircaKirmizi = new System.Drawing.SolidBrush(RenkKirmizi);
            var sfFiyatSag = new System.Drawing.StringFormat { Alignment = System.Drawing.StringAlignment.Far };
            // The large red price is right-aligned at the bottom right, level with the barcode on
            // the left.
            g.DrawString($"{u.SatisFiyati:N2} ₺", fFiyatDev, fircaKirmizi, x + w - 6, y + h - 76, sfFiyatSag);

            // --- ALT FOYER ŞERİDİ ---
            if (altGoster) {
                using var fAltNot = new System.Drawing.Font("Segoe UI", 7.75f, System.Drawing.FontStyle.Bold);
                // Optional footer: a rule 22 units above the bottom with the unit price on the
                // left and today's date on the right.
                g.DrawLine(System.Drawing.Pens.Black, x + 8, y + h - 22, x + w - 8, y + h - 22);
                g.DrawString($"Birim Fiyat: {u.SatisFiyati:N2} ₺ / 1 {u.Birim}", fAltNot, System.Drawing.Brushes.Black, x + 8, y + h - 18);

                var sfSolAlt = new System.Drawing.StringFormat { Alignment = System.Drawing.StringAlignment.Far };
                // The date is the moment of drawing, so the preview and the printed label can
                // differ if printing spans midnight.
                g.DrawString($"Tarih: {System.DateTime.Now:dd.MM.yyyy}", fAltNot, System.Drawing.Brushes.Black, x + w - 8, y + h - 18, sfSolAlt);
            }
        }

        /// <summary>
        /// Shows the label dialog and blocks until it closes. Each product is printed kopyaAdet
        /// times, while the preview shows at most ten products once each.
        /// </summary>
        private void GdiEtiketOnizlemeFormAc(List<MarketUrun> urunListesi, int kopyaAdet, string bgHex, bool barkodGoster, bool altGoster, int tip) {
            using var frm = new Form {
                Text = "\U0001F3F7\uFE0F Barkod & Raf Etiketi Yazdırma Merkezi | ÖRNEKSOFT",
                Size = new System.Drawing.Size(840, 620),
                StartPosition = FormStartPosition.CenterScreen,
                BackColor = System.Drawing.Color.FromArgb(15, 23, 42),
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MaximizeBox = false,
                MinimizeBox = false
            };

            // Label size per tip: 0 → 157×79, 1 → 197×118, 3 → 370×200, any other value → 315×158.
            int etW = (tip == 0) ? 157 : (tip == 1) ? 197 : (tip == 3) ? 370 : 315;
            int etH = (tip == 0) ? 79 : (tip == 1) ? 118 : (tip == 3) ? 200 : 158;
            // Sticker tips are printed one label per page on roll paper; every other tip is laid
            // out in a grid on a full page.
            bool termalRuloModu = (tip == 0 || tip == 1);

            var pnlKontrol = new Panel {
                Dock = DockStyle.Left,
                Width = 300,
                BackColor = System.Drawing.Color.FromArgb(30, 41, 59),
                Padding = new Padding(20)
            };

            var lblBaslik = new Label {
                Text = "\U0001F3F7\uFE0F BARKOD / ETİKET\nYAZICI KONTROLÜ",
                Font = new System.Drawing.Font("Segoe UI", 13f, System.Drawing.FontStyle.Bold),
                ForeColor = System.Drawing.Color.FromArgb(250, 204, 21),
                Location = new System.Drawing.Point(20, 20),
                AutoSize = true
            };

            // The total is product count times copies, e.g. 4 products × 3 copies = 12 labels.
            var lblInfo = new Label {
                Text = $"Basılacak Çeşit: {urunListesi.Count} Ürün\nHer Üründen: {kopyaAdet} Adet\nToplam Etiket: {urunListesi.Count * kopyaAdet} Adet",
                Font = new System.Drawing.Font("Segoe UI", 9.5f, System.Drawing.FontStyle.Bold),
                ForeColor = System.Drawing.Color.White,
                Location = new System.Drawing.Point(20, 85),
                AutoSize = true
            };

            var lblYazici = new Label {
                Text = "Barkod / A4 Yazıcı Seçin:",
                Font = new System.Drawing.Font("Segoe UI", 9.5f, System.Drawing.FontStyle.Bold),
                ForeColor = System.Drawing.Color.FromArgb(148, 163, 184),
                Location = new System.Drawing.Point(20, 170),
                AutoSize = true
            };
            // Filled and preselected in the same way as the receipt dialog's printer list,
            // including the silent fallback when the list can't be read.
            var cmbYazici = new ComboBox {
                Location = new System.Drawing.Point(20, 195),
                Width = 260,
                Font = new System.Drawing.Font("Segoe UI", 10f),
                DropDownStyle = ComboBoxStyle.DropDownList
            };
            try {
                foreach (string p in System.Drawing.Printing.PrinterSettings.InstalledPrinters) {
                    cmbYazici.Items.Add(p);
                }
                string varsPrinter = new System.Drawing.Printing.PrinterSettings().PrinterName;
                if (cmbYazici.Items.Contains(varsPrinter)) cmbYazici.SelectedItem = varsPrinter;
                else if (cmbYazici.Items.Count > 0) cmbYazici.SelectedIndex = 0;
            }
            catch { }

            var btnYazdir = new Button {
                Text = "\U0001F5A8\uFE0F ETİKETLERİ YAZDIR\n[ ENTER ]",
                Location = new System.Drawing.Point(20, 260),
                Size = new System.Drawing.Size(260, 60),
                BackColor = Form1.RenkAktifTab,
                ForeColor = System.Drawing.Color.White,
                Font = new System.Drawing.Font("Segoe UI", 10.5f, System.Drawing.FontStyle.Bold),
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand
            };
            btnYazdir.FlatAppearance.BorderSize = 0;
            btnYazdir.Click += (s, e) => {
                try {
                    var tumListe = new System.Collections.Generic.List<MarketUrun>();
                    // Copies stay next to each other: products A, B with 2 copies print in the
                    // order A, A, B, B.
                    foreach (var uOrj in urunListesi) for (int i = 0; i < kopyaAdet; i++) tumListe.Add(uOrj);

                    // The PrintPage handler reads and advances this shared index, so it carries
                    // the position across pages; a new click starts again at 0.
                    int basilanIndex = 0;
                    using var pd = new System.Drawing.Printing.PrintDocument();
                    // The selected name is used as-is; with no selection the document keeps its
                    // default printer.
                    if (cmbYazici.SelectedItem != null) pd.PrinterSettings.PrinterName = cmbYazici.SelectedItem.ToString() ?? "";

                    if (termalRuloModu) {
                        // Roll mode makes the page exactly one label in size with no margins, so
                        // each page is one label.
                        pd.DefaultPageSettings.PaperSize = new System.Drawing.Printing.PaperSize("BarkodEtiket", etW, etH);
                        pd.DefaultPageSettings.Margins = new System.Drawing.Printing.Margins(0, 0, 0, 0);
                    }

                    // Called once per page until HasMorePages stays false.
                    pd.PrintPage += (snd, ev) => {
                        if (ev.Graphics == null) return;

                        if (termalRuloModu) {
                            // Termal rulo: her sayfaya bir etiket, art arda basım modu
                            ProfesyonelEtiketCiz(ev.Graphics!, tumListe[basilanIndex], 2, 2, etW - 4, etH - 4, bgHex, barkodGoster, altGoster, tip);
                            basilanIndex++;
                            // Keeps asking for pages until every entry in tumListe has had its own
                            // page.
                            ev.HasMorePages = (basilanIndex < tumListe.Count);
                        }
                        else {
                            // A4 Standart izgaralı baskı modu (Sütun ve sayfa geçişi otomatik)
                            int x = 20, y = 20;
                            // Grid mode fills each page left to right, then top to bottom,
                            // starting again at (20, 20) on every new page.
                            while (basilanIndex < tumListe.Count) {
                                ProfesyonelEtiketCiz(ev.Graphics!, tumListe[basilanIndex], x, y, etW, etH, bgHex, barkodGoster, altGoster, tip);
                                basilanIndex++;
                                
                                // The next column starts 15 units to the right; on an 827-wide
                                // page a 315-wide label fits at x = 20 and 350, but 680 + 315
                                // passes 807, so the row wraps.
                                x += etW + 15;
                                if (x + etW > ev.PageBounds.Width - 20) {
                                    x = 20;
                                    y += etH + 15;
                                    // A new page is requested only if the next row would cross the
                                    // bottom margin and labels remain; the row is checked only
                                    // when it wraps.
                                    if (y + etH > ev.PageBounds.Height - 20 && basilanIndex < tumListe.Count) {
                                        ev.HasMorePages = true;
                                        return;
                                    }
                                }
                            }
                            // Reached when every label is drawn, which ends the job.
                            ev.HasMorePages = false;
                        }
                    };
                    // Print drives all pages synchronously; the dialog closes after the job is
                    // sent, and errors keep it open with a message.
                    pd.Print();
                    frm.Close();
                }
                catch (Exception ex) {
                    System.Windows.Forms.MessageBox.Show("Etiket yazdırılamadı:\n" + ex.Message);
                }
            };

            var btnIptal = new Button {
                Text = "✖ Kapat",
                Location = new System.Drawing.Point(20, 335),
                Size = new System.Drawing.Size(260, 44),
                BackColor = System.Drawing.Color.FromArgb(71, 85, 105),
                ForeColor = System.Drawing.Color.White,
                Font = new System.Drawing.Font("Segoe UI", 10f, System.Drawing.FontStyle.Bold),
                FlatStyle = FlatStyle.Flat
            };
            btnIptal.FlatAppearance.BorderSize = 0;
            btnIptal.Click += (s, e) => frm.Close();

            pnlKontrol.Controls.AddRange(new System.Windows.Forms.Control[] { lblBaslik, lblInfo, lblYazici, cmbYazici, btnYazdir, btnIptal });

            var pnlScroll = new Panel {
                Dock = DockStyle.Fill,
                BackColor = System.Drawing.Color.FromArgb(203, 213, 225),
                AutoScroll = true,
                Padding = new Padding(25)
            };

            // In sticker modes the preview is shown larger than the printed label (240×120 or
            // 280×165) so it is readable on screen; other tips use their real print size.
            int onizW = termalRuloModu ? (tip == 0 ? 240 : 280) : etW;
            int onizH = termalRuloModu ? (tip == 0 ? 120 : 165) : etH;

            // Height covers up to ten previews at onizH + 20 each plus 40, with a 480 minimum,
            // e.g. ten standard labels give 10·178 + 40 = 1820.
            var pnlKagit = new Panel {
                Size = new System.Drawing.Size(440, Math.Max(480, Math.Min(urunListesi.Count, 10) * (onizH + 20) + 40)),
                BackColor = System.Drawing.Color.White,
                Location = new System.Drawing.Point(25, 20)
            };

            pnlKagit.Paint += (s, e) => {
                int currY = 25;
                // Only the first ten products are previewed, each once whatever the copy count.
                int limit = Math.Min(urunListesi.Count, 10);
                for (int i = 0; i < limit; i++) {
                    var u = urunListesi[i];
                    // Each preview is centered horizontally in the 440-wide paper panel and
                    // stacked with an 18-unit gap.
                    ProfesyonelEtiketCiz(e.Graphics, u, (pnlKagit.Width - onizW) / 2, currY, onizW, onizH, bgHex, barkodGoster, altGoster, tip);
                    currY += onizH + 18;
                }
            };
            pnlScroll.Controls.Add(pnlKagit);

            frm.Controls.Add(pnlScroll);
            frm.Controls.Add(pnlKontrol);
            frm.AcceptButton = btnYazdir;
            frm.CancelButton = btnIptal;
            frm.ShowDialog();
        }
    }
}
