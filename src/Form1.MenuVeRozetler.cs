/*
 * Builds the main form's navigation buttons, handles the POS function-key shortcuts, refreshes the
 * license, fiscal register and cloud backup badges, and swaps the page shown in pnlContent.
 * Clicking a menu button checks AktifKullanici's permissions, recolors every sibling button so
 * only the one whose Tag matches is RenkAktifTab, and then calls SayfaGoster. SayfaGoster sets
 * aktifSayfa, disposes the old page, refreshes all three badges through LisansRozetGuncelle and
 * draws the new page. A button's BackColor doubles as its selected flag, which its Paint handler
 * reads back. The keyboard shortcuts act only while aktifSayfa is "POS".
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Linq;
using RalroRa;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Creates one owner-drawn menu button whose Tag is kod; its Click handler enforces
        /// permissions and switches pages through SayfaGoster.
        /// </summary>
        private Button MenuBtn(string metin, string kod, Color bg)
        {
            // The title is shortened by substring match, and the first match in this order wins:
            // any text containing "STOK" becomes "STOK & ÜRÜN". Text that matches nothing is kept
            // unchanged.
            string temizBaslik = metin;
            if (temizBaslik.Contains("SATIŞ")) temizBaslik = "SATIŞ (POS)";
            else if (temizBaslik.Contains("STOK")) temizBaslik = "STOK & ÜRÜN";
            else if (temizBaslik.Contains("ETİKET")) temizBaslik = "ETİKET BAS";
            else if (temizBaslik.Contains("VERESİYE")) temizBaslik = "VERESİYE CARİ";
            else if (temizBaslik.Contains("TOPTANCI")) temizBaslik = "TOPTANCILAR";
            else if (temizBaslik.Contains("FİŞLER")) temizBaslik = "FİŞLER & İADE";
            else if (temizBaslik.Contains("RAPORU")) temizBaslik = "Z RAPORU";
            else if (temizBaslik.Contains("PERSONEL")) temizBaslik = "PERSONEL";
            else if (temizBaslik.Contains("AYARLAR")) temizBaslik = "AYARLAR";

            // Codes not listed get an empty subtitle, so the second line draws blank.
            string altBilgi = kod switch
            {
                "POS" => "Kasa Terminali",
                "Urunler" => "Depo & Fiyat",
                "Etiket" => "Raf & Barkod",
                "Musteriler" => "Cari Defter",
                "Toptancilar" => "Alım & Borç",
                "Fisler" => "Geçmiş İşlem",
                "ZRaporu" => "Gün Sonu Ciro",
                "Personel" => "Yetki & Kasiyer",
                "Ayarlar" => "Yedek & Sistem",
                _ => ""
            };

            // Text stays empty because the Paint handler draws all text; Tag is how the Click
            // handler finds which sibling to highlight.
            var btn = new Button { Text = "", Tag = kod, Dock = DockStyle.Fill, Margin = new Padding(3, 0, 3, 0) };
            btn.FlatStyle = FlatStyle.Flat;
            // Only a bg equal to RenkAktifTab marks the button as selected; any other bg is
            // replaced by the dark base color.
            btn.BackColor = (bg == RenkAktifTab) ? RenkAktifTab : Color.FromArgb(15, 23, 42);
            btn.ForeColor = Color.White;
            btn.Cursor = Cursors.Hand;
            btn.UseMnemonic = false;
            btn.FlatAppearance.BorderSize = 0;

            // Each button has its own captured hover flag; Invalidate forces a repaint so the
            // hover color shows at once.
            bool uzerindeMi = false;
            btn.MouseEnter += (s, e) => { uzerindeMi = true; btn.Invalidate(); };
            btn.MouseLeave += (s, e) => { uzerindeMi = false; btn.Invalidate(); };
            btn.Paint += (s, e) =>
            {
                var g = e.Graphics;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                // Selection is read from BackColor, so a recolor plus Invalidate in the Click
                // handler is enough to change the look.
                bool secili = btn.BackColor == RenkAktifTab;
                var arkaRenk = secili ? Color.FromArgb(37, 99, 235) : uzerindeMi ? Color.FromArgb(30, 41, 59) : Color.FromArgb(20, 30, 52);
                using (var gp = new GraphicsPath())
                {
                    // r is the arc's bounding size, so corners have radius 5; width and height are
                    // reduced by 1 so the selected outline stays inside the client area.
                    int r = 10, w = btn.Width - 1, h = btn.Height - 1;
                    gp.AddArc(0, 0, r, r, 180, 90); gp.AddArc(w - r, 0, r, r, 270, 90); gp.AddArc(w - r, h - r, r, r, 0, 90); gp.AddArc(0, h - r, r, r, 90, 90);
                    gp.CloseFigure();
                    using (var bgBrush = new SolidBrush(arkaRenk))
                    {
                        g.FillPath(bgBrush, gp);
                        if (secili)
                        {
                            using (var pen = new Pen(Color.FromArgb(96, 165, 250), 1.5f)) g.DrawPath(pen, gp);
                        }
                    }
                }
                using (var dotBrush = new SolidBrush(secili ? Color.White : Color.FromArgb(56, 189, 248)))
                    g.FillEllipse(dotBrush, 8, 12, 5, 5);

                using (var ustFont = new Font("Segoe UI", 8f, FontStyle.Bold))
                using (var ustFirca = new SolidBrush(secili ? Color.White : Color.FromArgb(241, 245, 249)))
                using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap })
                {
                    // The title is drawn in the band y 5–25 and the subtitle in y 24–40; NoWrap
                    // keeps each on a single line.
                    g.DrawString(temizBaslik, ustFont, ustFirca, new RectangleF(10, 5, btn.Width - 12, 20), format);
                    using (var altFont = new Font("Segoe UI", 6.75f, FontStyle.Regular))
                    using (var altFirca = new SolidBrush(secili ? Color.FromArgb(219, 234, 254) : Color.FromArgb(148, 163, 184)))
                    {
                        g.DrawString(altBilgi, altFont, altFirca, new RectangleF(2, 24, btn.Width - 4, 16), format);
                    }
                }
            };
            btn.Click += (s, e) =>
            {
                // Permission checks come before any change, so a denied click returns with the
                // current page and highlight left as they were.
                if (kod == "Urunler" || kod == "Etiket" || kod == "Toptancilar")
                {
                    if (!AktifKullanici.YetkiStokYonetimi) { YetkiUyarisi("Stok, Ürün ve Toptancı Yönetimi"); return; }
                }
                if (kod == "Musteriler" && !AktifKullanici.YetkiVeresiyeDefteri) { YetkiUyarisi("Cari ve Veresiye Defteri"); return; }
                if (kod == "ZRaporu" && !AktifKullanici.YetkiZRaporu) { YetkiUyarisi("Gün Sonu Z Raporu"); return; }
                // Personel and Ayarlar require Rol to be exactly "Admin", compared
                // case-sensitively.
                if ((kod == "Personel" || kod == "Ayarlar") && AktifKullanici.Rol != "Admin") { YetkiUyarisi("Yönetici Ayarları"); return; }

                if (btn.Parent != null)
                {
                    foreach (var ctrl in btn.Parent.Controls) 
                    { 
                        if (ctrl is Button b) 
                        { 
                            // Tag?.ToString() lets siblings without a Tag be handled; they simply
                            // get the base color.
                            b.BackColor = (b.Tag?.ToString() == kod) ? RenkAktifTab : Color.FromArgb(15, 23, 42);
                            b.Invalidate();
                        } 
                    }
                }
                SayfaGoster(kod);
            };
            return btn;
        }

        /// <summary>
        /// Shows the denied operation together with the current user's AdSoyad. Being static, it
        /// can be called without a form instance.
        /// </summary>
        public static void YetkiUyarisi(string islem) { MessageBox.Show($"⛔ YETKİSİZ İŞLEM!\n'{AktifKullanici.AdSoyad}' hesabının [{islem}] yetkisi yoktur!", "ÖRNEK YAZILIM", MessageBoxButtons.OK, MessageBoxIcon.Error); }

        /// <summary>
        /// Shortcuts apply only on the POS page; each handled key sets Handled and returns, and
        /// keys not listed pass through.
        /// </summary>
        private void AnaForm_KeyDown(object? sender, KeyEventArgs e)
        {
            if (aktifSayfa == "POS")
            {
                if (e.KeyCode == Keys.F1) { e.Handled = true; PosSatisTamamla("Nakit"); return; }
                if (e.KeyCode == Keys.F2) { e.Handled = true; PosSatisTamamla("Kredi Kartı"); return; }
                if (e.KeyCode == Keys.F3) { e.Handled = true; PosSatisTamamla("Veresiye"); return; }
                if (e.KeyCode == Keys.F4) { e.Handled = true; ParcaliOdemeAc(); return; }
                if (e.KeyCode == Keys.F5) { e.Handled = true; FiyatGorAc(); return; }
                if (e.KeyCode == Keys.F6) { e.Handled = true; MusteriBeklet(); return; }
                if (e.KeyCode == Keys.F7) 
                { 
                    e.Handled = true;
                    // F7 uses the first product whose unit is "Kg" (ignoring case), otherwise the
                    // first product of any unit; with no products, no dialog opens.
                    var terazilikUrun = MarketVeritabani.Veri.Urunler.FirstOrDefault(x => x.Birim.Equals("Kg", StringComparison.OrdinalIgnoreCase)) ?? MarketVeritabani.Veri.Urunler.FirstOrDefault();
                    if (terazilikUrun != null)
                    {
                        using (var teraziForm = new PosTeraziTartimForm(terazilikUrun))
                        {
                            // The item is added only when the dialog returns OK with a positive
                            // weight.
                            if (teraziForm.ShowDialog() == DialogResult.OK && teraziForm.TartilanKg > 0)
                            {
                                SepeteUrunEkle(terazilikUrun, teraziForm.TartilanKg);
                            }
                        }
                    }
                    // Focus goes back to the barcode box whether or not anything was weighed.
                    txtBarkodGiris?.Focus();
                    return; 
                }
                // The log entry is written before the drawer is opened.
                if (e.KeyCode == Keys.F8) { e.Handled = true; MarketVeritabani.LogEkle("Çekmece Açıldı", "F8 kısayolu ile para çekmecesi açıldı.", "Uyari"); ParaCekmecesiAc(); return; }
                if (e.KeyCode == Keys.F10) { e.Handled = true; PosUrunBulRehberiAc(); return; }
                if (e.KeyCode == Keys.Escape) { e.Handled = true; txtBarkodGiris?.Focus(); return; }
            }
        }

        /// <summary>
        /// When unlicensed, the badge shows the product count against the demo limit of 5, e.g.
        /// "DEMO (3/5)". It then refreshes the other two badges as well.
        /// </summary>
        public void LisansRozetGuncelle()
        {
            bool lisansli = MarketLisans.LisansliMi();
            lblLisansDurum.Text = lisansli ? "✓ LİSANSLI PRO" : $"⚠️ DEMO ({MarketVeritabani.Veri.Urunler.Count}/5)";
            lblLisansDurum.BackColor = lisansli ? RenkYesil : RenkKirmizi;
            lblLisansDurum.ForeColor = Color.White;
            OkcDurumRozetGuncelle();
            BulutDurumRozetGuncelle();
        }

        public void BulutDurumRozetGuncelle()
        {
            if (lblBulutDurum == null || lblBulutDurum.IsDisposed) return;

            // -1 means the remaining days are unknown.
            int kalanGun = -1;
            // A parseable end date takes priority and is recomputed against today, then cached in
            // BulutKalanGun; a date 10 days ahead gives 10, a past date gives a negative number.
            if (DateTime.TryParse(MarketVeritabani.Veri.BulutBitisTarihi, out DateTime bitis))
            {
                kalanGun = (bitis.Date - DateTime.Today).Days;
                MarketVeritabani.Veri.BulutKalanGun = kalanGun;
            }
            else if (MarketVeritabani.Veri.BulutKalanGun >= 0)
            {
                // Without a parseable date, a cached non-negative count is used as is.
                kalanGun = MarketVeritabani.Veri.BulutKalanGun;
            }

            // With the module inactive and no days left, the badge shows the red 0-day state and
            // stops; an active module with no days reaches the same red display below.
            if (!MarketVeritabani.Veri.BulutYedekModuluAktif && kalanGun <= 0)
            {
                lblBulutDurum.Text = "☁️ BULUT\n0 Gün";
                lblBulutDurum.BackColor = Color.FromArgb(127, 29, 29);
                lblBulutDurum.ForeColor = Color.FromArgb(254, 202, 202);
                return;
            }

            if (kalanGun > 0)
            {
                lblBulutDurum.Text = $"☁️ BULUT\n{kalanGun} Gün";
                // Days 1–5 are red, 6–15 amber and above 15 blue; for example, 12 days gives
                // amber.
                lblBulutDurum.BackColor = kalanGun <= 5 ? Color.FromArgb(127, 29, 29) : (kalanGun <= 15 ? Color.FromArgb(120, 53, 15) : Color.FromArgb(12, 74, 110));
                lblBulutDurum.ForeColor = kalanGun <= 5 ? Color.FromArgb(254, 202, 202) : (kalanGun <= 15 ? Color.FromArgb(253, 230, 138) : Color.FromArgb(125, 211, 252));
            }
            else
            {
                lblBulutDurum.Text = "☁️ BULUT\n0 Gün";
                lblBulutDurum.BackColor = Color.FromArgb(127, 29, 29);
                lblBulutDurum.ForeColor = Color.FromArgb(254, 202, 202);
            }
        }

        /// <summary>
        /// The connection test runs on a background task so the UI thread is not blocked. The label
        /// is updated after the await resumes.
        /// </summary>
        public async void OkcDurumRozetGuncelle()
        {
            if (lblOkcDurum == null || lblOkcDurum.IsDisposed) return;
            if (!MarketVeritabani.Veri.YazarkasaAktif)
            {
                lblOkcDurum.Text = "● ÖKC: PASİF\n(Bilgi Fişi)";
                lblOkcDurum.BackColor = Color.FromArgb(30, 41, 59);
                lblOkcDurum.ForeColor = Color.FromArgb(148, 163, 184);
                return;
            }

            // The settings are read on the UI thread and passed into the background task as
            // locals.
            string tY = MarketVeritabani.Veri.YazarkasaBaglantiTuru;
            string tIP = MarketVeritabani.Veri.YazarkasaIpPort;

            bool bagliMi = await Task.Run(() =>
            {
                return EvrenselYazarkasaMotoru.BaglantiTestiYap(tY, tIP, out _);
            });

            // The label can be disposed while the test runs, so it is checked again before it is
            // touched.
            if (lblOkcDurum.IsDisposed) return;

            if (bagliMi)
            {
                lblOkcDurum.Text = "● GMP3: ONLINE\n(ÖKC Bağlı)";
                lblOkcDurum.BackColor = Color.FromArgb(6, 78, 59);
                lblOkcDurum.ForeColor = Color.FromArgb(74, 222, 128);
            }
            else
            {
                lblOkcDurum.Text = "● GMP3: ARANIYOR\n(Bağlantı Yok)";
                lblOkcDurum.BackColor = Color.FromArgb(124, 45, 18);
                lblOkcDurum.ForeColor = Color.FromArgb(253, 186, 116);
            }
        }

        public bool UrunEklemeLisansKontrol()
        {
            // Adding is allowed when licensed or while fewer than 5 products exist; with 4
            // products this returns true, at 5 it falls through.
            if (MarketLisans.LisansliMi() || MarketVeritabani.Veri.Urunler.Count < 5) return true;
            MessageBox.Show("🔒 DEMO SÜRÜM 5 ÜRÜN SINIRINA ULAŞTINIZ!\nSınırsız ürün eklemek için lütfen ÖRNEK YAZILIM'dan lisans anahtarı alınız.", "ÖRNEK YAZILIM", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            // After the license dialog closes, the badge is refreshed and the result reflects
            // whether a license is now active.
            new MarketLisansForm().ShowDialog();
            LisansRozetGuncelle();
            return MarketLisans.LisansliMi();
        }

        public void SayfaGoster(string sayfa)
        {
            aktifSayfa = sayfa;
            // Each child is removed and disposed one at a time, because Clear alone does not
            // dispose the controls it removes.
            while (pnlContent.Controls.Count > 0)
            {
                var c = pnlContent.Controls[0];
                pnlContent.Controls.RemoveAt(0);
                c.Dispose();
            }
            pnlContent.Controls.Clear();
            // Every page change refreshes all badges, which also restarts the fiscal register
            // connection test.
            LisansRozetGuncelle();

            // An unknown page name leaves the content area empty while aktifSayfa still holds that
            // name.
            switch (sayfa)
            {
                case "POS": SayfaPosTerminalCiz(); break;
                case "Urunler": SayfaUrunStokCiz(); break;
                case "Etiket": SayfaEtiketBasimStudyosuCiz(); break;
                case "Musteriler": SayfaVeresiyeDefteriCiz(); break;
                case "Toptancilar": SayfaToptancilarCiz(); break;
                case "Fisler": SayfaSatisFisleriCiz(); break;
                case "ZRaporu": SayfaZRaporuCiz(); break;
                case "Personel": SayfaPersonelYetkiCiz(); break;
                case "Ayarlar": SayfaAyarlarCiz(); break;
            }
        }
    }
}
