/*
 * Builds the product-and-stock page and the label-printing page inside pnlContent, creating every
 * control in code. Each page creates one helper object, UrunSayfasi or EtiketSayfasi, gives it the
 * controls it needs and wires their events to its methods. The page's changing state therefore
 * lives in that helper and in the locals captured by the lambdas. Both methods fill the helper
 * before wiring events, run the first listing only after wiring, and add the finished panels to
 * pnlContent last.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Net.Http;
using System.Text.Json;
using System.Drawing;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        private void SayfaUrunStokCiz()
        {
            TableLayoutPanel altToolbar = new TableLayoutPanel { Dock = DockStyle.Top, Height = 54, BackColor = Color.White, Padding = new Padding(8), ColumnCount = 9, RowCount = 1 };
            // These percentages sum to 100. There is one entry per column, matching ColumnCount =
            // 9 and the nine controls placed below.
            float[] pcts = { 18f, 11f, 11f, 10f, 10f, 10f, 13f, 10f, 7f };
            foreach (var p in pcts) altToolbar.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, p));

            TextBox txtAra = new TextBox { PlaceholderText = "🔍 Barkod, ürün veya reyon ara...", Dock = DockStyle.Fill, Font = new Font("Segoe UI", 10f), Margin = new Padding(0, 3, 6, 3) };
            Button btnKritik = GridButon("🚨 Azalanlar", Color.FromArgb(190, 18, 60));
            Button btnYeni = GridButon("➕ Ürün Ekle", RenkAktifTab);
            Button btnDuzenle = GridButon("✏️ Düzenle", RenkTuruncu);
            Button btnReyon = GridButon("🗂️ Reyonlar", RenkTeal);
            Button btnToplu = GridButon("📈 Zam/İnd.", RenkMor);
            Button btnIceriAktar = GridButon("📥 İçeri Aktar", RenkYesil);
            Button btnExcel = GridButon("📤 Excel Çıktı", Color.FromArgb(51, 65, 85));
            Button btnSil = GridButon("🗑️ Sil", RenkKirmizi);

            altToolbar.Controls.Add(txtAra, 0, 0); altToolbar.Controls.Add(btnKritik, 1, 0); altToolbar.Controls.Add(btnYeni, 2, 0); altToolbar.Controls.Add(btnDuzenle, 3, 0);
            altToolbar.Controls.Add(btnReyon, 4, 0); altToolbar.Controls.Add(btnToplu, 5, 0); altToolbar.Controls.Add(btnIceriAktar, 6, 0); altToolbar.Controls.Add(btnExcel, 7, 0);
            altToolbar.Controls.Add(btnSil, 8, 0);

            Panel tableCard = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(14) };
            DataGridView dgvList = ModernGrid();
            // UrunSayfasi looks up the "ID" and "Stok" cells by name, so these column names must
            // not change. Its Listele also adds row values in this exact column order. FillWeight
            // values only set relative widths.
            dgvList.Columns.Add("ID", "No"); dgvList.Columns["ID"].FillWeight = 35f;
            dgvList.Columns.Add("Barkod", "Barkod No"); dgvList.Columns["Barkod"].FillWeight = 85f;
            dgvList.Columns.Add("Kategori", "Reyon / Kategori"); dgvList.Columns["Kategori"].FillWeight = 95f;
            dgvList.Columns.Add("Ad", "Ürün Adı"); dgvList.Columns["Ad"].FillWeight = 155f;
            dgvList.Columns.Add("Alis", "Alış Fiyatı"); dgvList.Columns["Alis"].FillWeight = 70f;
            dgvList.Columns.Add("AlisKdv", "Alış KDV"); dgvList.Columns["AlisKdv"].FillWeight = 52f;
            dgvList.Columns.Add("Satis", "Satış Fiyatı"); dgvList.Columns["Satis"].FillWeight = 75f;
            dgvList.Columns.Add("SatisKdv", "Satış KDV"); dgvList.Columns["SatisKdv"].FillWeight = 52f;
            dgvList.Columns.Add("Stok", "Stok Miktarı"); dgvList.Columns["Stok"].FillWeight = 80f;

            // Liste, azalanlar süzgeci (bayrak kapanışta durur) ve açılan pencereler ürün sayfasının kapanışı UrunSayfasi'ndan gelir.
            UrunSayfasi sayfa = new UrunSayfasi { dgv = dgvList, txtAra = txtAra, btnKritik = btnKritik, form = this };
            btnKritik.Click += sayfa.KritikFiltreDegistir;
            dgvList.CellDoubleClick += sayfa.UrunHucreCiftTik;
            txtAra.TextChanged += sayfa.Ara;
            btnYeni.Click += sayfa.UrunEkle;
            // The edit button warns when nothing is selected. A double-click goes straight to
            // UrunHucreCiftTik, which does nothing silently when there is no selection.
            btnDuzenle.Click += (s, e) => {
                if (dgvList.SelectedRows.Count == 0) { MessageBox.Show("Lütfen düzenlenecek üründen birine tıklayın.", "Uyarı"); return; }
                sayfa.UrunDuzenle(s, e);
            };
            btnReyon.Click += sayfa.KategoriYonetimi;
            btnToplu.Click += sayfa.TopluZam;
            btnIceriAktar.Click += sayfa.DisaridanAktar;
            btnExcel.Click += (s, e) => {
                // The file name carries today's date in yyyyMMdd form.
                SaveFileDialog sfd = new SaveFileDialog { Filter = "Excel CSV (*.csv)|*.csv", FileName = $"UrunListesi_{DateTime.Now:yyyyMMdd}.csv" };
                if (sfd.ShowDialog() == DialogResult.OK) {
                    // Fields are separated by semicolons. Every product in the data is exported,
                    // whatever the search box or critical filter currently shows.
                    StringBuilder sb = new StringBuilder("Barkod;UrunAdi;Kategori;Birim;AlisFiyati;SatisFiyati;StokMiktari\n");
                    foreach (var u in MarketVeritabani.Veri.Urunler) sb.AppendLine($"{u.Barkod};{u.UrunAdi};{u.Kategori};{u.Birim};{u.AlisFiyati:0.##};{u.SatisFiyati:0.##};{u.StokMiktari:0.##}");
                    // Encoding.UTF8 writes a byte-order mark, which lets spreadsheet programs read
                    // Turkish letters correctly.
                    System.IO.File.WriteAllText(sfd.FileName, sb.ToString(), Encoding.UTF8);
                    MessageBox.Show("Ürünler Excel (CSV) formatında dışa aktarıldı!", "Örnek Yazılım");
                }
            };
            btnSil.Click += (s, e) => {
                if (dgvList.SelectedRows.Count == 0) { MessageBox.Show("Silmek için ürün seçin.", "Uyarı"); return; }
                sayfa.UrunSil(s, e);
            };

            // The first listing runs only after the helper and all handlers are ready.
            sayfa.Listele();
            tableCard.Controls.Add(dgvList);
            // With docking, the control added last is docked first. altToolbar therefore takes the
            // top strip, and tableCard fills what remains.
            pnlContent.Controls.Add(tableCard);
            pnlContent.Controls.Add(altToolbar);
        }

        // ETIKET
        private void SayfaEtiketBasimStudyosuCiz()
        {
            // Two columns split the page 54/46 between the product list on the left and the
            // settings and preview on the right.
            TableLayoutPanel container = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1 };
            container.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 54f));
            container.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 46f));

            Panel leftPanel = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Margin = new Padding(0, 0, 10, 0), Padding = new Padding(15) };
            TextBox txtAra = new TextBox { PlaceholderText = "🔍 Barkod veya ürün adı ara...", Dock = DockStyle.Top, Font = new Font("Segoe UI", 10.5f) };
            DataGridView dgvUrun = ModernGrid();
            dgvUrun.Columns.Add("ID", "No"); dgvUrun.Columns["ID"].FillWeight = 35f;
            dgvUrun.Columns.Add("Barkod", "Barkod"); dgvUrun.Columns["Barkod"].FillWeight = 85f;
            dgvUrun.Columns.Add("Ad", "Ürün Adı"); dgvUrun.Columns["Ad"].FillWeight = 150f;
            dgvUrun.Columns.Add("Fiyat", "Satış Fiyatı"); dgvUrun.Columns["Fiyat"].FillWeight = 75f;

            Panel rightPanel = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(20) };

            ComboBox cmbSablon = new ComboBox { Location = new Point(165, 49), Width = 295, Font = new Font("Segoe UI", 9.5f), DropDownStyle = ComboBoxStyle.DropDownList };
            // The item order sets SelectedIndex, which EtiketSayfasi maps to its drawing sizes.
            // The last two items share one size set.
            cmbSablon.Items.AddRange(new object[] { "Ürün Barkod Etiketi (40x20mm - Standart)", "Ürün Barkod Etiketi (50x30mm - Orta)", "Standart Market Raf Etiketi (80x40mm)", "Büyük Kampanya Etiketi (A6)" });
            cmbSablon.SelectedIndex = 0;

            ComboBox cmbRenk = new ComboBox { Location = new Point(165, 89), Width = 295, Font = new Font("Segoe UI", 9.5f), DropDownStyle = ComboBoxStyle.DropDownList };
            // The item order must match the colour choice in EtiketSayfasi: 0 is white, 1 is
            // yellow, 2 is orange.
            cmbRenk.Items.AddRange(new object[] { "Beyaz Standart Zemin (#FFFFFF)", "Sarı Kampanya Zemini (#FEF08A)", "Turuncu Fırsat Zemini (#FED7AA)" });
            cmbRenk.SelectedIndex = 0;

            // The count passed to the preview dialog is limited here to 1 through 500.
            NumericUpDown nudAdet = new NumericUpDown { Location = new Point(165, 129), Width = 110, Font = new Font("Segoe UI", 10.5f, FontStyle.Bold), Minimum = 1, Maximum = 500, Value = 1 };
            CheckBox chkBarkodCizgi = new CheckBox { Text = "Gerçek Barkod Çizgisi (Code128)", Location = new Point(20, 168), AutoSize = true, Checked = true, Font = new Font("Segoe UI", 9f, FontStyle.Bold) };
            CheckBox chkKdvGoster = new CheckBox { Text = "Birim ve Tarih Göster (Raf Etiketi)", Location = new Point(235, 168), AutoSize = true, Checked = true, Font = new Font("Segoe UI", 9f, FontStyle.Bold) };

            // The first product in the data, or null when there are none, so the preview shows
            // something before any row is picked.
            MarketUrun? seciliUrunEtiket = MarketVeritabani.Veri.Urunler.FirstOrDefault();
            // Liste ve yazdırma etiket sayfasının kapanışı EtiketSayfasi'ndan gelir (renk kodları ProfesyonelEtiketCiz'inkilerle aynı).
            EtiketSayfasi sayfa = new EtiketSayfasi { seciliUrun = seciliUrunEtiket, cmbRenk = cmbRenk, cmbSablon = cmbSablon, form = this, chkBarkodCizgi = chkBarkodCizgi, chkKdvGoster = chkKdvGoster, dgv = dgvUrun, txtAra = txtAra, nudAdet = nudAdet };

            Panel pnlOnizleme = new Panel { Location = new Point(20, 205), Size = new Size(440, 215), BackColor = RenkArkaPlan, BorderStyle = BorderStyle.FixedSingle };
            // pnlOnizleme is created after the helper and assigned here. This has to happen before
            // UrunleriListele runs, because that call repaints the panel through the helper.
            sayfa.pnlOnizleme = pnlOnizleme;
            pnlOnizleme.Paint += sayfa.OnizlemeCiz;

            // Eventlar
            dgvUrun.SelectionChanged += sayfa.SecimDegisti;
            // These lambdas repaint the panel directly. OnizlemeCiz then reads the new values.
            cmbRenk.SelectedIndexChanged += (s, e) => pnlOnizleme.Invalidate();
            cmbSablon.SelectedIndexChanged += (s, e) => pnlOnizleme.Invalidate();
            chkBarkodCizgi.CheckedChanged += (s, e) => pnlOnizleme.Invalidate();
            chkKdvGoster.CheckedChanged += (s, e) => pnlOnizleme.Invalidate();
            txtAra.TextChanged += sayfa.Ara;

            Button btnYazdirSecili = new Button
            {
                Text = "🖨️ SEÇİLİ ÜRÜN İÇİN BARKOD / ETİKET YAZDIR",
                Location = new Point(20, 438),
                Size = new Size(440, 48),
                BackColor = RenkAktifTab,
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 10.5f, FontStyle.Bold)
            };
            btnYazdirSecili.FlatStyle = FlatStyle.Flat;
            btnYazdirSecili.Cursor = Cursors.Hand;
            btnYazdirSecili.FlatAppearance.BorderSize = 0;
            btnYazdirSecili.Click += sayfa.OnizlemeAc;

            Button btnToplu = new Button
            {
                Text = "📋 STOKTAKİ TÜM ÜRÜNLERE TOPLU RAF ETİKETİ BAS (A4)",
                Location = new Point(20, 496),
                Size = new Size(440, 44),
                BackColor = RenkTeal,
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 9.5f, FontStyle.Bold)
            };
            btnToplu.FlatStyle = FlatStyle.Flat;
            btnToplu.Cursor = Cursors.Hand;
            btnToplu.FlatAppearance.BorderSize = 0;
            btnToplu.Click += sayfa.TopluRafEtiketiBas;

            // An empty filter lists up to 100 products and then reads the selection once.
            sayfa.UrunleriListele("");

            leftPanel.Controls.Add(dgvUrun);
            leftPanel.Controls.Add(txtAra);
            // Docking runs in reverse order of adding. The label docks at the very top, the search
            // box sits below it, and the grid fills the rest.
            leftPanel.Controls.Add(new Label { Text = "📦 1. Adım: Barkodu/Etiketi Basılacak Ürünü Seçin", Font = new Font("Segoe UI", 11f, FontStyle.Bold), Dock = DockStyle.Top, Height = 30 });

            // Controls in the right panel use fixed positions. Each caption's y value lines up
            // with the control beside it.
            rightPanel.Controls.AddRange(new Control[] { new Label { Text = "🏷️ 2. Adım: Barkod & Etiket Tasarımı ve Canlı Önizleme", Font = new Font("Segoe UI", 11f, FontStyle.Bold), Location = new Point(20, 15), AutoSize = true }, new Label { Text = "Etiket Şablonu:", Location = new Point(20, 52), AutoSize = true, Font = new Font("Segoe UI", 9.5f, FontStyle.Bold) }, cmbSablon, new Label { Text = "Zemin Rengi:", Location = new Point(20, 92), AutoSize = true, Font = new Font("Segoe UI", 9.5f, FontStyle.Bold) }, cmbRenk, new Label { Text = "Etiket Adedi:", Location = new Point(20, 132), AutoSize = true, Font = new Font("Segoe UI", 9.5f, FontStyle.Bold) }, nudAdet, chkBarkodCizgi, chkKdvGoster, pnlOnizleme, btnYazdirSecili, btnToplu });

            container.Controls.Add(leftPanel, 0, 0);
            container.Controls.Add(rightPanel, 1, 0);

            pnlContent.Controls.Add(container);
        }

    }
}
