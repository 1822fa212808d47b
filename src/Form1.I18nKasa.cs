/*
 * Builds the till's sales page inside pnlContent as one two-column table. The left side holds the
 * totals header, the barcode entry with quick-quantity and action buttons, and the cart grid. The
 * right side holds a sideways-scrolling category strip, the item button area and the payment
 * block. SayfaPosTerminalCiz assigns the form fields that its own handlers and closing calls read:
 * the labels, text boxes, grid, check boxes and category panels. Every button and key handler only
 * forwards to other Form1 methods.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using Microsoft.Win32;
using SocketIOClient;
using System.Text.Json;
using System.Windows.Forms;
using RalroRa.Entegrasyon;

namespace RalroRa
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// Each call creates new controls and reassigns the shared fields. It adds a new table to
        /// pnlContent and removes nothing that is already there.
        /// </summary>
        private  void SayfaPosTerminalCiz()
        {
            // The two columns split the width 55 to 45: the cart side on the left, item buttons
            // and payment on the right.
            TableLayoutPanel p = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1, BackColor = Color.FromArgb(226, 232, 240), Padding = new Padding(4) };
            p.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 55));
            p.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 45));

            Panel sol = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Margin = new Padding(0, 0, 6, 0), Padding = new Padding(10) };
            // The header is docked to the bottom of the left panel, so the totals stay under the
            // grid. Its three columns are 32, 28 and 40 percent.
            TableLayoutPanel header = new TableLayoutPanel { Dock = DockStyle.Bottom, Height = 96, BackColor = Color.FromArgb(15, 23, 42), ColumnCount = 3, RowCount = 1, Padding = new Padding(12, 8, 12, 8) };
            header.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 32));
            header.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 28));
            header.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40));

            Panel kalemKart = new Panel { Dock = DockStyle.Fill, Padding = new Padding(8, 0, 8, 0) };
            Label baslik1 = new Label { Text = I18n.T("POS_KALEM_SAYISI"), Font = new Font(UiFont, 8F, FontStyle.Bold), ForeColor = Color.FromArgb(148, 163, 184), Location = new Point(8, 4), AutoSize = true };
            // UseMnemonic is off on the value labels, so an ampersand in the text is drawn as
            // written instead of becoming an underlined access key.
            lblKalemSayisi = new Label { Text = "0", Font = new Font(UiFont, 10.5F, FontStyle.Bold), ForeColor = Color.FromArgb(56, 189, 248), Location = new Point(8, 26), AutoSize = true, UseMnemonic = false };
            Label alt1 = new Label { Text = I18n.T("POS_KALEM_ALT"), Font = new Font(UiFont, 7.5F, FontStyle.Bold), ForeColor = Color.FromArgb(100, 116, 139), Location = new Point(8, 56), AutoSize = true };
            kalemKart.Controls.AddRange(new Control[] { baslik1, lblKalemSayisi, alt1 });

            Panel paraKart = new Panel { Dock = DockStyle.Fill, BackColor = Color.FromArgb(30, 41, 59), Margin = new Padding(0, 2, 8, 2), Padding = new Padding(10, 6, 10, 6) };
            Label baslik2 = new Label { Text = I18n.T("POS_PARA_USTU"), Font = new Font(UiFont, 8F, FontStyle.Bold), ForeColor = Color.FromArgb(148, 163, 184), Location = new Point(10, 6), AutoSize = true };
            // The change and total labels use MonoFont and start at 0,00 TL until other code
            // writes to them.
            lblParaUstu = new Label { Text = "0,00 TL", Font = new Font(MonoFont, 14F, FontStyle.Bold), ForeColor = Color.FromArgb(250, 204, 21), Location = new Point(8, 34), AutoSize = true, UseMnemonic = false };
            paraKart.Controls.AddRange(new Control[] { baslik2, lblParaUstu });

            Panel toplamKart = new Panel { Dock = DockStyle.Fill };
            Label baslik3 = new Label { Text = I18n.T("POS_TOPLAM_ALT"), Font = new Font(UiFont, 8.5F, FontStyle.Bold), ForeColor = Color.FromArgb(148, 163, 184), Dock = DockStyle.Top, TextAlign = ContentAlignment.MiddleRight, Height = 20 };
            lblDevToplam = new Label { Text = "0,00 TL", Font = new Font(MonoFont, 34F, FontStyle.Bold), ForeColor = Color.FromArgb(74, 222, 128), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleRight, UseMnemonic = false };
            // The Fill label is added before the Top caption. WinForms docks controls in reverse
            // add order, so the caption takes its 20 pixels first and the total fills the rest.
            toplamKart.Controls.Add(lblDevToplam);
            toplamKart.Controls.Add(baslik3);

            // The cells are filled out of build order: change in the left column, item count in
            // the middle, total on the right.
            header.Controls.Add(paraKart, 0, 0);
            header.Controls.Add(kalemKart, 1, 0);
            header.Controls.Add(toplamKart, 2, 0);

            Panel barkodPanel = new Panel { Dock = DockStyle.Top, Height = 94, BackColor = Color.FromArgb(248, 250, 252), Padding = new Padding(4) };
            TableLayoutPanel barkodYatay = new TableLayoutPanel { Dock = DockStyle.Top, Height = 44, ColumnCount = 3, RowCount = 1 };
            barkodYatay.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 95));
            barkodYatay.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            barkodYatay.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 205));

            Label barkodEtiket = new Label { Text = I18n.T("POS_BARKOD_ETIKET"), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font(UiFont, 9.5F, FontStyle.Bold), ForeColor = RenkKoyuBar };
            // txtBarkodGiris is the target of the quick-quantity buttons, the barcode key, the
            // Enter handler and the final focus call.
            txtBarkodGiris = new TextBox { Dock = DockStyle.Fill, PlaceholderText = I18n.T("POS_BARKOD_PLACEHOLDER"), Font = new Font(MonoFont, 13F, FontStyle.Bold), BackColor = Color.FromArgb(254, 249, 195), ForeColor = Color.Black, Margin = new Padding(0, 4, 6, 4) };
            FlowLayoutPanel hizliAdetlerPaneli = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, Padding = new Padding(0, 3, 0, 0) };
            // Each quick button shows its number without the x, so x5 shows 5. Clicking writes *x5
            // into the barcode box and puts focus back there. foreach gives every lambda its own
            // adet, so each button keeps its own value.
            foreach (string adet in new[] { "x1", "x2", "x5", "x10" })
            {
                Button hizliBtn = new Button
                {
                    Text = adet.Replace("x", ""), Size = new Size(46, 34), Margin = new Padding(2, 0, 2, 0),
                    BackColor = Color.FromArgb(226, 232, 240), ForeColor = RenkKoyuBar,
                    Font = new Font(UiFont, 8.5F, FontStyle.Bold)
                };
                hizliBtn.FlatStyle = FlatStyle.Flat; hizliBtn.FlatAppearance.BorderSize = 0; hizliBtn.Cursor = Cursors.Hand;
                hizliBtn.Click += (s, e) => { txtBarkodGiris.Text = "*" + adet; txtBarkodGiris.Focus(); };
                hizliAdetlerPaneli.Controls.Add(hizliBtn);
            }

            barkodYatay.Controls.Add(barkodEtiket, 0, 0);
            barkodYatay.Controls.Add(txtBarkodGiris, 1, 0);
            barkodYatay.Controls.Add(hizliAdetlerPaneli, 2, 0);

            TableLayoutPanel tuslar = new TableLayoutPanel { Dock = DockStyle.Bottom, Height = 38, ColumnCount = 8, RowCount = 1 };
            // There are eight equal columns of 12.5 percent. Buttons are placed by explicit column
            // index below, not by creation order.
            for (int i = 0; i < 8; i++) tuslar.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 12.5F));

            Button btnGridBar = GridButon(I18n.T("POS_GIRIS_BARKOD"), RenkAktifTab); btnGridBar.Click += (s, e) => { txtBarkodGiris.Focus(); };
            Button btnGridOdeFinal = GridButon(I18n.T("POS_ODE_FINAL"), RenkTeal); btnGridOdeFinal.Click += (s, e) => { btnOdeFinal_Click(s, e); };
            btnIadeModu = GridButon(I18n.T("POS_IADE_TEXT"), Color.FromArgb(71, 85, 105)); btnIadeModu.Click += (s, e) => { btnIadeModu_Click(s, e); };
            Button btnGridIsk = GridButon(I18n.T("POS_ISKONTO_TEXT"), RenkTuruncu); btnGridIsk.Click += (s, e) => { btnIskontoPanelAc_Click(s, e); };
            // The held-cart count in the caption is read once, when the button is built.
            btnBekleyenCagir = GridButon($"📂 {I18n.T("POS_BEKLEYEN")} ({bekleyenSepetler.Count})", RenkMor); btnBekleyenCagir.Click += (s, e) => { btnBekleyenCagir_Click(s, e); };
            Button btnGridSil = GridButon(I18n.T("POS_SILME_TEXT"), RenkKirmizi); btnGridSil.Click += (s, e) => { btnSepetTemizle_Click(s, e); };
            // PosSepetTam runs first, and the message box appears only after it returns.
            Button btnGridTemizle = GridButon(I18n.T("POS_TEMIZLE"), Color.FromArgb(15, 23, 42)); btnGridTemizle.Click += (s, e) => { PosSepetTam(); MessageBox.Show(I18n.T("POS_KASA_ACILDI")); };
            Button btnGridIndirim = GridButon(I18n.T("MENU_STOK_TOPLU_INDIRIM"), Color.FromArgb(2, 132, 199)); btnGridIndirim.Click += (s, e) => { btnTopluIndirim_Click(s, e); };

            // Delete goes to the last column (7), after clear (5) and bulk discount (6).
            tuslar.Controls.Add(btnGridBar, 0, 0); tuslar.Controls.Add(btnGridOdeFinal, 1, 0); tuslar.Controls.Add(btnIadeModu, 2, 0); tuslar.Controls.Add(btnGridIsk, 3, 0); tuslar.Controls.Add(btnBekleyenCagir, 4, 0); tuslar.Controls.Add(btnGridSil, 7, 0); tuslar.Controls.Add(btnGridTemizle, 5, 0); tuslar.Controls.Add(btnGridIndirim, 6, 0);

            // tuslar is docked to the bottom and added first, then barkodYatay is docked to the
            // top, both inside the 94-pixel panel.
            barkodPanel.Controls.Add(tuslar);
            barkodPanel.Controls.Add(barkodYatay);

            // The text columns are named by their translated captions, so a lookup by name must
            // use the same I18n key. Each FillWeight sets that column's share of the grid width.
            dgvPosSepet = ModernGrid();
            dgvPosSepet.RowTemplate.Height = 42;
            dgvPosSepet.Columns.Add(I18n.T("POS_KOLON_BARKOD"), I18n.T("POS_KOLON_BARKOD")); dgvPosSepet.Columns[I18n.T("POS_KOLON_BARKOD")].FillWeight = 75;
            dgvPosSepet.Columns.Add(I18n.T("GENEL_URUN_ADI"), I18n.T("GENEL_URUN_ADI")); dgvPosSepet.Columns[I18n.T("GENEL_URUN_ADI")].FillWeight = 160;
            dgvPosSepet.Columns.Add(I18n.T("POS_KOLON_ADET"), I18n.T("POS_KOLON_ADET")); dgvPosSepet.Columns[I18n.T("POS_KOLON_ADET")].FillWeight = 60;
            dgvPosSepet.Columns.Add(I18n.T("GENEL_KDV"), I18n.T("POS_KOLON_KDV")); dgvPosSepet.Columns[I18n.T("GENEL_KDV")].FillWeight = 65;
            dgvPosSepet.Columns.Add(I18n.T("GENEL_TUTAR"), I18n.T("POS_KOLON_TOPLAM")); dgvPosSepet.Columns[I18n.T("GENEL_TUTAR")].FillWeight = 80;
            // UseColumnTextForButtonValue makes every row show the column's Text, so rows need no
            // values in these cells when they are added.
            dgvPosSepet.Columns.AddRange(
                new DataGridViewColumn[]
                {
                    new DataGridViewButtonColumn { Name = "btnMinus", HeaderText = I18n.T("POS_AZALT_BASLIK"), Text = "−", UseColumnTextForButtonValue = true, FillWeight = 32, FlatStyle = FlatStyle.Flat },
                    new DataGridViewButtonColumn { Name = "btnPlus", HeaderText = I18n.T("POS_ARTIR_BASLIK"), Text = "+", UseColumnTextForButtonValue = true, FillWeight = 32, FlatStyle = FlatStyle.Flat },
                    new DataGridViewButtonColumn { Name = I18n.T("GENEL_KDV"), HeaderText = I18n.T("POS_TUTAR_TEXT"), Text = I18n.T("POS_TUTAR_TEXT"), UseColumnTextForButtonValue = true, FillWeight = 55, FlatStyle = FlatStyle.Flat },
                    new DataGridViewButtonColumn { Name = "btnSil", HeaderText = "", Text = I18n.T("POS_SIL_HEADER"), UseColumnTextForButtonValue = true, FillWeight = 38, FlatStyle = FlatStyle.Flat }
                });

            // Header clicks have row index -1, and row-header clicks have column index -1. Both
            // are dropped, so only clicks in real cells reach PosSepetSatirIslemi with their row
            // and column.
            dgvPosSepet.CellContentClick += (s, e) => { if (e.RowIndex >= 0 && e.ColumnIndex >= 0) PosSepetSatirIslemi(e.RowIndex, e.ColumnIndex); };
            txtBarkodGiris.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    // Enter hands the input to BarkodIslaGirdir. SuppressKeyPress then keeps the
                    // key from reaching the TextBox, so the single-line box gives no beep.
                    BarkodIslaGirdir();
                    e.SuppressKeyPress = true;
                }
            };

            // The Fill grid is added first, then the Top and Bottom panels, so the grid gets the
            // height left between them.
            sol.Controls.Add(dgvPosSepet); sol.Controls.Add(barkodPanel); sol.Controls.Add(header);

            Panel sag = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(10) };
            Panel katBar = new Panel { Dock = DockStyle.Top, Height = 58, BackColor = Color.FromArgb(241, 245, 249), Padding = new Padding(6, 4, 6, 4) };
            Label katEtiket = new Label { Text = I18n.T("POS_REYON_LABEL"), Font = new Font(UiFont, 7.5F, FontStyle.Bold), ForeColor = Color.FromArgb(100, 116, 139), Dock = DockStyle.Top, Height = 14 };

            Panel katScrollArea = new Panel { Dock = DockStyle.Fill, Padding = new Padding(0, 2, 0, 0) };
            // pnlKatMaske is the visible window, and pnlKatListe is a 2000-pixel-wide strip inside
            // it. reyonOffsetX is the strip's sideways shift and restarts at 0 on each build.
            this.pnlKatMaske = new Panel { Dock = DockStyle.Fill, BackColor = Color.Transparent };
            this.pnlKatListe = new Panel { Location = new Point(0, 0), Height = 32, Width = 2000, BackColor = Color.Transparent };
            this.reyonOffsetX = 0;
            // A resize of the mask reruns PluVitrinDoldur, and mouse-wheel turns over it go to
            // PnlKatMaske_MouseWheel.
            this.pnlKatMaske.Resize += (s, e) => PluVitrinDoldur();
            this.pnlKatMaske.MouseWheel += PnlKatMaske_MouseWheel;

            FlowLayoutPanel okKutusu = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 60, WrapContents = false, FlowDirection = FlowDirection.LeftToRight, Padding = new Padding(4, 1, 0, 0), Margin = new Padding(0), BackColor = Color.Transparent };
            Button btnKatSol = new Button { Text = "❮", Size = new Size(27, 30), Margin = new Padding(0, 0, 2, 0), Padding = new Padding(0), BackColor = Color.FromArgb(226, 232, 240), ForeColor = Color.FromArgb(15, 23, 42), Font = new Font(UiFont, 8.5F, FontStyle.Bold) };
            btnKatSol.FlatStyle = FlatStyle.Flat; btnKatSol.FlatAppearance.BorderSize = 0; btnKatSol.Cursor = Cursors.Hand;
            // The left arrow adds 160 to reyonOffsetX and the right arrow subtracts 160. Neither
            // clamps the value here, and PluVitrinDoldur redraws after each step.
            btnKatSol.Click += (s, e) => { reyonOffsetX += 160; this.PluVitrinDoldur(); };

            Button btnKatSag = new Button { Text = "❯", Size = new Size(27, 30), Margin = new Padding(0), Padding = new Padding(0), BackColor = Color.FromArgb(226, 232, 240), ForeColor = Color.FromArgb(15, 23, 42), Font = new Font(UiFont, 8.5F, FontStyle.Bold) };
            btnKatSag.FlatStyle = FlatStyle.Flat; btnKatSag.FlatAppearance.BorderSize = 0; btnKatSag.Cursor = Cursors.Hand;
            btnKatSag.Click += (s, e) => { reyonOffsetX -= 160; this.PluVitrinDoldur(); };
            okKutusu.Controls.Add(btnKatSol); okKutusu.Controls.Add(btnKatSag);

            // The translated "all" entry comes first, then the stored categories minus the two
            // translated placeholder entries.
            List<string> posKatlar = new List<string> { I18n.T("POSTAV_TUMU") };
            posKatlar.AddRange(MarketVeritabani.Veri.Kategoriler.Where(k => k != I18n.T("REYON_TANIMSIZ") && k != I18n.T("REYON_YENI_EKLE")));
            Font tuslar_font = new Font(UiFont, 8F, FontStyle.Bold);
            foreach (string kat in posKatlar)
            {
                int olcum = TextRenderer.MeasureText(kat, tuslar_font).Width;
                // The width is the measured text plus 22, kept between 78 and 175. A 40-pixel text
                // gives 62, raised to 78. A 120-pixel text gives 142. A 200-pixel text gives 222,
                // cut to 175.
                int btn_width = Math.Max(78, Math.Min(175, olcum + 22)); // Dinamik genişlik

                // All category buttons share the one font object created above the loop.
                Button katBtn = new Button { Text = kat, AutoSize = false, Size = new Size(btn_width, 30), Padding = new Padding(0), Margin = new Padding(0), Font = tuslar_font };
                katBtn.FlatStyle = FlatStyle.Flat; katBtn.TextAlign = ContentAlignment.MiddleCenter; katBtn.Cursor = Cursors.Hand; katBtn.UseMnemonic = false;
                // A click stores the category in SeciliKategori, recolors using the clicked button
                // and refills the item buttons for that category. kat and katBtn are per-iteration
                // copies.
                katBtn.Click += (s, e) => { SeciliKategori = kat; this.OdemeKategoriRengiUygula(katBtn); Vitrin_Doldur(SeciliKategori); };
                this.pnlKatListe.Controls.Add(katBtn);
            }
            // Colors are applied once with no button passed, and the scroll bounds are worked out,
            // before the strip is placed inside the mask.
            this.OdemeKategoriRengiUygula();
            this.PluVitrinKaydirSinirlariniHesapla();
            pnlKatMaske.Controls.Add(pnlKatListe);
            // The mask (Fill) is added before the arrow box (Right), and the scroll area (Fill)
            // before the caption (Top), so each Fill control takes what the docked one leaves.
            katScrollArea.Controls.Add(pnlKatMaske); katScrollArea.Controls.Add(okKutusu);
            katBar.Controls.Add(katScrollArea); katBar.Controls.Add(katEtiket);

            flpPluTuslari = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = Color.FromArgb(241, 245, 249), Padding = new Padding(8) };

            // 🔥 Sağ panelin en altına hesap kapatma kısayol modülü
            Panel alaniAlt = new Panel { Dock = DockStyle.Bottom, Height = 260, BackColor = Color.FromArgb(15, 23, 42), Padding = new Padding(12) };
            // There are five columns: an auto-sized caption, a 50 percent received-money box, an
            // auto-sized caption, a 50 percent discount box, and 130 pixels for the fit button.
            TableLayoutPanel alinanYatay = new TableLayoutPanel { Dock = DockStyle.Top, Height = 38, ColumnCount = 5, RowCount = 1 };
            alinanYatay.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize)); alinanYatay.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            alinanYatay.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize)); alinanYatay.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            alinanYatay.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 130));

            txtAlinanPara = new TextBox { Text = "0.00", Dock = DockStyle.Fill, Font = new Font(MonoFont, 12F, FontStyle.Bold), BackColor = Color.FromArgb(30, 41, 59), ForeColor = Color.FromArgb(74, 222, 128), BorderStyle = BorderStyle.FixedSingle, Margin = new Padding(4, 4, 10, 4) };
            // Every edit of the received amount recomputes profit and reruns
            // PosFormTamamlanmaBarKontrolu with a null argument. The discount box below is wired
            // the same way.
            txtAlinanPara.TextChanged += (s, e) => { PosKarBilgisiniGuncelle(); this.PosFormTamamlanmaBarKontrolu(null); };

            // ReadOnly follows the logged-in user's YetkiFiyatIndirim, read once at build time. A
            // user without that permission cannot type a discount here.
            txtIskonto = new TextBox { Text = "0.00", Dock = DockStyle.Fill, Font = new Font(MonoFont, 12F, FontStyle.Bold), BackColor = Color.FromArgb(30, 41, 59), ForeColor = Color.FromArgb(250, 204, 21), BorderStyle = BorderStyle.FixedSingle, Margin = new Padding(4, 4, 10, 4), ReadOnly = !AktifKullanici.YetkiFiyatIndirim };
            txtIskonto.TextChanged += (s, e) => { PosKarBilgisiniGuncelle(); this.PosFormTamamlanmaBarKontrolu(null); };
            var btnSmartFit = GridButon(I18n.T("POS_SMART_FIT"), RenkTuruncu); btnSmartFit.Click += (s, e) => { btnSmartFit_Click(s, e); };

            alinanYatay.Controls.Add(new Label { Text = I18n.T("POS_PARA_USTU"), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font(UiFont, 9F, FontStyle.Bold), ForeColor = Color.White, AutoSize = true }, 0, 0);
            alinanYatay.Controls.Add(txtAlinanPara, 1, 0);
            alinanYatay.Controls.Add(new Label { Text = I18n.T("POS_ISK"), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font(UiFont, 9F, FontStyle.Bold), ForeColor = Color.White, AutoSize = true }, 2, 0);
            alinanYatay.Controls.Add(txtIskonto, 3, 0);
            alinanYatay.Controls.Add(btnSmartFit, 4, 0);

            TableLayoutPanel hizliNominals = new TableLayoutPanel { Dock = DockStyle.Top, Height = 38, ColumnCount = 6, RowCount = 1, Padding = new Padding(0, 4, 0, 2) };
            for (int i = 0; i < 6; i++) hizliNominals.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 16.66f));
            // The note buttons pass 20, 50, 100 and 200 to GridBtn. The exact-amount button passes
            // -1 instead of an amount.
            hizliNominals.Controls.Add(GridBtn(I18n.T("POS_NOMINAL_20"), 20, Color.FromArgb(51, 65, 85)), 0, 0);
            hizliNominals.Controls.Add(GridBtn(I18n.T("POS_NOMINAL_50"), 50, Color.FromArgb(51, 65, 85)), 1, 0);
            hizliNominals.Controls.Add(GridBtn(I18n.T("POS_NOMINAL_100"), 100, Color.FromArgb(51, 65, 85)), 2, 0);
            hizliNominals.Controls.Add(GridBtn(I18n.T("POS_NOMINAL_200"), 200, Color.FromArgb(51, 65, 85)), 3, 0);
            hizliNominals.Controls.Add(GridBtn(I18n.T("POS_NOMINAL_TAM"), -1, RenkTeal), 4, 0);
            // Resets both boxes to 0.00, which fires each TextChanged handler once, then returns
            // focus to the received box.
            Button nominalKapatBtn = GridButon(I18n.T("POS_X_TEMIZLE"), RenkKirmizi); nominalKapatBtn.Click += (s, e) => { txtAlinanPara.Text = "0.00"; txtIskonto.Text = "0.00"; txtAlinanPara.Focus(); };
            hizliNominals.Controls.Add(nominalKapatBtn, 5, 0);

            Panel hizliAksiyonlar = new Panel { Dock = DockStyle.Top, Height = 30, Padding = new Padding(4, 4, 4, 0) };
            // The starting state comes from SatisSonrasiOtomatikFisYazdir in the stored settings.
            chkPosFisYazdir = new CheckBox
            {
                Text = I18n.T("POS_OTOMATIK_FIS_CHECKBOX"), Checked = MarketVeritabani.Veri.SatisSonrasiOtomatikFisYazdir, AutoSize = true,
                Location = new Point(4, 4), Font = new Font(UiFont, 8.75F, FontStyle.Bold), ForeColor = Color.FromArgb(148, 163, 184), Cursor = Cursors.Hand
            };
            // Each toggle calls OtomatikFisYazdirimiAyarlariniKaydet directly.
            chkPosFisYazdir.CheckedChanged += (s, e) => EntegrasyonYardimcilariModulu.OtomatikFisYazdirimiAyarlariniKaydet();

            chkPosKarGoster = new CheckBox
            {
                Text = I18n.T("POS_KAR_HESAPLA_CHECKBOX"), Checked = MarketVeritabani.Veri.PosKarGoster, AutoSize = true,
                Location = new Point(365, 4), Font = new Font(UiFont, 8.75F, FontStyle.Bold), ForeColor = Color.FromArgb(250, 204, 21), Cursor = Cursors.Hand
            };
            // The new state is written to PosKarGoster and saved before PosKarBilgisiniGuncelle
            // runs, so the stored setting already holds it at that point.
            chkPosKarGoster.CheckedChanged += (s, e) => { MarketVeritabani.Veri.PosKarGoster = chkPosKarGoster.Checked; EntegrasyonYardimcilariModulu.VeriMotoruAyarlariniKaydet(); PosKarBilgisiniGuncelle(); };

            // The label starts shown or hidden according to the stored PosKarGoster. The three
            // controls in this row sit at fixed x positions of 4, 365 and 455.
            lblPosKarBilgi = new Label { Text = $"{I18n.T("POS_KAR_TEXT")} 0,00", AutoSize = true, Location = new Point(455, 5), Font = new Font(MonoFont, 9.25F, FontStyle.Bold), ForeColor = Color.FromArgb(74, 222, 128), Visible = MarketVeritabani.Veri.PosKarGoster, UseMnemonic = false };
            hizliAksiyonlar.Controls.AddRange(new Control[] { chkPosFisYazdir, chkPosKarGoster, lblPosKarBilgi });

            TableLayoutPanel uygulamaTuslari = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 4, RowCount = 1, Padding = new Padding(0, 6, 0, 0) };
            for (int i = 0; i < 4; i++) uygulamaTuslari.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25));
            // A blank received box is set to 0.00 before payment, which fires its TextChanged.
            // btnOdeFinal_Click then receives null event args.
            uygulamaTuslari.Controls.Add(UygulamaIcTusu(I18n.T("POS_ODE_KAYDET"), RenkYesil, (s, e) => { if (string.IsNullOrWhiteSpace(txtAlinanPara.Text)) txtAlinanPara.Text = "0.00"; btnOdeFinal_Click(s, null); }), 0, 0);
            uygulamaTuslari.Controls.Add(UygulamaIcTusu(I18n.T("POS_ODE_YAZDIR_EKRAN"), RenkAktifTab, (s, e) => { btnYaziciOnizle_Click(s, e); }), 1, 0);
            uygulamaTuslari.Controls.Add(UygulamaIcTusu(I18n.T("TOPLU_FIYAT_GUNCELLE"), RenkTuruncu, (s, e) => { FiyatGuncellemePaneliniAc(); }), 2, 0);
            // Flipping the check box fires its CheckedChanged, so this button follows the same
            // store, save and refresh path as clicking the box.
            uygulamaTuslari.Controls.Add(UygulamaIcTusu(I18n.T("POS_KAR_HESAPLA"), RenkMor, (s, e) => { chkPosKarGoster.Checked = !chkPosKarGoster.Checked; }), 3, 0);

            // uygulamaTuslari fills what is left. The Top panels dock in reverse add order, so
            // alinanYatay, added last, sits at the top, with the note row and then the check-box
            // row under it.
            alaniAlt.Controls.Add(uygulamaTuslari);
            alaniAlt.Controls.Add(hizliAksiyonlar);
            alaniAlt.Controls.Add(hizliNominals);
            alaniAlt.Controls.Add(alinanYatay);

            // The item buttons fill the space between the category bar at the top and the
            // 260-pixel payment block at the bottom.
            sag.Controls.Add(this.flpPluTuslari);
            sag.Controls.Add(alaniAlt);
            sag.Controls.Add(katBar);

            p.Controls.Add(sol, 0, 0); p.Controls.Add(sag, 1, 0);
            pnlContent.Controls.Add(p);

            // Runs last, after every field is set: it fills the item buttons, shows the cart with
            // the empty-cart text, focuses the barcode box and draws the profit label.
            PluVitrinDoldur(); PosSepetGuncelle(I18n.T("POS_EMPTY_CART")); txtBarkodGiris.Focus(); PosKarBilgisiniGuncelle();
        }

    }
}
