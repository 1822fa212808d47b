/*
 * Builds a customer ledger window in the constructor and wires every button to closures over the
 * customer m and the shared MarketVeritabani.Veri lists. The local YenidenYukle is the hub. It
 * reads the customer's entries with the signs MarketVeritabani stored, recomputes the running
 * balance into m.Bakiye without saving, pushes a background cloud update and refills the labels
 * and grid. Every handler that changes data edits the shared
 * lists or m first, then calls YenidenYukle so the screen and stored balance follow. Printing and
 * the WhatsApp share only read that data; the share first awaits a cloud sync that may supply a
 * statement link.
 */
using System;
using System.Net.Http;
using System.Text.Json;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Diagnostics;
using System.Linq;
using Microsoft.VisualBasic;

namespace RalroRa
{
    public class MusteriCariMerkeziForm : Form
    {
        /// <summary>
        /// Holds the same object as the constructor argument m. The print and account-delete
        /// handlers read it through this field, while the other handlers use m directly.
        /// </summary>
        private VeresiyeMusteri musteri;

        /// <summary>
        /// Builds the whole form here, and keeps the grid and header labels as locals. Only the
        /// closures below reach them after construction, so any new handler must be added inside
        /// this constructor.
        /// </summary>
        public MusteriCariMerkeziForm(VeresiyeMusteri m)
        {
            DataGridView dgv;
            Label lblAd, lblMutabakatOzet, lblBaslikBakiye;
            musteri = m; this.Text = m.AdSoyad + "AdSoyad"; this.Size = new Size(1160, 660);
            this.StartPosition = FormStartPosition.CenterParent; this.BackColor = Form1.RenkArkaPlan;

            // The header strip shows identity on the left, totals in the middle and the balance on
            // the right, at 34/36/30 percent of the width.
            Panel pTitle = new Panel { Dock = DockStyle.Top, Height = 78, BackColor = Form1.RenkKoyuBar, Padding = new Padding(16, 10, 16, 10) };
            TableLayoutPanel tTitleInfo = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 1 };
            tTitleInfo.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 34f));
            tTitleInfo.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 36f));
            tTitleInfo.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30f));
            lblAd = new Label { Text = "AdSoyad" + musteri.AdSoyad + "Telefon" + musteri.Telefon + "Adres" + musteri.AdresNot, Font = new Font("Segoe UI", 9.75f, FontStyle.Bold), ForeColor = Color.White, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, UseMnemonic = false };
            lblMutabakatOzet = new Label { Text = "Mutabakat Onaylandı", Font = new Font("Cascadia Code", 10f, FontStyle.Bold), ForeColor = Color.FromArgb(56, 189, 248), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, UseMnemonic = false };
            lblBaslikBakiye = new Label { Text = "Bakiye:" + musteri.Bakiye.ToString("N2") + " ₺", Font = new Font("Cascadia Code", 18f, FontStyle.Bold), ForeColor = Color.FromArgb(250, 204, 21), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleRight, UseMnemonic = false };
            tTitleInfo.Controls.Add(lblAd, 0, 0); tTitleInfo.Controls.Add(lblMutabakatOzet, 1, 0); tTitleInfo.Controls.Add(lblBaslikBakiye, 2, 0);
            pTitle.Controls.Add(tTitleInfo);

            TableLayoutPanel tBtns = new TableLayoutPanel { Dock = DockStyle.Top, Height = 58, BackColor = Color.White, Padding = new Padding(8, 9, 8, 9), ColumnCount = 8, RowCount = 1 };
            // The eight percentages add up to 100, one for each button column in the order the
            // buttons are added below.
            foreach(float w in new float[]{14f,12f,14f,13f,12f,12f,12f,11f}) tBtns.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, w));

            // Creates a flat, borderless, fill-docked button. Mnemonics are off so an ampersand in
            // a caption is shown as typed.
            Button Btn(string t, Color c) { var b = new Button { Text = t, Dock = DockStyle.Fill, Margin = new Padding(3, 0, 3, 0), BackColor = c, ForeColor = Color.White, Font = new Font("Segoe UI", 8f, FontStyle.Bold) }; b.FlatStyle = FlatStyle.Flat; b.Cursor = Cursors.Hand; b.UseMnemonic=false; b.FlatAppearance.BorderSize = 0; return b; }
            Button bTah = Btn("Tahsilat [F7]", Form1.RenkYesil);
            Button bBor = Btn("Borç Yaz", Form1.RenkTuruncu);
            Button bSms = Btn("SMS Gönder", Form1.RenkTeal);
            Button bWa = Btn("Whatsapp Paylaş", Color.FromArgb(37, 211, 102));
            Button bEdit = Btn("Kimlik Düzenle", Form1.RenkAktifTab);
            Button bPrint = Btn("Yazdır/PDF", Form1.RenkMor);
            Button bExcel = Btn("Excel (Sayı)", Color.FromArgb(71, 85, 105));
            Button bSil = Btn("Hesabı Sil", Form1.RenkKirmizi);

            tBtns.Controls.Add(bTah, 0, 0); tBtns.Controls.Add(bBor, 1, 0); tBtns.Controls.Add(bSms, 2, 0); tBtns.Controls.Add(bWa, 3, 0); tBtns.Controls.Add(bEdit, 4, 0); tBtns.Controls.Add(bPrint, 5, 0); tBtns.Controls.Add(bExcel, 6, 0); tBtns.Controls.Add(bSil, 7, 0);

            Panel pCont = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(14) };
            dgv = Form1.ModernGrid();
            // The hidden ID column is what the double-click and delete handlers read to find the
            // underlying CariHareket.
            dgv.Columns.Add("ID", "ID"); dgv.Columns["ID"].Visible = false;
            dgv.Columns.Add("Tarih", "Tarih"); dgv.Columns["Tarih"].FillWeight = 75f;
            dgv.Columns.Add("Saat", "Saat"); dgv.Columns["Saat"].FillWeight = 75f;
            dgv.Columns.Add("Tip", "Kasiyer"); dgv.Columns["Tip"].FillWeight = 95f;
            dgv.Columns.Add("Özet Detayı", "Açıklama / Detay"); dgv.Columns["Özet Detayı"].FillWeight = 160f;
            dgv.Columns.Add("Tutar", "Tutar"); dgv.Columns["Tutar"].FillWeight = 80f;
            dgv.Columns.Add("Meblağ", "Meblağ"); dgv.Columns["Meblağ"].FillWeight = 80f;
            pCont.Controls.Add(dgv);
            this.Controls.Add(pCont); this.Controls.Add(tBtns); this.Controls.Add(pTitle);

            // Recomputes everything from the stored entries and is the single refresh path that
            // every mutating handler calls afterwards.
            void YenidenYukle()
            {
                dgv.Rows.Clear();
                // Matches entries by customer ID. Ordering by date, then ID, gives a stable
                // chronological order, which the running balance depends on.
                var hr = MarketVeritabani.Veri.CariHareketler.Where(x => x.MusteriID == m.ID).OrderBy(x => x.Tarih).ThenBy(x => x.ID).ToList();
                decimal totalDebit = 0, totalCredit = 0, runningBalance = 0;
                var processed = new System.Collections.Generic.List<(CariHareket h, decimal netAmount, decimal balance)>();

                foreach (var row in hr)
                {
                    // Every entry is written by MarketVeritabani.CariHareketEkle, which stores debts
                    // as +|Tutar|, collections and returns as -|Tutar| and corrections with their
                    // own sign, the rule MusteriBakiyesiniYenidenHesapla also reads. The stored
                    // amount is shown as it is and never rewritten here.
                    decimal signed = row.Tutar;
                    // totalDebit sums the non-negative amounts and totalCredit the magnitudes of
                    // the negative ones. These feed the middle summary label.
                    if (signed >= 0) totalDebit += signed; else totalCredit += Math.Abs(signed);
                    // Rounds after each step so the balance stays at two decimals. For example,
                    // entries of -100 then 40 give running balances of -100 and -60, and m.Bakiye
                    // ends at -60.
                    runningBalance = Math.Round(runningBalance + signed, 2); processed.Add((row, signed, runningBalance));
                }
                // Opening or reloading the ledger saves nothing. The cloud update is then
                // started in the background for the computed balance.
                m.Bakiye = runningBalance;
                Servisler.VeresiyeBulutServisi.CanliGuncelleArkaPlanda(m); // canlı senkron

                lblAd.Text = "AdSoyad" + m.AdSoyad + "Telefon" + m.Telefon + "Adres" + m.AdresNot;
                lblMutabakatOzet.Text = "Alacak:" + totalDebit.ToString("N2") + "₺ | Ödeme:" + totalCredit.ToString("N2") + "₺ || Alacak:" + totalDebit.ToString("N2") + "₺ | Ödeme:" + totalCredit.ToString("N2") + "₺ | Bakiye" + m.Bakiye.ToString("N2") + " ₺";
                lblBaslikBakiye.Text = "Bakiye:" + m.Bakiye.ToString("N2") + " ₺";
                // Any balance above zero is shown in yellow; zero or below is shown in green.
                lblBaslikBakiye.ForeColor = m.Bakiye > 0 ? Color.FromArgb(250, 204, 21) : Color.FromArgb(74, 222, 128);

                // Walks the chronological list backwards so the newest entry is at the top, while
                // each row still shows the balance reached after that entry.
                foreach (var item in processed.AsEnumerable().Reverse())
                {
                    // Negative amounts get the [A] tag and a green cell; zero or positive amounts
                    // get [B] and a red cell.
                    string chgTxt = item.netAmount < 0 ? $"{Math.Abs(item.netAmount):N2}₺ [A]" : $"{Math.Abs(item.netAmount):N2}₺ [B]";
                    int r = dgv.Rows.Add(item.h.ID, item.h.Tarih.ToString("dd.MM.yyyy"), item.h.Tarih.ToString("HH:mm"), item.h.IslemTuru, item.h.Aciklama, chgTxt, $"{item.balance:N2} ₺");
                    dgv.Rows[r].Cells["Tutar"].Style.ForeColor = item.netAmount < 0 ? Form1.RenkYesil : Form1.RenkKirmizi;
                    dgv.Rows[r].Cells["Meblağ"].Style.ForeColor = Form1.RenkKoyuBar;
                }
            }
            YenidenYukle();

            // Builds a thermal-width statement and only shows it in a preview dialog; printing is
            // done from that dialog.
            bPrint.Click += (s, e) => {
                try
                {
                    PrintDocument pd = new PrintDocument();
                    // PaperSize is given in hundredths of an inch, so this page is 3.15 by 10
                    // inches.
                    pd.DefaultPageSettings.PaperSize = new PaperSize("Termal Cari Ekstre", 315, 1000);
                    pd.DefaultPageSettings.Margins = new Margins(10,10,10,10); pd.PrintPage += (snd, ev) => {
                        if (ev.Graphics == null) return;
                        float y = 10f; float w = 295f; using (Font f1 = new Font("Segoe UI", 10.5f, FontStyle.Bold)) using (Font f2 = new Font("Segoe UI", 9f, FontStyle.Bold)) using (Font fs = new Font("Cascadia Code", 8.5f, FontStyle.Regular)) using (Font f3 = new Font("Cascadia Code", 9f, FontStyle.Bold)) {
                            ev.Graphics.DrawString(MarketVeritabani.Veri.MarketAdi, f1, Brushes.Black, 10, y); y += 20; ev.Graphics.DrawString(MarketVeritabani.Veri.MarketVergiNo, fs, Brushes.Black, 10, y); y += 16; ev.Graphics.DrawString("CARİ HESAP EKSTRESİ", f2, Brushes.Black, 10, y); y += 18; ev.Graphics.DrawString("Sayın (Cari Ünvanı): " + musteri.AdSoyad, f3, Brushes.Black, 10, y); y += 16;
                            ev.Graphics.DrawString("💲 ANLIK BAKİYE:" + musteri.Bakiye.ToString("N2") + " ₺", f1, Brushes.Black, 10, y); y += 22;
                            ev.Graphics.DrawLine(Pens.Black, 10, y, w, y); y += 8;
                            // Takes the 25 highest-ID entries for this customer ID only, newest
                            // first. Each one advances y by 36 units, 14 for the heading line and
                            // 22 for the wrapped detail.
                            var h10 = MarketVeritabani.Veri.CariHareketler.Where(x => x.MusteriID == musteri.ID).OrderByDescending(x => x.ID).Take(25).ToList();
                            foreach(var h in h10) {
                                ev.Graphics.DrawString($"{h.Tarih:dd.MM.yy}" + " | Hesap: " + h.IslemTuru, f3, Brushes.Black, 10, y); y += 14; string m1= h.Aciklama + " | Meblağ: " + h.Tutar.ToString("N2") + " ₺";
                                // The 30-unit-high rectangle lets a long description wrap onto a
                                // second line inside the 285-unit width.
                                ev.Graphics.DrawString(m1, fs, Brushes.DimGray, new RectangleF(10, y, w-10, 30)); y += 22;
                            }
                            using (Pen p = new Pen(Color.Black){DashStyle=System.Drawing.Drawing2D.DashStyle.Dash}) ev.Graphics.DrawLine(p, 10, y, w, y); y+=6;
                            using (Font f4 = new Font("Segoe UI", 8f, FontStyle.Italic)) ev.Graphics.DrawString("Bu rapor bilgilendirme amaçlıdır.", f4, Brushes.Gray, 70, y);
                        }
                    };
                    using (PrintPreviewDialog ppd = new PrintPreviewDialog { Document = pd, Width = 450, Height = 650 }) ppd.ShowDialog();
                } catch (Exception ex) { MessageBox.Show("Ekstre yazdırılamadı: " + ex.Message, "Hata", MessageBoxButtons.OK, MessageBoxIcon.Error); } };

            // Writes the log entry before removing anything, so the customer's name and final
            // balance are still available to record.
            bSil.Click += (s, e) => { if (MessageBox.Show("Hesabı silmek istiyor musunuz?\nKişiye ait tüm hesap hareketleri ve detayları silinerek kayıt geri alınamaz hale dönüştürülecek.", "Hesap Sil?", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes) {
                 MarketVeritabani.LogEkle("Bilgi", $"{musteri.AdSoyad}" + " isimli hesap silindi. [₺:" + $"{musteri.Bakiye:N2} ₺]", "Silme"); 
                 // Removes only the entries matching this customer ID, then the customer itself,
                 // saves, and closes the form without reloading.
                 MarketVeritabani.Veri.CariHareketler.RemoveAll(x => x.MusteriID == musteri.ID); MarketVeritabani.Veri.Musteriler.Remove(musteri); MarketVeritabani.Kaydet(); this.Close(); } };

            bSms.Click += (s, e) => {
                // Pre-fills the box with the current balance. Whatever total is typed becomes the
                // new target balance.
                string input = Microsoft.VisualBasic.Interaction.InputBox($"💲 {m.Bakiye:N2}" + " ₺\n\n" + "ADLI CARİ KAYDINA NE KADAR BORÇ YAZILSIN?\n\n" + "➡ 1250.50 veya 70.80 gibi kesirli (küsuratlı) bakiyeyi yapabilirsiniz.", "Cariye Borç Yaz (" + m.AdSoyad + ")", m.Bakiye.ToString("N2"));
                if (string.IsNullOrWhiteSpace(input)) return; 
                // Only the difference is recorded. For example, a balance of 200 with 250 typed
                // gives +50, and with 150 typed gives -50. Identical totals stop here with a
                // notice.
                decimal typedTotal = MarketVeritabani.GuvenliTutarOku(input); decimal diff = Math.Round(typedTotal - m.Bakiye, 2); if (diff == 0) { MessageBox.Show("Hesaptaki tutar ile girilen tutar aynı olduğu için borçlandırılmadı.", "Bildiri", MessageBoxButtons.OK, MessageBoxIcon.Information); return; }
                // A cancelled or empty note records nothing. The description keeps both the old
                // and the new totals for reference.
                string entryNote = Microsoft.VisualBasic.Interaction.InputBox("Yapılan amprik işlemin koşullarını, ticari hatlarını (Örn: Toptan Mal Teslimi - Talep Mal Alımı) gibi açıklamaları elle ekleyin.", "Gelir Türü: (zorunlu)", "Yeni Alım Ekleme"); if (entryNote == "") return; string dString = $"{entryNote} (₺{m.Bakiye:N2} -> ₺{typedTotal:N2})"; MarketVeritabani.CariHareketEkle(m.ID, m.AdSoyad, "Bakiye Düzeltme", dString, diff, Form1.AktifKullanici.AdSoyad);
                MarketVeritabani.LogEkle("Borç", $"{m.AdSoyad}" + " hesabına " + $"{typedTotal:N2}" + "₺ borç kapatıldı. (Son Durum: " + $"{diff:N2}₺)", "Cari");
                YenidenYukle(); MessageBox.Show($"Cari borç girişi tamamlandı. Son Borç: {m.Bakiye:N2} ₺", "-", MessageBoxButtons.OK, MessageBoxIcon.Information); };

            dgv.CellDoubleClick += (s, e) => {
                // Reads the selected row rather than the clicked cell, so a double-click with no
                // selected row does nothing.
                if (dgv.SelectedRows.Count == 0) return; int hid = Convert.ToInt32(dgv.SelectedRows[0].Cells["ID"].Value); var hr = MarketVeritabani.Veri.CariHareketler.FirstOrDefault(x => x.ID == hid); if (hr == null) return;
                string yeniTutar = Microsoft.VisualBasic.Interaction.InputBox($"İşlem: {hr.IslemTuru}\nAçıklama: {hr.Aciklama}\nTutar: {Math.Abs(hr.Tutar):N2}" + " ₺\n\n" + "Yeni tutarı girin:", "Hareket Tutarını Düzenle", Math.Abs(hr.Tutar).ToString("N2"));
                if (string.IsNullOrWhiteSpace(yeniTutar)) return;
                decimal tutar = MarketVeritabani.GuvenliTutarOku(yeniTutar);
                // Zero or negative input, including unparseable text if GuvenliTutarOku yields 0,
                // leaves the entry unchanged.
                if (tutar > 0)
                {
                    // The entry keeps its stored sign (collections and returns negative, debts
                    // positive); only the amount changes.
                    hr.Tutar = hr.Tutar < 0 ? -tutar : tutar;
                    // Recomputes the stored balance and saves before logging and reloading, so the
                    // change is persisted even though the grid refresh happens later.
                    MarketVeritabani.MusteriBakiyesiniYenidenHesapla(m.ID); MarketVeritabani.Kaydet();
                    MarketVeritabani.LogEkle("Düzenleme", $"{m.AdSoyad} hesabında ID:{hr.ID} hareket tutarı {tutar:N2} ₺ olarak güncellendi.", "Cari");
                    YenidenYukle();
                }
            };

            // Both buttons open the same collection form, with true or false choosing the mode.
            // The ledger reloads after the modal dialog closes, whatever it did.
            bTah.Click += (s, e) => { using (var pencere = new MarketTahsilatForm(m, true)) pencere.ShowDialog(); YenidenYukle(); };
            bBor.Click += (s, e) => { using (var pencere = new MarketTahsilatForm(m, false)) pencere.ShowDialog(); YenidenYukle(); };
            bWa.Click += async (s, e) =>
            {
                // Stays disabled while the sync is awaited, so repeated clicks cannot start
                // parallel syncs.
                bWa.Enabled = false;
                try
                {
                    // Keeps digits only. For example, "0532 111 22 33" becomes "05321112233",
                    // which the next step turns into "905321112233". A missing phone becomes an
                    // empty string.
                    string tel = new string((m.Telefon ?? "-").Where(char.IsDigit).ToArray());
                    if (tel.StartsWith("05")) tel = "9" + tel;           // 05.. → 905..
                    else if (!tel.StartsWith("90")&& tel.Length == 10)     tel = "90" + tel;      // 5xx..  → 905xx..
                    if (string.IsNullOrWhiteSpace(tel)) { MessageBox.Show($"'{m.AdSoyad}' müşterisinin telefon numarası kayıtlı değil!", "Telefon Eksik", MessageBoxButtons.OK, MessageBoxIcon.Warning); return; }

                    string ozet = "Merhaba " + m.AdSoyad + ".\n" + MarketVeritabani.Veri.MarketAdi + " olarak, hesabınızın günceli şu şekildedir.\n - " + "Güncel Hesap Bakiyeniz: *" + m.Bakiye.ToString("N2") + " ₺*\n\n";

                    string link = null;
                    // Sends the 25 newest entries. Negative amounts are labelled ALACAK and others
                    // BORÇ, and IslemTuru is used as the description when Aciklama is blank.
                    var hareketler = MarketVeritabani.Veri.CariHareketler.Where(x => x.MusteriID == m.ID).OrderByDescending(x => x.Tarih).ThenByDescending(x => x.ID).Take(25)
                        .Select(h => new RalroRa.Servisler.VeresiyeHareketDto { Tarih = h.Tarih.ToString("dd.MM.yyyy HH:mm"), Tip = h.Tutar < 0 ? "ALACAK" : "BORÇ", Tutar = Math.Abs(h.Tutar), Aciklama = string.IsNullOrWhiteSpace(h.Aciklama) ? h.IslemTuru : h.Aciklama, FisDetay = h.IslemTuru }).ToList();
                    var sync = await RalroRa.Servisler.VeresiyeBulutServisi.SenkronizeEtAsync(m.ID.ToString(), m.AdSoyad, m.Telefon ?? "-", m.Bakiye, hareketler);
                    // The link is appended only when the sync succeeds and returns one. Otherwise
                    // a warning is shown, and the message is still opened without a link.
                    if (sync.Ok && !string.IsNullOrWhiteSpace(sync.Link)) ozet += "📄 Hesap ekstrenizin güncel dökümünü buradan PDF olarak indirebilirsiniz:" + sync.Link;
                    else MessageBox.Show(" (Belge gönderilemedi: " + (sync.Hata ?? "problemi"), "Dikkat", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    // A wa.me address for that number, with the message as its text.
                    string waUrl = "https://wa.me/" + tel + "?text=" + Uri.EscapeDataString(ozet);
                    // Shell execution hands the address to the system's default handler. A failure
                    // to launch is ignored.
                    try { Process.Start(new ProcessStartInfo(waUrl) { UseShellExecute = true }); } catch { }
                }
                finally
                {
                    // The form may have been closed during the await, so the button is re-enabled
                    // only if it still exists.
                    if (!bWa.IsDisposed) bWa.Enabled = true;
                }
            };

            bEdit.Click += (s, e) => { using (var pencere = new MarketMusteriForm(m)) pencere.ShowDialog(); YenidenYukle(); };
            // Deletes the selected ledger entry after confirmation. It recomputes the stored
            // balance and saves before logging; the removed entry object is still used in the log
            // text.
            bExcel.Click += (s, e) => { if (dgv.SelectedRows.Count == 0) return; int hid = Convert.ToInt32(dgv.SelectedRows[0].Cells["ID"].Value); var hr=MarketVeritabani.Veri.CariHareketler.FirstOrDefault(x=>x.ID==hid); if(hr!=null){ if(MessageBox.Show($"⚠ {hr.IslemTuru} - {Math.Abs(hr.Tutar):N2} ₺ " + "bu hesap ekstre satırını gerçekten silmek istiyor musunuz??", "Hesap Sil?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) { MarketVeritabani.Veri.CariHareketler.Remove(hr); MarketVeritabani.MusteriBakiyesiniYenidenHesapla(m.ID); MarketVeritabani.Kaydet();
                 MarketVeritabani.LogEkle("Bilgi", $"{m.AdSoyad}" + " hesabı üzerinden " + $"{hr.Tutar:N2}" + "₺ borç silindi. (Hesap Hareketi:" + $"{hr.IslemTuru})", "Silme"); YenidenYukle(); } } };
        }
    }
}
