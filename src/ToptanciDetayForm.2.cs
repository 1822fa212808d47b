/*
 * Shows one wholesaler's account statement: a header with contact details and totals, a bar of six
 * action buttons, and a grid listing every movement recorded for that wholesaler. A single refresh
 * delegate rebuilds everything from MarketVeritabani.Veri. It walks the wholesaler's movements in
 * chronological order to compute a running balance, writes the final balance back onto the
 * wholesaler, calls MarketVeritabani.Kaydet, and then fills the grid newest first. Each button
 * either opens a dialog that edits the shared data and refreshes only on OK, or deletes records
 * and then refreshes or closes.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Media;
using System.Windows.Forms;

namespace RalroRa
{
    public class ToptanciDetayForm : Form
    {
        /// <summary>
        /// The passed wholesaler object is captured by every lambda below and is modified in place:
        /// the refresh sets its Borcumuz, and the full delete removes it from the shared list.
        /// </summary>
        public ToptanciDetayForm(Toptanci top)
        {
            this.Text = $"{top.FirmaAdi} - Toptancı Ekstresi | ÖRNEK YAZILIM";
            this.Size = new Size(1080, 650);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.BackColor = Form1.RenkArkaPlan;

            Panel pnlUst = new Panel { Dock = DockStyle.Top, Height = 76, BackColor = Color.FromArgb(30, 41, 59), Padding = new Padding(16, 8, 16, 8) };
            TableLayoutPanel ust = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 1 };
            ust.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 35f));
            ust.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30f));
            ust.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 35f));

            Label lblBaslik = new Label { Text = $"🏢 {top.FirmaAdi}\n👤 {top.Yetkili}  |  📞 {top.Telefon}", Font = new Font("Segoe UI", 9.5f, FontStyle.Bold), ForeColor = Color.White, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, UseMnemonic = false };
            // This placeholder text and the initial balance text on the next label are replaced by
            // the refresh call near the end of the constructor, before the form is shown.
            Label lblAltOzet = new Label { Text = "Toplam Alım: 0,00 ₺\nToplam Ödenen: 0,00 ₺", Font = new Font("Segoe UI", 9f, FontStyle.Bold), ForeColor = Color.FromArgb(56, 189, 248), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, UseMnemonic = false };
            Label lblBakiye = new Label { Text = $"KALAN BORÇ: {top.Borcumuz:N2} ₺", Font = new Font("Consolas", 16f, FontStyle.Bold), ForeColor = Color.FromArgb(250, 204, 21), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleRight, UseMnemonic = false };
            ust.Controls.Add(lblBaslik, 0, 0);
            ust.Controls.Add(lblAltOzet, 1, 0);
            ust.Controls.Add(lblBakiye, 2, 0);
            pnlUst.Controls.Add(ust);

            TableLayoutPanel pnlButonlar = new TableLayoutPanel { Dock = DockStyle.Top, Height = 52, BackColor = Color.White, Padding = new Padding(10, 6, 10, 6), ColumnCount = 6, RowCount = 1 };
            // Six columns at an equal percentage give the six buttons the same width as the form
            // resizes.
            for (int i = 0; i < 6; i++) pnlButonlar.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 16.66f));

            Button btnMalAl = ButonOlustur("📦 STOKLU MAL AL", Form1.RenkYesil);
            Button btnBorcEkle = ButonOlustur("📄 BORÇ / FATURA EKLE", Form1.RenkMor);
            Button btnOde = ButonOlustur("💸 ÖDEME YAP", Form1.RenkTuruncu);
            Button btnDuzenle = ButonOlustur("✏️ FİRMA DÜZENLE", Form1.RenkAktifTab);
            Button btnSatirSil = ButonOlustur("🗑️ SEÇİLİ SATIRI SİL", Form1.RenkKirmizi);
            Button btnTopSil = ButonOlustur("⚠️ TOPTANCIYI SİL", Color.FromArgb(71, 85, 105));

            pnlButonlar.Controls.Add(btnMalAl, 0, 0);
            pnlButonlar.Controls.Add(btnBorcEkle, 1, 0);
            pnlButonlar.Controls.Add(btnOde, 2, 0);
            pnlButonlar.Controls.Add(btnDuzenle, 3, 0);
            pnlButonlar.Controls.Add(btnSatirSil, 4, 0);
            pnlButonlar.Controls.Add(btnTopSil, 5, 0);

            DataGridView dgv = new DataGridView { Dock = DockStyle.Fill, BackgroundColor = Color.White, BorderStyle = BorderStyle.None, AllowUserToAddRows = false, ReadOnly = true, RowHeadersVisible = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, RowTemplate = { Height = 36 }, EnableHeadersVisualStyles = false };
            dgv.ColumnHeadersDefaultCellStyle.BackColor = Form1.RenkTabloBaslik;
            dgv.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            dgv.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI", 9.5f, FontStyle.Bold);
            dgv.ColumnHeadersHeight = 38;
            dgv.DefaultCellStyle.Font = new Font("Segoe UI", 9.5f, FontStyle.Bold);
            // The hidden ID column holds each movement's ID; row deletion reads it back to find
            // the record.
            dgv.Columns.Add("ID", "ID"); dgv.Columns["ID"].Visible = false;
            dgv.Columns.Add("Tarih", "Tarih"); dgv.Columns["Tarih"].FillWeight = 65f;
            dgv.Columns.Add("Islem", "İşlem Türü"); dgv.Columns["Islem"].FillWeight = 85f;
            dgv.Columns.Add("Detay", "Fatura / Ödeme Detayı"); dgv.Columns["Detay"].FillWeight = 150f;
            dgv.Columns.Add("Tutar", "İşlem Tutarı"); dgv.Columns["Tutar"].FillWeight = 65f;
            dgv.Columns.Add("Bakiye", "Yürüyen Borç"); dgv.Columns["Bakiye"].FillWeight = 65f;

            // Because this rebuilds the grid and totals from scratch, calling it after any change
            // keeps the header, the stored balance and the rows consistent.
            Action yenile = () => {
                dgv.Rows.Clear();
                lblBaslik.Text = $"🏢 {top.FirmaAdi}\n👤 Yetkili: {top.Yetkili}  |  📞 Tel: {top.Telefon}";
                // Sorting by date and then by ID gives movements with the same timestamp a fixed
                // order, so the running balance comes out the same on every refresh.
                var islemler = MarketVeritabani.Veri.ToptanciHareketleri.Where(x => x.ToptanciID == top.ID).OrderBy(x => x.Tarih).ThenBy(x => x.ID).ToList();
                decimal topBorc = 0, topOdeme = 0, yBakiye = 0;
                var listSirali = new System.Collections.Generic.List<(ToptanciHareket item, bool isOdeme, decimal calcYurum)>();
                foreach (var x in islemler)
                {
                    // A movement whose type contains "Ödeme", "İade" or "İskonto"
                    // (case-insensitive) lowers the debt, and any other type raises it. For
                    // example, a 1,000 purchase followed by a 400 payment gives running balances
                    // of 1,000 and then 600, with totals of 1,000 bought and 400 paid.
                    bool isOdeme = x.IslemTuru.Contains("Ödeme", StringComparison.OrdinalIgnoreCase) || x.IslemTuru.Contains("İade", StringComparison.OrdinalIgnoreCase) || x.IslemTuru.Contains("İskonto", StringComparison.OrdinalIgnoreCase);
                    if (isOdeme) { topOdeme += x.Tutar; yBakiye -= x.Tutar; }
                    else { topBorc += x.Tutar; yBakiye += x.Tutar; }
                    listSirali.Add((x, isOdeme, yBakiye));
                }

                // The stored balance is overwritten on every refresh, including the first one when
                // the form opens. It always equals the sum computed from the listed movements,
                // whatever value it held before.
                top.Borcumuz = yBakiye;
                MarketVeritabani.Kaydet();

                lblAltOzet.Text = $"📈 Toplam Borç/Alım: {topBorc:N2} ₺   |   📉 Toplam Ödenen: {topOdeme:N2} ₺";
                lblBakiye.Text = $"KALAN BORÇ: {top.Borcumuz:N2} ₺";
                // Yellow means money is still owed. Green covers a zero balance and a negative
                // one, where more has been paid than bought.
                lblBakiye.ForeColor = top.Borcumuz > 0 ? Color.FromArgb(250, 204, 21) : Color.FromArgb(74, 222, 128);

                // Rows are added in reverse so the newest appears at the top, while each row keeps
                // the balance that was computed in chronological order.
                foreach (var tpl in listSirali.AsEnumerable().Reverse())
                {
                    int r = dgv.Rows.Add(tpl.item.ID, tpl.item.Tarih.ToString("dd.MM.yyyy HH:mm"), tpl.item.IslemTuru, tpl.item.Detay, tpl.isOdeme ? $"-{tpl.item.Tutar:N2} ₺" : $"+{tpl.item.Tutar:N2} ₺", $"{tpl.calcYurum:N2} ₺");
                    dgv.Rows[r].Cells["Tutar"].Style.ForeColor = tpl.isOdeme ? Form1.RenkYesil : Form1.RenkKirmizi;
                }
            };

            // Each dialog is disposed when the handler exits. The grid refreshes only when the
            // dialog reports OK.
            btnMalAl.Click += (s, e) => { using var pencere = new ToptanciMalAlimForm(top); if (pencere.ShowDialog() == DialogResult.OK) yenile(); };
            btnBorcEkle.Click += (s, e) => { using var pencere = new ToptanciBorcEkleForm(top); if (pencere.ShowDialog() == DialogResult.OK) yenile(); };
            btnOde.Click += (s, e) => { using var pencere = new ToptanciOdemeForm(top); if (pencere.ShowDialog() == DialogResult.OK) yenile(); };
            btnDuzenle.Click += (s, e) => { using var pencere = new ToptanciKartForm(top); if (pencere.ShowDialog() == DialogResult.OK) yenile(); };
            
            btnSatirSil.Click += (s, e) => {
                if (dgv.SelectedRows.Count == 0) { MessageBox.Show("Lütfen tablodan silinecek işlem satırını seçin!"); return; }
                // Only the first selected row is used, even though full-row selection may allow
                // several rows to be selected.
                int harId = Convert.ToInt32(dgv.SelectedRows[0].Cells["ID"].Value);
                var har = MarketVeritabani.Veri.ToptanciHareketleri.FirstOrDefault(x => x.ID == harId);
                if (har == null) return;
                if (MessageBox.Show($"'{har.IslemTuru} ({har.Tutar:N2} ₺)' satırını silmek istediğinize emin misiniz?\n(Sadece bu satır silinir ve kalan borç otomatik güncellenir.)", "Seçili Satırı Sil", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // The linked expense entry is found by matching three things: an amount within
                    // 0.01, a description that contains the firm name (case-insensitive), and the
                    // same calendar day. Only the first match is removed.
                    var gide = MarketVeritabani.Veri.Giderler.FirstOrDefault(g => Math.Abs(g.Tutar - har.Tutar) < 0.01m && g.Aciklama.Contains(top.FirmaAdi, StringComparison.OrdinalIgnoreCase) && g.Tarih.Date == har.Tarih.Date);
                    if (gide != null) MarketVeritabani.Veri.Giderler.Remove(gide);
                    MarketVeritabani.Veri.ToptanciHareketleri.Remove(har);
                    // The refresh that follows recomputes the balance and calls Kaydet, so that
                    // call is what persists this deletion.
                    yenile();
                }
            };

            btnTopSil.Click += (s, e) => {
                if (MessageBox.Show($"DİKKAT!\n[{top.FirmaAdi}] adlı toptancı kartını ve TÜM geçmişini tamamen silmek istediğinize emin misiniz?", "Toptancı Carisini Komple Sil", MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes)
                {
                    // All of the wholesaler's movements are removed first, then the wholesaler
                    // itself, and Kaydet is called once afterwards.
                    MarketVeritabani.Veri.ToptanciHareketleri.RemoveAll(x => x.ToptanciID == top.ID);
                    MarketVeritabani.Veri.Toptancilar.Remove(top);
                    // Setting DialogResult to OK lets the code that opened this form tell that the
                    // wholesaler was deleted.
                    MarketVeritabani.Kaydet(); this.DialogResult = DialogResult.OK; this.Close();
                }
            };

            // This first refresh fills the labels and grid before the controls are added to the
            // form.
            yenile();
            Panel pnlTablo = new Panel { Dock = DockStyle.Fill, Padding = new Padding(14) };
            pnlTablo.Controls.Add(dgv);
            
            // WinForms docks the most recently added control first. Adding the fill panel first
            // and the header last puts the header on top, the button bar beneath it, and lets the
            // grid take the remaining space.
            this.Controls.Add(pnlTablo);
            this.Controls.Add(pnlButonlar);
            this.Controls.Add(pnlUst);
        }

        /// <summary>
        /// Creates a flat, borderless, white-text button in the given colour that fills its layout
        /// cell. Because it is static, it can be called without a form instance.
        /// </summary>
        internal static Button ButonOlustur(string metin, Color renk)
        {
            Button btn = new Button { Text = metin, Dock = DockStyle.Fill, BackColor = renk, ForeColor = Color.White, Font = new Font("Segoe UI", 8.75f, FontStyle.Bold) };
            btn.FlatStyle = FlatStyle.Flat;
            btn.Margin = new Padding(3);
            btn.Cursor = Cursors.Hand;
            btn.FlatAppearance.BorderSize = 0;
            return btn;
        }
    }
}
