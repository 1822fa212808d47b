/*
 * Shows a fixed-size dialog for recording a transaction on a supplier's account, built entirely in
 * the constructor from the given Toptanci. The user picks a type and enters an amount, a date and
 * a note. On save, the handler checks the amount, raises the supplier's Borcumuz, appends a
 * ToptanciHareket with the next free ID to the shared MarketVeritabani.Veri store, saves it and
 * closes with DialogResult.OK. An invalid amount shows a message and leaves the dialog open.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RalroRa
{
    public class ToptanciBorcEkleForm : Form
    {
        public ToptanciBorcEkleForm(Toptanci top)
        {
            this.Text = $"{top.FirmaAdi} - Cari Işlem";
            this.Size = new Size(460, 420);
            this.StartPosition = FormStartPosition.CenterParent;
            this.BackColor = Color.FromArgb(15, 23, 42);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            Label lblBaslik = new Label { Text = $"🏭  {top.FirmaAdi} Hesabına Ekle", Font = new Font("Segoe UI", 11, FontStyle.Bold), ForeColor = Color.FromArgb(192, 132, 252), Location = new Point(20, 16), AutoSize = true };
            Label lTip = new Label { Text = "İşlem Türü:", ForeColor = Color.White, Location = new Point(20, 60), AutoSize = true };
            ComboBox cmbTur = new ComboBox { Location = new Point(20, 82), Width = 400, Font = new Font("Segoe UI", 10, FontStyle.Bold), DropDownStyle = ComboBoxStyle.DropDownList };
            // The selected item's text is what gets stored as the movement's IslemTuru; index 0 is
            // preselected so the choice never starts empty.
            cmbTur.Items.AddRange(new object[] { "Mal Borc Kaydı (+ Borç)", "Nakit Ödeme (- Ödeme)", "Manuel Düzeltme (+/-)" });
            cmbTur.SelectedIndex = 0;

            Label lTutar = new Label { Text = "Tutar:", ForeColor = Color.White, Location = new Point(20, 126), AutoSize = true };
            TextBox tTutar = new TextBox { Text = "0.00", Location = new Point(20, 148), Width = 190, Font = new Font("Consolas", 12, FontStyle.Bold), BackColor = Color.FromArgb(254, 249, 195) };

            Label lTarih = new Label { Text = "İşlem Tarihi:", ForeColor = Color.White, Location = new Point(230, 126), AutoSize = true };
            DateTimePicker dtpTarih = new DateTimePicker { Location = new Point(230, 148), Width = 190, Font = new Font("Segoe UI", 9.5f), Format = DateTimePickerFormat.Short, Value = DateTime.Now };

            Label lAcik = new Label { Text = "Açıklama:", ForeColor = Color.White, Location = new Point(20, 192), AutoSize = true };
            TextBox tAcik = new TextBox { Text = "Fiş / Fatura borç kaydı", Location = new Point(20, 214), Width = 400, Font = new Font("Segoe UI", 10) };

            Button btnKaydet = new Button { Text = "✅  KAYDET", Location = new Point(20, 280), Width = 400, Height = 48, BackColor = Color.FromArgb(124, 58, 237), ForeColor = Color.White, Font = new Font("Segoe UI", 10, FontStyle.Bold), FlatStyle = FlatStyle.Flat };
            btnKaydet.FlatAppearance.BorderSize = 0;
            btnKaydet.Click += (s, e) =>
            {
                // Dots are turned into the current culture's decimal separator before parsing, so under a
                // comma-decimal culture "12.50" becomes "12,50" and reads as 12.50; zero, negative
                // or unparsable input goes to the warning instead.
                if (decimal.TryParse(tTutar.Text.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator), out decimal tut) && tut > 0)
                {
                    // Keeps the picked day but takes the time of day from the clock, so picking a
                    // past date at 14:05 stores that date at 14:05.
                    DateTime islemTarihi = dtpTarih.Value.Date.Add(DateTime.Now.TimeOfDay);
                    top.Borcumuz += tut;
                    // The next ID is one above the current maximum, or 1 when there are no
                    // movements yet; IDs 3 and 7 give 8.
                    int yeniID = MarketVeritabani.Veri.ToptanciHareketleri.Count > 0
                        ? MarketVeritabani.Veri.ToptanciHareketleri.Max(x => x.ID) + 1 : 1;
                    MarketVeritabani.Veri.ToptanciHareketleri.Add(new ToptanciHareket
                    {
                        ID = yeniID,
                        ToptanciID = top.ID,
                        ToptanciAdi = top.FirmaAdi,
                        FirmaAdi = top.FirmaAdi,
                        Tarih = islemTarihi,
                        IslemTuru = cmbTur.Text,
                        Detay = tAcik.Text.Trim(),
                        Aciklama = tAcik.Text.Trim(),
                        Tutar = tut
                    });

                    // Saving after both the balance change and the new movement persists them
                    // together.
                    MarketVeritabani.Kaydet();
                    // OK tells the caller that a record was added.
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
                else
                    MessageBox.Show("Geçerli bir tutar giriniz!");
            };

            this.Controls.AddRange(new Control[] { lblBaslik, lTip, cmbTur, lTutar, tTutar, lTarih, dtpTarih, lAcik, tAcik, btnKaydet });
        }
    }
}
