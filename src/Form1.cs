using System;
using System.IO;
using System.Windows.Forms;
using System.IO.Ports;
using System.Net.Http;
using System.Linq;
using System.Collections.Generic;
using System.Text.Json;
using System.Drawing;
using System.Drawing.Imaging;
using SocketIOClient;
using System.Collections.Concurrent;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        private Button MenuBtn(string metin, string kod, Color bg)
        {
            string temizBaslik = kod == va.aff.aF() ? va.aff.ay() :

                                 kod == va.aff.aq() ? va.aff.aZ() :

                                 kod == va.aff.aw() ? va.aff.aW() :

                                 kod == va.aff.ar() ? va.aff.az() :

                                 kod == va.aff.@as() ? va.aff.BA() :

                                 kod == va.aff.at() ? va.aff.Ba() :

                                 kod == va.aff.av() ? va.aff.Bb() :

                                 kod == va.aff.au() ? va.aff.BB() :

                                 kod == va.aff.ax() ? va.aff.aX() : metin;

            string altBilgi = kod == va.aff.aF() ? va.aff.BC() :

                              kod == va.aff.aq() ? va.aff.Bc() :

                              kod == va.aff.aw() ? va.aff.Bf() :

                              kod == va.aff.ar() ? va.aff.BD() :

                              kod == va.aff.@as() ? va.aff.Bd() :

                              kod == va.aff.at() ? va.aff.BE() :

                              kod == va.aff.av() ? va.aff.BF() :

                              kod == va.aff.au() ? va.aff.Be() :

                              kod == va.aff.ax() ? va.aff.BG() : va.aff.h();

            Button b = new Button { 

                Text = va.aff.h(), 
                Tag = kod, 
                Dock = DockStyle.Fill, 
                FlatStyle = FlatStyle.Flat, 
                BackColor = bg == RenkAktifTab ? RenkAktifTab : Color.FromArgb(15, 23, 42), 
                ForeColor = Color.White, 
                Cursor = Cursors.Hand, 
                UseMnemonic = false, 
                Margin = new Padding(2, 0, 2, 0) 
            };
            b.FlatAppearance.BorderSize = 0;
            bool uzerindeMi = false;
            b.MouseEnter += (s, e) =>

            {

                uzerindeMi = true;

                ((Button)s).BackColor = Color.FromArgb(51, 65, 85);

                ((Button)s).Invalidate();
            };
            b.MouseLeave += (s, e) =>

            {

                uzerindeMi = false;

                ((Button)s).BackColor = aktifSayfa == kod ? RenkAktifTab : Color.FromArgb(15, 23, 42);

                ((Button)s).Invalidate();
            };
            b.Paint += (s, pe) =>

            {

                Button btn = (Button)s;

                using (SolidBrush sb = new SolidBrush(btn.ForeColor))

                using (Font fBtn = new Font(va.aff.ah(), 12.5f, FontStyle.Bold))

                using (Font fAlt = new Font(va.aff.ah(), 8.2f, FontStyle.Regular))
                {
                    pe.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

                    SizeF sBaslik = pe.Graphics.MeasureString(temizBaslik, fBtn);

                    pe.Graphics.DrawString(temizBaslik, fBtn, sb, (btn.Width / 2f) - (sBaslik.Width / 2f), (btn.Height / 2f) - (sBaslik.Height / 2f) - 10f);

                    SizeF sAlt = pe.Graphics.MeasureString(altBilgi, fAlt);

                    pe.Graphics.DrawString(altBilgi, fAlt, sb, (btn.Width / 2f) - (sAlt.Width / 2f), (btn.Height / 2f) - (sAlt.Height / 2f) + 14f);
                }

            };
            b.Click += (s, e) => SayfaGoster(kod);
            return b;
        }

        public static void YetkiUyarisi(string islem) =>

            MessageBox.Show($"{va.aff.Bg()}{AktifKullanici.AdSoyad}{va.aff.BH()}{islem}{va.aff.Bh()}", va.aff.BI(), MessageBoxButtons.OK, MessageBoxIcon.Error);

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {

            if (keyData == (Keys.Control | Keys.F9))
            {

                if (_teknikAyarlarAcik)

                {

                    _teknikAyarlarAcik = false;

                    if (aktifSayfa == va.aff.ax()) SayfaGoster(va.aff.ax());

                    return true;
                }

                if (aktifSayfa == va.aff.ax() && TeknikServisSifreSor())

                {

                    _teknikAyarlarAcik = true;

                    SayfaGoster(va.aff.ax());
                }

                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private bool TeknikServisSifreSor()
        {

            using (Form f = new Form { Text = va.aff.Bi(), Size = new Size(340, 165), StartPosition = FormStartPosition.CenterParent, FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false, BackColor = Color.White })

            {

                Label lbl = new Label { Text = va.aff.BJ(), Location = new Point(18, 16), AutoSize = true, Font = new Font(va.aff.K(), 9.5f, FontStyle.Bold), ForeColor = RenkYaziKoyu };

                TextBox txt = new TextBox { Location = new Point(18, 42), Width = 288, Font = new Font(va.aff.ah(), 12, FontStyle.Bold), PasswordChar = '●', UseSystemPasswordChar = true };

                Button btnT = new Button { Text = va.aff.Bj(), Location = new Point(206, 82), Size = new Size(100, 32), BackColor = RenkAktifTab, ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font(va.aff.K(), 9, FontStyle.Bold), Cursor = Cursors.Hand };

                btnT.FlatAppearance.BorderSize = 0;

                bool onay = false;

                btnT.Click += (s, e) => { if (txt.Text == va.aff.aY()) { onay = true; f.DialogResult = DialogResult.OK; } else { MessageBox.Show(va.aff.Bk(), va.aff.h(), MessageBoxButtons.OK, MessageBoxIcon.Error); txt.SelectAll(); txt.Focus(); } };

                f.AcceptButton = btnT;

                f.Controls.AddRange(new Control[] { lbl, txt, btnT });

                f.Shown += (s, e) => { txt.Focus(); txt.SelectAll(); };
                return f.ShowDialog(this) == DialogResult.OK && onay;
            }
        }

        private void AnaForm_KeyDown(object sender, KeyEventArgs e)
        {
            _sonEtkilesim = DateTime.Now;

            if (e.Control && e.Shift && e.KeyCode == Keys.F12)
            {
                new MarketKeygenForm().ShowDialog();
                LisansRozetGuncelle();
                return;
            }

            if (aktifSayfa == va.aff.aF())
            {

                if (e.KeyCode == Keys.F1)

                {

                    e.Handled = true; PosSatisTamamla(va.aff.BK());
                }

                else if (e.KeyCode == Keys.F2)

                {

                    e.Handled = true; PosSatisTamamla(va.aff.Bk());
                }

                else if (e.KeyCode == Keys.F3)

                {

                    e.Handled = true; PosSatisTamamla(va.aff.Bd());
                }

                else if (e.KeyCode == Keys.F4)

                {

                    e.Handled = true; ParcaliOdemeAc();
                }

                else if (e.KeyCode == Keys.F5)

                {

                    e.Handled = true; FiyatGorAc();
                }

                else if (e.KeyCode == Keys.F6)

                {

                    e.Handled = true; MusteriBeklet();
                }

                else if (e.KeyCode == Keys.F7)

                {

                    e.Handled = true;

                    MarketUrun tartiBaz = MarketVeritabani.Veri.Urunler.FirstOrDefault(x => x.Birim.Equals(va.aff.Cs(), StringComparison.OrdinalIgnoreCase)) ?? MarketVeritabani.Veri.Urunler.FirstOrDefault();

                    if (tartiBaz != null)
                    {
                        using (PosTeraziTartimForm tForm = new PosTeraziTartimForm(tartiBaz))

                        if (tForm.ShowDialog() == DialogResult.OK && tForm.TartilanKg > 0m) SepeteUrunEkle(tartiBaz, tForm.TartilanKg);
                    }

                    txtBarkodGiris?.Focus();
                }

                else if (e.KeyCode == Keys.F8)

                {

                    e.Handled = true;

                    MarketVeritabani.LogEkle(va.aff.BL(), va.aff.Bl(), va.aff.BM());

                    ParaCekmecesiAc();
                }

                else if (e.KeyCode == Keys.F10)

                {

                    e.Handled = true; PosUrunBulRehberiAc();
                }

                else if (e.KeyCode == Keys.Escape)

                {

                    e.Handled = true; txtBarkodGiris?.Focus();
                }
            }
        }

        public void LisansRozetGuncelle()
        {

            bool lisansli = MarketLisans.LisansliMi();

            lblLisansDurum.Text = lisansli ? va.aff.Bn() : $"{va.aff.Bm()}{MarketVeritabani.Veri.Urunler.Count}{va.aff.BN()}";

            lblLisansDurum.BackColor = lisansli ? RenkYesil : RenkKirmizi;

            lblLisansDurum.ForeColor = Color.White;

            OkcDurumRozetGuncelle();

            BulutDurumRozetGuncelle();
        }

        public void BulutDurumRozetGuncelle()
        {
            if (lblBulutDurum == null || lblBulutDurum.IsDisposed) return;

            int kalanGun = -1;
            if (DateTime.TryParse(MarketVeritabani.Veri.BulutBitisTarihi, out DateTime bitis))
            {
                kalanGun = (bitis.Date - DateTime.Today).Days;
                MarketVeritabani.Veri.BulutKalanGun = kalanGun;
            }
            else if (MarketVeritabani.Veri.BulutKalanGun >= 0)
            {
                kalanGun = MarketVeritabani.Veri.BulutKalanGun;
            }

            if (!MarketVeritabani.Veri.BulutYedekModuluAktif && kalanGun <= 0)
            {
                lblBulutDurum.Text = va.aff.BO();
                lblBulutDurum.BackColor = Color.FromArgb(127, 29, 29);
                lblBulutDurum.ForeColor = Color.FromArgb(254, 202, 202);
                return;
            }

            if (kalanGun > 0)
            {
                lblBulutDurum.Text = $"{va.aff.Bo()}{kalanGun}{va.aff.BP()}";
                lblBulutDurum.BackColor = kalanGun <= 5 ? Color.FromArgb(127, 29, 29) : kalanGun <= 15 ? Color.FromArgb(120, 53, 15) : Color.FromArgb(12, 74, 110);
                lblBulutDurum.ForeColor = kalanGun <= 5 ? Color.FromArgb(254, 202, 202) : kalanGun <= 15 ? Color.FromArgb(253, 230, 138) : Color.FromArgb(125, 211, 252);
            }
            else
            {
                lblBulutDurum.Text = va.aff.BO();
                lblBulutDurum.BackColor = Color.FromArgb(127, 29, 29);
                lblBulutDurum.ForeColor = Color.FromArgb(254, 202, 202);
            }
        }

        public async void OkcDurumRozetGuncelle()
        {

            if (!MarketVeritabani.Veri.OkcModuluAktif)
            {

                lblOkcDurum.Text = va.aff.BQ();

                lblOkcDurum.BackColor = Color.FromArgb(30, 41, 59);

                lblOkcDurum.ForeColor = Color.FromArgb(148, 163, 184);

                return;
            }

            string cihaz = MarketVeritabani.Veri.DonanimSeridPort;

            if (string.IsNullOrWhiteSpace(cihaz)) cihaz = MarketVeritabani.Veri.YaziciPortu;

            string marka = MarketVeritabani.Veri.MaliCihazModel;

            lblOkcDurum.Text = string.Format(va.aff.BR(), (string.IsNullOrWhiteSpace(marka) || marka == va.aff.BS()) ? va.aff.BT() : marka);

            lblOkcDurum.BackColor = Color.FromArgb(245, 158, 11);

            lblOkcDurum.ForeColor = Color.FromArgb(15, 23, 42);

            (bool basarili, string durumMesaji) = await MarketFiscalDriver.CihazDurumuAsync();

            if (IsDisposed || !lblOkcDurum.IsHandleCreated) return;

            lblOkcDurum.Text = durumMesaji;

            lblOkcDurum.BackColor = basarili ? RenkYesil : RenkKirmizi;

            lblOkcDurum.ForeColor = Color.White;
        }

        public bool UrunEklemeLisansKontrol()
        {

            if (MarketLisans.LisansliMi() || MarketVeritabani.Veri.Urunler.Count < 5) return true;

            MessageBox.Show(va.aff.Bp(), va.aff.h(), MessageBoxButtons.OK, MessageBoxIcon.Warning);

            new MarketLisansForm().ShowDialog(); LisansRozetGuncelle();

            return MarketLisans.LisansliMi();
        }

        public void SayfaGoster(string sayfa)
        {
            _sonEtkilesim = DateTime.Now;

            if (sayfa != va.aff.ax()) _teknikAyarlarAcik = false;

            aktifSayfa = sayfa;

            while (pnlContent.Controls.Count > 0)
            {
                Control c = pnlContent.Controls[0]; pnlContent.Controls.RemoveAt(0); c.Dispose();
            }

            pnlContent.Controls.Clear(); pnlContent.BackColor = RenkArkaPlan; LisansRozetGuncelle();

            if (sayfa == va.aff.aF())

            {

                if (string.Equals(MarketVeritabani.Veri.PosEkranModu, va.aff.BQ(), StringComparison.OrdinalIgnoreCase)) SayfaGorselPluPosCiz(); else SayfaPosTerminalCiz();
            }

            else if (sayfa == va.aff.aq())

            {

                SayfaUrunStokCiz();
            }

            else if (sayfa == va.aff.ar())

            {

                SayfaEtiketBasimStudyosuCiz();
            }

            else if (sayfa == va.aff.@as())

            {

                SayfaVeresiyeDefteriCiz();
            }

            else if (sayfa == va.aff.at())

            {

                SayfaToptancilarCiz();
            }

            else if (sayfa == va.aff.au())

            {

                SayfaSatisFisleriCiz();
            }

            else if (sayfa == va.aff.av())

            {

                SayfaZRaporuCiz();
            }

            else if (sayfa == va.aff.aw())

            {

                SayfaPersonelYetkiCiz();
            }

            else if (sayfa == va.aff.ax())

            {

                SayfaAyarlarCiz();
            }
        }

        private Image UrunResmiYukle(string resimYolu)
        {
            if (string.IsNullOrWhiteSpace(resimYolu) || !File.Exists(resimYolu))
                return null;
            if (_urunResimOnbellek.TryGetValue(resimYolu, out Image onbellek))
                return onbellek;
            try
            {
                using (MemoryStream akim = new MemoryStream(File.ReadAllBytes(resimYolu)))
                using (Image orijinal = Image.FromStream(akim))
                {
                    Bitmap kopya = new Bitmap(orijinal);
                    _urunResimOnbellek[resimYolu] = kopya;
                    return kopya;
                }
            }
            catch { return null; }
        }
    }
}
