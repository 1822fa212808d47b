/*
 * Lets the cashier split a sale total between cash, card and a credit-account part, and picks the
 * customer who owes that credit part. The cash and card boxes drive the credit box: each edit
 * recomputes credit as whatever is left of the total. A search box rebuilds the customer dropdown
 * from a list loaded once when the form opens. On confirm, the three amounts must add up to the
 * total, and a customer is required whenever credit is above zero. Only then does the form expose
 * the amounts and the customer and close with OK.
 */
namespace RalroRa
{
    public class ParcaliOdemeForm : MarketDialogBase
    {
        public decimal NakitTutar { get; private set; }
        public decimal KartTutar { get; private set; }
        public decimal VeresiyeTutar { get; private set; }
        public VeresiyeMusteri? SecilenMusteri { get; private set; }

        public ParcaliOdemeForm(decimal toplamTutar)
        {
            Kur("💳 PARÇALI ÖDEME", $"Toplam Ödenecek Tutar: {toplamTutar:C2}", 500, 495, Form1.RenkMor);
            // The default split gives half to cash and the rest to card, so a total of 100 opens
            // as 50.00 cash, 50.00 card and 0.00 credit.
            TextBox txtNakit = Alan("NAKİT TUTAR (₺):", 45, (toplamTutar / 2).ToString("F2")); 
            TextBox txtKart = Alan("KART TUTAR (₺):", 105, (toplamTutar - toplamTutar / 2).ToString("F2")); 
            TextBox txtVeresiye = Alan("VERESİYE TUTAR (₺):", 165, "0.00"); txtVeresiye.ReadOnly = true;

            Label lblBilgi = new Label { Text = $"Toplam Ödenecek: {toplamTutar:C2}", Location = new Point(20, 10), AutoSize = true, Font = new Font("Segoe UI", 13, FontStyle.Bold), ForeColor = Form1.RenkMor };
            Label lblMA = new Label { Text = "Veresiye Cari Seçme (*Yalnızca Veresiye Varsa):", Location = new Point(20, 224), AutoSize = true, Font = new Font("Segoe UI", 9f, FontStyle.Bold) };
            TextBox txtMusteriAra = new TextBox { PlaceholderText = "Cari adı, telefon veya ID ile arayın...", Location = new Point(20, 246), Width = this.ClientSize.Width - 45, Font = new Font("Segoe UI", 9.5f, FontStyle.Bold), BackColor = Color.FromArgb(254, 249, 195) };
            ComboBox cmbMusteri = new ComboBox { Location = new Point(20, 276), Width = this.ClientSize.Width - 45, Font = new Font("Segoe UI", 10f), DropDownStyle = ComboBoxStyle.DropDownList };

            // This is a snapshot of the customers taken when the form opens; later searches filter
            // this copy.
            var tumMusteriler = MarketVeritabani.Veri.Musteriler.ToList();
            var gorunenMusteriler = new List<VeresiyeMusteri>();

            // Matches the search text, case-insensitively, against name, phone or ID and refills
            // the dropdown in the same order as gorunenMusteriler, so a dropdown index is also a
            // list index. An empty search shows everyone. When nothing matches, the dropdown stays
            // empty with no selection, which blocks confirming a credit part.
            void FiltreleMusteriler(string filtre)
            {
                string q = (filtre ?? "").Trim().ToLowerInvariant();
                gorunenMusteriler = string.IsNullOrEmpty(q) ? tumMusteriler.ToList() : tumMusteriler.Where(m => (m.AdSoyad ?? "").ToLowerInvariant().Contains(q) || (m.Telefon ?? "").ToLowerInvariant().Contains(q) || m.ID.ToString().Contains(q)).ToList();

                cmbMusteri.BeginUpdate(); cmbMusteri.Items.Clear();
                foreach (var m in gorunenMusteriler) cmbMusteri.Items.Add($"{m.ID} | {m.AdSoyad} (Borç: {m.Bakiye:C2})");
                cmbMusteri.EndUpdate();
                if (cmbMusteri.Items.Count > 0) cmbMusteri.SelectedIndex = 0;
            }

            txtMusteriAra.TextChanged += (s, e) => FiltreleMusteriler(txtMusteriAra.Text);
            FiltreleMusteriler("");

            PnlGovde.Controls.AddRange(new Control[] { lblBilgi, lblMA, txtMusteriAra, cmbMusteri });

            void HesaplaKalan(object? s, EventArgs e)
            {
                // Text that does not parse counts as zero; "50,00" and "50.00" both read as 50.
                decimal n = MarketVeritabani.GuvenliTutarOku(txtNakit.Text);
                decimal c = MarketVeritabani.GuvenliTutarOku(txtKart.Text);
                // Credit is clamped at zero. Overpaying with cash plus card therefore shows 0.00
                // credit, and the confirm check then rejects the mismatched sum.
                decimal kalan = Math.Max(0, toplamTutar - (n + c));
                txtVeresiye.Text = kalan.ToString("F2");
            }
            txtNakit.TextChanged += HesaplaKalan; 
            txtKart.TextChanged += HesaplaKalan;
            HesaplaKalan(null, null);

            AltButonlar("✅ ÖDEMEYİ ONAYLA", 0, Form1.RenkYesil).Click += (s, e) =>
            {
                decimal n = MarketVeritabani.GuvenliTutarOku(txtNakit.Text);
                decimal c = MarketVeritabani.GuvenliTutarOku(txtKart.Text); 
                decimal v = MarketVeritabani.GuvenliTutarOku(txtVeresiye.Text);

                // Both sides are rounded to 2 decimals before comparing, so sub-cent differences
                // don't block the payment.
                if (Math.Round(n + c + v, 2) != Math.Round(toplamTutar, 2)) { MessageBox.Show("Toplam girilen tutar, sepet tutarıyla eşleşmiyor!"); return; }
                if (v > 0)
                {
                    if (cmbMusteri.SelectedIndex < 0 || cmbMusteri.SelectedIndex >= gorunenMusteriler.Count) { MessageBox.Show("Veresiye yazılacak cari seçilmesi zorunludur."); return; }
                    // The customer is set only when there is a credit part; otherwise
                    // SecilenMusteri stays null.
                    SecilenMusteri = gorunenMusteriler[cmbMusteri.SelectedIndex];
                }
                NakitTutar = n; KartTutar = c; VeresiyeTutar = v; DialogResult = DialogResult.OK; Close();
            };
            // When the dialog opens with a credit part already due, focus goes straight to the
            // customer search.
            this.Shown += (s, e) => { decimal v = MarketVeritabani.GuvenliTutarOku(txtVeresiye.Text); if (v > 0 && txtMusteriAra.Visible) txtMusteriAra.Focus(); };
        }
    }
}
