/*
 * Customer-facing second screen for the checkout. It shows a basket grid on the left and, on the
 * right, a panel with the last scanned item, the amount to pay and the change. A message strip
 * along the bottom takes its text from MusteriEkraniKayanYazi. The cashier side drives it by
 * calling SepetiYansit when the basket changes and TesekkurMesajiGoster when a sale completes. The
 * form only mirrors what it is given, and both methods do nothing once the grid is disposed or has
 * no columns.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace RalroRa
{
    public class MusteriIkinciEkranForm : Form
    {
        private DataGridView dgvMusteriSepet;
        private Label lblSonOkunan;
        private Label lblMusteriToplam;
        private Label lblMusteriParaUstu;
        private Label lblKayanYazi;

        public MusteriIkinciEkranForm()
        {
            // The title and greeting come from the shared settings read at construction. The
            // bottom message is read again on every basket update.
            this.Text = MarketVeritabani.Veri.MarketAdi + " - Müşteri Bilgi Ekranı";
            this.Size = new Size(920, 620);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.BackColor = Form1.RenkKoyuBar;

            Panel pnlMusteriBaslik = new Panel { Dock = DockStyle.Top, Height = 75, BackColor = Color.FromArgb(10, 15, 28), Padding = new Padding(20) };
            pnlMusteriBaslik.Controls.Add(new Label { Text = "🛒 " + MarketVeritabani.Veri.MarketAdi + " - HOŞ GELDİNİZ", Font = new Font("Segoe UI", 18, FontStyle.Bold), ForeColor = Color.FromArgb(56, 189, 248), Dock = DockStyle.Left, AutoSize = true });

            Panel pnlMusteriKayan = new Panel { Dock = DockStyle.Bottom, Height = 48, BackColor = Color.FromArgb(30, 58, 138) };
            lblKayanYazi = new Label { Text = "🌟 " + MarketVeritabani.Veri.MusteriEkraniKayanYazi, Font = new Font("Segoe UI", 12, FontStyle.Bold), ForeColor = Color.White, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
            pnlMusteriKayan.Controls.Add(lblKayanYazi);

            TableLayoutPanel layoutMusteri = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1, Padding = new Padding(15) };
            // The basket grid gets 58 percent of the width and the totals panel gets 42.
            layoutMusteri.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 58F));
            layoutMusteri.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 42F));
            dgvMusteriSepet = Form1.ModernGrid();
            dgvMusteriSepet.Columns.Add("Ad", "Ürün Adı");
            dgvMusteriSepet.Columns.Add("Miktar", "Miktar");
            dgvMusteriSepet.Columns.Add("Fiyat", "Birim ₺");
            dgvMusteriSepet.Columns.Add("Toplam", "Tutar ₺");

            Panel pnlMusteriBedel = new Panel { Dock = DockStyle.Fill, BackColor = Color.FromArgb(30, 41, 59), Margin = new Padding(15, 0, 0, 0), Padding = new Padding(20) };
            lblSonOkunan = new Label { Text = "Hoş Geldiniz...", Font = new Font("Segoe UI", 14, FontStyle.Bold), ForeColor = Color.White, Dock = DockStyle.Top, Height = 80 };
            lblMusteriToplam = new Label { Text = "0,00 ₺", Font = new Font("Consolas", 42, FontStyle.Bold), ForeColor = Color.FromArgb(74, 222, 128), Dock = DockStyle.Top, Height = 95 };
            lblMusteriParaUstu = new Label { Text = "PARA ÜSTÜ: 0,00 ₺", Font = new Font("Segoe UI", 18, FontStyle.Bold), ForeColor = Color.FromArgb(250, 204, 21), Dock = DockStyle.Bottom, Height = 55 };
            
            Label lblOdemeBas = new Label { Text = "ÖDENECEK TOPLAM TUTAR", Font = new Font("Segoe UI", 12, FontStyle.Bold), ForeColor = Color.FromArgb(56, 189, 248), Dock = DockStyle.Top, Height = 32 };
            Label lblSonOkuBas = new Label { Text = "SON OKUTULAN ÜRÜN:", Font = new Font("Segoe UI", 10, FontStyle.Bold), ForeColor = Color.FromArgb(148, 163, 184), Dock = DockStyle.Top, Height = 26 };
            // The docked labels are added bottom-up because the last control added docks first.
            // Top to bottom, the panel reads: the "SON OKUTULAN ÜRÜN:" caption, the last item, the
            // "ÖDENECEK TOPLAM TUTAR" caption and the total. The change label is pinned to the
            // bottom.
            pnlMusteriBedel.Controls.Add(lblMusteriParaUstu);
            pnlMusteriBedel.Controls.Add(lblMusteriToplam);
            pnlMusteriBedel.Controls.Add(lblOdemeBas);
            pnlMusteriBedel.Controls.Add(lblSonOkunan);
            pnlMusteriBedel.Controls.Add(lblSonOkuBas);

            layoutMusteri.Controls.Add(dgvMusteriSepet, 0, 0);
            layoutMusteri.Controls.Add(pnlMusteriBedel, 1, 0);

            this.Controls.Add(layoutMusteri);
            this.Controls.Add(pnlMusteriKayan);
            this.Controls.Add(pnlMusteriBaslik);
        }

        /// <summary>
        /// Rebuilds the whole grid instead of updating rows, so it always matches the list passed
        /// in. netToplam and paraUstu are shown as given and are not computed here.
        /// </summary>
        public void SepetiYansit(List<SepetKalemi> sepet, decimal netToplam, decimal paraUstu, string sonUrun)
        {
            // Guards against calls that arrive after the screen is closed or before its columns
            // exist.
            if (dgvMusteriSepet == null || dgvMusteriSepet.IsDisposed || dgvMusteriSepet.Columns.Count == 0) return;

            dgvMusteriSepet.Rows.Clear();
            // Quantity uses the format 0.##, so 2 shows as "2" and 1.250 shows as 1.25 with the
            // culture's decimal separator, followed by the unit.
            foreach (SepetKalemi k in sepet) dgvMusteriSepet.Rows.Add(k.UrunAdi, $"{k.Miktar:0.##} {k.Birim}", $"{k.BirimFiyat:N2}", $"{k.Toplam:N2} ₺");

            // An empty sonUrun keeps the previous item text, unless the basket is empty, in which
            // case the welcome text comes back.
            if (!string.IsNullOrEmpty(sonUrun)) lblSonOkunan.Text = sonUrun;
            else if (sepet.Count == 0) lblSonOkunan.Text = "Hoş Geldiniz...";
                
            lblMusteriToplam.Text = $"{netToplam:N2} ₺";
            lblMusteriParaUstu.Text = $"PARA ÜSTÜ: {paraUstu:N2} ₺";
            lblKayanYazi.Text = "🌟 " + MarketVeritabani.Veri.MusteriEkraniKayanYazi;
        }

        /// <summary>
        /// End-of-sale view: the grid is cleared and the total label shows the amount paid instead
        /// of the basket total. The next SepetiYansit call overwrites all of this.
        /// </summary>
        public void TesekkurMesajiGoster(decimal odenen, decimal paraUstu)
        {
            if (dgvMusteriSepet == null || dgvMusteriSepet.IsDisposed || dgvMusteriSepet.Columns.Count == 0) return;
            dgvMusteriSepet.Rows.Clear();
            lblSonOkunan.Text = "✓ İŞLEM TAMAMLANDI\nTeşekkür Ederiz!";
            lblMusteriToplam.Text = $"{odenen:N2} ₺";
            lblMusteriParaUstu.Text = $"PARA ÜSTÜNÜZ: {paraUstu:N2} ₺";
        }
    }
}
