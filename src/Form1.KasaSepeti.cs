/*
 * Handles the cash register screen's cart flow inside the main form. Typed or scanned input goes
 * through BarkodIsleVeSepeteAt, which resolves a scale label or a plain barcode and passes the
 * product to SepeteUrunEkle, just as the quick product buttons built by PluVitrinDoldur do. Every
 * cart change ends in PosSepetGuncelle, which redraws the grid and then refreshes the total, the
 * change and the customer display from the shared aktifSepet list and the discount and
 * cash-received text boxes. Held carts are kept in bekleyenSepetler and recalled first in, first
 * out, and payment goes through either the split-payment dialog or the static drawer-opening
 * helper.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        // ──────────────────────────────────────────────────────────────
        //  FİYAT GÖREN KİOSK
        // ──────────────────────────────────────────────────────────────
        private void FiyatGorAc()
        {
            // Shown modally, so the cashier can't scan into the cart while the price-check kiosk
            // is open; focus then goes back to the barcode box for the next scan.
            using var kiosk = new FiyatGorKioskForm();
            kiosk.ShowDialog();
            txtBarkodGiris?.Focus();
        }

        // ──────────────────────────────────────────────────────────────────
        //  PARÇALI ÖDEME DESTEĞİ (veresiye / nakit / kart kombinasyonu)
        // ──────────────────────────────────────────────────────────────────
        private void ParcaliOdemeAc()
        {
            // With an empty cart there is nothing to pay, so no dialog opens and nothing is saved.
            if (aktifSepet.Count == 0) { txtBarkodGiris.Focus(); return; }
            decimal net = NetSepetTutari();
            // The dialog gets the net amount after the discount, so any split it returns is
            // measured against the same total the screen shows.
            using var dlg = new ParcaliOdemeForm(net);
            // Cancelling the dialog saves nothing and leaves the cart as it is.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // Veresiye varsa önceden limit kontrolü
                if (!posIadeModu && dlg.VeresiyeTutar > 0 && dlg.SecilenMusteri != null)
                {
                    // A failed limit check aborts the whole sale before anything is saved, so the
                    // cash and card parts are not recorded either; the check runs only in sale
                    // mode, for a positive credit amount, with a customer chosen.
                    if (!MarketVeritabani.VeresiyeLimitKontrol(dlg.SecilenMusteri, dlg.VeresiyeTutar))
                    { txtBarkodGiris?.Focus(); return; }
                }

                // The "ParcaliOdeme" tag and the three amounts from the dialog are passed as they
                // are; this method does not check that they add up to the net total.
                SatisiVeritabaninaKaydet(
                    "ParcaliOdeme",
                    dlg.NakitTutar,
                    dlg.KartTutar,
                    dlg.VeresiyeTutar,
                    dlg.SecilenMusteri);
            }
            txtBarkodGiris.Focus();
        }
        /// <summary>
        /// Rebuilds the quick product buttons from the product list, filtered by the selected
        /// category, and can be called again at any time, for example after a new product is saved.
        /// </summary>
        private void PluVitrinDoldur()
        {
            // The panel may not exist yet, in which case the method does nothing.
            if (flpPluTuslari == null) return;
            // Layout is suspended while up to 48 buttons are removed and added, and resumed at the
            // end, so the panel is laid out once and not after every change.
            flpPluTuslari.SuspendLayout();
            // Dispose controls before clearing to free native window handles
            while (flpPluTuslari.Controls.Count > 0)
            {
                var c = flpPluTuslari.Controls[0];
                flpPluTuslari.Controls.RemoveAt(0);
                c.Dispose();
            }
            flpPluTuslari.Controls.Clear();

            // PLU listesi query -- type-safe, enjekson yok
            var vitrine = MarketVeritabani.Veri.Urunler
                .Where(x =>
                    x.PosVitrindeGoster &&
                    x.Kategori != "Tartılı Ürünleri" &&
                    x.Kategori != "Taş (gr)" &&
                    !x.UrunAdi.Equals("Tara da Sat Terazi", StringComparison.OrdinalIgnoreCase));

            // "TÜMÜ" (the default of seciliKategori and the first category button) means no
            // category filter; any other value must match the product's Kategori exactly.
            if (seciliKategori != "TÜMÜ")
                vitrine = vitrine.Where(x => x.Kategori == seciliKategori);

            // Kategori bazlı vurgu paleti — aydınlık modda sakin ve iş uygulaması görünümlü
            var palet = new[]
            {
                Color.FromArgb(37, 99, 235),   // blue-600
                Color.FromArgb( 13,148,136),   // teal-600
                Color.FromArgb(217,119,  6),   // amber-600
                Color.FromArgb(124, 58,237),   // violet-600
                Color.FromArgb( 22,163, 74),   // green-600
                Color.FromArgb(225, 29, 72),   // rose-600
            };
            // The color index counts buttons in display order, so colors repeat every six buttons:
            // the 7th button gets the same color as the 1st.
            int renkIdx = 0;

            // At most 48 buttons are shown; products past that limit never get a button here.
            foreach (var u in vitrine.Take(48))
            {
                // The text is left empty because the Paint handler draws the name, price and unit
                // itself.
                var btn = new Button
                {
                    Text      = "",
                    Size      = new Size(140, 84),
                    Margin    = new Padding(6),
                    BackColor = Color.White,
                    FlatStyle = FlatStyle.Flat,
                    Cursor    = Cursors.Hand,
                    UseMnemonic = false,
                };
                var vurgu = palet[(renkIdx++) % palet.Length];
                var pasifCerceve = Color.FromArgb(203, 213, 225); // slate-300
                btn.FlatAppearance.BorderColor     = pasifCerceve;
                btn.FlatAppearance.BorderSize      = 1;
                btn.FlatAppearance.MouseOverBackColor = Color.FromArgb(248,250,252);
                btn.FlatAppearance.MouseDownBackColor = Color.FromArgb(239,246,255);

                // Each button's lambdas capture their own hover flag, and Invalidate forces a
                // repaint so the border and side bar switch between the accent color and the
                // passive gray.
                bool hover = false;
                btn.MouseEnter += (s, e) => { hover = true;  btn.Invalidate(); };
                btn.MouseLeave += (s, e) => { hover = false; btn.Invalidate(); };

                // Sol kenarda renkli vurgu çubuğu + ürün adı (sarıyor), fiyat, birim
                btn.Paint += (s, pe) =>
                {
                    var g = pe.Graphics;
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

                    // When hovered the border uses the accent color at 2 px, otherwise the passive
                    // slate color at 1 px.
                    var cerceve = hover ? vurgu : pasifCerceve;
                    using var pCer = new Pen(cerceve, hover ? 2f : 1f);
                    g.DrawRectangle(pCer, 1, 1, btn.Width - 3, btn.Height - 3);

                    // Vurgu çubuğu sol kenar
                    using var brVurgu = new SolidBrush(hover ? vurgu : Color.FromArgb(226, 232, 240));
                    g.FillRectangle(brVurgu, 0, 0, 6, btn.Height);

                    // Text starts at x=14, clear of the 6 px side bar, and leaves a margin on the
                    // right and bottom.
                    var rect = new RectangleF(14, 6, btn.Width - 20, btn.Height - 12);

                    // Ürün adı: üstte sarıyor, max 2 satır
                    var ad = u.UrunAdi;
                    using var fAd = new Font("Segoe UI", 8.5f, FontStyle.Bold);
                    using var brAd = new SolidBrush(Color.FromArgb(51,65,85));
                    var szAd = g.MeasureString(ad, fAd, (int)rect.Width);
                    // If the wrapped name is taller than about 2.4 lines, it is cut to its first
                    // 17 characters plus an ellipsis; names of 18 characters or fewer are drawn
                    // whole even then.
                    if (szAd.Height > fAd.Height * 2.4f)
                    {
                        var kisalt = ad.Length > 18 ? ad.Substring(0, 17).TrimEnd() + "…" : ad;
                        g.DrawString(kisalt, fAd, brAd, rect);
                    }
                    else
                    {
                        g.DrawString(ad, fAd, brAd, rect);
                    }

                    // Fiyat (büyük, vurgu rengi)
                    using var fFiyat = new Font("Segoe UI", 13.5f, FontStyle.Bold);
                    using var brFiyat = new SolidBrush(vurgu);
                    // The price is right-aligned by measuring the string, so a longer price grows
                    // to the left; it sits above the unit line at the bottom.
                    var fiyatStr = u.SatisFiyati.ToString("N2") + " ₺";
                    var szF = g.MeasureString(fiyatStr, fFiyat);
                    g.DrawString(fiyatStr, fFiyat, brFiyat,
                        btn.Width - szF.Width - 10, btn.Height - szF.Height - 22);

                    // Birim (alt sol, yumuşak gri)
                    using var fBirim = new Font("Segoe UI", 7.5f);
                    using var brBirim = new SolidBrush(Color.FromArgb(100,116,139));
                    g.DrawString(u.Birim, fBirim, brBirim, 16, btn.Height - 22);
                };

                // Each click handler captures its own product u, so every button adds the product
                // it shows.
                btn.Click += (s, e) =>
                {
                    // Products sold by the kilogram ask for a weight, with "1" as the default; any
                    // other unit adds one piece.
                    if (u.Birim.Equals("Kg", StringComparison.OrdinalIgnoreCase))
                    {
                        // A dot is turned into a comma so that "0.5" parses like "0,5"; cancelling
                        // the box gives an empty string, which fails to parse, so nothing is
                        // added.
                        var txt = Interaction.InputBox(
                            $"{u.UrunAdi} — Kaç kg?", "Kg Giriş", "1", -1, -1).Trim().Replace('.', ',');
                        // Zero, negative or unreadable weights are ignored and leave the cart
                        // unchanged.
                        if (decimal.TryParse(txt, out decimal kg) && kg > 0)
                            SepeteUrunEkle(u, kg);
                    }
                    else SepeteUrunEkle(u, 1);
                };
                flpPluTuslari.Controls.Add(btn);
            }
            flpPluTuslari.ResumeLayout();
        }
        /// <summary>
        /// Static, so it can open the drawer without a form instance; it never shows an error and
        /// only gives a sound.
        /// </summary>
        public static void ParaCekmecesiAc()
        {
            try
            {
                using var pd = new System.Drawing.Printing.PrintDocument();
                // Starts from the default printer, then skips it if its name is empty or matches
                // one of the virtual-printer words.
                string pName = pd.PrinterSettings.PrinterName ?? "";
                if (string.IsNullOrWhiteSpace(pName) ||
                    pName.Contains("OneNote", StringComparison.OrdinalIgnoreCase) ||
                    pName.Contains("PDF", StringComparison.OrdinalIgnoreCase) ||
                    pName.Contains("XPS", StringComparison.OrdinalIgnoreCase) ||
                    pName.Contains("Fax", StringComparison.OrdinalIgnoreCase))
                {
                    // Takes the first installed printer whose name contains none of the excluded
                    // words; if there is none, pName keeps the default printer's name.
                    foreach (string p in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
                        if (!p.Contains("OneNote", StringComparison.OrdinalIgnoreCase) && !p.Contains("PDF", StringComparison.OrdinalIgnoreCase) &&
                            !p.Contains("XPS", StringComparison.OrdinalIgnoreCase) && !p.Contains("Fax", StringComparison.OrdinalIgnoreCase)) { pName = p; break; }
                }
                // With no printer name at all, the asterisk sound is the only sign that the drawer
                // didn't open.
                if (string.IsNullOrWhiteSpace(pName)) { System.Media.SystemSounds.Asterisk.Play(); return; }
                // ESC p 0 25 250 -- standard cash drawer command
                byte[] b = { 0x1B, 0x70, 0x00, 0x19, 0xFA };
                // The bytes go to the printer raw, skipping any page layout, so the drawer command
                // reaches the device as written.
                RalroRa.Form1.RawPrinterHelper.SendBytesToPrinter(pName, b, b.Length);
                System.Media.SystemSounds.Beep.Play();
            }
            catch { /* Printer not available -- silent no-op */ }
        }
        /// <summary>
        /// Resolves one input line in a fixed order: optional "count*barcode" multiplier, then
        /// scale label, then exact barcode, then the offer to create an unknown product.
        /// </summary>
        private void BarkodIsleVeSepeteAt(string giris)
        {
            // While an earlier weighing is still running, new input is rejected with a notice so
            // it doesn't mix into that item.
            if (_huginIslemSuruyor) { HuginBilgiPenceresiGoster("İşlem Devam Ediyor", "Önceki ürünün tartısı tamamlanıyor.", Color.FromArgb(37,99,235)); txtBarkodGiris?.Focus(); return; }
            // Recorded before the input is parsed, so even input that is rejected below counts as
            // activity.
            _sonEtkilesim = DateTime.Now; // SelfCheckout: kullanıcı etkilesimi
            decimal carpani = 1;
            string barkod = giris.Trim();

            // "3*8690000000000" adds three of the product; if the part before '*' is not a
            // positive number the count stays 1, but the barcode is still taken from the part
            // after it.
            if (barkod.Contains('*'))
            {
                var parcalar = barkod.Split('*');
                if (decimal.TryParse(parcalar[0].Replace('.', ','), out decimal tmp) &&
                    tmp > 0)
                    carpani = tmp;
                // Only the first two parts are used; "5*" leaves an empty barcode and the input is
                // dropped.
                barkod = parcalar.Length > 1 ? parcalar[1].Trim() : "";
            }

            if (string.IsNullOrEmpty(barkod)) return;

            // Huğin tartı etiketi — standart aramadan önce çözülür
            if (barkod.Length == 13 &&
                (barkod.StartsWith("27") || barkod.StartsWith("28") || barkod.StartsWith("29")))
            {
                // Splits a 13-character label: 2-character prefix, 5-digit product code at 2–6 and
                // 5-digit grams at 7–11; the last character is not read.
                string prefix    = barkod.Substring(0, 2);
                string urunKodu5 = barkod.Substring(2, 5);
                // Lookup accepts the code with or without leading zeros, so "00123" matches a
                // product stored as "00123" or as "123".
                string urunKoduKisa = urunKodu5.TrimStart('0');
                string gramStr   = barkod.Substring(7, 5);

                if (decimal.TryParse(gramStr, out decimal grTop) && grTop > 0)
                {
                    // Worked example: "2700123012505" gives grams "01250" = 1250, so kg = 1.250;
                    // with "2*" in front, 2.500 kg goes to the cart.
                    decimal kg = Math.Round(grTop / 1000m, 3);
                    var urun = MarketVeritabani.Veri.Urunler
                        .FirstOrDefault(x =>
                            string.Equals(x.HuginOnEk, prefix, StringComparison.OrdinalIgnoreCase) &&
                            (string.Equals(x.HuginUrunKodu?.Trim(), urunKodu5, StringComparison.OrdinalIgnoreCase) ||
                             string.Equals(x.HuginUrunKodu?.Trim(), urunKoduKisa, StringComparison.OrdinalIgnoreCase)));
                    // If no product matches the prefix and code, the input falls through to the
                    // plain barcode search using the full 13 characters.
                    if (urun != null)
                    {
                        SepeteUrunEkle(urun, kg * carpani);
                        return;
                    }
                }
            }

            // Standart barkod arama
            var bulunan = MarketVeritabani.Veri.Urunler
                .FirstOrDefault(x =>
                    string.Equals(x.Barkod?.Trim(), barkod, StringComparison.OrdinalIgnoreCase));

            // Matching trims stored barcodes and ignores letter case; the first product that
            // matches wins.
            if (bulunan != null)
                SepeteUrunEkle(bulunan, carpani);
            else
            {
                // Ürün bulunamadı — yetki + lisans kontrolü
                if (!AktifKullanici.YetkiStokYonetimi)
                {
                    // Users without stock-management permission only get a warning and cannot
                    // create the product.
                    YetkiUyarisi("Sepete ürün ekle (barkod taramasında bulunmayan ürün)");
                    txtBarkodGiris?.Focus();
                    return;
                }
                // The license check runs after the permission check, so it runs only for
                // authorized users.
                if (!UrunEklemeLisansKontrol())
                {
                    txtBarkodGiris?.Focus();
                    return;
                }
                // Saying Yes opens the product form with the scanned barcode filled in; the new
                // product is not added to the cart, so it must be scanned again.
                if (MessageBox.Show($"Kasada '{barkod}' barkodlu bir ürün bulunamadı. Sisteme hızlıca kaydetmek ister misiniz?",
                                    "Yeni Ürün Tespit Edildi", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // barkod-bilinmez ürün ekleme — MarketUrunForm
                    using (var pencere = new MarketUrunForm(null, barkod)) pencere.ShowDialog();
                    // The license badge and the quick buttons are refreshed after the form closes,
                    // whether or not a product was saved.
                    LisansRozetGuncelle(); // Limit formu kapandı → rozetı tazele
                    PluVitrinDoldur(); // Yeni ürünü POS vitrinde anında göster
                }
                txtBarkodGiris?.Focus();
            }
        }


        /// <summary>
        /// Adds a quantity to the cart, merging lines by product ID, so scanning the same item
        /// twice raises the quantity on one line.
        /// </summary>
        private void SepeteUrunEkle(MarketUrun u, decimal miktar)
        {
            if (_huginIslemSuruyor) { HuginBilgiPenceresiGoster("İşlem Devam Ediyor", "Önceki ürünün tartısı tamamlanıyor.", Color.FromArgb(37,99,235)); txtBarkodGiris?.Focus(); return; }
            _sonEtkilesim = DateTime.Now;
            // The price, cost and tax rates are copied only when the line is created; later adds
            // of the same product keep those first values.
            var mevcut = aktifSepet.FirstOrDefault(x => x.UrunID == u.ID);
            if (mevcut != null) mevcut.Miktar += miktar;
            else aktifSepet.Add(new SepetKalemi
            {
                UrunID           = u.ID,
                Barkod           = u.Barkod,
                UrunAdi          = u.UrunAdi,
                Birim            = u.Birim,
                Miktar           = miktar,
                AlisFiyati       = u.AlisFiyati,
                BirimFiyat       = u.SatisFiyati,
                AlisKdvOrani     = u.AlisKdvOrani,
                SatisKdvOrani    = u.SatisKdvOrani
            });
            // The beep is wrapped in try/catch because Console.Beep can throw on systems that
            // don't support it, and the sale must go on anyway.
            try { Console.Beep(1450, 55); } catch { }

            // The text passed here is a message, not a barcode; it goes to the grid refresh and on
            // to the customer display.
            PosSepetGuncelle($"{u.UrunAdi} → {miktar:N3} {u.Birim} = {(u.SatisFiyati * miktar):N2} TL");
            PosKarBilgisiniGuncelle();
        }

        // ── Net POS hesaplayıcısı — KDV dahil fiyat sadakati (hiç yuvarlama yok!) ──
        private decimal NetSepetTutari()
        {
            // Her kalem toplamı zaten hesaplanmış halde
            decimal ara = aktifSepet.Sum(x => x.Toplam);
            
            // Unreadable discount text leaves the discount at 0, and the result is floored at 0,
            // so a discount of 120 on a 100 total gives 0, not -20.
            decimal.TryParse(txtIskonto?.Text.Replace('.', ',') ?? "0", out decimal isk);
            return Math.Max(0, ara - isk);
        }

        /// <summary>
        /// Example: net 87.50 and 100 received gives 12.50; too little cash, or an empty cart,
        /// gives 0 and never a negative amount.
        /// </summary>
        private decimal ParaUstuTutar()
        {
            decimal net = NetSepetTutari();
            decimal.TryParse(txtAlinanPara?.Text.Replace('.', ',') ?? "0", out decimal alinan);
            if (alinan > net && net > 0) return alinan - net;
            return 0;
        }
        /// <summary>
        /// Rebuilds the whole grid from aktifSepet, newest line first, then updates the total, the
        /// item count, the change and the customer display.
        /// </summary>
        private void PosSepetGuncelle(string sonOkunan = "")
        {
            // Before the grid and its columns exist there is nothing to draw, so the method
            // returns early.
            if (dgvPosSepet == null || dgvPosSepet.IsDisposed || dgvPosSepet.Columns.Count == 0) return;

            // Scroll ve seçili satır konumunu kaydet (geri taşıma)
            int scrollPos  = dgvPosSepet.FirstDisplayedScrollingRowIndex;
            // The saved index is a display row in the reversed order, so after an add it points at
            // the same position and not at the same product.
            int selectedIdx = dgvPosSepet.CurrentRow?.Index ?? -1;

            // Silme butonu opsiyonel — kolon yoksa atlanır
            bool hasBak = dgvPosSepet.Columns.Contains("colBak");
            bool hasSil = dgvPosSepet.Columns.Contains("colSil") &&
                          dgvPosSepet.Columns["colSil"] is DataGridViewButtonColumn;

            dgvPosSepet.Rows.Clear();
            bool oneCikarildi = false;

            // Reverse puts the latest added line at the top of the grid.
            foreach (var k in aktifSepet.AsEnumerable().Reverse())
            {
                int idx;
                if (hasBak && hasSil)
                    idx = dgvPosSepet.Rows.Add(
                        k.Barkod, k.UrunAdi,
                        $"{k.Miktar:N3} {k.Birim}",
                        $"{k.BirimFiyat:N2}",
                        $"{k.Toplam:N2} ₺",
                        "+", "−", "×", "…"
                    );
                else if (hasBak)
                    idx = dgvPosSepet.Rows.Add(
                        k.Barkod, k.UrunAdi,
                        $"{k.Miktar:N3} {k.Birim}",
                        $"{k.BirimFiyat:N2}",
                        $"{k.Toplam:N2} ₺",
                        "+", "−", "×", "…"
                    );
                else
                    idx = dgvPosSepet.Rows.Add(
                        k.Barkod, k.UrunAdi,
                        $"{k.Miktar:N3} {k.Birim}",
                        $"{k.BirimFiyat:N2}",
                        $"{k.Toplam:N2} ₺"
                    );
                // The colBak cell is styled per row because Rows.Clear above removes all row
                // styles.
                if (hasBak) dgvPosSepet.Rows[idx].Cells["colBak"].Style.ForeColor = RenkKirmizi;

                // Only the first match gets highlighted, which is the newest line since rows go
                // top-down in reverse order.
                if (!oneCikarildi && !string.IsNullOrWhiteSpace(sonOkunan) &&
                    (string.Equals(k.Barkod, sonOkunan, StringComparison.OrdinalIgnoreCase) ||
                     sonOkunan.StartsWith($"{k.UrunAdi} → ", StringComparison.Ordinal)))
                {
                    dgvPosSepet.Rows[idx].DefaultCellStyle.BackColor = Color.FromArgb(219, 234, 254);
                    dgvPosSepet.Rows[idx].DefaultCellStyle.Font =
                        new Font("Segoe UI", 9.5f, FontStyle.Bold);
                    oneCikarildi = true;
                }
            }

            // Scroll ve seçili satırı geri yükle — kullanıcı çubuklarını kaybetmez
            if (dgvPosSepet.Rows.Count > 0)
            {
                try
                {
                    // Both restored positions are clamped to the new row count, because removing a
                    // line can leave the old index past the end.
                    if (scrollPos >= 0)
                        dgvPosSepet.FirstDisplayedScrollingRowIndex =
                            Math.Min(scrollPos, dgvPosSepet.Rows.Count - 1);
                    if (selectedIdx >= 0)
                    {
                        int safe = Math.Min(selectedIdx, dgvPosSepet.Rows.Count - 1);
                        dgvPosSepet.ClearSelection();
                        dgvPosSepet.Rows[safe].Selected = true;
                        dgvPosSepet.CurrentCell = dgvPosSepet.Rows[safe].Cells[0];
                    }
                }
                catch { /* Grid boyutu değişti — render hatası yok say */ }
            }

            decimal dev = NetSepetTutari(); // Toplam = Ara Toplam - İskonto
            // Dev Toplam: büyük koyu blok
            if (lblDevToplam != null && !lblDevToplam.IsDisposed)
            {
                // Ekran Modu uygulanıyor
                bool isMusteri = string.Equals(MarketVeritabani.Veri.PosEkranModu, "Müşteri", StringComparison.OrdinalIgnoreCase);
                // Customer mode adds the "TOPLAM:" prefix; in return mode the amount gets a minus
                // sign and is drawn in red.
                lblDevToplam.Text = isMusteri 
                    ? $"TOPLAM: {(posIadeModu ? "-" : "")}{dev:N2} ₺" 
                    : $"{(posIadeModu ? "-" : "")}{dev:N2} ₺";
                lblDevToplam.ForeColor = posIadeModu ? RenkKirmizi : (isMusteri ? Color.FromArgb(56, 189, 248) : Color.FromArgb(74, 222, 128));
            }
            // The first figure adds up the quantities, so 1.250 kg plus 2 pieces shows as 3.250.
            if (lblKalemSayisi != null && !lblKalemSayisi.IsDisposed)
                lblKalemSayisi.Text = $"{aktifSepet.Sum(x => x.Miktar):N3} ürün  ·  {aktifSepet.Count} kalem  ·  {(posIadeModu ? "İADE MOD" : "")}";

            // The change label and the customer display are refreshed here too, so the customer
            // display is updated twice per redraw, once with an empty last-scanned value.
            ParaUstuHesapla();
            MusteriEkrani?.SepetiYansit(aktifSepet, dev, ParaUstuTutar(), sonOkunan);
        }

        /// <summary>
        /// Shows the profit only while the checkbox is ticked; an unticked box hides the label and
        /// skips the math.
        /// </summary>
        private void PosKarBilgisiniGuncelle()
        {
            if (lblPosKarBilgi == null || lblPosKarBilgi.IsDisposed) return;
            bool gorunsun = chkPosKarGoster != null && !chkPosKarGoster.IsDisposed && chkPosKarGoster.Checked;
            lblPosKarBilgi.Visible = gorunsun;
            if (!gorunsun) return;                // checkbox kapalıysa hiçbir şey yapma

            if (aktifSepet == null || aktifSepet.Count == 0)
            {
                lblPosKarBilgi.Text = "Kar: 0,00 ₺";
                lblPosKarBilgi.ForeColor = Color.FromArgb(74, 222, 128);
                return;
            }

            decimal.TryParse(txtIskonto?.Text.Replace('.', ',') ?? "0", out decimal iskonto);
            // Kar = (Fiyat - Alis) * Miktar - Iskonto
            int mode = posIadeModu ? -1 : 1;
            // Example: a line sold at 10 that cost 7, quantity 3, gives 9; a discount of 2 leaves
            // 7, and return mode turns it into -7, drawn in red.
            decimal netKar = (aktifSepet.Sum(x => (x.BirimFiyat - x.AlisFiyati) * x.Miktar) - iskonto) * mode;

            lblPosKarBilgi.Text = $"Kar: {netKar:N2} ₺";
            lblPosKarBilgi.ForeColor = netKar >= 0 ? Color.FromArgb(74, 222, 128) : Color.FromArgb(248, 113, 113);
        }
        /// <summary>
        /// Does nothing until both controls exist; otherwise updates the change label and sends the
        /// current cart to the customer display.
        /// </summary>
        private void ParaUstuHesapla()
        {
            if (lblParaUstu == null || txtAlinanPara == null) return;
            decimal ustu = ParaUstuTutar();
            lblParaUstu.Text = $"Para Üstü: {ustu:N2} ₺";
            MusteriEkrani?.SepetiYansit(aktifSepet, NetSepetTutari(), ustu, "");
        }

        /// <summary>
        /// Holds the current cart: a copy of the list is queued, then the active list is cleared
        /// for the next customer.
        /// </summary>
        private void MusteriBeklet()
        {
            if (aktifSepet.Count == 0) return;
            // Copying the list matters because aktifSepet is cleared next; queuing the same object
            // would leave an empty held cart.
            bekleyenSepetler.Add(new List<SepetKalemi>(aktifSepet));
            aktifSepet.Clear();
            if (btnBekleyenCagir != null && !btnBekleyenCagir.IsDisposed) btnBekleyenCagir.Text = $"Bekleyen ({bekleyenSepetler.Count})";
            PosSepetGuncelle();
            txtBarkodGiris?.Focus();
            PosKarBilgisiniGuncelle();
        }

        /// <summary>
        /// Recalls the oldest held cart first; the queued list itself becomes the active cart, so
        /// no copy is made.
        /// </summary>
        private void BekleyenMusteriCagir()
        {
            // With nothing held, the current cart is left as it is.
            if (bekleyenSepetler.Count == 0) return;
            var cagrilan = bekleyenSepetler[0];
            bekleyenSepetler.RemoveAt(0);
            if (aktifSepet.Count > 0) bekleyenSepetler.Add(aktifSepet);
            aktifSepet = cagrilan;
            if (btnBekleyenCagir != null && !btnBekleyenCagir.IsDisposed) btnBekleyenCagir.Text = $"Bekleyen ({bekleyenSepetler.Count})";
            PosSepetGuncelle();
            txtBarkodGiris?.Focus();
        }
    }
}
