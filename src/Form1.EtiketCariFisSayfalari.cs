/*
 * Builds four content pages by adding controls to pnlContent: a label-printing studio, a
 * credit-customer ledger, a wholesaler account list and a date-filtered list of sales receipts.
 * Each page creates its own controls as locals, and event-handler lambdas capture them, so the
 * grid, pickers and preview keep working together after the method returns. The ledger and
 * wholesaler pages use a local VeriCek that reloads the grid from MarketVeritabani.Veri and
 * recomputes the header total. The receipt page passes its grid and date range to
 * SatisFisleriniListele. Every page is filled once when it is built.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RalroRa
{
public partial class Form1 : Form
{
    /* ═══════════ ETİKET BASIM STÜDYOSU — ürün listesi + canlı önizleme ═══════════ */
    private void SayfaEtiketBasimStudyosuCiz()
    {
        // The search box is wired to BagliGridAra further down; that handler receives only the
        // text box as sender, not this grid.
        var txtAra = new TextBox { PlaceholderText = Interp.EB0, Dock = DockStyle.Top, Font = new Font(Interp.tema, 10.5F) };
        var dgv = ModernGrid();
        dgv.Columns.Add(Interp.id, Interp.EB1); dgv.Columns[Interp.id].FillWeight = 35;
        dgv.Columns.Add(Interp.bk, Interp.bk); dgv.Columns[Interp.bk].FillWeight = 85;
        dgv.Columns.Add(Interp.isim, Interp.EB3); dgv.Columns[Interp.isim].FillWeight = 150;
        dgv.Columns.Add(Interp.sfy, Interp.EB4); dgv.Columns[Interp.sfy].FillWeight = 75;
        var solKart = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Margin = new Padding(0, 0, 10, 0), Padding = new Padding(15) };
        // Docked controls lay out from the last one added, so the heading label sits at the very
        // top, the search box below it, and the Fill grid takes the remaining space.
        solKart.Controls.Add(dgv); solKart.Controls.Add(txtAra);
        solKart.Controls.Add(new Label { Text = Interp.EB5, Font = new Font(Interp.tema, 11F, FontStyle.Bold), Dock = DockStyle.Top, Height = 30 });
        var sagKart = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(20), AutoScroll = true };
        var cmbSablon = new ComboBox
        {
            Location = new Point(165, 49), Width = 295,
            Font = new Font(Interp.tema, 9.5F), DropDownStyle = ComboBoxStyle.DropDownList
        };
        cmbSablon.Items.AddRange(new[] { Interp.EB6, Interp.EB7, Interp.EB8, Interp.EB9 });
        cmbSablon.SelectedIndex = 0;
        var cmbRenk = new ComboBox
        {
            Location = new Point(165, 89), Width = 295,
            Font = new Font(Interp.tema, 9.5F), DropDownStyle = ComboBoxStyle.DropDownList
        };
        cmbRenk.Items.AddRange(new[] { Interp.EB10, Interp.EB11, Interp.EB12 });
        cmbRenk.SelectedIndex = 0;
        var nudAdet = new NumericUpDown
        {
            Location = new Point(165, 129), Width = 110,
            Font = new Font(Interp.tema, 10.5F, FontStyle.Bold), Minimum = 1, Maximum = 500, Value = 1
        };
        var chkBarkodCizgi = new CheckBox
        {
            Text = Interp.EB13, Location = new Point(20, 168), Size = new Size(185, 22),
            Checked = true, Font = new Font(Interp.tema, 9F, FontStyle.Bold)
        };
        var chkKdvGoster = new CheckBox
        {
            Text = Interp.EB14, Location = new Point(210, 168), Size = new Size(250, 22),
            Checked = true, Font = new Font(Interp.tema, 9F, FontStyle.Bold)
        };
        // The preview starts on the first product, or on nothing if the list is empty. Row
        // selection replaces it later, and the print buttons read this captured variable.
        var seciliUrun = MarketVeritabani.Veri.Urunler.FirstOrDefault();
        var pnlOnizleme = new Panel
        {
            Location = new Point(20, 202), Size = new Size(440, 200),
            BackColor = Color.FromArgb(241, 245, 249), BorderStyle = BorderStyle.FixedSingle
        };
        // Redrawn whenever a selection, template, colour or checkbox changes. Each label is drawn
        // in an 85×50 cell with a 4-pixel gap. Only the selected product is drawn, repeated once
        // per requested copy.
        pnlOnizleme.Paint += (x, e) =>
        {
            if (seciliUrun == null) return;
            // Works out how many labels fit per row and how tall the sheet is. Example: width 440
            // gives (440-4)/89 = 4 columns; 10 copies then need ceil(10/4) = 3 rows, so the height
            // is 3*54+4 = 166. Math.Max keeps at least one column if the panel is narrower than
            // one label.
            int eni = 85, boy = 50, adet = (int)nudAdet.Value, sutun = Math.Max((pnlOnizleme.Width - 4) / (eni + 4), 1), satir = (int)Math.Ceiling(adet / (double)sutun), ciziYukseklik = satir * (boy + 4) + 4;
            // Compared before assigning so the scroll size is written only when the row count
            // changes, not again on every repaint.
            if (pnlOnizleme.AutoScrollMinSize != new Size(0, ciziYukseklik)) pnlOnizleme.AutoScrollMinSize = new Size(0, ciziYukseklik);
            // The current vertical scroll offset is passed so CanliEtiketCiz can shift the drawing
            // to match the visible part of the sheet.
            CanliEtiketCiz(e.Graphics, seciliUrun, adet, cmbSablon.SelectedIndex, cmbRenk.SelectedIndex, pnlOnizleme.VerticalScroll.Value);
        };
        // Only rows whose Tag holds a MarketUrun change the preview. The search handler presumably
        // fills those tags, so a row without one leaves the previous product selected.
        dgv.SelectionChanged += (x, e) => { if (dgv.CurrentRow?.Tag is MarketUrun u) { seciliUrun = u; pnlOnizleme.Invalidate(); } };
        cmbRenk.SelectedIndexChanged += (x, e) => pnlOnizleme.Invalidate();
        cmbSablon.SelectedIndexChanged += (x, e) => pnlOnizleme.Invalidate();
        chkBarkodCizgi.CheckedChanged += (x, e) => pnlOnizleme.Invalidate();
        chkKdvGoster.CheckedChanged += (x, e) => pnlOnizleme.Invalidate();
        txtAra.TextChanged += BagliGridAra;
        // Called once by hand so the grid is filled before the user types anything.
        BagliGridAra(txtAra, EventArgs.Empty);
        var btnTumu = new Button
        {
            Text = Interp.EB15, Size = new Size(440, 36), Location = new Point(20, 412),
            BackColor = Color.FromArgb(30, 41, 59), ForeColor = Color.White, FlatStyle = FlatStyle.Flat,
            Font = new Font(Interp.tema, 9.5F, FontStyle.Bold), Cursor = Cursors.Hand
        };
        btnTumu.FlatAppearance.BorderColor = Color.FromArgb(71, 85, 105);
        // Queues labels for every row in the grid, in its current order, then writes the whole
        // queue in one EtiketBasimKuyrugunuSiparisOlarakYaz call after the loop.
        btnTumu.Click += (x, e) =>
        {
            for (int i = 0; i < dgv.Rows.Count; i++)
            {
                if (dgv.Rows[i].Tag is MarketUrun u)
                {
                    // The count is read from the fourth cell, column sfy. Text that does not parse
                    // falls back to 1; a parsed value of zero or less skips the row.
                    int adet = int.TryParse(dgv.Rows[i].Cells[3].Value?.ToString(), out int k) ? k : 1;
                    if (adet > 0) EtiketDizisineEkle(u, adet, cmbSablon.SelectedIndex, cmbRenk.SelectedIndex);
                }
            }
            EtiketBasimKuyrugunuSiparisOlarakYaz();
        };
        var btnYazdir = new Button
        {
            Text = Interp.EB16, Location = new Point(20, 456), Size = new Size(440, 46),
            BackColor = RenkAktifTab, ForeColor = Color.White, FlatStyle = FlatStyle.Flat,
            Font = new Font(Interp.tema, 10.5F, FontStyle.Bold), Cursor = Cursors.Hand
        };
        btnYazdir.FlatAppearance.BorderSize = 0;
        // Queues the selected product with the count from the number box, then writes the queue.
        // Nothing happens when no product is selected.
        btnYazdir.Click += (x, e) =>
        {
            if (seciliUrun == null) return;
            int adet = (int)nudAdet.Value;
            EtiketDizisineEkle(seciliUrun, adet, cmbSablon.SelectedIndex, cmbRenk.SelectedIndex);
            EtiketBasimKuyrugunuSiparisOlarakYaz();
        };
        var btnTmBas = new Button
        {
            Text = Interp.HV2, Location = new Point(20, 510), Size = new Size(440, 42),
            BackColor = RenkTeal, ForeColor = Color.White, FlatStyle = FlatStyle.Flat,
            Font = new Font(Interp.tema, 9.5F, FontStyle.Bold), Cursor = Cursors.Hand
        };
        btnTmBas.FlatAppearance.BorderSize = 0;
        // Passes the captured product as it is, even when none is selected, together with the
        // current count.
        btnTmBas.Click += (x, e) => TermalEtiketBas(seciliUrun, (int)nudAdet.Value);
        sagKart.Controls.AddRange(new Control[]
        {
            new Label { Text = Interp.EB17, Font = new Font(Interp.tema, 11F, FontStyle.Bold), Location = new Point(20, 15), AutoSize = true },
            new Label { Text = Interp.EB18, Location = new Point(20, 52), AutoSize = true, Font = new Font(Interp.tema, 9.5F, FontStyle.Bold) },
            cmbSablon,
            new Label { Text = Interp.EB19, Location = new Point(20, 92), AutoSize = true, Font = new Font(Interp.tema, 9.5F, FontStyle.Bold) },
            cmbRenk,
            new Label { Text = Interp.EB20, Location = new Point(20, 132), AutoSize = true, Font = new Font(Interp.tema, 9.5F, FontStyle.Bold) },
            nudAdet, chkBarkodCizgi, chkKdvGoster, pnlOnizleme, btnTumu, btnYazdir, btnTmBas
        });
        var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1 };
        // Splits the width 54/46 between the product list on the left and the settings and preview
        // card on the right.
        layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 54)); layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 46));
        layout.Controls.Add(solKart, 0, 0); layout.Controls.Add(sagKart, 1, 0);
        pnlContent.Controls.Add(layout);
    }
    /* ═══════════ VERESİYE DEFTERİ — grid + metrik ═══════════ */
    private void SayfaVeresiyeDefteriCiz()
    {
        var ust = new Panel { Dock = DockStyle.Top, Height = 48, BackColor = RenkKoyuBar, Padding = new Padding(16, 8, 16, 8) };
        ust.Controls.Add(new Label { Text = Interp.ED0, Font = new Font(Interp.tema, 10F, FontStyle.Bold), ForeColor = Color.FromArgb(56, 189, 248), Dock = DockStyle.Left, AutoSize = true, TextAlign = ContentAlignment.MiddleLeft });
        var lblToplamAlacak = new Label { Text = Interp.ED1, Font = new Font(Interp.baslik, 15F, FontStyle.Bold), ForeColor = Color.FromArgb(250, 204, 21), Dock = DockStyle.Right, AutoSize = true, TextAlign = ContentAlignment.MiddleRight };
        ust.Controls.Add(lblToplamAlacak);
        // These four column widths are discarded a few lines down, where the styles are cleared
        // and five columns are set up.
        var tabActions = new TableLayoutPanel { Dock = DockStyle.Top, Height = 54, BackColor = Color.White, Padding = new Padding(12, 8, 12, 8), ColumnCount = 4, RowCount = 1 };
        tabActions.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 260));
        tabActions.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 210));
        tabActions.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 280));
        tabActions.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
        var txtAra = new TextBox { PlaceholderText = Interp.ED2, Dock = DockStyle.Fill, Font = new Font(Interp.tema, 10.5F), Margin = new Padding(0, 3, 10, 3) };
        var btnReferans = GridButon(Interp.ED3, RenkAktifTab);
        var btnTahsilat = GridButon(Interp.ED4, RenkYesil);
        var btnBorc = GridButon(Interp.ED5, RenkTuruncu);
        // Final layout: search box, three action buttons at fixed widths, and a note label that
        // fills the remaining width. Clearing the controls first leaves the five-column grid empty
        // before the cells are filled.
        tabActions.ColumnStyles.Clear(); tabActions.ColumnCount = 5;
        tabActions.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 210));
        tabActions.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 175));
        tabActions.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 220));
        tabActions.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 165));
        tabActions.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
        tabActions.Controls.Clear();
        tabActions.Controls.Add(txtAra, 0, 0); tabActions.Controls.Add(btnReferans, 1, 0);
        tabActions.Controls.Add(btnTahsilat, 2, 0); tabActions.Controls.Add(btnBorc, 3, 0);
        tabActions.Controls.Add(new Label { Text = Interp.ED6, Dock = DockStyle.Fill, Font = new Font(Interp.tema, 8.5F, FontStyle.Italic), ForeColor = Color.FromArgb(100, 116, 139), TextAlign = ContentAlignment.MiddleLeft }, 4, 0);
        var cerceveKart = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(14) };
        var dgv = ModernGrid();
        dgv.Columns.Add(Interp.id, Interp.EB1); dgv.Columns[Interp.id].FillWeight = 35;
        dgv.Columns.Add(Interp.mus, Interp.ED7); dgv.Columns[Interp.mus].FillWeight = 150;
        dgv.Columns.Add(Interp.tlf, Interp.ED8); dgv.Columns[Interp.tlf].FillWeight = 95;
        dgv.Columns.Add(Interp.lmt, Interp.ED9); dgv.Columns[Interp.lmt].FillWeight = 150;
        dgv.Columns.Add(Interp.bkl, Interp.EDA); dgv.Columns[Interp.bkl].FillWeight = 95;
        // Rebuilds the customer grid from scratch. It applies the search filter, sorts by net
        // balance (Borc minus Alacak) from highest to lowest, and tags each row with its Musteri
        // so the buttons can find the selected customer.
        void VeriCek()
        {
            dgv.Rows.Clear();
            var musteriler = MarketVeritabani.Veri.Musteriler;
            // The query is trimmed and matched anywhere in the name and phone joined by a space,
            // ignoring case. A blank query keeps every customer.
            if (txtAra.Text.Trim() is { Length: >0} q) musteriler = musteriler.Where(m => $"{m.Ad} {m.Tel}".IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            foreach (var m in musteriler.OrderByDescending(c => c.Borc - c.Alacak))
            {
                int idx = dgv.Rows.Add(m.Id, $"👤 {m.Ad}", m.Tel, $"{m.KrediLimiti:N2} ₺", $"{m.Borc - m.Alacak:N2} ₺");
                dgv.Rows[idx].Tag = m;
                // A row turns red when the net balance exceeds the credit limit. Example: Borc
                // 1500, Alacak 200 and limit 1000 give a net of 1300, which is over 1000. A net
                // exactly equal to the limit stays in the default colour.
                if (m.Borc - m.Alacak > m.KrediLimiti) dgv.Rows[idx].DefaultCellStyle.ForeColor = RenkKirmizi;
            }
            // The total is summed over all customers, not only the filtered rows, so it does not
            // change while searching.
            lblToplamAlacak.Text = $"{Interp.EDB} {MarketVeritabani.Veri.Musteriler.Sum(m => m.Borc - m.Alacak):N2} ₺";
        }
        // Both the debt and collection buttons do nothing unless a customer row is selected. After
        // IptMuVeresiyeIslemi returns, the grid and total are reloaded so the new balances show.
        btnBorc.Click += (x, e) => { if (dgv.CurrentRow?.Tag is Musteri m) { IptMuVeresiyeIslemi(false, 0); VeriCek(); } };
        dgv.CellDoubleClick += (x, e) => { if (e.RowIndex >= 0 && dgv.Rows[e.RowIndex].Tag is Musteri) BorcGecmisiniAc(); };
        btnTahsilat.Click += (x, e) => { if (dgv.CurrentRow?.Tag is Musteri) { IptMuVeresiyeIslemi(true, 0); VeriCek(); } };
        txtAra.TextChanged += (x, e) => VeriCek();
        btnReferans.Click += (x, e) => VeriCek();
        VeriCek();
        // The Fill card is added before the two Top bars so it takes the space left below them;
        // ust, added last, docks at the very top.
        cerceveKart.Controls.Add(dgv); pnlContent.Controls.Add(cerceveKart); pnlContent.Controls.Add(tabActions); pnlContent.Controls.Add(ust);
    }
    /* ═══════════ TOPTANCILAR cari grid + metrik ═══════════ */
    private void SayfaToptancilarCiz()
    {
        var ust = new Panel { Dock = DockStyle.Top, Height = 48, BackColor = RenkKoyuBar, Padding = new Padding(16, 8, 16, 8) };
        ust.Controls.Add(new Label { Text = Interp.ETE, Font = new Font(Interp.tema, 10F, FontStyle.Bold), ForeColor = Color.FromArgb(56, 189, 248), Dock = DockStyle.Left, AutoSize = true, TextAlign = ContentAlignment.MiddleLeft });
        var lblToplamBorc = new Label { Text = Interp.ET0, Font = new Font(Interp.baslik, 15F, FontStyle.Bold), ForeColor = Color.FromArgb(250, 204, 21), Dock = DockStyle.Right, AutoSize = true, TextAlign = ContentAlignment.MiddleRight };
        ust.Controls.Add(lblToplamBorc);
        var tabActions = new TableLayoutPanel { Dock = DockStyle.Top, Height = 54, BackColor = Color.White, Padding = new Padding(10, 8, 10, 8), ColumnCount = 6, RowCount = 1 };
        // Six percentage columns adding up to 100: a wider search box followed by five buttons of
        // about equal width.
        foreach (var w in new float[] { 22, 15, 16, 16, 15, 16 }) tabActions.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, w));
        var txtAra = new TextBox { PlaceholderText = Interp.ET1, Dock = DockStyle.Fill, Font = new Font(Interp.tema, 10F), Margin = new Padding(0, 3, 8, 3) };
        var btnReferans = GridButon(Interp.ET2, RenkAktifTab);
        var btnMal = GridButon(Interp.ET3, RenkYesil);
        var btnOtomatik = GridButon(Interp.ET4, Color.FromArgb(124, 58, 237));
        var btnBorc = GridButon(Interp.ET5, RenkTuruncu);
        var btnOdeme = GridButon(Interp.ET6, RenkMor);
        tabActions.Controls.Add(txtAra, 0, 0); tabActions.Controls.Add(btnReferans, 1, 0);
        tabActions.Controls.Add(btnMal, 2, 0); tabActions.Controls.Add(btnOtomatik, 3, 0);
        tabActions.Controls.Add(btnBorc, 4, 0); tabActions.Controls.Add(btnOdeme, 5, 0);
        var cerceveKart = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(14) };
        var dgv = ModernGrid();
        dgv.Columns.Add(Interp.id, Interp.EB1); dgv.Columns[Interp.id].FillWeight = 35;
        dgv.Columns.Add(Interp.esnf, Interp.ET7); dgv.Columns[Interp.esnf].FillWeight = 160;
        dgv.Columns.Add(Interp.etlf, Interp.ET8); dgv.Columns[Interp.etlf].FillWeight = 105;
        dgv.Columns.Add(Interp.tlf, Interp.ED8); dgv.Columns[Interp.tlf].FillWeight = 90;
        dgv.Columns.Add(Interp.lmt, Interp.ETA); dgv.Columns[Interp.lmt].FillWeight = 110;
        dgv.Columns.Add(Interp.yil, Interp.ETB); dgv.Columns[Interp.yil].FillWeight = 85;
        dgv.Columns.Add(Interp.agr, Interp.ETC); dgv.Columns[Interp.agr].FillWeight = 85;
        dgv.Columns.Add(Interp.eaec, Interp.ETD); dgv.Columns[Interp.eaec].FillWeight = 95;
        // Same reload pattern as the customer ledger, but over Tedarikciler. Each row also shows
        // yearly, monthly and weekly amounts.
        void VeriCek()
        {
            dgv.Rows.Clear();
            var toptancilar = MarketVeritabani.Veri.Tedarikciler;
            if (txtAra.Text.Trim() is { Length: >0} q) toptancilar = toptancilar.Where(m => $"{m.Ad} {m.Tel}".IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            foreach (var m in toptancilar.OrderByDescending(c => c.Borc - c.Alacak))
            {
                double net = m.Borc - m.Alacak;
                // Values are positional: the third value is the net balance and the fifth is the
                // credit limit. Their order must match the order the columns were added in above.
                int idx = dgv.Rows.Add(m.Id, $"🏭 {m.Ad}", $"{net:N2} ₺", m.Tel, $"{m.KrediLimiti:N2} ₺", $"{m.Yillik:N2} ₺", $"{m.Aylik:N2} ₺", $"{m.Haftalik:N2} ₺");
                dgv.Rows[idx].Tag = m;
                // Only the net-balance cell turns red, and only when it is positive; zero or
                // negative stays in the default colour.
                if (net > 0) dgv.Rows[idx].Cells[2].Style.ForeColor = RenkKirmizi;
            }
            lblToplamBorc.Text = $"{Interp.EDC} {MarketVeritabani.Veri.Tedarikciler.Sum(m => m.Borc - m.Alacak):N2} ₺";
        }
        // Payment and debt pass the selected Tedarikci to IptTedarikciIslemi and then reload the
        // grid.
        btnBorc.Click += (x, e) => { if (dgv.CurrentRow?.Tag is Tedarikci m) { IptTedarikciIslemi(m, false, 0); VeriCek(); } };
        btnOdeme.Click += (x, e) => { if (dgv.CurrentRow?.Tag is Tedarikci m) { IptTedarikciIslemi(m, true, 0); VeriCek(); } };
        // The intake dialog is modal, but the grid is not reloaded after it closes; the refresh
        // button or a search does that.
        btnMal.Click += (x, e) => { using (var f = new MalKabulForm()) f.ShowDialog(); };
        btnOtomatik.Click += (x, e) => OtomatikSiparisDegerlendir();
        // The statement form opens without the clicked supplier being passed to it.
        dgv.CellDoubleClick += (x, e) => { if (e.RowIndex >= 0 && dgv.Rows[e.RowIndex].Tag is Tedarikci) new CariEkstreForm().Show(); };
        txtAra.TextChanged += (x, e) => VeriCek(); btnReferans.Click += (x, e) => VeriCek();
        VeriCek();
        cerceveKart.Controls.Add(dgv); pnlContent.Controls.Add(cerceveKart); pnlContent.Controls.Add(tabActions); pnlContent.Controls.Add(ust);
    }
    /* ═══════════ SATIŞ FİŞLERİ tarih aralıklı grid ═══════════ */
    private void SayfaSatisFisleriCiz()
    {
        var ust = UstBarOlustur();
        // Both pickers start on today, so the first listing shows only today's receipts.
        var dtpBas = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 100, Font = new Font(Interp.tema, 9.5F), Value = DateTime.Today, Margin = new Padding(0, 5, 6, 0) };
        var dtpBit = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 100, Font = new Font(Interp.tema, 9.5F), Value = DateTime.Today, Margin = new Padding(0, 5, 8, 0) };
        var btnAra = BarButon(Interp.SF1, Color.FromArgb(71, 85, 105), 65);
        var btnSifir = BarButon(Interp.SF2, Color.FromArgb(71, 85, 105), 55);
        var btnSatis = BarButon(Interp.SF3, RenkMor, 85);
        var btnExcel = BarButon(Interp.SF4, RenkTuruncu, 280);
        var btnDetay = BarButon(Interp.SF5, RenkAktifTab, 140);
        var btnIade = BarButon(Interp.FISLER_SIPARIS_SAHNE, RenkKirmizi, 165);
        ust.Controls.AddRange(new Control[] { new Label { Text = Interp.SF6, AutoSize = true, Font = new Font(Interp.tema, 9F, FontStyle.Bold), Margin = new Padding(0, 9, 4, 0) }, dtpBas, new Label { Text = Interp.TA2, AutoSize = true, Font = new Font(Interp.tema, 9F, FontStyle.Bold), Margin = new Padding(0, 9, 4, 0) }, dtpBit, btnAra, btnSifir, btnSatis, btnExcel, btnDetay, btnIade });
        var cerceveKart = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(14) };
        var dgv = ModernGrid();
        dgv.Columns.Add(Interp.id, Interp.EB1); dgv.Columns[Interp.id].FillWeight = 35;
        dgv.Columns.Add(Interp.SF7, Interp.SF8); dgv.Columns[Interp.SF7].FillWeight = 85;
        dgv.Columns.Add(Interp.SF9, Interp.SF10); dgv.Columns[Interp.SF9].FillWeight = 80;
        dgv.Columns.Add(Interp.SF11, Interp.SF11); dgv.Columns[Interp.SF11].FillWeight = 75;
        dgv.Columns.Add(Interp.SF12, Interp.SF13); dgv.Columns[Interp.SF12].FillWeight = 95;
        dgv.Columns.Add(Interp.SF14, Interp.SF15); dgv.Columns[Interp.SF14].FillWeight = 100;
        dgv.Columns.Add(Interp.SF16, Interp.SF17); dgv.Columns[Interp.SF16].FillWeight = 150;
        dgv.Columns.Add(Interp.SF18, Interp.SF19); dgv.Columns[Interp.SF18].FillWeight = 80;
        // Changing either date relists at once with the current pair of values; no check is made
        // that the start date comes before the end date.
        dtpBas.ValueChanged += (x, e) => SatisFisleriniListele(dtpBas.Value, dtpBit.Value, dgv);
        dtpBit.ValueChanged += (x, e) => SatisFisleriniListele(dtpBas.Value, dtpBit.Value, dgv);
        btnAra.Click += (x, e) => SatisFisleriniListele(dtpBas.Value, dtpBit.Value, dgv);
        // The explicit listing call is needed because ValueChanged does not fire when the pickers
        // already show today, and then nothing would refresh.
        btnSifir.Click += (x, e) => { dtpBas.Value = DateTime.Today; dtpBit.Value = DateTime.Today; SatisFisleriniListele(dtpBas.Value, dtpBit.Value, dgv); };
        btnSatis.Click += (x, e) => new SatisForm { TopMost = true }.Show();
        // The summary report uses the dates shown in the pickers, not whatever the grid last
        // listed.
        btnExcel.Click += (x, e) => { ExcelOzetRaporu(dtpBas.Value, dtpBit.Value); };
        // Double-click and the detail button both open the detail view, but only for rows whose
        // Tag is a SatisFisi, so header clicks (row -1) and untagged rows are ignored.
        dgv.CellDoubleClick += (x, e) => { if (e.RowIndex >= 0 && dgv.Rows[e.RowIndex].Tag is SatisFisi) FisDetayDetayliAc(); };
        btnDetay.Click += (x, e) => { if (dgv.CurrentRow?.Tag is SatisFisi) FisDetayDetayliAc(); };
        btnIade.Click += (x, e) => MusteriIadesiAyarlaVeKaydet();
        // Fills the grid once for today before the page is shown. Only the grid card and the top
        // bar are docked here, with the bar added last so it sits above the grid.
        SatisFisleriniListele(dtpBas.Value, dtpBit.Value, dgv);
        cerceveKart.Controls.Add(dgv); pnlContent.Controls.Add(cerceveKart); pnlContent.Controls.Add(ust);
    }
}
}
