/*
 * Weighs out a product priced per kilogram while keeping a weight box and an amount box in step.
 * Editing either box recomputes the other from the unit price and refreshes the two large display
 * labels. A shared flag stops the two TextChanged handlers from triggering each other when one
 * writes into the other's box. The preset weight and amount buttons only write text into one box,
 * so all the arithmetic runs through those two handlers. The accept button reads back only the
 * weight box, stores it in TartilanKg, then sets DialogResult.OK; the display and both boxes start
 * at 0.500 kg.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalroRa
{
    public class PosTeraziTartimForm : MarketDialogBase
    {
        public decimal TartilanKg { get; private set; }

        public PosTeraziTartimForm(MarketUrun urun)
        {
            // Names longer than 28 characters are cut to their first 27 characters plus "...", so
            // a 40-character name becomes 30 characters in the subtitle.
            string urunMetni = urun.UrunAdi.Length > 28 ? urun.UrunAdi.Substring(0, 27) + "..." : urun.UrunAdi;
            Kur("⚖️ Dijital Terazi Terminali", $"Ürün: {urunMetni}  |  Birim Fiyat: {urun.SatisFiyati:N2} ₺ / Kg", 620, 540, Color.FromArgb(202, 138, 4));

            // 1. BÜYÜK GERÇEK ZAMANLI TERAZİ LED DİJİTAL GÖSTERGE PANELİ (Modern Tartı Cihazı Gibi!)
            TableLayoutPanel pnlLedPaneli = new TableLayoutPanel
            {
                Location = new Point(20, 12),
                Size = new Size(560, 96),
                BackColor = Color.FromArgb(15, 23, 42),
                ColumnCount = 2,
                RowCount = 1,
                Padding = new Padding(8)
            };
            // Two equal 50% columns split the display panel between the weight box and the amount
            // box.
            pnlLedPaneli.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            pnlLedPaneli.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));

            // Ana Devasa Ağırlık LED Göstergesi (Green LED)
            Panel pnlAgirlikKutusu = new Panel { Dock = DockStyle.Fill, BackColor = Color.FromArgb(22, 32, 58), Margin = new Padding(4), Padding = new Padding(10, 6, 10, 6) };
            Label lblTerazilikBaslik = new Label { Text = "⚖️ TARTILAN NET AĞIRLIK", Font = new Font("Segoe UI", 8F, FontStyle.Bold), ForeColor = Color.FromArgb(56, 189, 248), Dock = DockStyle.Top, Height = 18 };
            Label lblLedAgirlik = new Label { Text = "0,500 Kg", Font = new Font("Consolas", 22F, FontStyle.Bold), ForeColor = Color.FromArgb(74, 222, 128), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
            // The Fill label is added before the Top header. WinForms docks the last-added control
            // first, so the header takes the top strip and the value label fills the rest.
            // Reversing the order would let the value label cover the header.
            pnlAgirlikKutusu.Controls.Add(lblLedAgirlik);
            pnlAgirlikKutusu.Controls.Add(lblTerazilikBaslik);

            // Ana Hesaplanan Tutar LED Göstergesi (Yellow LED)
            Panel pnlTutarKutusu = new Panel { Dock = DockStyle.Fill, BackColor = Color.FromArgb(22, 32, 58), Margin = new Padding(4), Padding = new Padding(10, 6, 10, 6) };
            Label lblTutarBaslik = new Label { Text = $"💰 HESAPLANAN TUTAR (1 Kg = {urun.SatisFiyati:N2} ₺)", Font = new Font("Segoe UI", 8F, FontStyle.Bold), ForeColor = Color.FromArgb(148, 163, 184), Dock = DockStyle.Top, Height = 18, TextAlign = ContentAlignment.TopRight };
            // The starting amount matches the 0.500 kg default; at 80 ₺/kg it shows 40,00 ₺.
            Label lblLedTutar = new Label { Text = $"{urun.SatisFiyati * 0.500m:N2} ₺", Font = new Font("Consolas", 22F, FontStyle.Bold), ForeColor = Color.FromArgb(250, 204, 21), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleRight };
            pnlTutarKutusu.Controls.Add(lblLedTutar);
            pnlTutarKutusu.Controls.Add(lblTutarBaslik);

            pnlLedPaneli.Controls.Add(pnlAgirlikKutusu, 0, 0);
            pnlLedPaneli.Controls.Add(pnlTutarKutusu, 1, 0);
            PnlGovde.Controls.Add(pnlLedPaneli);

            // 2. ÇİFT YÖNLÜ KG VE TL INPUT ALANLARI
            Label lblKgBaslik = new Label { Text = "Tartılan Ağırlık (Kg):", Location = new Point(20, 120), AutoSize = true, Font = new Font("Segoe UI", 9.5F, FontStyle.Bold), ForeColor = Form1.RenkYaziKoyu };
            TextBox txtKg = new TextBox { Text = "0,500", Location = new Point(20, 144), Width = 268, Font = new Font("Consolas", 15F, FontStyle.Bold), BackColor = Color.FromArgb(254, 249, 195), TextAlign = HorizontalAlignment.Center };

            Label lblTlBaslik = new Label { Text = "Müşterinin İstediği Tutar (₺):", Location = new Point(312, 120), AutoSize = true, Font = new Font("Segoe UI", 9.5F, FontStyle.Bold), ForeColor = Form1.RenkYesil };
            // "0.##" drops trailing zeros, so 80 × 0.5 gives "40" rather than "40.00".
            TextBox txtTl = new TextBox { Text = (urun.SatisFiyati * 0.500m).ToString("0.##"), Location = new Point(312, 144), Width = 268, Font = new Font("Consolas", 15F, FontStyle.Bold), BackColor = Color.FromArgb(220, 252, 231), ForeColor = Form1.RenkYesil, TextAlign = HorizontalAlignment.Center };

            // Set while either handler writes into the other box. The TextChanged event raised by
            // that write then returns at once, which prevents endless back-and-forth updates and
            // stops the rounded value from overwriting what the cashier is typing.
            bool eventKilit = false;

            // Kg değiştiğinde Tutar ve LED panellerini anında güncelle
            txtKg.TextChanged += (s, e) =>
            {
                if (eventKilit) return;
                eventKilit = true;
                // Zero weight is accepted here so the cashier can clear the box while typing.
                // Unparsable text leaves the amount box and the display labels as they were.
                if (decimal.TryParse(txtKg.Text.Replace(".", ","), out decimal kg) && kg >= 0m)
                {
                    // The amount is rounded to 2 decimals, and Math.Round rounds halves to even by
                    // default. For example, 0.375 kg × 79.90 = 29.9625 becomes 29.96.
                    decimal tutar = Math.Round(kg * urun.SatisFiyati, 2);
                    txtTl.Text = tutar.ToString("0.##");
                    lblLedAgirlik.Text = $"{kg:0.000} Kg";
                    lblLedTutar.Text = $"{tutar:N2} ₺";
                }
                eventKilit = false;
            };

            // Tutar değiştiğinde Kg ve LED panellerini anında güncelle
            txtTl.TextChanged += (s, e) =>
            {
                if (eventKilit) return;
                eventKilit = true;
                // The price must be positive to avoid dividing by zero. For a zero-priced item,
                // typing an amount leaves the weight unchanged.
                if (decimal.TryParse(txtTl.Text.Replace(".", ","), out decimal tl) && tl >= 0m && urun.SatisFiyati > 0)
                {
                    // The weight is rounded to 3 decimals, so 100 ₺ at 79.90 ₺/kg gives 1.25156…
                    // and becomes 1.252 kg. "0.###" then drops trailing zeros, so 0.600 is written
                    // as 0.6.
                    decimal kg = Math.Round(tl / urun.SatisFiyati, 3);
                    txtKg.Text = kg.ToString("0.###");
                    lblLedAgirlik.Text = $"{kg:0.000} Kg";
                    lblLedTutar.Text = $"{tl:N2} ₺";
                }
                eventKilit = false;
            };

            PnlGovde.Controls.AddRange(new Control[] { lblKgBaslik, txtKg, lblTlBaslik, txtTl });

            // 3. POS DOKUNMATİK HIZLI GRAMAJ BUTONLARI IZGARASI
            Label lblKgSec = new Label { Text = "⚡ Dokunmatik Hızlı Gramaj Seçimi:", Location = new Point(20, 192), AutoSize = true, Font = new Font("Segoe UI", 9F, FontStyle.Bold), ForeColor = Color.FromArgb(100, 116, 139) };
            PnlGovde.Controls.Add(lblKgSec);

            TableLayoutPanel pnlKgGrid = new TableLayoutPanel { Location = new Point(17, 214), Size = new Size(566, 118), ColumnCount = 4, RowCount = 2 };
            for (int i = 0; i < 4; i++) pnlKgGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            for (int j = 0; j < 2; j++) pnlKgGrid.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));

            var gButonlari = new[] {
                new { Kap = "100 Gr", Kg = 0.100m }, new { Kap = "200 Gr", Kg = 0.200m },
                new { Kap = "250 Gr", Kg = 0.250m }, new { Kap = "500 Gr (Yarım)", Kg = 0.500m },
                new { Kap = "750 Gr", Kg = 0.750m }, new { Kap = "1 Kg (Tam)", Kg = 1.000m },
                new { Kap = "1.5 Kg", Kg = 1.500m }, new { Kap = "2 Kg", Kg = 2.000m }
            };

            // Buttons fill the 4×2 grid row by row: column i % 4, row i / 4. For example, i = 5 (1
            // Kg) lands in column 1 of row 1. Each label shows that weight's price, such as 0.250
            // × 80 = 20,00 ₺.
            for (int i = 0; i < gButonlari.Length; i++)
            {
                var gItem = gButonlari[i];
                Button btnG = new Button { Text = $"{gItem.Kap}\n({gItem.Kg * urun.SatisFiyati:N2} ₺)", Dock = DockStyle.Fill, Margin = new Padding(3), BackColor = Form1.RenkArkaPlan, ForeColor = Form1.RenkKoyuBar, Font = new Font("Segoe UI", 9F, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
                btnG.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
                // Writing the weight text fires the weight handler, which updates the amount box
                // and both display labels.
                btnG.Click += (s, e) => { txtKg.Text = gItem.Kg.ToString("0.000"); };
                pnlKgGrid.Controls.Add(btnG, i % 4, i / 4);
            }
            PnlGovde.Controls.Add(pnlKgGrid);

            // 4. HIZLI PARA (TUTAR) BUTONLARI IZGARASI
            Label lblTlSec = new Label { Text = "💵 Müşteri Tutarla İstediyse Hızlı Tutar Seçin:", Location = new Point(20, 340), AutoSize = true, Font = new Font("Segoe UI", 9F, FontStyle.Bold), ForeColor = Form1.RenkYesil };
            PnlGovde.Controls.Add(lblTlSec);

            TableLayoutPanel pnlTlGrid = new TableLayoutPanel { Location = new Point(17, 362), Size = new Size(566, 46), ColumnCount = 5, RowCount = 1 };
            for (int i = 0; i < 5; i++) pnlTlGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));

            int[] tutarlar = { 25, 50, 100, 150, 200 };
            for (int i = 0; i < tutarlar.Length; i++)
            {
                // Copying the loop counter into a local gives each click handler its own value. A
                // `for` loop shares one counter across iterations, so capturing i directly would
                // leave every closure with the value from after the loop.
                int tut = tutarlar[i];
                Button btnT = new Button { Text = $"{tut} ₺'lik Tart", Dock = DockStyle.Fill, Margin = new Padding(3), BackColor = Color.FromArgb(220, 252, 231), ForeColor = Form1.RenkYesil, Font = new Font("Segoe UI", 9F, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
                btnT.FlatAppearance.BorderColor = Color.FromArgb(134, 239, 172);
                // Fires the amount handler. For example, 50 ₺ at 80 ₺/kg sets the weight to 0.625
                // kg.
                btnT.Click += (s, e) => { txtTl.Text = tut.ToString(); };
                pnlTlGrid.Controls.Add(btnT, i, 0);
            }
            PnlGovde.Controls.Add(pnlTlGrid);

            // 5. ALT KABUL BUTONU
            Button btnKabul = AltButonlar("✓ TARTILAN MİKTARI SEPETE EKLE [ENTER]", 0, Form1.RenkYesil);
            AcceptButton = btnKabul;

            btnKabul.Click += (s, e) =>
            {
                // Unlike the sync handlers, acceptance requires a weight above zero. Zero or
                // unparsable weight text leaves the dialog open.
                if (decimal.TryParse(txtKg.Text.Replace(".", ","), out decimal kg) && kg > 0)
                {
                    TartilanKg = kg;
                    DialogResult = DialogResult.OK;
                    Close();
                }
            };
        }
    }
}
