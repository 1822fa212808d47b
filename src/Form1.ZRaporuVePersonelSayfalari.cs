/*
 * Builds two content pages inside the form's pnlContent panel. The report page has date and hour
 * pickers, a sort choice, five summary cards, a sales grid over a totals band, and a per-product
 * totals grid. The staff page has a grid and a row of action buttons. Each builder creates a fresh
 * nested page object that holds the controls and figures, wires that object's handlers to the
 * controls, runs the first fill, then docks everything into pnlContent. No page object is stored
 * on the form; each one stays reachable only through the event delegates that point at it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        // Z raporu sayfasının durum ve olay işleyicileri
        private sealed partial class ZRaporuSayfasi
        {
            /// <summary>
            /// A nested class instance has no built-in link to the enclosing Form1, so this
            /// reference is how the page's own methods reach form members.
            /// </summary>
            public Form1 form;
            public DateTimePicker dtpBas;
            public ComboBox cmbBasSaat;
            public DateTimePicker dtpBit;
            public ComboBox cmbBitSaat;
            public ComboBox cmbSiralama;
            public TableLayoutPanel tlpKartlar;
            public Label lblTabloOzetBilgi;
            public Label lblTabloNetToplam;
            public DataGridView dgv;
            public Label lblSagBaslik;
            public DataGridView dgvUrunToplam;
            /// <summary>
            /// Decimal figures and the receipt count kept on the page object between calls; all
            /// start at zero when the page is built.
            /// </summary>
            public decimal sonNakitSatis;
            public decimal sonKartSatis;
            public decimal sonVeresiyeSatis;
            public decimal sonTahsilat;
            public decimal nakitTahsilat;
            public decimal kartTahsilat;
            public decimal havaleTahsilat;
            public decimal sonGider;
            public decimal sonNetKasa;
            public decimal sonCiro;
            public decimal sonNetKar;
            public int sonFisSayisi;
        }

        // Personel yetki sayfasının durum ve olay işleyicileri
        private sealed partial class PersonelYetkiSayfasi
        {
            public DataGridView dgv;
        }

        /// <summary>
        /// Each call creates a new page object and new controls, and nothing from an earlier call
        /// is reused.
        /// </summary>
        private void SayfaZRaporuCiz()
        {
            var sayfa = new ZRaporuSayfasi();
            sayfa.form = this;
            FlowLayoutPanel ustBar = UstBarOlustur();

            // Both pickers default to today, so together with hours 0 and 23 the first range
            // covers the whole of today.
            sayfa.dtpBas = new DateTimePicker
            {
                Format = DateTimePickerFormat.Short,
                Width = 100,
                Font = new Font(va.aff.K(), 9.5f),
                Value = DateTime.Today,
                Margin = new Padding(0, 5, 4, 0)
            };
            sayfa.cmbBasSaat = new ComboBox
            {
                Width = 65,
                Font = new Font(va.aff.K(), 9f, FontStyle.Bold),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Margin = new Padding(0, 5, 8, 0)
            };
            // The entry index equals the hour, 0 to 23, so SelectedIndex maps straight to an hour.
            // Each hour is formatted with va.aff.dQ() and given the start-list suffix.
            for (int saat = 0; saat < 24; saat++)
                sayfa.cmbBasSaat.Items.Add(saat.ToString(va.aff.dQ()) + va.aff.dq());
            // Set before any handler is attached near the end of the method, so this initial
            // choice raises no page handler; the same holds for the end hour and the sort choice.
            sayfa.cmbBasSaat.SelectedIndex = 0;

            sayfa.dtpBit = new DateTimePicker
            {
                Format = DateTimePickerFormat.Short,
                Width = 100,
                Font = new Font(va.aff.K(), 9.5f),
                Value = DateTime.Today,
                Margin = new Padding(0, 5, 4, 0)
            };
            sayfa.cmbBitSaat = new ComboBox
            {
                Width = 65,
                Font = new Font(va.aff.K(), 9f, FontStyle.Bold),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Margin = new Padding(0, 5, 10, 0)
            };
            for (int saat = 0; saat < 24; saat++)
                sayfa.cmbBitSaat.Items.Add(saat.ToString(va.aff.dQ()) + va.aff.dR());
            // Index 23 is the last entry, the final hour of the day.
            sayfa.cmbBitSaat.SelectedIndex = 23;

            Button btnGoster = BarButon(va.aff.dG(), RenkAktifTab, 65);
            Button btnSecenekA = BarButon(va.aff.dg(), Color.FromArgb(71, 85, 105), 55);
            Button btnSecenekB = BarButon(va.aff.dr(), Color.FromArgb(71, 85, 105), 65);

            sayfa.cmbSiralama = new ComboBox
            {
                Width = 185,
                Font = new Font(va.aff.K(), 9f, FontStyle.Bold),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Margin = new Padding(4, 5, 8, 0)
            };
            // Seven sort options, with index 0 as the default; its change handler is attached
            // later, so choosing the default triggers nothing.
            sayfa.cmbSiralama.Items.AddRange(new object[] { va.aff.dS(), va.aff.ds(), va.aff.dT(), va.aff.dt(), va.aff.dU(), va.aff.du(), va.aff.dV() });
            sayfa.cmbSiralama.SelectedIndex = 0;

            Button btnIslem = BarButon(va.aff.dv(), RenkKoyuBar, 105);
            Button btnIptal = BarButon(va.aff.dW(), RenkKirmizi, 80);

            // The order here is the left-to-right order in the flow bar: start label, date and
            // hour, end label, date and hour, the three buttons, then the sort label, list and
            // last two buttons.
            ustBar.Controls.AddRange(new Control[]
            {
                new Label { Text = va.aff.dw(), AutoSize = true, Font = new Font(va.aff.K(), 9f, FontStyle.Bold), Margin = new Padding(0, 9, 4, 0) },
                sayfa.dtpBas,
                sayfa.cmbBasSaat,
                new Label { Text = va.aff.bh(), AutoSize = true, Font = new Font(va.aff.K(), 9f, FontStyle.Bold), Margin = new Padding(0, 9, 4, 0) },
                sayfa.dtpBit,
                sayfa.cmbBitSaat,
                btnGoster,
                btnSecenekA,
                btnSecenekB,
                new Label { Text = va.aff.dX(), AutoSize = true, Font = new Font(va.aff.K(), 9f, FontStyle.Bold), Margin = new Padding(6, 9, 2, 0) },
                sayfa.cmbSiralama,
                btnIslem,
                btnIptal
            });

            // Özet kartları
            sayfa.tlpKartlar = new TableLayoutPanel
            {
                Dock = DockStyle.Top,
                Height = 110,
                ColumnCount = 5,
                RowCount = 1,
                Padding = new Padding(0, 6, 0, 6)
            };
            // Five equal 20 percent columns, one per summary card; the 110 px height minus 6 px
            // padding top and bottom leaves 98 px for the cards.
            for (int kolon = 0; kolon < 5; kolon++)
                sayfa.tlpKartlar.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20f));

            // Alt toplam bandı
            Panel altPanel = new Panel
            {
                Dock = DockStyle.Bottom,
                Height = 70,
                BackColor = Color.FromArgb(15, 23, 42),
                Padding = new Padding(16, 6, 16, 6)
            };
            // UseMnemonic false shows an ampersand in the text literally instead of turning it
            // into an access-key underline; the same applies to the net total label.
            sayfa.lblTabloOzetBilgi = new Label
            {
                Text = va.aff.dx(),
                Font = new Font(va.aff.K(), 9f, FontStyle.Bold),
                ForeColor = Color.FromArgb(56, 189, 248),
                Dock = DockStyle.Top,
                Height = 20,
                UseMnemonic = false
            };
            sayfa.lblTabloNetToplam = new Label
            {
                Text = va.aff.dY(),
                Font = new Font(va.aff.ah(), 10.5f, FontStyle.Bold),
                ForeColor = Color.FromArgb(74, 222, 128),
                Dock = DockStyle.Bottom,
                Height = 32,
                UseMnemonic = false
            };
            // The 70 px band minus 12 px padding leaves 58 px: 20 for the top summary line and 32
            // for the bottom net total, with 6 px between them.
            altPanel.Controls.Add(sayfa.lblTabloNetToplam);
            altPanel.Controls.Add(sayfa.lblTabloOzetBilgi);

            // Gövde: solda satış tablosu, sağda ürün toplamları
            TableLayoutPanel govde = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 2,
                RowCount = 1,
                BackColor = Color.FromArgb(226, 232, 240),
                Padding = new Padding(0, 2, 0, 4)
            };
            // At a body width of 1000 px, the sales side gets about 680 px and the product side
            // about 320, before margins.
            govde.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 68f));
            govde.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 32f));

            Panel solPanel = new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = Color.White,
                Margin = new Padding(0, 0, 6, 0),
                Padding = new Padding(10, 10, 10, 4)
            };
            // The sales grid gets no columns here, unlike the product grid below.
            sayfa.dgv = ModernGrid();
            solPanel.Controls.Add(sayfa.dgv);

            Panel sagPanel = new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = Color.White,
                Margin = new Padding(0),
                Padding = new Padding(10, 10, 10, 4)
            };
            Panel sagBaslikPanel = new Panel
            {
                Dock = DockStyle.Top,
                Height = 34,
                BackColor = Color.FromArgb(15, 23, 42),
                Padding = new Padding(10, 0, 10, 0)
            };
            sayfa.lblSagBaslik = new Label
            {
                Text = va.aff.dy(),
                Font = new Font(va.aff.K(), 8.5f, FontStyle.Bold),
                ForeColor = Color.FromArgb(250, 204, 21),
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleLeft
            };
            sagBaslikPanel.Controls.Add(sayfa.lblSagBaslik);

            sayfa.dgvUrunToplam = ModernGrid();
            // Columns are added under a name and then looked up by that same name to set
            // FillWeight, so each name must be identical in both calls. When the columns fill the
            // grid, weights of 150:85:85 give the first column 150 of 320, about 47 percent.
            sayfa.dgvUrunToplam.Columns.Add(va.aff.dZ(), va.aff.bc());
            sayfa.dgvUrunToplam.Columns[va.aff.dZ()].FillWeight = 150f;
            sayfa.dgvUrunToplam.Columns.Add(va.aff.dz(), va.aff.EA());
            sayfa.dgvUrunToplam.Columns[va.aff.dz()].FillWeight = 85f;
            sayfa.dgvUrunToplam.Columns.Add(va.aff.Ea(), va.aff.EB());
            sayfa.dgvUrunToplam.Columns[va.aff.Ea()].FillWeight = 85f;
            // Docking lays out later-added controls first, so the header, added after the grid,
            // claims the top strip and a docked grid takes what remains.
            sagPanel.Controls.Add(sayfa.dgvUrunToplam);
            sagPanel.Controls.Add(sagBaslikPanel);

            govde.Controls.Add(solPanel, 0, 0);
            govde.Controls.Add(sagPanel, 1, 0);

            // Every figure is zeroed before the first report runs, so it starts from a known
            // baseline.
            sayfa.sonNakitSatis = 0m;
            sayfa.sonKartSatis = 0m;
            sayfa.sonVeresiyeSatis = 0m;
            sayfa.sonTahsilat = 0m;
            sayfa.nakitTahsilat = 0m;
            sayfa.kartTahsilat = 0m;
            sayfa.havaleTahsilat = 0m;
            sayfa.sonGider = 0m;
            sayfa.sonNetKasa = 0m;
            sayfa.sonCiro = 0m;
            sayfa.sonNetKar = 0m;
            sayfa.sonFisSayisi = 0;

            // Handlers are attached only after all initial values are set, so building the page
            // raises none of them. These delegates are also what keep the page object alive after
            // this method returns.
            sayfa.dtpBas.ValueChanged += sayfa.BaslangicTarihi_Degisti;
            sayfa.dtpBit.ValueChanged += sayfa.BitisTarihi_Degisti;
            sayfa.cmbBasSaat.SelectedIndexChanged += sayfa.BaslangicSaati_Degisti;
            sayfa.cmbBitSaat.SelectedIndexChanged += sayfa.BitisSaati_Degisti;
            sayfa.cmbSiralama.SelectedIndexChanged += sayfa.Siralama_Degisti;
            btnGoster.Click += sayfa.Bugun_Click;
            btnSecenekA.Click += sayfa.Dun_Click;
            btnSecenekB.Click += sayfa.BuAy_Click;
            btnIslem.Click += sayfa.ZRaporuYazdir_Click;
            btnIptal.Click += (s, e) => KasaGiderCikisiFormuAc(sayfa.RaporuYenile);

            // The first report is produced for the default range before the page is added to the
            // panel.
            new KasaRaporu { dgv = sayfa.dgv }.KolonlariOlustur();
            sayfa.RaporuYenile();

            // Docking works in reverse of the add order. ustBar, added last, takes the top edge
            // first, then the cards sit below it and the totals band takes the bottom. govde,
            // added first, fills what is left; adding it later would let the fill body cover the
            // bars.
            pnlContent.Controls.Add(govde);
            pnlContent.Controls.Add(altPanel);
            pnlContent.Controls.Add(sayfa.tlpKartlar);
            pnlContent.Controls.Add(ustBar);
        }

        /// <summary>
        /// Follows the same pattern as the report page; the grid's handlers are wired by
        /// PersonelListesiniBagla.
        /// </summary>
        private void SayfaPersonelYetkiCiz()
        {
            var sayfa = new PersonelYetkiSayfasi();
            FlowLayoutPanel ustBar = UstBarOlustur();
            Button btnEkle = BarButon(va.aff.Eb(), RenkAktifTab, 190);
            Button btnYetkiDuzenle = BarButon(va.aff.EC(), RenkTuruncu, 180);
            Button btnSil = BarButon(va.aff.cw(), RenkKirmizi, 100);
            Button btnSistemLog = BarButon(va.aff.Ec(), RenkKoyuBar, 270);
            // Each click creates a new log viewer and shows it modally, blocking this form until
            // the viewer is closed.
            btnSistemLog.Click += (s, e) =>
            {
                using (var logForm = new SistemLogIzlemeForm())
                    logForm.ShowDialog();
            };
            ustBar.Controls.AddRange(new Control[] { btnEkle, btnYetkiDuzenle, btnSil, btnSistemLog });

            Panel icerik = new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = Color.White,
                Padding = new Padding(14)
            };
            sayfa.dgv = ModernGrid();
            // Uses the same name-keyed FillWeight lookup as the report page. The weights total
            // 535, so the last column gets 220 of 535, about 41 percent.
            sayfa.dgv.Columns.Add(va.aff.cX(), va.aff.cx());
            sayfa.dgv.Columns[va.aff.cX()].FillWeight = 35f;
            sayfa.dgv.Columns.Add(va.aff.ED(), va.aff.Ed());
            sayfa.dgv.Columns[va.aff.ED()].FillWeight = 85f;
            sayfa.dgv.Columns.Add(va.aff.Ds(), va.aff.EE());
            sayfa.dgv.Columns[va.aff.Ds()].FillWeight = 120f;
            // This column uses the same value for both its name and its header text.
            sayfa.dgv.Columns.Add(va.aff.Ee(), va.aff.Ee());
            sayfa.dgv.Columns[va.aff.Ee()].FillWeight = 75f;
            sayfa.dgv.Columns.Add(va.aff.Bf(), va.aff.EF());
            sayfa.dgv.Columns[va.aff.Bf()].FillWeight = 220f;

            // The grid is filled before it is added to the panel.
            PersonelListesiniBagla(sayfa.dgv, btnEkle, btnYetkiDuzenle, btnSil);

            // The fill content is added before the top bar, so the bar is docked first and the
            // content takes the remaining space.
            icerik.Controls.Add(sayfa.dgv);
            pnlContent.Controls.Add(icerik);
            pnlContent.Controls.Add(ustBar);
        }
    }
}
