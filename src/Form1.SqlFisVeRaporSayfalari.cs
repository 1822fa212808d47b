/*
 * Builds three pages of the main form: a receipt list for a chosen date range, a Z report view
 * with hour-level range pickers, summary cards, a detail grid and a per-product total grid, and a
 * staff and permission list. Each page method follows the same order. It creates a top bar with
 * UstBarOlustur, builds a grid from ModernGrid into the shared dgv field, wires handlers that call
 * that page's refresh methods, runs one first load, and then adds its panels to pnlContent. The
 * handlers read the dgv field when they fire, not when they are wired, so they act on whichever
 * grid dgv holds at that moment. All database access goes through BaglaGetir, with SQL text built
 * by string interpolation.
 */
using System;
using System.Drawing;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json;
using System.Windows.Forms;

namespace RalroRa

{
public partial class Form1 : Form
{
    // ==================== SATIŞ RAPORU VE FİŞ İŞLEMLERİ ====================
    private void SayfaSatisFisleriCiz()
    {
            // The handlers below call refresh methods through this alias. It is the same object as
            // this, so mixing toplar.X and plain X calls reaches the same state.
            var toplar = this; // Closure referansı
            FlowLayoutPanel barPanel = UstBarOlustur();

            // Both pickers start at today, so the first load shows only today's receipts. Value is
            // set in the initializer, before the ValueChanged handlers are attached, so building
            // the pickers triggers no refresh.
            var dtpBas = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 100, Font = new Font("Segoe UI", 9.5f), Value = DateTime.Today, Margin = new Padding(0, 5, 6, 0) };
            var dtpBit = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 100, Font = new Font("Segoe UI", 9.5f), Value = DateTime.Today, Margin = new Padding(0, 5, 8, 0) };
            Button btnBugun = BarButon("Bugün", Color.FromArgb(71, 85, 105), 65);
            Button btnDun = BarButon("Dün", Color.FromArgb(71, 85, 105), 55);
            Button btnTumuFis = BarButon("Tüm Fişler", RenkMor, 85);
            Button btnOdemeTuruDegistir = BarButon("🔄 Ödeme Türü Değiştir (Nakit/Kart/Cari)", RenkTuruncu, 280);
            Button btnFisBasGeri = BarButon("🖨️ Bilgi Fişi Bas", RenkAktifTab, 140);
            Button btnIade = BarButon("↩️ Fişi İptal / İade Al", RenkKirmizi, 165);

            // The order of this array is the left-to-right order of the bar's contents.
            barPanel.Controls.AddRange(new Control[] { new Label { Text = "📅 Başlangıç:", AutoSize = true, Font = new Font("Segoe UI", 9f, FontStyle.Bold), Margin = new Padding(0, 9, 4, 0) }, dtpBas, new Label { Text = "Bitiş:", AutoSize = true, Font = new Font("Segoe UI", 9f, FontStyle.Bold), Margin = new Padding(0, 9, 4, 0) }, dtpBit, btnBugun, btnDun, btnTumuFis, btnOdemeTuruDegistir, btnFisBasGeri, btnIade });

            Panel pnlTable = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(14) };

            dgv = ModernGrid();
            dgv.Columns.Add("ID", "No"); dgv.Columns["ID"].FillWeight = 35;
            dgv.Columns.Add("FisNo", "Fiş No"); dgv.Columns["FisNo"].FillWeight = 85;
            dgv.Columns.Add("Tarih", "Tarih / Saat"); dgv.Columns["Tarih"].FillWeight = 80;
            dgv.Columns.Add("Kasiyer", "Kasiyer"); dgv.Columns["Kasiyer"].FillWeight = 75;
            dgv.Columns.Add("Tur", "İşlem / Ödeme (Çift Tıkla Değiştir)"); dgv.Columns["Tur"].FillWeight = 95;
            dgv.Columns.Add("Musteri", "Müşteri"); dgv.Columns["Musteri"].FillWeight = 100;
            dgv.Columns.Add("Icerik", "Satılan Kalemler"); dgv.Columns["Icerik"].FillWeight = 150;
            dgv.Columns.Add("Tutar", "Net Tutar (₺)"); dgv.Columns["Tutar"].FillWeight = 80;

            dtpBas.ValueChanged += (s, e) => { toplar.FisleriListele(); };
            dtpBit.ValueChanged += (s, e) => { toplar.FisleriListele(); };
            // Setting the same value again does not raise ValueChanged, so the explicit
            // FisleriListele call is what refreshes when both pickers already show today. When
            // they differ, each changed picker also refreshes on its own.
            btnBugun.Click += (s, e) => { dtpBas.Value = dtpBit.Value = DateTime.Today; toplar.FisleriListele(); };
            btnDun.Click += (s, e) => { dtpBas.Value = dtpBit.Value = DateTime.Today.AddDays(-1); toplar.FisleriListele(); };
            // Despite the button text, the range is the last 365 days up to today, so older
            // receipts stay out of the list.
            btnTumuFis.Click += (s, e) => { dtpBas.Value = DateTime.Today.AddDays(-365); dtpBit.Value = DateTime.Today; toplar.FisleriListele(); };

            btnOdemeTuruDegistir.Click += (s, e) => {
                // The button and the grid double-click both pass dgv.CurrentRow, so they act on
                // the same row.
                OdemeTuruDegistir(dgv.CurrentRow);
            };
            dgv.CellDoubleClick += (s, e) => {
                // The handler ignores the event's row and column indices and uses CurrentRow
                // instead.
                OdemeTuruDegistir(dgv.CurrentRow);
            };

            btnFisBasGeri.Click += (s, e) => {
                if (dgv.SelectedRows.Count == 0) return;
                // The direct int cast needs the ID column to hold boxed int values; any other type
                // throws InvalidCastException.
                int fId = (int)dgv.SelectedRows[0].Cells["ID"].Value;
                // Rows[0] is read without a count check, so the selected ID must still exist in
                // tbl_Satislar. Column indices 0 to 4 below follow this SELECT order: FisNo,
                // Tarih, NetTutar, MusteriAdi, Kasiyer.
                var fisBilgi = BaglaGetir($"SELECT FisNo, Tarih, NetTutar, MusteriAdi, Kasiyer FROM tbl_Satislar WHERE ID = {fId}");
                
                // The preview receives the receipt's own fields together with the page's current
                // date range.
                Rapor_FisOnizleForm onizle = new Rapor_FisOnizleForm(
                    fId, 
                    fisBilgi.Rows[0][0].ToString()!, 
                    Convert.ToDateTime(fisBilgi.Rows[0][1]), 
                    Convert.ToDecimal(fisBilgi.Rows[0][2]), 
                    dtpBas.Value, 
                    dtpBit.Value, 
                    fisBilgi.Rows[0][3].ToString()!, 
                    fisBilgi.Rows[0][4].ToString()!
                );
                // Shown modally. The list is not reloaded afterwards, so the grid stays as it was.
                onizle.ShowDialog();
            };

            btnIade.Click += (s, e) =>
            {
                if (dgv.SelectedRows.Count == 0) return;
                // fNo is shown in the confirmation text and is also written into the account note
                // below.
                int fId = (int)dgv.SelectedRows[0].Cells["ID"].Value; string fNo = dgv.SelectedRows[0].Cells["FisNo"].Value.ToString()!;
                if (MessageBox.Show($"'{fNo}' nolu fiş tamamen iptal edilip stoklara (+) iade alınsın mı?\n\nHareket ekstrelerine 'İptal/Düzeltme' notu eklenerek şeffaf bir kayıt oluşturulur.", "İPTAL ONAYI", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // The customer name is read before sp_FisIptalEt runs, so the value used below
                    // is the one stored before the cancellation.
                    var d = BaglaGetir($"SELECT MusteriAdi FROM tbl_Satislar WHERE ID = {fId}");
                    string cAdi = d.Rows[0][0].ToString()!;
                    BaglaGetir($"EXEC sp_FisIptalEt {fId}");
                    
                    // No account note is written for an empty name or for the literal "Toptan
                    // Satış".
                    if (!string.IsNullOrEmpty(cAdi) && cAdi != "Toptan Satış")
                    {
                        // Single quotes are doubled to fit inside the N'' literals. Borc and
                        // Alacak are both 0, so this row adds a note and nothing to either sum.
                        BaglaGetir($"INSERT INTO tbl_CariHareketler (CariAdi, Tarih, Aciklama, Borc, Alacak) VALUES (N'{cAdi.Replace("'", "''")}', GETDATE(), N'Sistem: {fNo.Replace("'", "''")} nolu faturanın iptali, finansal değişimi limit hesabına entegre edildi.', 0, 0)");
                    }
                    // Reloads the receipt list, then raises the Click of mnu.
                    toplar.FisleriListele(); toplar.mnu.PerformClick(); 
                }
            };

            // The first load fills dgv before it is placed in the panel.
            toplar.FisleriListele();
            // The Fill panel is added before the bar. WinForms docks the control added last first,
            // so the table takes only the space the bar leaves.
            pnlTable.Controls.Add(dgv);
            pnlContent.Controls.Add(pnlTable);
            pnlContent.Controls.Add(barPanel);
    }

    // ==================== Z RAPORU ====================
    private void SayfaZRaporuCiz()
    {
        var toplar = this; // Closure referansı
        FlowLayoutPanel barPanel = UstBarOlustur();
        var dtpBas = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 100, Font = new Font("Segoe UI", 9.5f), Value = DateTime.Today, Margin = new Padding(0, 5, 4, 0) };
        var cmbBasSaat = new ComboBox { Width = 65, Font = new Font("Segoe UI", 9f, FontStyle.Bold), DropDownStyle = ComboBoxStyle.DropDownList, Margin = new Padding(0, 5, 8, 0) };
        // D2 pads the hour to two digits, for example 7 gives "07:00". The end combo uses ":59",
        // so index 0 and index 23 together span 00:00 to 23:59.
        for (int s = 0; s < 24; s++) cmbBasSaat.Items.Add($"{s:D2}:00");
        cmbBasSaat.SelectedIndex = 0;

        var dtpBit = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 100, Font = new Font("Segoe UI", 9.5f), Value = DateTime.Today, Margin = new Padding(0, 5, 4, 0) };
        var cmbBitSaat = new ComboBox { Width = 65, Font = new Font("Segoe UI", 9f, FontStyle.Bold), DropDownStyle = ComboBoxStyle.DropDownList, Margin = new Padding(0, 5, 10, 0) };
        for (int s = 0; s < 24; s++) cmbBitSaat.Items.Add($"{s:D2}:59");
        cmbBitSaat.SelectedIndex = 23;

        Button btnBugun = BarButon("Bugün", RenkAktifTab, 65), btnDun = BarButon("Dün", Color.FromArgb(71, 85, 105), 55), btnBuAy = BarButon("Bu Ay", Color.FromArgb(71, 85, 105), 65);
            
        // cmbSiralama is a field with seven choices; index 0 is the default. Changing it refreshes
        // only the table, not the cards.
        cmbSiralama = new ComboBox { Width = 185, Font = new Font("Segoe UI", 9f, FontStyle.Bold), DropDownStyle = ComboBoxStyle.DropDownList, Margin = new Padding(4, 5, 8, 0) };
        cmbSiralama.Items.AddRange(new object[] { "🕒 Saat (Yeni > Eski)", "🕒 Saat (Eski > Yeni)", "🔤 Ürün Adı (A -> Z)", "🔤 Ürün Adı (Z -> A)", "📦 Miktar (Çok -> Az)", "💰 Tutar (Yüksek -> Düşük)", "📊 Ürünleri Birleştir (Toplam)" });
        cmbSiralama.SelectedIndex = 0;

        Button btnZRaporBas = BarButon("🖨️ Z Raporu", RenkKoyuBar, 105);
        Button btnGiderGir = BarButon("📤 Gider", RenkKirmizi, 80);

        barPanel.Controls.AddRange(new Control[] { new Label { Text = "📅 Tarih:", AutoSize = true, Font = new Font("Segoe UI", 9f, FontStyle.Bold), Margin = new Padding(0, 9, 4, 0) }, dtpBas, cmbBasSaat, new Label { Text = "-", AutoSize = true, Font = new Font("Segoe UI", 9f, FontStyle.Bold), Margin = new Padding(0, 9, 4, 0) }, dtpBit, cmbBitSaat, btnBugun, btnDun, btnBuAy, new Label { Text = "Sırala:", AutoSize = true, Font = new Font("Segoe UI", 9f, FontStyle.Bold), Margin = new Padding(6, 9, 2, 0) }, cmbSiralama, btnZRaporBas, btnGiderGir });

        // Five columns at 20 percent each share the card strip equally.
        tlpKartlar = new TableLayoutPanel { Dock = DockStyle.Top, Height = 110, ColumnCount = 5, RowCount = 1, Padding = new Padding(0, 6, 0, 6) };
        for (int i = 0; i < 5; i++) tlpKartlar.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20));

        Panel info = new Panel { Dock = DockStyle.Bottom, Height = 70, BackColor = Color.FromArgb(15, 23, 42), Padding = new Padding(16, 6, 16, 6) };
        lblTabloOzetBilgi = new Label { Text = "Toplam Bölüm Özeti", Font = new Font("Segoe UI", 9f, FontStyle.Bold), ForeColor = Color.FromArgb(56, 189, 248), Dock = DockStyle.Top, Height = 20, UseMnemonic = false };
        // UseMnemonic is false, so an '&' in the totals text is drawn literally and not taken as
        // an access key.
        lblTabloNetToplam = new Label { Text = "NAKİT KASA: 0₺ | TOPLAM POS: 0₺ | TOPLAM TAH.: 0₺ | GENEL TOPLAM: 0₺", Font = new Font("Consolas", 10.5f, FontStyle.Bold), ForeColor = Color.FromArgb(74, 222, 128), Dock = DockStyle.Bottom, Height = 32, UseMnemonic = false };
        info.Controls.Add(lblTabloNetToplam); info.Controls.Add(lblTabloOzetBilgi);

        TableLayoutPanel bolunmusTablo = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1, BackColor = Color.FromArgb(226, 232, 240), Padding = new Padding(0, 2, 0, 4) };
        // The detail grid gets 68 percent of the width and the product totals get 32 percent.
        bolunmusTablo.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 68));
        bolunmusTablo.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 32));

        Panel panelSolDetayli = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Margin = new Padding(0, 0, 6, 0), Padding = new Padding(10, 10, 10, 4) };
        dgv = ModernGrid();
        panelSolDetayli.Controls.Add(dgv);

        Panel panelSagUrun = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Margin = new Padding(0), Padding = new Padding(10, 10, 10, 4) };
        Panel sagBaslikPanel = new Panel { Dock = DockStyle.Top, Height = 34, BackColor = Color.FromArgb(15, 23, 42), Padding = new Padding(10, 0, 10, 0) };
        lblSagBaslik = new Label { Text = "📦 ÜRÜN BAZLI TOPLAM SATIŞ MİKTARLARI", Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), ForeColor = Color.FromArgb(250, 204, 21), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
        sagBaslikPanel.Controls.Add(lblSagBaslik);

        dgvUrunToplam = ModernGrid();
        dgvUrunToplam.Columns.Add("Urun", "Satılan Ürün Adı"); dgvUrunToplam.Columns["Urun"].FillWeight = 150;
        dgvUrunToplam.Columns.Add("TopMiktar", "Toplam Miktar"); dgvUrunToplam.Columns["TopMiktar"].FillWeight = 85;
        dgvUrunToplam.Columns.Add("TopTutar", "Toplam ₺"); dgvUrunToplam.Columns["TopTutar"].FillWeight = 85;
        panelSagUrun.Controls.Add(dgvUrunToplam);
        // The grid is added before its header panel, so the header docks first at the top and the
        // grid fills the rest.
        panelSagUrun.Controls.Add(sagBaslikPanel);

        bolunmusTablo.Controls.Add(panelSolDetayli, 0, 0);
        bolunmusTablo.Controls.Add(panelSagUrun, 1, 0);

        // Date and hour changes recompute the cards and then refill the table, in that order.
        dtpBas.ValueChanged += (s, e) => { toplar.ozetKartlariniHesapla(); toplar.z5TablosunuDoldur(); };
        dtpBit.ValueChanged += (s, e) => { toplar.ozetKartlariniHesapla(); toplar.z5TablosunuDoldur(); };
        cmbBasSaat.SelectedIndexChanged += (s, e) => { toplar.ozetKartlariniHesapla(); toplar.z5TablosunuDoldur(); };
        cmbBitSaat.SelectedIndexChanged += (s, e) => { toplar.ozetKartlariniHesapla(); toplar.z5TablosunuDoldur(); };
        cmbSiralama.SelectedIndexChanged += (s, e) => toplar.z5TablosunuDoldur();

        // Resetting the hours to indexes 0 and 23 restores the full-day span. Handlers on the
        // changed controls may refresh first, and the explicit pair at the end always runs.
        btnBugun.Click += (s, e) => { dtpBas.Value = dtpBit.Value = DateTime.Today; cmbBasSaat.SelectedIndex = 0; cmbBitSaat.SelectedIndex = 23; toplar.ozetKartlariniHesapla(); toplar.z5TablosunuDoldur(); };
        btnDun.Click += (s, e) => { dtpBas.Value = dtpBit.Value = DateTime.Today.AddDays(-1); cmbBasSaat.SelectedIndex = 0; cmbBitSaat.SelectedIndex = 23; toplar.ozetKartlariniHesapla(); toplar.z5TablosunuDoldur(); };
        // Goes from the first day of the current month to today; on the 15th that is the 1st to
        // the 15th, with the hours reset to the full day.
        btnBuAy.Click += (s, e) => { dtpBas.Value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1); dtpBit.Value = DateTime.Today; cmbBasSaat.SelectedIndex = 0; cmbBitSaat.SelectedIndex = 23; toplar.ozetKartlariniHesapla(); toplar.z5TablosunuDoldur(); };
        // Runs grafikCiz, paraCiz and gecKart in that order; gecKart receives pnlZGecmisListesi
        // with the null-forgiving operator.
        btnZRaporBas.Click += (s, e) => { toplar.grafikCiz(); toplar.paraCiz(); toplar.gecKart(toplar.pnlZGecmisListesi!); toplar.nKartKucult.Text = "³"; };
        // The totals refresh only after the modal expense form closes, so any expense entered
        // there is included.
        btnGiderGir.Click += (s, e) => { new GiderGirForm().ShowDialog(); toplar.ozetKartlariniHesapla(); toplar.z5TablosunuDoldur(); };

        // Zeroes every cached total and the receipt count before the first computation, so no
        // values from an earlier visit to the page remain.
        sonNakitSatis = sonKartSatis = sonVeresiyeSatis = sonTahsilat = nakitTahsilat = kartTahsilat = havaleTahsilat = sonGider = sonNetKasa = sonCiro = sonNetKar = 0; sonFisSayisi = 0;
        ozetKartlariniHesapla(); z5TablosunuDoldur();

        // Added in this order, the bar docks first, then the card strip and the bottom info panel.
        // The split table fills the space left between them.
        pnlContent.Controls.Add(bolunmusTablo); pnlContent.Controls.Add(info); pnlContent.Controls.Add(tlpKartlar); pnlContent.Controls.Add(barPanel);
    }
    

    // ==================== PERSONEL VE YETKİLENDİRME MODÜLÜ ====================
    private void SayfaPersonelYetkiCiz()
    {
        FlowLayoutPanel barPanel = UstBarOlustur();
        Button btnEkle = BarButon("➕ Yeni Personel Ekle", RenkAktifTab, 190);
        Button btnDuzenle = BarButon("✏️ Yetkileri Düzenle", RenkTuruncu, 180);
        Button btnSil = BarButon("🗑️ Sil", RenkKirmizi, 100);
        
        // KASİYER GÖZETİM VE GÜVENLİĞİ
        Button btnKasiyerLog = BarButon("🕵️ Kasiyer Hareket & Denetim Logları", RenkKoyuBar, 270);
        // The log form opens modally and nothing on this page reloads after it closes.
        btnKasiyerLog.Click += (s, e) => { new SistemLogIzlemeForm().ShowDialog(); };

        barPanel.Controls.AddRange(new Control[] { btnEkle, btnDuzenle, btnSil, btnKasiyerLog });

        Panel pnlTable = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(14) };
        dgv = ModernGrid();
        dgv.Columns.Add("ID", "No"); dgv.Columns["ID"].FillWeight = 35;
        dgv.Columns.Add("KullaniciAdi", "Kullanıcı Adı"); dgv.Columns["KullaniciAdi"].FillWeight = 85;
        dgv.Columns.Add("AdSoyad", "Adı Soyadı"); dgv.Columns["AdSoyad"].FillWeight = 120;
        dgv.Columns.Add("Rol", "Rol"); dgv.Columns["Rol"].FillWeight = 75;
        dgv.Columns.Add("Yetkiler", "Tanımlı Yetkiler"); dgv.Columns["Yetkiler"].FillWeight = 220;

        // The list reloads after the form closes, whether or not a staff member was saved.
        btnEkle.Click += (s, e) => { new PersonelYetkiForm().ShowDialog(); personelleriListele(); };
        // The selected ID goes to the form's constructor; with no selection nothing opens.
        btnDuzenle.Click += (s, e) => { if (dgv.SelectedRows.Count == 0) return; new PersonelYetkiForm((int)dgv.SelectedRows[0].Cells["ID"].Value).ShowDialog(); personelleriListele(); };
        // Deletes by PersonelID, taken from the grid's ID column, then reloads; nothing happens
        // when no row is selected.
        btnSil.Click += (s, e) => { if (dgv.SelectedRows.Count > 0) { BaglaGetir($"DELETE FROM tbl_Personeller WHERE PersonelID = {(int)dgv.SelectedRows[0].Cells["ID"].Value}"); personelleriListele(); } };
        personelleriListele();
        // The Fill panel is added before the bar, so the bar is docked first and the table fills
        // the rest.
        pnlTable.Controls.Add(dgv);
        pnlContent.Controls.Add(pnlTable); pnlContent.Controls.Add(barPanel);
    }
}
}
