/*
 * Builds a borderless, draggable login window split into a painted left panel (logo art, feature
 * cards, a clock that updates every second, the date and a device code) and a right panel where
 * the user picks an account card, types a PIN by keyboard or on-screen keypad, and submits. The
 * selected account is kept in seciliIndex, which the card click handlers, the card painting and
 * the submit handler all share. Clicking a card rebuilds the whole card list so the highlight
 * moves. On submit, the trimmed PIN is compared with the selected user's Sifre. A match sets
 * Form1.AktifKullanici, logs the entry and closes with DialogResult.OK; a mismatch logs a warning,
 * shows a message and clears the field.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing.Text;
using System.Drawing.Drawing2D;

namespace RalroRa
{
    public class LoginForm : Form
    {
        /// <summary>
        /// Index into MarketVeritabani.Veri.Kullanicilar of the highlighted account. It starts at
        /// 0, so the first account is preselected; the submit handler range-checks it before
        /// indexing.
        /// </summary>
        private int seciliIndex = 0;
        /// <summary>
        /// Cursor position inside the grabbed panel at mouse-down, in that panel's client
        /// coordinates. SurukleHareket subtracts it from each move position to get the drag offset.
        /// </summary>
        private Point surukleBaslangic;
        /// <summary>
        /// True from a left-button press until any button is released on a draggable panel.
        /// </summary>
        private bool surukleniyor;

        public LoginForm()
        {
            this.Text = "DORBERIA - SelbeRel Giriş";
            this.ClientSize = new Size(880, 560);
            this.StartPosition = FormStartPosition.CenterScreen;
            // With no border there is no system title bar, so the window is moved through
            // SurukleBagla and closed through the ✕ or exit buttons.
            this.FormBorderStyle = FormBorderStyle.None;
            this.BackColor = Color.FromArgb(15, 23, 42);
            this.DoubleBuffered = true;

            // Two columns take 42% and 58% of the width. Padding 2 leaves a thin strip of the
            // form's BackColor around both panels; from 880 minus 4 that gives roughly 368 and 508
            // px.
            TableLayoutPanel mainLayout = new TableLayoutPanel() { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1, Padding = new Padding(2) };
            mainLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 42));
            mainLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 58));

            Panel pnlSol = new Panel() { Dock = DockStyle.Fill };
            SurukleBagla(pnlSol);
            // canliSaat is captured by both the Tick and Paint lambdas. The timer rewrites this
            // shared closure variable and invalidates the panel, and the next paint draws the new
            // text.
            string canliSaat = DateTime.Now.ToString("HH:mm:ss");
            // A Forms timer raises Tick on the UI thread, so the handler can touch the panel
            // directly.
            System.Windows.Forms.Timer tmr = new System.Windows.Forms.Timer() { Interval = 1000, Enabled = true };
            tmr.Tick += (s, e) => { canliSaat = DateTime.Now.ToString("HH:mm:ss"); pnlSol.Invalidate(); };
            // Disposing on close stops the timer from invalidating a panel that is being torn
            // down.
            this.FormClosed += (s, e) => tmr.Dispose();

            pnlSol.Paint += (s, e) =>
            {
                Graphics g = e.Graphics;
                g.SmoothingMode = SmoothingMode.AntiAlias; g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                // The whole panel is redrawn on each paint, at least once a second because of the
                // timer. Every brush, pen and font is created and disposed within that pass.
                using (LinearGradientBrush lgb = new LinearGradientBrush(pnlSol.ClientRectangle, Color.FromArgb(37, 99, 235), Color.FromArgb(15, 23, 42), 45f))
                    g.FillRectangle(lgb, pnlSol.ClientRectangle);
                using (SolidBrush b1 = new SolidBrush(Color.FromArgb(25, 56, 189, 248))) g.FillEllipse(b1, -40, -40, 240, 240);
                using (SolidBrush b2 = new SolidBrush(Color.FromArgb(22, 168, 85, 247))) g.FillEllipse(b2, pnlSol.Width - 150, 190, 220, 220);
                using (LinearGradientBrush lgb2 = new LinearGradientBrush(new Rectangle(0, 0, 6, pnlSol.Height), Color.FromArgb(56, 189, 248), Color.FromArgb(16, 185, 129), 90f))
                    g.FillRectangle(lgb2, 0, 0, 6, pnlSol.Height);
                using (SolidBrush sbS = new SolidBrush(Color.FromArgb(60, 0, 0, 0))) g.FillEllipse(sbS, 28, 30, 68, 68);
                using (LinearGradientBrush lgbC = new LinearGradientBrush(new Rectangle(26, 26, 68, 68), Color.FromArgb(14, 165, 233), Color.FromArgb(30, 58, 138), 45f))
                    g.FillEllipse(lgbC, 26, 26, 68, 68);
                using (Pen pCircle = new Pen(Color.FromArgb(125, 211, 252), 2.5f)) g.DrawEllipse(pCircle, 26, 26, 68, 68);
                // Each entry is a bar width, and every bar is followed by a 2 px gap. The widths
                // sum to 24, so starting at x 41 the last bar ends at x 79, inside the circle
                // spanning x 26 to 94.
                int curX = 41; int[] barHeights = { 3, 2, 4, 2, 3, 5, 2, 3 };
                foreach (int h in barHeights) { g.FillRectangle(Brushes.White, curX, 43, h, 34); curX += h + 2; }
                // The red line crosses the bars at y 60, which is the vertical middle of their 43
                // to 77 span.
                using (Pen barcodePen = new Pen(Color.FromArgb(244, 63, 94), 3f)) g.DrawLine(barcodePen, 32, 60, 88, 60);

                using (Font f1 = new Font("Segoe UI", 18f, FontStyle.Bold))
                {
                    g.DrawString("PrisaRix", f1, Brushes.White, 106, 28);
                    // Teal strip that sits behind the version text drawn at 118,68.
                    using (SolidBrush sbT = new SolidBrush(Color.FromArgb(45, 212, 191))) g.FillRectangle(sbT, 110, 65, 165, 22);
                    using (Font f2 = new Font("Segoe UI", 8.25f, FontStyle.Bold))
                    using (SolidBrush sbD = new SolidBrush(Color.FromArgb(15, 23, 42)))
                    {
                        g.DrawString("SelbeRel v2.0", f2, sbD, 118, 68);

                        // Each tuple holds a title, a subtitle and an accent colour, read back as
                        // Item1, Item2 and Item3.
                        var items = new[] {
                        ("Şimşek Hızında Satış", "Barkod, PLU ve Terazi Entegrasyonu", Color.FromArgb(56, 189, 248)),
                        ("Akıllı Cari & Toptancı", "Fişlerde Eski/Yeni Bakiye Gösterimi", Color.FromArgb(250, 204, 21)),
                        ("Tam Yetki Güvenliği", "Kasiyer ve Yönetici Ayrıcalık Sistemi", Color.FromArgb(74, 222, 128)),
                        ("Canlı Gün Sonu (Z)", "Nakit, POS ve Net Kâr Analizi", Color.FromArgb(192, 132, 252))
                    };

                        // Cards start at y 115 and advance by 68, which is a 58 px card plus a 10
                        // px gap, so the four cards fill y 115 to 377.
                        int yOff = 115;
                        foreach (var item in items)
                        {
                            // Width is the panel width minus 44; with the 24 px left margin this
                            // leaves 20 px on the right.
                            Rectangle cardRect = new Rectangle(24, yOff, pnlSol.Width - 44, 58);
                            using (SolidBrush sbCard = new SolidBrush(Color.FromArgb(65, 15, 23, 42))) g.FillRectangle(sbCard, cardRect);
                            using (Pen pCard = new Pen(Color.FromArgb(50, 255, 255, 255), 1f)) g.DrawRectangle(pCard, cardRect);
                            // The accent colour fills a 5 px stripe on the card's left edge and a
                            // small dot beside the title.
                            using (SolidBrush sbIcon = new SolidBrush(item.Item3)) { g.FillRectangle(sbIcon, 24, yOff, 5, 58); g.FillEllipse(sbIcon, 38, yOff + 13, 10, 10); }
                            using (Font f3 = new Font("Segoe UI", 9.5f, FontStyle.Bold))
                            using (Font f4 = new Font("Segoe UI", 8f, FontStyle.Regular))
                            {
                                g.DrawString(item.Item1, f3, Brushes.White, 54, yOff + 8);
                                using (SolidBrush sbAlt = new SolidBrush(Color.FromArgb(203, 213, 225))) g.DrawString(item.Item2, f4, sbAlt, 54, yOff + 31);
                            }
                            yOff += 68;
                        }

                        // The clock card is anchored to the bottom: its top is at Height-118 and
                        // it is 94 px tall, so it ends 24 px above the edge. All text inside it is
                        // placed relative to Height as well.
                        Rectangle clockRect = new Rectangle(24, pnlSol.Height - 118, pnlSol.Width - 44, 94);
                        using (SolidBrush sbClockCard = new SolidBrush(Color.FromArgb(120, 10, 15, 28))) g.FillRectangle(sbClockCard, clockRect);
                        using (Pen pClock = new Pen(Color.FromArgb(56, 189, 248), 1f)) g.DrawRectangle(pClock, clockRect);

                        using (Font fClock = new Font("Consolas", 17f, FontStyle.Bold))
                        {
                            using (SolidBrush sbSaat = new SolidBrush(Color.FromArgb(74, 222, 128))) g.DrawString(canliSaat, fClock, sbSaat, 36, pnlSol.Height - 108);
                            using (Font f5 = new Font("Segoe UI", 9f, FontStyle.Bold))
                            {
                                // With Far alignment and a point origin, the text ends at that x,
                                // so the date is right-aligned 12 px inside the card's right edge.
                                StringFormat sfR = new StringFormat { Alignment = StringAlignment.Far };
                                g.DrawString(DateTime.Now.ToString("dd.MM.yyyy"), f5, Brushes.White, clockRect.Right - 12, pnlSol.Height - 102, sfR);
                            }
                            using (Pen pLine = new Pen(Color.FromArgb(40, 255, 255, 255), 1f))
                            {
                                g.DrawLine(pLine, 36, pnlSol.Height - 72, clockRect.Right - 12, pnlSol.Height - 72);
                                using (Font fHw = new Font("Consolas", 8.5f, FontStyle.Bold))
                                {
                                    // CihazKoduAl is called on every paint of this panel, so it
                                    // runs at least once per timer tick.
                                    using (SolidBrush sbHw = new SolidBrush(Color.FromArgb(125, 211, 252))) g.DrawString("DONANIM ID: " + MarketLisans.CihazKoduAl(), fHw, sbHw, 36, pnlSol.Height - 64);
                                    using (Font fCopy = new Font("Segoe UI", 7.75f, FontStyle.Bold)) g.DrawString("© 2026 PrisaRix", fCopy, Brushes.SlateGray, 36, pnlSol.Height - 44);
                                }
                            }
                        }
                    }
                }
            };

            // The children below use absolute Locations, and Padding only affects docked or
            // anchored children, so it does not shift them.
            Panel pnlSag = new Panel() { Dock = DockStyle.Fill, BackColor = Form1.RenkArkaPlan, Padding = new Padding(24, 16, 24, 16) };
            SurukleBagla(pnlSag);

            // At x 460 with width 34 the button's right edge is at 494, which fits the roughly 508
            // px right column.
            Button btnUstKapat = new Button() { Text = "✕", Location = new Point(460, 10), Size = new Size(34, 30), BackColor = Color.FromArgb(226, 232, 240), ForeColor = Color.FromArgb(71, 85, 105), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand, Font = new Font("Segoe UI", 10f, FontStyle.Bold) };
            // Hover turns the button red. Click closes without setting DialogResult, unlike a
            // successful login, which sets OK.
            btnUstKapat.FlatAppearance.BorderSize = 0; btnUstKapat.MouseEnter += (s, e) => { btnUstKapat.BackColor = Form1.RenkKirmizi; btnUstKapat.ForeColor = Color.White; }; btnUstKapat.MouseLeave += (s, e) => { btnUstKapat.BackColor = Color.FromArgb(226, 232, 240); btnUstKapat.ForeColor = Color.FromArgb(71, 85, 105); }; btnUstKapat.Click += (s, e) => Close();
            Label lblWelcome = new Label() { Text = "🔐 Kasiyer & Yönetici Seçimi", Font = new Font("Segoe UI", 14f, FontStyle.Bold), ForeColor = Color.FromArgb(15, 23, 42), Location = new Point(24, 10), AutoSize = true };
            Label lblSub = new Label() { Text = "Hesabınıza tıklayın ve kişisel güvenlik PIN şifrenizi girin", Font = new Font("Segoe UI", 8.75f, FontStyle.Bold), ForeColor = Color.FromArgb(100, 116, 139), Location = new Point(26, 38), AutoSize = true };

            // Shared by the keypad, the card clicks, which clear it, and the submit handler, which
            // reads it.
            TextBox txtSifre = new TextBox() { Text = "", PlaceholderText = "● ● ● ●", Location = new Point(26, 198), Width = 452, Font = new Font("Consolas", 17f, FontStyle.Bold), PasswordChar = '●', TextAlign = HorizontalAlignment.Center, BackColor = Color.White, ForeColor = Color.FromArgb(37, 99, 235), BorderStyle = BorderStyle.FixedSingle };

            // ✅ PROF. KART LİSTESİ
            FlowLayoutPanel flpKullanicilar = new FlowLayoutPanel() { Location = new Point(23, 62), Size = new Size(462, 110), AutoScroll = true, WrapContents = true };

            // A local function, so it can capture txtSifre and flpKullanicilar and call itself
            // from the card click handlers. Each call rebuilds every card from the current list,
            // because each card's colours are fixed when it is created.
            void KullanicilariCiz()
            {
                flpKullanicilar.SuspendLayout();
                // A snapshot via ToArray is needed because disposing a child removes it from the
                // parent's Controls while the loop runs. Clear on its own would only detach the
                // old cards.
                foreach (Control eski in flpKullanicilar.Controls.Cast<Control>().ToArray()) eski.Dispose();
                flpKullanicilar.Controls.Clear();
                List<Kullanici> kList = MarketVeritabani.Veri.Kullanicilar;
                for (int i = 0; i < kList.Count; i++)
                {
                    // Copies the loop variable so each click lambda captures its own index instead
                    // of the shared i.
                    int kIndex = i;
                    Kullanici kul = kList[i];
                    // Both flags are fixed for the card's lifetime, so a change of selection only
                    // shows up after a rebuild.
                    bool secili = (kIndex == seciliIndex);
                    // Rol is compared with "Admin" ignoring case; any other value is painted as a
                    // cashier.
                    bool adminMi = kul.Rol.Equals("Admin", StringComparison.OrdinalIgnoreCase);

                    Panel kart = new Panel()
                    {
                        Size = new Size(214, 48),
                        Margin = new Padding(3, 2, 6, 4),
                        BackColor = secili ? (adminMi ? Color.FromArgb(37, 99, 235) : Form1.RenkTeal) : Color.White,
                        Cursor = Cursors.Hand
                    };

                    kart.Paint += (s, e) =>
                    {
                        Graphics g = e.Graphics;
                        g.SmoothingMode = SmoothingMode.AntiAlias;
                        g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

                        Color avBg = secili ? Color.White : (adminMi ? Color.FromArgb(219, 234, 254) : Color.FromArgb(204, 251, 241));
                        Color avFg = secili ? (adminMi ? Color.FromArgb(37, 99, 235) : Form1.RenkTeal) : (adminMi ? Color.FromArgb(30, 64, 175) : Color.FromArgb(15, 118, 110));

                        using (SolidBrush avSb = new SolidBrush(avBg)) g.FillEllipse(avSb, 8, 7, 34, 34);
                        // Initials are the first two characters uppercased, so "ahmet" gives "AH".
                        // Names shorter than two characters fall back to "KA".
                        string ini = kul.AdSoyad.Length >= 2 ? kul.AdSoyad.Substring(0, 2).ToUpper() : "KA";
                        using (Font avF = new Font("Segoe UI", 9f, FontStyle.Bold))
                        {
                            StringFormat avSf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
                            using (SolidBrush avFgSb = new SolidBrush(avFg)) g.DrawString(ini, avF, avFgSb, new RectangleF(8, 7, 34, 34), avSf);
                        }

                        Color nameCol = secili ? Color.White : Color.FromArgb(30, 41, 59);
                        Color roleCol = secili ? Color.FromArgb(224, 242, 254) : (adminMi ? Form1.RenkTuruncu : Color.FromArgb(100, 116, 139));
                        // EndEllipsis cuts long names to the 162 px left of the avatar (214 minus
                        // 52).
                        using (Font adF = new Font("Segoe UI", 9f, FontStyle.Bold)) TextRenderer.DrawText(g, kul.AdSoyad, adF, new Rectangle(48, 6, kart.Width - 52, 20), nameCol, TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
                        using (Font rolF = new Font("Segoe UI", 7.5f, FontStyle.Bold)) TextRenderer.DrawText(g, adminMi ? "★ YÖNETİCİ" : "● KASİYER", rolF, new Rectangle(48, 25, kart.Width - 52, 16), roleCol, TextFormatFlags.Left);

                        // Drawing to Width-1 and Height-1 keeps the right and bottom border lines
                        // inside the panel.
                        using (Pen borderP = new Pen(secili ? Color.FromArgb(96, 165, 250) : Color.FromArgb(203, 213, 225), secili ? 2f : 1f))
                            g.DrawRectangle(borderP, 0, 0, kart.Width - 1, kart.Height - 1);
                    };

                    // Clearing the PIN on selection means digits typed for one account are never
                    // submitted for another. The rebuild then moves the highlight and focus
                    // returns to the field.
                    kart.Click += (s, e) => { seciliIndex = kIndex; txtSifre.Clear(); KullanicilariCiz(); txtSifre.Focus(); };
                    flpKullanicilar.Controls.Add(kart);
                }
                flpKullanicilar.ResumeLayout();
            }
            KullanicilariCiz();

            Label lblPinGiris = new Label() { Text = "🔑 GÜVENLİK ŞİFRESİ (PIN KODU):", Location = new Point(26, 178), AutoSize = true, Font = new Font("Segoe UI", 8f, FontStyle.Bold), ForeColor = Color.FromArgb(71, 85, 105) };

            // ✅ Touch dokunmatik 3x4 easy tuş takımı
            TableLayoutPanel pnlTuslar = new TableLayoutPanel() { Location = new Point(23, 240), Size = new Size(458, 232), ColumnCount = 3, RowCount = 4 };
            // Three equal columns and four equal rows give the 3x4 keypad.
            for (int i = 0; i < 3; i++) pnlTuslar.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33f));
            for (int i = 0; i < 4; i++) pnlTuslar.RowStyles.Add(new RowStyle(SizeType.Percent, 25f));

            // Buttons fill the grid row by row: 1-2-3, 4-5-6, 7-8-9, then clear, 0 and delete.
            string[] tusAt = { "1", "2", "3", "4", "5", "6", "7", "8", "9", "TEMİZLE", "0", "⌫ SİL" };
            foreach (string t in tusAt)
            {
                // These flags are captured per button, so each Click and hover handler knows which
                // kind of key it belongs to.
                bool tem = t == "TEMİZLE";
                bool sil = t == "⌫ SİL";
                Color normalBg = tem ? Color.FromArgb(254, 226, 226) : (sil ? Color.FromArgb(254, 243, 199) : Color.White);
                Color hoverBg = tem ? Color.FromArgb(248, 113, 113) : (sil ? Color.FromArgb(251, 191, 36) : Color.FromArgb(37, 99, 235));
                Color normalFg = tem ? Form1.RenkKirmizi : (sil ? Color.FromArgb(217, 119, 6) : Color.FromArgb(15, 23, 42));

                Button b = new Button() { Text = t, Dock = DockStyle.Fill, Margin = new Padding(3), BackColor = normalBg, ForeColor = normalFg, Font = new Font("Segoe UI", (tem || sil) ? 9.5f : 13.5f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
                b.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225); b.FlatAppearance.BorderSize = 1;
                b.MouseEnter += (s, e) => { b.BackColor = hoverBg; b.ForeColor = Color.White; };
                b.MouseLeave += (s, e) => { b.BackColor = normalBg; b.ForeColor = normalFg; };
                // Clear empties the field. Delete drops the last character only when there is one,
                // so "12" becomes "1" and an empty field stays empty. Any other key appends its
                // label. Focus and caret then move to the end so typing on a physical keyboard
                // continues from there.
                b.Click += (s, e) => { if (tem) txtSifre.Clear(); else if (sil) { if (txtSifre.Text.Length > 0) txtSifre.Text = txtSifre.Text.Substring(0, txtSifre.Text.Length - 1); } else txtSifre.Text += t; txtSifre.Focus(); txtSifre.SelectionStart = txtSifre.Text.Length; };
                // Column and row come from the count before adding, so the fifth button (count 4)
                // goes to column 1, row 1.
                pnlTuslar.Controls.Add(b, pnlTuslar.Controls.Count % 3, pnlTuslar.Controls.Count / 3);
            }

            Button btnCikis = new Button() { Text = "✖ Çıkış", Location = new Point(26, 484), Size = new Size(130, 50), BackColor = Color.FromArgb(203, 213, 225), ForeColor = Color.FromArgb(30, 41, 59), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand, Font = new Font("Segoe UI", 10.5f, FontStyle.Bold) };
            btnCikis.FlatAppearance.BorderSize = 0; btnCikis.Click += (s, e) => Close();

            Button btnGiris = new Button() { Text = "✓ SİSTEME GİRİŞ YAP [ENTER]", Location = new Point(166, 484), Size = new Size(312, 50), BackColor = Color.FromArgb(16, 185, 129), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand, Font = new Font("Segoe UI", 11f, FontStyle.Bold) };
            btnGiris.FlatAppearance.BorderSize = 0;
            // Pressing Enter on the form clicks btnGiris, matching the [ENTER] hint in its text.
            this.AcceptButton = btnGiris;
            btnGiris.Click += (s, e) =>
            {
                // If the list is empty or shorter than the selection, submit does nothing.
                if (seciliIndex < 0 || seciliIndex >= MarketVeritabani.Veri.Kullanicilar.Count) return;
                Kullanici secilen = MarketVeritabani.Veri.Kullanicilar[seciliIndex];
                // Exact, case-sensitive equality with the input after trimming, so leading or
                // trailing spaces are ignored.
                if (secilen.Sifre == txtSifre.Text.Trim())
                {
                    // Stored before closing so code that opened this form can read the logged-in
                    // user afterwards.
                    Form1.AktifKullanici = secilen;
                    MarketVeritabani.LogEkle("Sisteme Giriş", $"{secilen.AdSoyad} ({secilen.Rol}) kasa terminaline giriş yaptı.", "Normal");
                    this.DialogResult = DialogResult.OK; this.Close();
                }
                else
                {
                    // The selection is kept and only the field is cleared, so the user can retry
                    // on the same account.
                    MarketVeritabani.LogEkle("Hatalı Şifre Denemesi", secilen.AdSoyad + " hesabına hatalı PIN girişi denendi!", "Uyari");
                    MessageBox.Show("⛔ Hatalı PIN şifresi!\nLütfen seçili hesaba ait şifreyi kontrol edin.", "Güvenlik Uyarısı | DORBERIA", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    txtSifre.Clear(); txtSifre.Focus();
                }
            };
            // Focus is set once the form is shown, after the text box has a window handle.
            this.Shown += (s, e) => txtSifre.Focus();
            pnlSag.Controls.AddRange(new Control[] { btnUstKapat, lblWelcome, lblSub, flpKullanicilar, lblPinGiris, txtSifre, pnlTuslar, btnCikis, btnGiris });
            mainLayout.Controls.Add(pnlSol, 0, 0); mainLayout.Controls.Add(pnlSag, 1, 0);
            this.Controls.Add(mainLayout);
        }

        /// <summary>
        /// Hooks drag handling onto one control. It is used only on the two panels, so a drag
        /// starts from the left panel, which has no child controls, or from empty space on the
        /// right panel.
        /// </summary>
        private void SurukleBagla(Control c)
        {
            // Only the left button starts a drag, while releasing any button ends it.
            c.MouseDown += (s, e) => { if (e.Button == MouseButtons.Left) { surukleniyor = true; surukleBaslangic = e.Location; } };
            c.MouseMove += SurukleHareket;
            c.MouseUp += (s, e) => { surukleniyor = false; };
        }

        /// <summary>
        /// e is relative to the panel, which moves with the form, so shifting the form by the
        /// difference keeps the grab point under the cursor. For example, grabbing at (100,50) and
        /// moving to (110,45) shifts the form by +10, -5.
        /// </summary>
        private void SurukleHareket(object s, MouseEventArgs e)
        {
            if (surukleniyor)
                this.Location = new Point(this.Location.X + e.X - surukleBaslangic.X, this.Location.Y + e.Y - surukleBaslangic.Y);
        }
    }
}
