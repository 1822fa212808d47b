/*
 * Shows a dialog that records a payment to one supplier and subtracts it from that supplier's
 * Borcumuz. The combo box picks the payment source: external money, bank transfer or card, or cash
 * from today's active till drawer. On a valid positive amount the handler lowers the debt and
 * appends a ToptanciHareket whose type text follows the chosen source. Only the cash-drawer choice
 * also appends a KasaGider entry, so that payment reaches the Z report as an expense. After these
 * in-memory changes the data is saved and the dialog closes with OK.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RalroRa
{
    public class ToptanciOdemeForm : Form
    {
        public ToptanciOdemeForm(Toptanci top)
        {
            this.Text = top.FirmaAdi + " - Ödeme Yap | MAVİ BİLİŞİM"; this.Size = new Size(540, 500); this.StartPosition = FormStartPosition.CenterParent; this.BackColor = Color.FromArgb(15, 23, 42);
            this.FormBorderStyle = FormBorderStyle.FixedDialog; this.MaximizeBox = false; this.MinimizeBox = false;

            var lbl1 = new Label { Text = "💸 " + top.FirmaAdi + " - Ödeme Yap", Font = new Font("Segoe UI", 11f, FontStyle.Bold), ForeColor = Color.FromArgb(249, 115, 22), Location = new Point(20, 16), AutoSize = true };
            var lbl2 = new Label { Text = $"Güncel Kalan Borcumuz: {top.Borcumuz:N2} ₺", Font = new Font("Segoe UI", 9.5f, FontStyle.Bold), ForeColor = Color.FromArgb(250, 204, 21), Location = new Point(20, 44), AutoSize = true };

            // Index order matters: 0 is the default external source, 1 is bank or card, and 2 is
            // the cash drawer, which is the only index the later code treats differently.
            var lblYontem = new Label { Text = "Ödeme Kaynağı / Para Çıkış Yeri (Z Raporu Etkisi):", ForeColor = Color.White, Location = new Point(20, 78), AutoSize = true };
            // Gerçek kasa / Z Raporu sistemine uyum sağlayan ödeme kaynakları
            var cmbYontem = new ComboBox { Location = new Point(20, 100), Width = 480, Font = new Font("Segoe UI", 9f, FontStyle.Bold), DropDownStyle = ComboBoxStyle.DropDownList, BackColor = Color.FromArgb(254, 249, 195) };
            cmbYontem.Items.AddRange(new[] { "💼 Diğer Ödeme (Bugünkü Kasayı / Z Raporunu Kesinlikle Etkilemez!)", "🏦 Banka Havale / EFT / Şirket Kredi Kartı (Bugünkü Nakit Kasayı Etkilemez!)", "💵 Bugünkü Aktif Kasa Çekmecesinden Nakit Verildi (Z Raporuna Gider Olarak Yazar)" });
            cmbYontem.SelectedIndex = 0;

            var lblTutar = new Label { Text = "Ödenen Tutar (₺):", ForeColor = Color.White, Location = new Point(20, 154), AutoSize = true };
            // The amount box starts at the full outstanding debt when it is positive, for example
            // 1250.5 is shown as 1250.50, and at "0" otherwise.
            var tTutar = new TextBox { Text = top.Borcumuz > 0 ? top.Borcumuz.ToString("0.00") : "0", Location = new Point(20, 176), Width = 220, Font = new Font("Consolas", 12f, FontStyle.Bold), BackColor = Color.FromArgb(220, 252, 231) };

            var lblTarih = new Label { Text = "Ödeme Tarihi:", ForeColor = Color.White, Location = new Point(260, 154), AutoSize = true };
            var dtpTarih = new DateTimePicker { Location = new Point(260, 176), Width = 240, Font = new Font("Segoe UI", 10f), Format = DateTimePickerFormat.Short, Value = DateTime.Now };

            var lblAcik = new Label { Text = "Makbuz / Açıklama:", ForeColor = Color.White, Location = new Point(20, 220), AutoSize = true };
            var tAcik = new TextBox { Text = "Toptancı Cari Ödemesi", Location = new Point(20, 242), Width = 480, Font = new Font("Segoe UI", 10f) };

            var lblBilgi = new Label { Text = "ℹ️ Bu seçenekle ödeme yapıldığında sadece toptancı borcundan düşülür; bugünkü mağaza nakit kasası (Z Raporu) asla etkilenmez.", Location = new Point(20, 285), Size = new Size(480, 42), Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), ForeColor = Color.FromArgb(74, 222, 128) };

            // Keeps the info label in step with the selected source, showing a red warning only
            // for the cash-drawer option.
            cmbYontem.SelectedIndexChanged += (s, e) =>
            {
                if (cmbYontem.SelectedIndex == 2) // Aktif Kasa Çekmecesinden Nakit Verildi
                {
                    lblBilgi.ForeColor = Color.FromArgb(248, 113, 113);
                    lblBilgi.Text = "⚠️ Dikkat: Bu ödeme doğrudan bugünkü aktif kasa çekmecesinden düşer ve Z Raporuna gider olarak yansır!";
                }
                else
                {
                    lblBilgi.ForeColor = Color.FromArgb(74, 222, 128);
                    lblBilgi.Text = "ℹ️ Bu seçenekle ödeme yapıldığında sadece toptancı borcundan düşülür; bugünkü mağaza nakit kasası (Z Raporu) asla etkilenmez.";
                }
            };

            var btn = new Button { Text = "✓ ÖDEMEYİ KAYDET VE BORÇTAN DÜŞ", Location = new Point(20, 345), Width = 480, Height = 48, BackColor = Form1.RenkTuruncu, ForeColor = Color.White, Font = new Font("Segoe UI", 10f, FontStyle.Bold), FlatStyle = FlatStyle.Flat };
            btn.FlatAppearance.BorderSize = 0;
            btn.Click += (s, e) =>
            {
                // Dots become commas before parsing; an amount that is empty, unparsable, zero or
                // negative changes nothing and only shows a message.
                if (decimal.TryParse(tTutar.Text.Replace(".", ","), out decimal t) && t > 0)
                {
                    // Takes the day from the picker and the time from the clock, so a payment
                    // dated to an earlier day is stamped with the current time of day on that day.
                    DateTime ts = dtpTarih.Value.Date.Add(DateTime.Now.TimeOfDay);
                    // The movement type text follows the combo index: 0 external money, 1 bank or
                    // card, 2 cash drawer.
                    string tur = cmbYontem.SelectedIndex == 0 ? "Ödeme (Dış Kaynak / Cep / Eski Para)" : (cmbYontem.SelectedIndex == 1 ? "Ödeme (Banka / EFT / Kart)" : "Ödeme (Aktif Kasa Çekmecesi)");

                    top.Borcumuz -= t;

                    // The next ID is one more than the largest existing ID, or 1 when the list is
                    // empty; IDs 1, 4 and 7 give 8.
                    int hid = MarketVeritabani.Veri.ToptanciHareketleri.Count > 0 ? MarketVeritabani.Veri.ToptanciHareketleri.Max(x => x.ID) + 1 : 1;
                    MarketVeritabani.Veri.ToptanciHareketleri.Add(new ToptanciHareket
                    {
                        ID = hid,
                        ToptanciID = top.ID,
                        ToptanciAdi = top.FirmaAdi,
                        FirmaAdi = top.FirmaAdi,
                        Tarih = ts,
                        IslemTuru = tur,
                        Detay = tAcik.Text.Trim(),
                        Aciklama = tAcik.Text.Trim(),
                        Tutar = t
                    });

                    // Eğer Aktif Kasa Çekmecesinden Nakit Verildi seçildiyse, Z Raporu / Nakit Kasa gider tablosuna fiziksel gider olarak ekleyelim
                    if (cmbYontem.SelectedIndex == 2)
                    {
                        // Same max-plus-one numbering, applied to the expense list only for the
                        // cash-drawer option, so other sources never add a till expense.
                        int gid = MarketVeritabani.Veri.Giderler.Count > 0 ? MarketVeritabani.Veri.Giderler.Max(x => x.ID) + 1 : 1;
                        // The expense is attributed to the user currently logged in through
                        // Form1.AktifKullanici.
                        MarketVeritabani.Veri.Giderler.Add(new KasaGider
                        {
                            ID = gid,
                            Tarih = ts,
                            GiderTuru = "Toptancı Ödemesi",
                            Aciklama = $"{top.FirmaAdi} - {tAcik.Text.Trim()}",
                            Tutar = t,
                            Kasiyer = Form1.AktifKullanici.AdSoyad
                        });
                    }

                    // Saving comes after the debt change and both list additions, so one save
                    // stores all of them together.
                    MarketVeritabani.Kaydet();
                    DialogResult = DialogResult.OK; Close();
                }
                else MessageBox.Show("Geçerli bir tutar girin!");
            };

            this.Controls.AddRange(new Control[] { lbl1, lbl2, lblYontem, cmbYontem, lblTutar, tTutar, lblTarih, dtpTarih, lblAcik, tAcik, lblBilgi, btn });
        }
    }
}
