/*
 * Records one transaction against a supplier balance, either a cash payment, a bank transfer, or a
 * manually entered purchase invoice. The dialog shows the current Borcumuz and pre-fills the
 * amount with it. On confirm with a positive amount, it lowers Borcumuz by that amount (raises it for an invoice), appends a
 * supplier movement with the next free ID, and for the invoice choice also adds a cash-book
 * expense. It then saves the data store and closes with OK. The help label changes its text and
 * colour to match the chosen transaction type.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Globalization;

namespace RalroRa
{
    public class ToptanciOdemeForm : Form
    {
        public ToptanciOdemeForm(Toptanci top)
        {
            this.Text = top.FirmaAdi + " Cari Hesabına Obligo/Ödeme Kaydet";
            this.Size = new Size(540, 500);
            this.StartPosition = FormStartPosition.CenterParent;
            this.BackColor = Color.FromArgb(15, 23, 42);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            Label lblBaslik = new Label() { Text = "🏦 TOPTANCI CARİ İŞLEM ÖDEME KAYDI: " + top.FirmaAdi, Font = new Font("Segoe UI", 11F, FontStyle.Bold), ForeColor = Color.FromArgb(249, 115, 22), Location = new Point(20, 16), AutoSize = true };
            Label lblBorc = new Label() { Text = "🔥 Güncel Bakiyesi (Borcumuz): ₺" + top.Borcumuz.ToString("N2"), Font = new Font("Segoe UI", 9.5F, FontStyle.Bold), ForeColor = Color.FromArgb(250, 204, 21), Location = new Point(20, 44), AutoSize = true };

            Label l1 = new Label() { Text = "Hangi İşlem Yapıldı?", ForeColor = Color.White, Location = new Point(20, 78), AutoSize = true };
            ComboBox cmbIslem = new ComboBox() { Location = new Point(20, 100), Width = 480, Font = new Font("Segoe UI", 9F, FontStyle.Bold), DropDownStyle = ComboBoxStyle.DropDownList, BackColor = Color.FromArgb(254, 249, 195) };
            cmbIslem.Items.AddRange(new object[] { "💵 Nakit Ödeme (Kasadan Firmaya Verildi)", "🏦 Havale / EFT Ödeme Emri Gönderildi", "📋 Mal Alım Faturası Girişi (Borç Getir/Faturayla Yiğit)" });
            cmbIslem.SelectedIndex = 0;

            Label l2 = new Label() { Text = "İşlem Tutar ₺:", ForeColor = Color.White, Location = new Point(20, 154), AutoSize = true };
            // A positive balance is pre-filled so that paying it off in full needs no typing. A
            // zero or negative balance starts the box at 0.00.
            TextBox tTutar = new TextBox() { Text = top.Borcumuz > 0 ? top.Borcumuz.ToString("0.00", CultureInfo.InvariantCulture) : "0.00", Location = new Point(20, 176), Width = 220, Font = new Font("Consolas", 12F, FontStyle.Bold), BackColor = Color.FromArgb(220, 252, 231) };
            Label l3 = new Label() { Text = "Tarih:", ForeColor = Color.White, Location = new Point(260, 154), AutoSize = true };
            DateTimePicker dtpTarih = new DateTimePicker() { Location = new Point(260, 176), Width = 240, Font = new Font("Segoe UI", 10F), Format = DateTimePickerFormat.Short, Value = DateTime.Now };

            Label l4 = new Label() { Text = "Ödeme Belge / Fatura No / Açıklama:", ForeColor = Color.White, Location = new Point(20, 220), AutoSize = true };
            TextBox tAcik = new TextBox() { Text = "Hesap Ödemesi/Havale", Location = new Point(20, 242), Width = 480, Font = new Font("Segoe UI", 10F) };

            Label lblBilgi = new Label() { Text = "💡 İŞLEM RAPORU: Havale, nakit ödeme ve mal bakiyesi işlemleri buradan kaydedilerek Toptancı hesap ekstresine borçlu/alacak olarak girilir, kasa defterimize otomatik olarak (Giderler Panosuna) aktarılır.", Location = new Point(20, 285), Size = new Size(480, 42), Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), ForeColor = Color.FromArgb(74, 222, 128) };

            // Only index 2, the invoice entry, gets the red warning text. Both other choices
            // restore the default green text.
            cmbIslem.SelectedIndexChanged += (s, e) => {
                if (cmbIslem.SelectedIndex == 2)
                {
                    lblBilgi.ForeColor = Color.FromArgb(248, 113, 113);
                    lblBilgi.Text = "💡 MAL FATURASI GİRİŞİ: Bu işlem toptancı olan firmamızdan BORÇLANDIĞIMIZ rakamı çarpan olarak hesaplara ekleyecektir. Stoğun artırımı için barkod giriş ekranından 'Mal Alım Listesi'ne gidip 'Yeni Mal Alım Faturası Kaydet' seçeneğini kullanmanız önerilir.";
                }
                else
                {
                    lblBilgi.ForeColor = Color.FromArgb(74, 222, 128);
                    lblBilgi.Text = "💡 İŞLEM RAPORU: Havale, nakit ödeme ve mal bakiyesi işlemleri buradan kaydedilerek Toptancı hesap ekstresine borçlu/alacak olarak girilir, kasa defterimize otomatik olarak (Giderler Panosuna) aktarılır.";
                }
            };

            Button btnOnay = new Button() { Text = "Toptancı Cari Kartına İşle", Location = new Point(20, 345), Width = 480, Height = 48, BackColor = Color.FromArgb(234, 88, 12), ForeColor = Color.White, Font = new Font("Segoe UI", 10F, FontStyle.Bold), FlatStyle = FlatStyle.Flat };
            btnOnay.FlatAppearance.BorderSize = 0;
            btnOnay.Click += (s, e) => {
                // Dots become commas before parsing. An invalid, zero or negative amount changes
                // nothing and only shows a message, leaving the dialog open.
                if (decimal.TryParse(tTutar.Text.Replace(".", ","), NumberStyles.Number, CultureInfo.GetCultureInfo("tr-TR"), out decimal tutar) && tutar > 0) {
                    // Keeps the picked day but takes the time of day from now. For example,
                    // picking some date at 14:05 stores that date at 14:05.
                    DateTime islemTarihi = dtpTarih.Value.Date.Add(DateTime.Now.TimeOfDay);
                    // Maps the combo index to the stored type name. Any index other than 0 or 1
                    // counts as a purchase.
                    string islemTuruAd = cmbIslem.SelectedIndex == 0 ? "Nakit Ödeme" : (cmbIslem.SelectedIndex == 1 ? "Havale/EFT Ödeme" : "Mal Alımı");

                    if (cmbIslem.SelectedIndex == 2) top.Borcumuz += tutar; else top.Borcumuz -= tutar;
                    // The new ID is one above the largest existing ID, or 1 for an empty list. For
                    // example, IDs 3 and 7 give 8, so gaps are never reused. Detay and Aciklama
                    // both receive the same trimmed description.
                    MarketVeritabani.Veri.ToptanciHareketleri.Add(new ToptanciHareket {
                        ID = MarketVeritabani.Veri.ToptanciHareketleri.Count > 0 ? MarketVeritabani.Veri.ToptanciHareketleri.Max(x => x.ID) + 1 : 1,
                        ToptanciID = top.ID, ToptanciAdi = top.FirmaAdi, FirmaAdi = top.FirmaAdi, Tarih = islemTarihi, IslemTuru = islemTuruAd,
                        Detay = tAcik.Text.Trim(), Aciklama = tAcik.Text.Trim(), Tutar = tutar
                    });

                    // Only the invoice entry adds a cash-book expense, using the same amount and
                    // date and the same kind of max-plus-one ID.
                    if (cmbIslem.SelectedIndex == 2)
                    {
                        // The expense is credited to the logged-in user's full name.
                        MarketVeritabani.Veri.Giderler.Add(new KasaGider { ID = MarketVeritabani.Veri.Giderler.Count > 0 ? MarketVeritabani.Veri.Giderler.Max(x => x.ID) + 1 : 1, Tarih = islemTarihi, GiderTuru = "Manuel Mal Alım Faturası Girişi", Aciklama = top.FirmaAdi + " Mal Alımı: " + tAcik.Text.Trim(), Tutar = tutar, Kasiyer = Form1.AktifKullanici.AdSoyad });
                    }

                    // The balance change, the movement and any expense are all persisted in this
                    // one save, and only then is OK returned.
                    MarketVeritabani.Kaydet();
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                } else MessageBox.Show("Lütfen işlem tutarını geçerli sayı formatında yazın!");
            };
            // Controls are added straight to the form in this order, with absolute positions,
            // rather than into a panel.
            this.Controls.AddRange(new Control[] { lblBaslik, lblBorc, l1, cmbIslem, l2, tTutar, l3, dtpTarih, l4, tAcik, lblBilgi, btnOnay });
        }
    }
}
