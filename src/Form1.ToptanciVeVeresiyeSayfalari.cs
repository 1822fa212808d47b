// Form1.UrunVeEtiketSayfalari.cs'ten taşındı: veresiye ve toptancı sayfaları.

namespace RalroRa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Builds the supplier page inside pnlContent: a dark header with the total-debt label, a
        /// filter bar with the search box and five buttons, and the supplier grid. The grid, search
        /// box and label are handed to one ToptanciSayfasi. Every handler ends in its Listele,
        /// which recomputes each supplier's Borcumuz from its movements, saves the database,
        /// filters by the search text and refills the grid and the label.
        /// </summary>
        private void SayfaToptancilarCiz()
        {
            Panel topBar = new Panel { Dock = DockStyle.Top, Height = 48, BackColor = RenkKoyuBar, Padding = new Padding(16, 8, 16, 8) };
            Label lblTitle = new Label { Text = "🚛 TOPTANCI CARİ HESAPLARI, MAL ALIM FATURALARI VE ÖDEME TAKİBİ", Font = new Font("Segoe UI", 10f, FontStyle.Bold), ForeColor = Color.FromArgb(56, 189, 248), Dock = DockStyle.Left, AutoSize = true, TextAlign = ContentAlignment.MiddleLeft };
            // This starting text is replaced on the first Listele call, which writes the total of
            // the positive Borcumuz values with its own wording.
            Label lblToplamBorc = new Label { Text = "TOPLAM BORCUMUZ: 0,00 ₺", Font = new Font("Consolas", 15f, FontStyle.Bold), ForeColor = Color.FromArgb(250, 204, 21), Dock = DockStyle.Right, AutoSize = true, TextAlign = ContentAlignment.MiddleRight };
            topBar.Controls.Add(lblToplamBorc); topBar.Controls.Add(lblTitle);

            TableLayoutPanel filterBar = new TableLayoutPanel { Dock = DockStyle.Top, Height = 54, BackColor = Color.White, Padding = new Padding(10, 8, 10, 8), ColumnCount = 6, RowCount = 1 };
            // The six percentages add up to 100 and follow the column indexes used below: the
            // search box gets 22 % and each of the five buttons gets 15 or 16 %.
            float[] pcts = { 22f, 15f, 16f, 16f, 15f, 16f };
            foreach (var p in pcts) filterBar.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, p));

            TextBox txtAra = new TextBox { PlaceholderText = "🔍 Toptancı firma veya yetkili ara...", Dock = DockStyle.Fill, Font = new Font("Segoe UI", 10f), Margin = new Padding(0, 3, 8, 3) };
            Button btnYeniTopt = GridButon("🏢 Yeni Toptancı", RenkAktifTab);
            Button btnStokluAl = GridButon("📦 Stoklu Mal Al", RenkYesil);
            Button btnFaturaEkle = GridButon("📄 Borç / Fatura Ekle", RenkMor);
            Button btnOdeme = GridButon("💸 Ödeme Yap", RenkTuruncu);
            Button btnEkstre = GridButon("📋 Ekstre & Detay", RenkMor);

            filterBar.Controls.Add(txtAra, 0, 0); filterBar.Controls.Add(btnYeniTopt, 1, 0); filterBar.Controls.Add(btnStokluAl, 2, 0); filterBar.Controls.Add(btnFaturaEkle, 3, 0); filterBar.Controls.Add(btnOdeme, 4, 0); filterBar.Controls.Add(btnEkstre, 5, 0);

            Panel tableCard = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(14) };
            DataGridView dgv = ModernGrid();
            // Listele adds rows by position with eight values in this column order, and it colours
            // the ToplamOdenen and Borc cells by key, so reordering or renaming columns breaks the
            // listing. FillWeight is relative: Firma at 160 of a total of 765 gets about 21 % of
            // the width.
            dgv.Columns.Add("ID", "No"); dgv.Columns["ID"].FillWeight = 35f;
            dgv.Columns.Add("Firma", "Toptancı Firma Ünvanı (Çift Tıklayın)"); dgv.Columns["Firma"].FillWeight = 160f;
            dgv.Columns.Add("Yetkili", "Yetkili Kişi / Plasiyer"); dgv.Columns["Yetkili"].FillWeight = 105f;
            dgv.Columns.Add("Telefon", "Telefon Numarası"); dgv.Columns["Telefon"].FillWeight = 90f;
            dgv.Columns.Add("Not", "Dağıtım Günü / Not"); dgv.Columns["Not"].FillWeight = 110f;
            dgv.Columns.Add("ToplamAlim", "Toplam Alım (₺)"); dgv.Columns["ToplamAlim"].FillWeight = 85f;
            dgv.Columns.Add("ToplamOdenen", "Ödenen (₺)"); dgv.Columns["ToplamOdenen"].FillWeight = 85f;
            dgv.Columns.Add("Borc", "Kalan Borcumuz (₺)"); dgv.Columns["Borc"].FillWeight = 95f;

            // Liste ve toplam borç etiketi toptancı sayfasının kapanışı ToptanciSayfasi'ndan (Listele) gelir.
            ToptanciSayfasi sayfa = new ToptanciSayfasi { dgv = dgv, txtAra = txtAra, lblToplamBorc = lblToplamBorc };
            // Each keystroke runs a full Listele, so the balance recalculation and the save happen
            // on every change of the search text.
            txtAra.TextChanged += (s, e) => sayfa.Listele();
            // The using block disposes the dialog once ShowDialog returns, and only then is the
            // grid re-listed.
            btnYeniTopt.Click += (s, e) => { using (var pencere = new ToptanciKartForm(null)) pencere.ShowDialog(); dgv.DataSource = null; sayfa.Listele(); };
            // Any of three cases ends the click silently, with no message: no selected row, an ID
            // cell that does not parse as an integer (a null value gives a null string and fails),
            // or an ID that matches no supplier.
            btnStokluAl.Click += (s, e) => { if (dgv.SelectedRows.Count == 0) return; if (int.TryParse(dgv.SelectedRows[0].Cells["ID"].Value?.ToString(), out int fId)) { Toptanci t = MarketVeritabani.Veri.Toptancilar.FirstOrDefault(x => x.ID == fId); if (t == null) return; using (var pencere = new ToptanciMalAlimForm(t)) pencere.ShowDialog(); dgv.DataSource = null; sayfa.Listele(); } };
            btnFaturaEkle.Click += (s, e) => { if (dgv.SelectedRows.Count == 0) return; if (int.TryParse(dgv.SelectedRows[0].Cells["ID"].Value?.ToString(), out int fId)) { Toptanci t = MarketVeritabani.Veri.Toptancilar.FirstOrDefault(x => x.ID == fId); if (t == null) return; using (var pencere = new ToptanciBorcEkleForm(t)) pencere.ShowDialog(); dgv.DataSource = null; sayfa.Listele(); } };
            btnOdeme.Click += (s, e) => { if (dgv.SelectedRows.Count == 0) return; if (int.TryParse(dgv.SelectedRows[0].Cells["ID"].Value?.ToString(), out int fId)) { Toptanci t = MarketVeritabani.Veri.Toptancilar.FirstOrDefault(x => x.ID == fId); if (t == null) return; using (var pencere = new ToptanciOdemeForm(t)) pencere.ShowDialog(); dgv.DataSource = null; sayfa.Listele(); } };
            btnEkstre.Click += (s, e) => { if (dgv.SelectedRows.Count == 0) return; if (int.TryParse(dgv.SelectedRows[0].Cells["ID"].Value?.ToString(), out int fId)) { Toptanci t = MarketVeritabani.Veri.Toptancilar.FirstOrDefault(x => x.ID == fId); if (t == null) return; using (var pencere = new ToptanciDetayForm(t)) pencere.ShowDialog(); sayfa.Listele(); } };
            // Unlike the buttons, the double-click uses the clicked row from e.RowIndex rather
            // than the selection. Header double-clicks come with RowIndex -1 and are skipped.
            dgv.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0 && int.TryParse(dgv.Rows[e.RowIndex].Cells["ID"].Value?.ToString(), out int fId)) { Toptanci t = MarketVeritabani.Veri.Toptancilar.FirstOrDefault(x => x.ID == fId); if (t == null) return; using (var pencere = new ToptanciDetayForm(t)) pencere.ShowDialog(); sayfa.Listele(); } };

            // The first listing runs before the controls are placed, so the grid and the total
            // label already hold data when the page appears.
            sayfa.Listele();
            tableCard.Controls.Add(dgv);
            // Docking works from the last control added back to the first, so topBar takes the
            // very top, filterBar sits under it and tableCard fills the rest.
            pnlContent.Controls.Add(tableCard);
            pnlContent.Controls.Add(filterBar);
            pnlContent.Controls.Add(topBar);
        }

        /// <summary>
        /// Builds the credit-book page in the same layout as the supplier page: a filter bar, a
        /// five-column customer grid and a dark header with the total label. Search, the three
        /// buttons and the double-click are wired straight to methods of one VeresiyeSayfasi, which
        /// holds the grid, search box and label. Its Listele fills the grid before the controls are
        /// placed.
        /// </summary>
        private void SayfaVeresiyeDefteriCiz()
        {
            TableLayoutPanel filterBar = new TableLayoutPanel { Dock = DockStyle.Top, Height = 54, BackColor = Color.White, Padding = new Padding(12,8,12,8), ColumnCount = 4, RowCount = 1 };
            filterBar.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 260f)); filterBar.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 210f));
            filterBar.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 280f)); filterBar.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));

            TextBox txtAra = new TextBox { PlaceholderText = "🔍 Müşteri adı veya telefon ara...", Dock = DockStyle.Fill, Font = new Font("Segoe UI", 10.5f), Margin = new Padding(0, 3, 10, 3) };
            Button btnYeni = GridButon("➕ Yeni Veresiye Müşterisi Ekle", RenkAktifTab);
            Button btnDetay = GridButon("📂 Müşteri Detayı / Tahsilat & Borç", RenkYesil);
            Button btnVade = GridButon("⏳ Yaşlandırma & Vade", RenkTuruncu);

            // The four column styles set above are cleared here and replaced by five. Four have
            // fixed widths totalling 210 + 175 + 220 + 165 = 770 px, and the last 100 % column
            // takes whatever width remains, for the hint label.
            filterBar.ColumnStyles.Clear(); filterBar.ColumnCount = 5;
            filterBar.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 210f));
            filterBar.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 175f));
            filterBar.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 220f));
            filterBar.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 165f));
            filterBar.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            filterBar.Controls.Clear();
            filterBar.Controls.Add(txtAra, 0, 0); filterBar.Controls.Add(btnYeni, 1, 0); filterBar.Controls.Add(btnDetay, 2, 0); filterBar.Controls.Add(btnVade, 3, 0);
            Label lblIpucu = new Label { Text = "💡 Tahsilat yapmak veya borç eklemek için müşterinin üzerine ÇİFT TIKLAYIN!", Dock = DockStyle.Fill, Font = new Font("Segoe UI", 8.5f, FontStyle.Italic), ForeColor = Color.FromArgb(100, 116, 139), TextAlign = ContentAlignment.MiddleLeft };
            filterBar.Controls.Add(lblIpucu, 4, 0);

            Panel tableCard = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(14) };
            DataGridView dgv = ModernGrid();
            // FillWeight totals 525 here, so AdSoyad and Not at 150 each get about 29 % of the
            // width.
            dgv.Columns.Add("ID", "No"); dgv.Columns["ID"].FillWeight = 35f;
            dgv.Columns.Add("AdSoyad", "Müşteri Adı Soyadı (Çift Tıklayın)"); dgv.Columns["AdSoyad"].FillWeight = 150f;
            dgv.Columns.Add("Telefon", "Telefon Numarası"); dgv.Columns["Telefon"].FillWeight = 95f;
            dgv.Columns.Add("Not", "Adres ve Özel Not"); dgv.Columns["Not"].FillWeight = 150f;
            dgv.Columns.Add("Bakiye", "Güncel Veresiye Borcu (₺)"); dgv.Columns["Bakiye"].FillWeight = 95f;

            // Liste, toplam alacak ve düğmelerin işleri veresiye sayfasının kapanışı VeresiyeSayfasi'ndan gelir.
            Panel topBar = new Panel { Dock = DockStyle.Top, Height = 48, BackColor = RenkKoyuBar, Padding = new Padding(16, 8, 16, 8) };
            // The label starts with no text and is the only control in topBar; this page has no
            // title label.
            Label lblToplamAlacak = new Label { Font = new Font("Consolas", 15f, FontStyle.Bold), ForeColor = Color.FromArgb(250, 204, 21), Dock = DockStyle.Right, AutoSize = true, TextAlign = ContentAlignment.MiddleRight };
            topBar.Controls.Add(lblToplamAlacak);
            VeresiyeSayfasi sayfa = new VeresiyeSayfasi { dgv = dgv, txtAra = txtAra, lblToplamAlacak = lblToplamAlacak };
            btnVade.Click += sayfa.YaslandirmaAc;
            // Header double-clicks (RowIndex -1) are filtered out here before MusteriHucreCiftTik
            // is called.
            dgv.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) sayfa.MusteriHucreCiftTik(s, e); };
            btnDetay.Click += sayfa.DetayAc;
            txtAra.TextChanged += sayfa.Ara;
            btnYeni.Click += sayfa.MusteriEkle;

            sayfa.Listele();
            tableCard.Controls.Add(dgv);
            // As on the supplier page, adding topBar last docks it at the very top, above
            // filterBar, with tableCard filling the rest.
            pnlContent.Controls.Add(tableCard);
            pnlContent.Controls.Add(filterBar);
            pnlContent.Controls.Add(topBar);
        }
    }
}
