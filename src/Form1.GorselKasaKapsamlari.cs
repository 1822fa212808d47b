/*
 * Small handler classes that each carry the values one sales-screen event needs and pass the work
 * on to Form1. PosEkranKapsami holds the form, the weight and unit-price labels, and the tile and
 * category panels; the per-button classes keep one amount, key text, category or product and reach
 * the form through it. Handlers share the form's basket (aktifSepet), selected category,
 * return-mode flag and text boxes. Most handlers end by refreshing the basket grid and profit
 * display, then move focus back to the barcode box so the next scan or keypress lands there. The
 * predicate classes match basket rows or products by barcode, name or product ID.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using SocketIOClient;
using CylaNix.Hugin;

namespace RalroRa;

public partial class Form1
{
    /// <summary>
    /// Holds the category of one category button. On click it stores that category on the form
    /// reached through ustKapsam, calls bic, refills the showcase and puts focus back in the
    /// barcode box.
    /// </summary>
    private sealed class KategoriButonKapsami
    {
        public string kat;
        public Form1.yx ustKapsam;

        internal void KategoriTiklandi(object s, EventArgs e)
        {
            ustKapsam.bhl.seciliKategori = kat;
            ustKapsam.bic();
            ustKapsam.bhl.PluVitrinDoldur();
            ustKapsam.bhl.txtBarkodGiris?.Focus();
        }
    }

    /// <summary>
    /// Quick cash button state: t is the amount added to the received-money box, and -1 marks the
    /// button that fills in the whole net total instead.
    /// </summary>
    private sealed class MiniTusKapsami
    {
        public decimal t;
        public Form1.yx ustKapsam;

        internal void MiniTusTiklandi(object s, EventArgs e)
        {
            if (t == -1m)
            {
                // The -1 button replaces the received amount with the net basket total, so the
                // change due works out to zero.
                ustKapsam.bhl.txtAlinanPara.Text = ustKapsam.bhl.NetSepetTutari().ToString(va.aff.cb());
            }
            else
            {
                // Other buttons add to what is already entered. For example, 20 in the box plus a
                // t of 50 gives 70.
                decimal m = MarketVeritabani.GuvenliTutarOku(ustKapsam.bhl.txtAlinanPara.Text);
                ustKapsam.bhl.txtAlinanPara.Text = (m + t).ToString(va.aff.cb());
            }
            ustKapsam.bhl.txtBarkodGiris.Focus();
        }
    }

    /// <summary>
    /// State shared by the sales-screen handlers: the owning form, the weight and unit-price labels
    /// that tile clicks and basket cancel update, and the panels for product tiles (flpKartlar) and
    /// category buttons (flpKat).
    /// </summary>
    private sealed class PosEkranKapsami
    {
        public Form1 form;
        public Label lblAgirlik;
        public Label lblBirimTl;
        public FlowLayoutPanel flpKartlar;
        public FlowLayoutPanel flpKat;

        internal void BarkodGirisKeyDown(object s, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                if (!string.IsNullOrWhiteSpace(form.txtBarkodGiris.Text))
                {
                    // A non-blank Enter is suppressed so it does not also reach the text box. An
                    // Enter on blank text is left alone and adds nothing.
                    e.SuppressKeyPress = true;
                    // The trimmed code goes to BarkodIsleVeSepeteAt. The box is then cleared so
                    // the next scan starts empty.
                    form.BarkodIsleVeSepeteAt(form.txtBarkodGiris.Text.Trim());
                    form.txtBarkodGiris.Clear();
                    form.txtBarkodGiris.Focus();
                }
            }
        }

        internal void ParaMetniDegisti(object s, EventArgs e)
        {
            form.ParaUstuHesapla();
        }

        internal void SepetiYenileTiklandi(object s, EventArgs e)
        {
            form.PosSepetGuncelle(va.aff.h());
            form.PosKarBilgisiniGuncelle();
        }

        internal void MuhtelifSatisTiklandi(object s, EventArgs e)
        {
            using var f = new MuhtelifSatisForm();
            // A row is added only when the dialog returns OK with a sale price above zero.
            // Cancelling or a zero price leaves the basket unchanged.
            if (f.ShowDialog() == DialogResult.OK && f.SatisFiyati > 0)
            {
                // The row has UrunID 0 and a fixed barcode taken from va.aff.Me(), so it is tied
                // to no stored product.
                form.aktifSepet.Add(new SepetKalemi { UrunID = 0, Barkod = va.aff.Me(), UrunAdi = f.UrunAdi, Birim = va.aff.Hy(), Miktar = f.Miktar, AlisFiyati = f.AlisFiyati, BirimFiyat = f.SatisFiyati, SatisKdvOrani = 1 });
                // The status text shows price times quantity. For example, 12.50 × 2 gives 25.00.
                form.PosSepetGuncelle($"{f.UrunAdi}{va.aff.aE()}{(f.SatisFiyati * f.Miktar).ToString(va.aff.cD())}{va.aff.cd()}");
                form.PosKarBilgisiniGuncelle();
            }
            form.txtBarkodGiris?.Focus();
        }

        internal Button MiniTusOlustur(string m, decimal t, Color r)
        {
            // Each button gets its own MiniTusTiklamaKapsami, so every button keeps its own t.
            var kapsam = new MiniTusTiklamaKapsami { posKapsami = this, t = t };
            var b = new Button { Text = m, Dock = DockStyle.Fill, Margin = new Padding(1), BackColor = r, ForeColor = Color.White };
            b.FlatStyle = FlatStyle.Flat;
            b.Font = new Font(va.aff.K(), 7.5f, FontStyle.Bold);
            b.Cursor = Cursors.Hand;
            b.FlatAppearance.BorderSize = 0;
            b.Click += kapsam.MiniTusTiklandi;
            return b;
        }

        internal void ParaSifirlaTiklandi(object s, EventArgs e)
        {
            // Both the discount and the received amount are reset before the change is worked out
            // again. The change display therefore reflects an empty entry.
            form.txtIskonto.Text = va.aff.bm();
            form.txtAlinanPara.Text = va.aff.bm();
            form.ParaUstuHesapla();
            form.PosKarBilgisiniGuncelle();
            form.txtBarkodGiris?.Focus();
        }

        internal void FisYazdirDegisti(object s, EventArgs e)
        {
            // Each checkbox change is written at once through Kaydet, so the setting holds for the
            // next sale.
            MarketVeritabani.Veri.SatisSonrasiOtomatikFisYazdir = form.chkPosFisYazdir.Checked;
            MarketVeritabani.Kaydet();
        }

        internal void KarGosterDegisti(object s, EventArgs e)
        {
            MarketVeritabani.Veri.PosKarGoster = form.chkPosKarGoster.Checked;
            MarketVeritabani.Kaydet();
            form.PosKarBilgisiniGuncelle();
        }

        internal void FiyatGorTiklandi(object s, EventArgs e)
        {
            form.FiyatGorAc();
        }

        internal void IadeModuTiklandi(object s, EventArgs e)
        {
            // Without return permission a warning is shown and return mode stays as it was.
            if (!AktifKullanici.YetkiIadeAlma)
            {
                YetkiUyarisi(va.aff.lY());
                return;
            }
            // Return mode only toggles. The button text and colour follow the new state, and the
            // basket and profit display are redrawn.
            form.posIadeModu = !form.posIadeModu;
            form.btnIadeModu.Text = form.posIadeModu ? va.aff.Cd() : va.aff.CD();
            form.btnIadeModu.BackColor = form.posIadeModu ? RenkKirmizi : Color.FromArgb(71, 85, 105);
            form.PosSepetGuncelle(va.aff.h());
            form.PosKarBilgisiniGuncelle();
        }

        internal void SepetHucreTiklandi(object s, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            // The row's barcode is read from the named barcode column, with column 0 as the
            // fallback.
            string barkod = form.dgvPosSepet.Rows[e.RowIndex].Cells[va.aff.bb()]?.Value?.ToString() ?? form.dgvPosSepet.Rows[e.RowIndex].Cells[0]?.Value?.ToString() ?? va.aff.h();
            // The first basket row with that barcode, ignoring case, is edited. If no row matches,
            // the click does nothing.
            var k = form.aktifSepet.FirstOrDefault(x => string.Equals(x.Barkod, barkod, StringComparison.OrdinalIgnoreCase));
            if (k == null) return;
            string col = form.dgvPosSepet.Columns[e.ColumnIndex].Name;
            // The decrease column lowers the quantity only while it is above 1, and otherwise
            // removes the row. For example, 2.5 becomes 1.5, but 0.4 or 1 removes the row.
            if (col == va.aff.bf()) k.Miktar += 1;
            else if (col == va.aff.bH()) { if (k.Miktar > 1) k.Miktar -= 1; else form.aktifSepet.Remove(k); }
            else if (col == va.aff.bd())
            {
                // Changing the price needs discount permission. The new price is kept only if the
                // dialog returns OK.
                if (!AktifKullanici.YetkiFiyatIndirim) { YetkiUyarisi(va.aff.MB()); return; }
                using var f = new OzelFiyatDegistirForm(k);
                if (f.ShowDialog() == DialogResult.OK) k.BirimFiyat = f.YeniFiyat;
            }
            else if (col == va.aff.bj()) form.aktifSepet.Remove(k);
            // The refresh uses the clicked row's barcode even when that row was just removed.
            form.PosSepetGuncelle(k.Barkod);
            form.txtBarkodGiris.Focus();
            form.PosKarBilgisiniGuncelle();
        }

        internal void BirinciOdemeTiklandi(object s, EventArgs e)
        {
            form.PosSatisTamamla(va.aff.BK());
        }

        internal void IkinciOdemeTiklandi(object s, EventArgs e)
        {
            form.PosSatisTamamla(va.aff.Bk());
        }

        internal void UcuncuOdemeTiklandi(object s, EventArgs e)
        {
            form.PosSatisTamamla(va.aff.Bd());
        }

        internal void ParcaliOdemeTiklandi(object s, EventArgs e)
        {
            form.ParcaliOdemeAc();
        }

        internal void MusteriBekletTiklandi(object s, EventArgs e)
        {
            form.MusteriBeklet();
        }

        internal void BekleyenMusteriCagirTiklandi(object s, EventArgs e)
        {
            form.BekleyenMusteriCagir();
        }

        internal void SepetIptalTiklandi(object s, EventArgs e)
        {
            // Cancelling empties the basket and resets both the weight and unit-price labels.
            form.aktifSepet.Clear();
            lblAgirlik.Text = va.aff.bV();
            lblBirimTl.Text = va.aff.bW();
            form.PosSepetGuncelle(va.aff.h());
            form.PosKarBilgisiniGuncelle();
        }

        internal void EkranModuTiklandi(object s, EventArgs e)
        {
            // The screen mode is saved before SayfaGoster switches pages, so the choice is stored.
            MarketVeritabani.Veri.PosEkranModu = va.aff.hI();
            MarketVeritabani.Kaydet();
            form.SayfaGoster(va.aff.aF());
        }

        internal void UrunBulTiklandi(object s, EventArgs e)
        {
            form.PosUrunBulRehberiAc();
        }

        internal void VitrinKartlariniDoldur()
        {
            // Layout is suspended while the old tiles are cleared and new ones added, then resumed
            // once at the end.
            flpKartlar.SuspendLayout();
            flpKartlar.Controls.Clear();

            // When seciliKategori equals va.aff.ae(), every product passes. Otherwise the category
            // must match, ignoring case.
            var ekranUrunleri = MarketVeritabani.Veri.Urunler.Where(u => form.seciliKategori == va.aff.ae() || string.Equals(u.Kategori, form.seciliKategori, StringComparison.OrdinalIgnoreCase))
                                                             .Take(48)
                                                             .ToList();

            foreach (var u in ekranUrunleri)
            {
                var kart = new VitrinKartKapsami { posKapsami = this, u = u };
                Panel urunPnl = new Panel { Width = 148, Height = 160, Margin = new Padding(5), BackColor = Color.FromArgb(51, 65, 85), Cursor = Cursors.Hand };
                PictureBox pb = new PictureBox { Location = new Point(12, 8), Size = new Size(124, 84), SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.FromArgb(30, 41, 59), Image = form.UrunResmiYukle(u.ResimYolu) };
                Label l = new Label { Text = u.UrunAdi, Location = new Point(6, 95), Size = new Size(136, 34), TextAlign = ContentAlignment.TopCenter, ForeColor = Color.White, Font = new Font(va.aff.K(), 8.25f, FontStyle.Bold) };
                Label fL = new Label { Text = $"{u.SatisFiyati.ToString(va.aff.cD())}{va.aff.ce()}", Dock = DockStyle.Bottom, Height = 25, TextAlign = ContentAlignment.MiddleCenter, BackColor = Color.FromArgb(22, 163, 74), ForeColor = Color.White, Font = new Font(va.aff.K(), 9, FontStyle.Bold) };

                // The panel, picture and both labels share one handler, so a click anywhere on a
                // tile adds the product.
                EventHandler kartTikla = kart.KartTiklandi;

                urunPnl.Click += kartTikla;
                pb.Click += kartTikla;
                l.Click += kartTikla;
                fL.Click += kartTikla;

                urunPnl.Controls.AddRange(new Control[] { pb, l, fL });
                flpKartlar.Controls.Add(urunPnl);
            }
            flpKartlar.ResumeLayout();
        }

        /// <summary>
        /// Same category filter as the tile fill, for callers that test a single product.
        /// </summary>
        internal bool KategoriyeUyar(MarketUrun u)
        {
            return form.seciliKategori == va.aff.ae() || string.Equals(u.Kategori, form.seciliKategori, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Quick cash state bound through MiniTusOlustur. It works like MiniTusKapsami but reaches the
    /// form through posKapsami.
    /// </summary>
    private sealed class MiniTusTiklamaKapsami
    {
        public decimal t;
        public Form1.PosEkranKapsami posKapsami;

        internal void MiniTusTiklandi(object s, EventArgs e)
        {
            if (t == -1m)
            {
                posKapsami.form.txtAlinanPara.Text = posKapsami.form.NetSepetTutari().ToString(va.aff.cb());
            }
            else
            {
                decimal m = MarketVeritabani.GuvenliTutarOku(posKapsami.form.txtAlinanPara.Text);
                posKapsami.form.txtAlinanPara.Text = (m + t).ToString(va.aff.cb());
            }
            posKapsami.form.txtBarkodGiris.Focus();
        }
    }

    private sealed class HizliMetinKapsami
    {
        public string c;
        public Form1.PosEkranKapsami posKapsami;

        internal void MetinTiklandi(object s, EventArgs e)
        {
            // Puts the preset text into the barcode box and moves the caret to the end, so typing
            // continues after it.
            posKapsami.form.txtBarkodGiris.Text = c;
            posKapsami.form.txtBarkodGiris.Focus();
            posKapsami.form.txtBarkodGiris.SelectionStart = posKapsami.form.txtBarkodGiris.Text.Length;
        }
    }

    /// <summary>
    /// Matches basket rows whose barcode equals barkod, ignoring case.
    /// </summary>
    private sealed class BarkodEslesmeKapsami
    {
        public string barkod;

        internal bool Eslesir(SepetKalemi x)
        {
            return string.Equals(x.Barkod, barkod, StringComparison.OrdinalIgnoreCase);
        }
    }

    private sealed class KlavyeTusKapsami
    {
        public string t;
        public Form1.PosEkranKapsami posKapsami;

        internal void TusTiklandi(object s, EventArgs e)
        {
            // The three key values compared here act as clear, delete-last-character and submit.
            // Every other key appends its text.
            if (t == va.aff.Ch())
            {
                posKapsami.form.txtBarkodGiris.Clear();
            }
            else if (t == va.aff.CM())
            {
                // Removes only the last character. For example, "123" becomes "12", and an empty
                // box stays empty.
                if (posKapsami.form.txtBarkodGiris.Text.Length > 0) posKapsami.form.txtBarkodGiris.Text = posKapsami.form.txtBarkodGiris.Text.Substring(0, posKapsami.form.txtBarkodGiris.Text.Length - 1);
            }
            else if (t == va.aff.Cm())
            {
                if (!string.IsNullOrWhiteSpace(posKapsami.form.txtBarkodGiris.Text))
                {
                    // Submit works like Enter in the barcode box: non-blank text is trimmed,
                    // processed and cleared.
                    posKapsami.form.BarkodIsleVeSepeteAt(posKapsami.form.txtBarkodGiris.Text.Trim());
                    posKapsami.form.txtBarkodGiris.Clear();
                }
            }
            else
            {
                posKapsami.form.txtBarkodGiris.Text += t;
            }
            posKapsami.form.txtBarkodGiris.Focus();
        }
    }

    private sealed class VitrinKartKapsami
    {
        public MarketUrun u;
        public Form1.PosEkranKapsami posKapsami;

        internal void KartTiklandi(object s, EventArgs e)
        {
            // Products whose unit matches va.aff.Cs() always open the weighing dialog here,
            // whatever the automatic-ask setting.
            if (u.Birim.Equals(va.aff.Cs(), StringComparison.OrdinalIgnoreCase))
            {
                using var f = new PosTeraziTartimForm(u);
                // Cancelling or weighing 0 kg adds nothing and leaves the labels unchanged.
                if (f.ShowDialog() == DialogResult.OK && f.TartilanKg > 0)
                {
                    posKapsami.lblAgirlik.Text = $"{va.aff.MF()}{f.TartilanKg.ToString(va.aff.Mf())}{va.aff.MG()}";
                    posKapsami.lblBirimTl.Text = $"{va.aff.Mg()}{u.SatisFiyati.ToString(va.aff.cD())}{va.aff.ce()}";
                    posKapsami.form.SepeteUrunEkle(u, f.TartilanKg);
                }
            }
            else
            {
                // Non-weighed products reset the weight label and are added with quantity 1.
                posKapsami.lblAgirlik.Text = va.aff.bV();
                posKapsami.lblBirimTl.Text = $"{va.aff.Mg()}{u.SatisFiyati.ToString(va.aff.cD())}{va.aff.ce()}";
                posKapsami.form.SepeteUrunEkle(u, 1m);
            }
            posKapsami.form.txtBarkodGiris.Focus();
        }
    }

    private sealed class KategoriFiltreKapsami
    {
        public string k;
        public Form1.PosEkranKapsami posKapsami;

        internal void KategoriTiklandi(object s, EventArgs e)
        {
            posKapsami.form.seciliKategori = k;
            foreach (Control c in posKapsami.flpKat.Controls)
            {
                // Highlights the category button whose Text equals the new selection, so button
                // text must match the category value exactly.
                c.BackColor = (c.Text == posKapsami.form.seciliKategori) ? Color.FromArgb(37, 99, 235) : Color.FromArgb(51, 65, 85);
            }
            posKapsami.VitrinKartlariniDoldur();
        }
    }

    private sealed class VitrinUrunKapsami
    {
        public MarketUrun u;
        public Form1 form;

        internal void UrunTiklandi(object s, EventArgs e)
        {
            decimal miktar = 1m;
            bool sorulanTeraziyiAtla = false;

            // Text ending in va.aff.BX() is read as a typed quantity for this product instead of a
            // barcode.
            if (!string.IsNullOrWhiteSpace(form.txtBarkodGiris.Text) && form.txtBarkodGiris.Text.EndsWith(va.aff.BX()))
            {
                // If parsing fails, miktar becomes 0, and the next line turns it into 1.
                decimal.TryParse(form.txtBarkodGiris.Text.Replace(va.aff.BX(), va.aff.h()).Replace(va.aff.Cu(), va.aff.CL()), out miktar);
                if (miktar <= 0) miktar = 1m;
                form.txtBarkodGiris.Clear();
                // A typed quantity skips the scale prompt even for weighed products.
                sorulanTeraziyiAtla = true;
            }

            // The scale opens only for weighed units when TeraziOtomatikSor is on. If the setting
            // is off, a weighed product is added with quantity 1.
            if (!sorulanTeraziyiAtla && u.Birim.Equals(va.aff.Cs(), StringComparison.OrdinalIgnoreCase) && MarketVeritabani.Veri.TeraziOtomatikSor)
            {
                using var f = new PosTeraziTartimForm(u);
                // Cancelling or weighing 0 kg adds nothing.
                if (f.ShowDialog() == DialogResult.OK && f.TartilanKg > 0)
                {
                    form.SepeteUrunEkle(u, f.TartilanKg);
                }
            }
            else
            {
                form.SepeteUrunEkle(u, miktar);
            }
            form.txtBarkodGiris.Focus();
        }
    }

    /// <summary>
    /// Custom-drawn product button. hover tracks whether the mouse is over it, and Ciz repaints
    /// from these fields.
    /// </summary>
    private sealed class UrunButonCizimKapsami
    {
        public bool hover;
        public Button btn;
        public Color vurgu;
        public Color pasifCerceve;
        public Form1.VitrinUrunKapsami urunKapsami;

        internal void FareGirdi(object s, EventArgs e)
        {
            hover = true;
            btn.FlatAppearance.BorderColor = vurgu;
            btn.FlatAppearance.BorderSize = 2;
            // Invalidate makes Ciz run again, so the border and price colour follow the hover
            // state.
            btn.Invalidate();
        }

        internal void FareCikti(object s, EventArgs e)
        {
            hover = false;
            btn.FlatAppearance.BorderColor = pasifCerceve;
            btn.FlatAppearance.BorderSize = 1;
            btn.Invalidate();
        }

        internal void Ciz(object s, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

            using (SolidBrush b = new SolidBrush(vurgu))
            {
                g.FillEllipse(b, 9, 8, 8, 8);
            }

            string stokTxt = $"{urunKapsami.u.StokMiktari.ToString(va.aff.cb())}{va.aff.cC()}{urunKapsami.u.Birim}";
            // The stock colour is red at or below zero and amber at or below KritikStok. For
            // example, stock 3 with KritikStok 5 is amber, and stock 6 is grey.
            Color stokRenk = urunKapsami.u.StokMiktari <= 0 ? Color.FromArgb(185, 28, 28) : (urunKapsami.u.StokMiktari <= urunKapsami.u.KritikStok ? Color.FromArgb(217, 119, 6) : Color.FromArgb(100, 116, 139));
            using (Font fS = new Font(va.aff.K(), 7, FontStyle.Bold))
            {
                SizeF sizeS = g.MeasureString(stokTxt, fS);
                // Right-aligns the stock text 8 pixels from the button's right edge, using its
                // measured width.
                using (SolidBrush bS = new SolidBrush(stokRenk))
                    g.DrawString(stokTxt, fS, bS, btn.Width - sizeS.Width - 8, 6);
            }

            Rectangle rName = new Rectangle(9, 21, btn.Width - 18, 33);
            using (Font fName = new Font(va.aff.K(), 8.25f, FontStyle.Bold))
                TextRenderer.DrawText(g, urunKapsami.u.UrunAdi, fName, rName, Color.FromArgb(15, 23, 42), TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);

            Rectangle rFiyat = new Rectangle(9, btn.Height - 27, btn.Width - 18, 22);
            using (Font fFiyat = new Font(va.aff.ah(), 11, FontStyle.Bold))
            {
                // While hovered, the price takes the highlight colour; otherwise it is green.
                Color cFiyat = hover ? vurgu : Color.FromArgb(22, 163, 74);
                TextRenderer.DrawText(g, $"{urunKapsami.u.SatisFiyati.ToString(va.aff.cD())}{va.aff.cd()}", fFiyat, rFiyat, cFiyat, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
        }
    }

    private sealed class UrunBarkodEslesmeKapsami
    {
        public string barkod;

        internal bool Eslesir(MarketUrun x)
        {
            // A product matches if its barcode is exactly equal, if both are 13 characters long
            // and share the first 12 (for example 1234567890128 and 1234567890120), or if its name
            // equals the input, ignoring case.
            return x.Barkod == barkod || (barkod.Length == 13 && x.Barkod != null && x.Barkod.Length == 13 && x.Barkod.Substring(0, 12) == barkod.Substring(0, 12)) || (x.UrunAdi.ToLower() == barkod.ToLower());
        }
    }

    private sealed class TeraziBarkodKapsami
    {
        public string urunKodu5;
        public string urunKoduKisa;
        public string prefix;

        internal bool Eslesir(MarketUrun x)
        {
            // Scale-label lookup. For example, with prefix "27" and code "00123", barcodes
            // "00123", "2700123" and any barcode of length 7 or more starting with "2700123"
            // match. A blank product barcode never matches.
            return !string.IsNullOrWhiteSpace(x.Barkod) && (x.Barkod == urunKodu5 || x.Barkod == urunKoduKisa || x.Barkod == prefix + urunKodu5 || (x.Barkod.Length >= 7 && x.Barkod.StartsWith(prefix + urunKodu5)));
        }
    }

    private sealed class SepetUrunKapsami
    {
        public MarketUrun u;

        internal bool Eslesir(SepetKalemi x)
        {
            // A basket row matches only with the same product ID and the product's current sale
            // price, so a row whose BirimFiyat was edited no longer matches.
            return x.UrunID == u.ID && x.BirimFiyat == u.SatisFiyati;
        }
    }

    private sealed partial class HuginOdemeKapsami
    {
        /// <summary>
        /// State for a card payment on the fiscal payment device: the card amount, the owning form,
        /// a flag, and the device client.
        /// </summary>
        public decimal kartPay;
        public Form1 form;
        public bool kagitBittiIptalEdildi;
        public HuginPcLinkClient huginClient;
    }
}
