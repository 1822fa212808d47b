/*
 * Sets up the main window. The constructor loads the database, requires a successful login, runs
 * the product-limit licence check, builds the top bar and the content area, shows the POS page and
 * starts the periodic cloud signal. MarketArayuzuKur creates the top bar, whose badges open
 * admin-only or module-gated dialogs and then refresh their own text, and pnlContent, which
 * page-building methods fill. The cart in aktifSepet is shared with the customer display that
 * MusteriEkraniAcKapat opens and closes. A FormClosing handler can hold back the first close to
 * upload a backup, and then ends the process itself.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// The null! initialisers only silence nullable warnings. The panels and top-bar labels are
        /// assigned in MarketArayuzuKur, so they stay null until it runs.
        /// </summary>
        private Panel pnlTopNav = null!;
        private Panel pnlContent = null!;
        private FlowLayoutPanel flpMenu = null!;
        private FlowLayoutPanel flpPluTuslari = null!;
        
        private Label lblLisansDurum = null!;
        private Label lblOkcDurum = null!; 
        private Label lblAktifKasiyer = null!;
        private Label lblDevToplam = null!, lblKalemSayisi = null!, lblParaUstu = null!, lblBulutDurum = null!;
        /// <summary>
        /// The POS page's input boxes, grid and buttons are not created in this file;
        /// MusteriEkraniAcKapat reaches txtBarkodGiris through ?. for that reason.
        /// </summary>
        private TextBox txtBarkodGiris = null!, txtAlinanPara = null!, txtIskonto = null!;
        private DataGridView dgvPosSepet = null!;
        private CheckBox chkPosFisYazdir = null!;
        private Button btnBekleyenCagir = null!, btnIadeModu = null!;
        
        /// <summary>
        /// The cart currently being rung up; MusteriEkraniAcKapat passes this same list to the
        /// customer display.
        /// </summary>
        private List<SepetKalemi> aktifSepet = new List<SepetKalemi>();
        /// <summary>
        /// Holds whole carts, each kept as its own list of items.
        /// </summary>
        private List<List<SepetKalemi>> bekleyenSepetler = new List<List<SepetKalemi>>();
        private string seciliKategori = "TÜMÜ";
        private bool posIadeModu = false;
        /// <summary>
        /// Set once the closing backup has begun, so only the first close attempt is cancelled and
        /// turned into an upload.
        /// </summary>
        private bool _bulutKapanisYedegiAlindi = false;
        private System.ComponentModel.IContainer? components = null;

        private string aktifSayfa = "POS";

        public Form1()
        {
            InitializeComponent();
            // Registers the code-page encoding provider so Encoding.GetEncoding can return legacy
            // code pages, which .NET Core and later do not include by default.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            // The database is loaded before the login dialog and before KopyaKorumaKontrol, which
            // counts MarketVeritabani.Veri.Urunler.
            MarketVeritabani.Yukle();
            
            LoginForm frmLogin = new LoginForm();
            // Cancelling the login, or a dialog that leaves AktifKullanici null, ends the process
            // with exit code 0. MarketArayuzuKur dereferences AktifKullanici with !, so it must
            // not run before this check.
            if (frmLogin.ShowDialog() != DialogResult.OK || AktifKullanici == null) { Environment.Exit(0); return; }
            
            KopyaKorumaKontrol();
            // SayfaGoster needs pnlContent and LisansRozetGuncelle needs lblLisansDurum, and
            // MarketArayuzuKur creates both, so the interface must be built first.
            MarketArayuzuKur();
            UygulamaIkonuOlusturVeAta();
            LisansRozetGuncelle();
            SayfaGoster("POS"); 
            // Replaces the cashier title set by MarketArayuzuKur. The time shown is the
            // executable's last write time, formatted day.month.year.
            this.Text = "SelbeRel v2.0 | Son Güncelleme: " + File.GetLastWriteTime(Application.ExecutablePath).ToString("dd.MM.yyyy HH:mm:ss") + " | Kuzey Teknoloji - Merkez";
            
            MaviBulutYedekMotoru.CanliRadarBaslat();
            // Not awaited, so the constructor carries on while the first signal is sent.
            MaviBulutYedekMotoru.CanliSinyalGonderAsync(); // Girişte tek seferlik sinyal fırlat
            
            // 180000 ms is three minutes. Each tick starts another signal and discards the
            // returned task.
            System.Windows.Forms.Timer sinyalSaati = new System.Windows.Forms.Timer { Interval = 180000 };
            sinyalSaati.Tick += (s, e) => { _ = MaviBulutYedekMotoru.CanliSinyalGonderAsync(); };
            sinyalSaati.Start();

            // The handler is async, and WinForms reads e.Cancel when the handler returns at its
            // first await. Cancel must therefore be set before that await to keep the window open
            // during the upload.
            this.FormClosing += async (s, e) =>
            {
                // The backup runs only when the cloud module and its close-time option are both on
                // and no backup has started yet. Otherwise the close goes ahead normally.
                if (!_bulutKapanisYedegiAlindi && MarketVeritabani.Veri.BulutYedekModuluAktif &&
                    MarketVeritabani.Veri.KapanistaOtomatikBulutYedek)
                {
                    e.Cancel = true; 
                    // Set before the await, so any further close request made during the upload
                    // skips this block.
                    _bulutKapanisYedegiAlindi = true;

                    // A borderless topmost window asks the user to wait. It is shown modelessly,
                    // so the UI thread stays free to run the await.
                    using (Form frmBekle = new Form {
                        Size = new Size(420, 130), StartPosition = FormStartPosition.CenterScreen,
                        FormBorderStyle = FormBorderStyle.None, BackColor = Color.FromArgb(15, 23, 42), TopMost = true
                    })
                    {
                        Label lblBekle = new Label { 
                            Text = "☁️ SelbeRel Bulut Sunucularına\nOtomatik Yedek Alınıyor, Lütfen Bekleyin...", 
                            ForeColor = Color.FromArgb(56, 189, 248), Font = new Font("Segoe UI", 10.5f, FontStyle.Bold), Dock = DockStyle.Fill, 
                            TextAlign = ContentAlignment.MiddleCenter 
                        };
                        frmBekle.Controls.Add(lblBekle);
                        frmBekle.Show();
                        // DoEvents lets the wait window paint its label before the upload starts.
                        Application.DoEvents();
                        
                        await MaviBulutYedekMotoru.SimdiBulutaYedekleAsync(true, false);
                        frmBekle.Close();

                        // Ends the process directly rather than closing the form a second time.
                        Environment.Exit(0); 
                    }
                }
            };
        }

        /// <summary>
        /// Uses the icon associated with the running executable. Only when that yields null does it
        /// draw a 64 by 64 fallback: a ringed dark circle with eight white bars crossed by a red
        /// line.
        /// </summary>
        private void UygulamaIkonuOlusturVeAta()
        {
            // Any failure during extraction or drawing is caught and ignored, leaving the form's
            // existing icon in place.
            try
            {
                // Environment.ProcessPath can be null, and Application.ExecutablePath is used in
                // that case.
                UygulamaIkonu = System.Drawing.Icon.ExtractAssociatedIcon(Environment.ProcessPath ?? Application.ExecutablePath);
                if (UygulamaIkonu == null)
                {
                    using (Bitmap ikonBmp = new Bitmap(64, 64))
                    {
                        using (Graphics g = Graphics.FromImage(ikonBmp))
                        {
                            g.SmoothingMode = SmoothingMode.AntiAlias;
                            using (SolidBrush fondBrush = new SolidBrush(RenkKoyuBar)) 
                            {
                                g.FillEllipse(fondBrush, 2, 2, 60, 60);
                                using (Pen kenarPen = new Pen(Color.FromArgb(56, 189, 248), 3f)) 
                                {
                                    g.DrawEllipse(kenarPen, 3, 3, 58, 58);
                                    using (SolidBrush barBrush = new SolidBrush(Color.White))
                                    {
                                        int[] genisliklerDurakbak = { 4, 2, 5, 2, 3, 6, 2, 4 };
                                        // Bars start at x 14, and each one advances the position
                                        // by its width plus a 2 px gap. Widths totalling 28 plus
                                        // eight gaps totalling 16 leave the last bar ending at x
                                        // 56.
                                        int cx = 14;
                                        foreach (var w in genisliklerDurakbak)
                                        {
                                            g.FillRectangle(barBrush, cx, 16, w, 28);
                                            cx += (w + 2);
                                        }
                                        using (Pen kirmiziCizgiPen = new Pen(Color.FromArgb(239, 68, 68), 3f))
                                        {
                                            g.DrawLine(kirmiziCizgiPen, 10, 30, 54, 30);
                                        }
                                    }
                                }
                            }
                        }
                        // GetHicon creates an icon handle from the bitmap before the using block
                        // disposes the bitmap.
                        UygulamaIkonu = System.Drawing.Icon.FromHandle(ikonBmp.GetHicon());
                    }
                }
                this.Icon = UygulamaIkonu;
            }
            catch { }
        }

        /// <summary>
        /// Warns and opens the licence dialog only when the copy is unlicensed and holds more than
        /// five products; exactly five passes. The dialog's result is not checked, so execution
        /// continues whatever the user does.
        /// </summary>
        private void KopyaKorumaKontrol()
        {
            if (!MarketLisans.LisansliMi() && MarketVeritabani.Veri.Urunler.Count > 5)
            {
                MessageBox.Show("⛔ DONANIM KİLİDİ UYARISI!\nLisanssız 5 ürün sınırı aşılmış veya program başka bilgisayardan kopyalanmış!", "KUZEY TEKNOLOJİ", MessageBoxButtons.OK, MessageBoxIcon.Error);
                MarketLisansForm frmLisans = new MarketLisansForm();
                frmLisans.ShowDialog();
            }
        }

        /// <summary>
        /// Builds the window shell: a 64 px top bar holding the logo, a nine-column menu grid and a
        /// right-hand console, plus the content panel that pages fill.
        /// </summary>
        private void MarketArayuzuKur()
        {
            this.Text = $"SelbeRel v2.0 | Kasiyer: {AktifKullanici!.AdSoyad} ({AktifKullanici.Rol}) | KUZEY TEKNOLOJİ";
            this.Size = new Size(1440, 880);
            this.MinimumSize = new Size(1260, 720);
            this.StartPosition = FormStartPosition.CenterScreen;
            // Maximized applies at startup. The 1440 by 880 size is the restore size, and
            // MinimumSize stops the window shrinking below 1260 by 720.
            this.WindowState = FormWindowState.Maximized;
            this.BackColor = RenkArkaPlan;
            this.DoubleBuffered = true;
            // KeyPreview routes key presses to AnaForm_KeyDown before the focused control receives
            // them.
            this.KeyPreview = true;
            this.KeyDown += AnaForm_KeyDown;

            pnlTopNav = new Panel { Dock = DockStyle.Top, Height = 64, BackColor = Color.FromArgb(15, 23, 42) };
            Panel pnlUstCizgi = new Panel { Dock = DockStyle.Bottom, Height = 2, BackColor = Color.FromArgb(37, 99, 235) };
            pnlTopNav.Controls.Add(pnlUstCizgi);

            // The logo is painted in the Paint event rather than stored as an image, so the
            // drawing reruns whenever the panel is invalidated.
            Panel pnlLogo = new Panel { Dock = DockStyle.Left, Width = 235, BackColor = Color.FromArgb(10, 15, 28) };
            pnlLogo.Paint += (s, e) =>
            {
                Graphics g = e.Graphics;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                
                using (SolidBrush sagKenarBrush = new SolidBrush(Color.FromArgb(56, 189, 248)))
                    g.FillRectangle(sagKenarBrush, 0, 0, 4, pnlLogo.Height);
                
                using (SolidBrush ikonFondBrush = new SolidBrush(Color.FromArgb(30, 58, 138)))
                    g.FillEllipse(ikonFondBrush, 12, 11, 40, 40);
                
                using (Pen ikonKenarPen = new Pen(Color.FromArgb(56, 189, 248), 1.5f))
                    g.DrawEllipse(ikonKenarPen, 12, 11, 40, 40);
                
                // Seven bars start at x 21, each stepping by its width plus 2 px. Widths totalling
                // 13 plus gaps totalling 14 end the run at x 48, inside the circle spanning x 12
                // to 52.
                int cx = 21;
                foreach (var w in new[] { 2, 1, 3, 1, 2, 3, 1 })
                {
                    g.FillRectangle(Brushes.White, cx, 21, w, 20);
                    cx += (w + 2);
                }
                
                using (Pen kirmiziCizgi = new Pen(Color.FromArgb(239, 68, 68), 2f))
                    g.DrawLine(kirmiziCizgi, 17, 31, 47, 31);
                
                using (Font lblMavi = new Font("Segoe UI", 11.5f, FontStyle.Bold))
                    g.DrawString("Kuzey Teknoloji", lblMavi, Brushes.White, 60, 11);
                
                using (Font lblKucuk = new Font("Segoe UI", 8f, FontStyle.Bold))
                using (SolidBrush mavimsiBrush = new SolidBrush(Color.FromArgb(56, 189, 248)))
                    g.DrawString("SelbeRel v2", lblKucuk, mavimsiBrush, 61, 33);
                
                // Draws a 1 px separator on the panel's right edge, inset 10 px at the top and
                // bottom.
                using (Pen ayrac = new Pen(Color.FromArgb(30, 41, 59), 1))
                    g.DrawLine(ayrac, pnlLogo.Width - 1, 10, pnlLogo.Width - 1, pnlLogo.Height - 10);
            };

            Panel pnlSagConsole = new Panel { Dock = DockStyle.Right, Width = 625, BackColor = Color.FromArgb(15, 23, 42) };
            Label lblSaat = new Label { 
                Text = DateTime.Now.ToString("HH:mm\ndd.MM.yyyy"), 
                Location = new Point(4, 11), 
                Size = new Size(84, 40), 
                Font = new Font("Consolas", 8.75f, FontStyle.Bold), 
                ForeColor = Color.FromArgb(148, 163, 184), 
                TextAlign = ContentAlignment.MiddleCenter 
            };
            // Every 15 seconds the clock text is rewritten and the till-device badge refreshed, so
            // the minute shown can lag by up to 15 seconds.
            var t = new System.Windows.Forms.Timer { Interval = 15000, Enabled = true };
            t.Tick += (s, e) => { 
                lblSaat.Text = DateTime.Now.ToString("HH:mm\ndd.MM.yyyy"); 
                OkcDurumRozetGuncelle();
            };

            // Starts with placeholder text. OkcDurumRozetGuncelle rewrites it on each timer tick
            // and after the integration dialog closes.
            lblOkcDurum = new Label {
                Text = "● ÖKC: KAPALI\n(Bilgi Fişi)", 
                Location = new Point(96, 13), 
                Size = new Size(112, 36),
                BackColor = Color.FromArgb(30, 41, 59), 
                ForeColor = Color.FromArgb(148, 163, 184),
                Font = new Font("Segoe UI", 7.5f, FontStyle.Bold), 
                TextAlign = ContentAlignment.MiddleCenter,
                Cursor = Cursors.Hand, 
                UseMnemonic = false
            };
            lblOkcDurum.Click += (s, e) => {
                // Only the exact role string "Admin" passes; the comparison is case-sensitive.
                if (AktifKullanici!.Rol != "Admin") {
                    YetkiUyarisi("Yazarkasa POS Ayarları");
                    return;
                }
                // When the module flag is off, the lock form must both return OK and report
                // Onaylandi, or nothing opens.
                if (!MarketVeritabani.Veri.YazarkasaModuluAktif) {
                    ServisModulKilitForm frmKilit = new ServisModulKilitForm("Yazarkasa POS (ÖKC / GMP3) Entegrasyonu", "OKC");
                    if (frmKilit.ShowDialog() != DialogResult.OK || !frmKilit.Onaylandi) {
                        return;
                    }
                }
                using YazarkasaEntegrasyonForm frmOkc = new YazarkasaEntegrasyonForm();
                frmOkc.ShowDialog();
                // Refreshes the badge once the dialog closes, so it reflects any settings changed
                // there.
                OkcDurumRozetGuncelle();
            };

            Button btnMusteriEkran = new Button {
                Text = "2. EKRAN", 
                Location = new Point(214, 13), 
                Size = new Size(88, 36), 
                BackColor = RenkTeal, 
                ForeColor = Color.White, 
                Font = new Font("Segoe UI", 8f, FontStyle.Bold), 
                FlatStyle = FlatStyle.Flat, 
                Cursor = Cursors.Hand, 
                UseMnemonic = false
            };
            btnMusteriEkran.FlatAppearance.BorderSize = 0;
            btnMusteriEkran.Click += (s, e) => { MusteriEkraniAcKapat(btnMusteriEkran); };

            // No Text is set here. LisansRozetGuncelle fills it, both from the constructor and
            // after the licence dialog closes.
            lblLisansDurum = new Label { 
                Location = new Point(308, 13), 
                Size = new Size(106, 36), 
                Font = new Font("Segoe UI", 8f, FontStyle.Bold), 
                TextAlign = ContentAlignment.MiddleCenter, 
                Cursor = Cursors.Hand, 
                UseMnemonic = false
            };
            lblLisansDurum.Click += (s, e) => { 
                MarketLisansForm frm = new MarketLisansForm(); 
                frm.ShowDialog(); 
                LisansRozetGuncelle(); 
            };

            lblBulutDurum = new Label { 
                Location = new Point(418, 13), 
                Size = new Size(102, 36), 
                Font = new Font("Segoe UI", 7.5f, FontStyle.Bold), 
                TextAlign = ContentAlignment.MiddleCenter, 
                Cursor = Cursors.Hand, 
                UseMnemonic = false
            };
            // Disabled during the subscription query so repeated clicks cannot start several
            // queries, and re-enabled once the await returns.
            lblBulutDurum.Click += async (s, e) => { 
                if (AktifKullanici!.Rol != "Admin") { 
                    YetkiUyarisi("Bulut & Patron Takip"); 
                    return; 
                }
                lblBulutDurum.Enabled = false;
                var (durum, mesaj) = await MaviBulutYedekMotoru.AbonelikDurumuSorgulaAsync();
                lblBulutDurum.Enabled = true;

                // A cancelled subscription shows the returned message and refreshes the badge
                // without opening the backup centre.
                if (durum == "IPTAL") {
                    MessageBox.Show(mesaj, "SelbeRel Bulut Abonelik Uyarısı | KUZEY TEKNOLOJİ", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    BulutDurumRozetGuncelle();
                    return;
                }

                // An "AKTIF" status skips the lock form even when the local module flag is off.
                // Any other status needs the flag or approval from the lock form.
                if (durum != "AKTIF" && !MarketVeritabani.Veri.BulutYedekModuluAktif) {
                    ServisModulKilitForm frmKilit = new ServisModulKilitForm("SelbeRel Bulut Online Yedekleme Aboneliği", "CLD");
                    if (frmKilit.ShowDialog() != DialogResult.OK || !frmKilit.Onaylandi) {
                        return;
                    }
                }
                using BulutYedekMerkeziForm frmBulut = new BulutYedekMerkeziForm(); 
                frmBulut.ShowDialog(); 
                BulutDurumRozetGuncelle(); 
            };

            lblAktifKasiyer = new Label {
                Text = AktifKullanici.KullaniciAdi.ToUpper() + "\n(" + AktifKullanici.Rol + ")", 
                Location = new Point(540, 13), 
                Size = new Size(94, 36), 
                BackColor = Color.FromArgb(30, 41, 59), 
                ForeColor = Color.FromArgb(56, 189, 248), 
                Font = new Font("Segoe UI", 7.75f, FontStyle.Bold), 
                TextAlign = ContentAlignment.MiddleCenter, 
                Cursor = Cursors.Hand, 
                UseMnemonic = false
            };
            // Runs the login dialog again. Only on OK are the label, title and page refreshed,
            // each reading AktifKullanici anew; cancelling leaves everything unchanged.
            lblAktifKasiyer.Click += (s, e) => {
                LoginForm frm = new LoginForm();
                if (frm.ShowDialog() == DialogResult.OK) {
                    lblAktifKasiyer.Text = AktifKullanici!.KullaniciAdi.ToUpper() + "\n(" + AktifKullanici.Rol + ")";
                    this.Text = $"SelbeRel v2.0 | Kasiyer: {AktifKullanici.AdSoyad} ({AktifKullanici.Rol}) | KUZEY TEKNOLOJİ";
                    SayfaGoster("POS");
                }
            };

            pnlSagConsole.Controls.AddRange(new Control[] { lblSaat, lblOkcDurum, btnMusteriEkran, lblLisansDurum, lblBulutDurum, lblAktifKasiyer });

            flpMenu = new FlowLayoutPanel { Visible = false };
            TableLayoutPanel tblMenuGrid = new TableLayoutPanel
            {
                Dock = DockStyle.Fill, BackColor = Color.FromArgb(15, 23, 42), ColumnCount = 9, RowCount = 1,
                Padding = new Padding(6, 8, 6, 8)
            };
            // Nine equal columns of 11.11 percent. ColumnCount, this loop and the menuButtons
            // array must stay the same length for the buttons to sit one per column.
            for (int i = 0; i < 9; i++) tblMenuGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 11.11f));

            // The second argument of each MenuBtn call is a page key of the kind passed to
            // SayfaGoster, such as "POS" and "Ayarlar". Only the first button starts in the
            // active-tab colour, matching the POS page shown at startup.
            var menuButtons = new[]
            {
                MenuBtn("SATIŞ (POS)", "POS", RenkAktifTab),
                MenuBtn("STOK & ÜRÜN", "Urunler", Color.Transparent),
                MenuBtn("ETİKET BAS", "Etiket", Color.Transparent),
                MenuBtn("VERESİYE CARİ", "Musteriler", Color.Transparent),
                MenuBtn("TOPTANCILAR", "Toptancilar", Color.Transparent),
                MenuBtn("FİŞLER & İADE", "Fisler", Color.Transparent),
                MenuBtn("Z RAPORU", "ZRaporu", Color.Transparent),
                MenuBtn("PERSONEL", "Personel", Color.Transparent),
                MenuBtn("AYARLAR", "Ayarlar", Color.Transparent)
            };
            for (int i = 0; i < menuButtons.Length; i++) tblMenuGrid.Controls.Add(menuButtons[i], i, 0);
            pnlTopNav.Controls.Add(tblMenuGrid);

            pnlTopNav.Controls.Add(pnlSagConsole);
            pnlTopNav.Controls.Add(pnlLogo);

            // pnlContent is added before pnlTopNav. WinForms docks the later-added control first,
            // so the top bar takes its 64 px and the content panel fills the rest.
            pnlContent = new Panel { Dock = DockStyle.Fill, BackColor = RenkArkaPlan, Padding = new Padding(10) };
            this.Controls.Add(pnlContent);
            this.Controls.Add(pnlTopNav);
        }

        /// <summary>
        /// Toggles the customer display window and sets the button's colour and text to match its
        /// state.
        /// </summary>
        private void MusteriEkraniAcKapat(Button btn) {
            // The IsDisposed check covers a display the user closed directly, since a closed
            // modeless form is disposed; a new window is then created.
            if (MusteriEkrani == null || MusteriEkrani.IsDisposed) {
                MusteriEkrani = new MusteriIkinciEkranForm();
                // With more than one monitor, the first non-primary screen is used, falling back
                // to index 1. With a single monitor the default position is kept.
                if (Screen.AllScreens.Length > 1) {
                    Screen? ikincisi = Screen.AllScreens.FirstOrDefault(s => !s.Primary) ?? Screen.AllScreens[1];
                    MusteriEkrani.StartPosition = FormStartPosition.Manual;
                    MusteriEkrani.Location = ikincisi.WorkingArea.Location;
                    MusteriEkrani.WindowState = FormWindowState.Maximized;
                }
                MusteriEkrani.Show();
                // Pushes the current cart, the net total and the change at once, so the new window
                // does not open empty.
                MusteriEkrani.SepetiYansit(aktifSepet, NetSepetTutari(), ParaUstuTutar(), "");
                btn.BackColor = RenkYesil; btn.Text = "EKRAN: AÇIK";
            } else {
                // Closes the window and drops the reference, so the next click creates a fresh
                // one.
                MusteriEkrani.Close(); MusteriEkrani = null;
                btn.BackColor = RenkTeal; btn.Text = "2. EKRAN";
            }
            // Returns focus to the barcode box; ?. skips this when the POS input has not been
            // created.
            txtBarkodGiris?.Focus();
        }
    }
}
