/*
 * Shows one credit customer's account ledger, rebuilds its running balance from the shared
 * movement list, and lets the user record payments or debts, correct the balance, edit or delete
 * single movements, send a WhatsApp balance message, print a statement or delete the customer. The
 * constructor builds the header, the button bar and the grid, then wires every handler to the
 * `musteri` object and to `MarketVeritabani.Veri.CariHareketler`. Most handlers that change data
 * end by calling `Yenile`. `Yenile` normalizes each movement's sign, recomputes the totals, writes
 * the result back to `musteri.Bakiye`, saves and redraws. Deleting the customer closes the form
 * instead of calling `Yenile`.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.VisualBasic;

namespace RalroRa
{
    /// <summary>
    /// Account window for one `VeresiyeMusteri`; its own state is that customer plus the grid and
    /// the three header labels that `Yenile` rewrites.
    /// </summary>
    public class MusteriCariMerkeziForm : Form
    {
        /// <summary>
        /// The customer being shown; `Yenile` overwrites its `Bakiye` with the balance recomputed
        /// from the movements.
        /// </summary>
        private VeresiyeMusteri musteri;
        private DataGridView dgv;
        /// <summary>
        /// Header labels; their constructor text is provisional until `Yenile` fills them.
        /// </summary>
        private Label lblAd, lblMutabakatOzet, lblBaslikBakiye;

        public MusteriCariMerkeziForm(VeresiyeMusteri m)
        {
            // Assigned first because the title, the labels and every handler below read it.
            musteri = m;
            this.Text = m.AdSoyad + " - Cari Hesap & Mutabakat Merkezi | NOVA YAZILIM";
            this.Size = new Size(1160, 660); 
            this.StartPosition = FormStartPosition.CenterParent;
            this.BackColor = Form1.RenkArkaPlan;

            Panel pnlUst = new Panel { Dock = DockStyle.Top, Height = 78, BackColor = Form1.RenkKoyuBar, Padding = new Padding(16, 10, 16, 10) };
            TableLayoutPanel headerLayout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 1 };
            headerLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 34));
            headerLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 36));
            headerLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30));

            lblAd = new Label { Text = $"👤 {musteri.AdSoyad}\n📞 Tel: {musteri.Telefon}  |  📍 Not: {musteri.AdresNot}", Font = new Font("Segoe UI", 9.75f, FontStyle.Bold), ForeColor = Color.White, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, UseMnemonic = false };
            lblMutabakatOzet = new Label { Text = "📈 Toplam Borçlanma: 0,00 ₺\n📉 Toplam Ödeme: 0,00 ₺", Font = new Font("Consolas", 10f, FontStyle.Bold), ForeColor = Color.FromArgb(56, 189, 248), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, UseMnemonic = false };
            // Shows the stored balance for now; the `Yenile` call at the end of the constructor
            // replaces it with the recomputed one.
            lblBaslikBakiye = new Label { Text = $"KALAN BORÇ: {musteri.Bakiye:N2} ₺", Font = new Font("Consolas", 18f, FontStyle.Bold), ForeColor = Color.FromArgb(250, 204, 21), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleRight, UseMnemonic = false };

            headerLayout.Controls.Add(lblAd, 0, 0); headerLayout.Controls.Add(lblMutabakatOzet, 1, 0); headerLayout.Controls.Add(lblBaslikBakiye, 2, 0);
            pnlUst.Controls.Add(headerLayout);

            TableLayoutPanel pnlButonCubugu = new TableLayoutPanel { Dock = DockStyle.Top, Height = 58, BackColor = Color.White, Padding = new Padding(8, 9, 8, 9), ColumnCount = 8, RowCount = 1 };
            // One percentage per button column; the eight widths add up to 100.
            float[] colWidths = { 14, 12, 14, 13, 12, 12, 12, 11 };
            foreach (var w in colWidths) pnlButonCubugu.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, w));

            // Local helper so all eight buttons share size, font and flat, borderless styling and
            // differ only in text and colour.
            Button Btn(string metin, Color renk)
            {
                Button buton = new Button { Text = metin, Dock = DockStyle.Fill, Margin = new Padding(3, 0, 3, 0), BackColor = renk, ForeColor = Color.White, Font = new Font("Segoe UI", 8f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand, UseMnemonic = false };
                buton.FlatAppearance.BorderSize = 0;
                return buton;
            }

            Button btnTahsilat = Btn("💵 TAHSİLAT DÜŞ", Form1.RenkYesil);
            Button btnVeresiyeEkle = Btn("➕ BORÇ EKLE", Form1.RenkTuruncu);
            Button btnNetle = Btn("⚖️ BAKİYEYİ NETLE", Form1.RenkTeal);
            Button btnWA = Btn("💬 WHATSAPP", Color.FromArgb(37, 211, 102));
            Button btnDuzelt = Btn("✏️ DÜZENLE", Form1.RenkAktifTab);
            Button btnEkstre = Btn("🖨️ EKSTRE BAS", Form1.RenkMor);
            Button btnSatirSil = Btn("↩️ SATIRI SİL", Color.FromArgb(71, 85, 105));
            Button btnCariSil = Btn("🗑️ CARİYİ SİL", Form1.RenkKirmizi);

            pnlButonCubugu.Controls.Add(btnTahsilat, 0, 0); pnlButonCubugu.Controls.Add(btnVeresiyeEkle, 1, 0); pnlButonCubugu.Controls.Add(btnNetle, 2, 0); pnlButonCubugu.Controls.Add(btnWA, 3, 0); pnlButonCubugu.Controls.Add(btnDuzelt, 4, 0); pnlButonCubugu.Controls.Add(btnEkstre, 5, 0); pnlButonCubugu.Controls.Add(btnSatirSil, 6, 0); pnlButonCubugu.Controls.Add(btnCariSil, 7, 0);

            Panel pnlIceri = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(14) };
            dgv = Form1.ModernGrid();
            // The hidden ID column carries the movement ID that the double-click and row-delete
            // handlers use to find the `CariHareket` again.
            dgv.Columns.Add("ID", "No"); dgv.Columns["ID"].Visible = false;
            dgv.Columns.Add("Tarih", "Tarih / Saat"); dgv.Columns["Tarih"].FillWeight = 75;
            dgv.Columns.Add("Kasiyer", "Personel"); dgv.Columns["Kasiyer"].FillWeight = 75;
            dgv.Columns.Add("Tur", "İşlem Türü"); dgv.Columns["Tur"].FillWeight = 95;
            dgv.Columns.Add("Aciklama", "Satılan Ürünler / Açıklama (Çift Tıkla Düzenle)"); dgv.Columns["Aciklama"].FillWeight = 160;
            dgv.Columns.Add("Tutar", "İşlem Tutarı"); dgv.Columns["Tutar"].FillWeight = 80;
            dgv.Columns.Add("Kalan", "İşlem Sonu Borç"); dgv.Columns["Kalan"].FillWeight = 80;
            pnlIceri.Controls.Add(dgv);

            btnNetle.Click += (s, e) =>
            {
                // The default text is the current balance, so the user edits the balance they
                // already see.
                string yeni = Interaction.InputBox($"Müşterinin şu anki hesaplanan borcu: {musteri.Bakiye:N2} ₺\n\nEğer geçmiş işlemlerde bir yanlışlık varsa, müşterinin OLMASI GEREKEN GERÇEK BORCUNU aşağıya yazın.\n(Sistem aradaki farkı otomatik hesaplayıp düzeltme satırı ekleyecektir):", "⚖️ " + musteri.AdSoyad + " - Bakiye Netleme & Düzeltme", musteri.Bakiye.ToString("0.##"));
                if(string.IsNullOrWhiteSpace(yeni)) return;
                decimal hedef = MarketVeritabani.GuvenliTutarOku(yeni);
                // Only the difference is booked; for example, a balance of 150 and a target of 120
                // give fark = -30, which becomes a correction row.
                decimal fark = Math.Round(hedef - musteri.Bakiye, 2);
                if(fark==0){ MessageBox.Show("Müşterinin bakiyesi zaten girdiğiniz tutarla aynı!", "Bilgi", MessageBoxButtons.OK, MessageBoxIcon.Information); return; }
                string aciklama = Interaction.InputBox("Bu düzeltme için kısa bir açıklama yazın:", "Düzeltme Notu", "Hesap Mutabakatı / Bakiye Düzeltme");
                // Cancelling the `InputBox` returns an empty string, which stops here; a note left
                // unchanged or edited still continues.
                if(aciklama == "") return;
                // The type text contains "Düzeltme", so `Yenile` keeps this row's signed amount as
                // is instead of forcing a sign. A -30 row therefore lowers the balance from 150 to
                // 120.
                MarketVeritabani.CariHareketEkle(musteri.ID, musteri.AdSoyad, "Bakiye Düzeltme", $"{aciklama} (Eski: {musteri.Bakiye:N2} ₺ -> Yeni: {hedef:N2} ₺)", fark, Form1.AktifKullanici.AdSoyad);
                MarketVeritabani.LogEkle("Cari Bakiye Netlendi", $"{musteri.AdSoyad} bakiyesi {hedef:N2} ₺ olarak netlendi (Fark: {fark:N2} ₺).", "Uyari");
                // Refreshing before the message lets the message show the balance `Yenile` just
                // recomputed.
                Yenile();
                MessageBox.Show($"✓ Müşterinin güncel borcu {musteri.Bakiye:N2} ₺ olarak netlendi!", "Nova Yazılım", MessageBoxButtons.OK, MessageBoxIcon.Information);
            };

            dgv.CellDoubleClick += (s, e) => {
                // Works on the selected row rather than the clicked cell's row index, so a
                // double-click on a header cell still acts on the current selection.
                if(dgv.SelectedRows.Count == 0) return;
                int hid = Convert.ToInt32(dgv.SelectedRows[0].Cells["ID"].Value);
                CariHareket c = MarketVeritabani.Veri.CariHareketler.FirstOrDefault(x => x.ID == hid);
                if(c == null) return;

                string yeniTutar = Interaction.InputBox($"Seçili İşlem: {c.IslemTuru}\nAçıklama: {c.Aciklama}\nMevcut Tutar: {Math.Abs(c.Tutar):N2} ₺\n\nBu işlemin doğru tutarını giriniz (₺):", "✏️ İşlem Tutarını Düzelt", Math.Abs(c.Tutar).ToString("0.##"));
                if(string.IsNullOrWhiteSpace(yeniTutar)) return;

                decimal gercek = MarketVeritabani.GuvenliTutarOku(yeniTutar);
                // A result of zero or less changes nothing, so a row's amount is always entered as
                // a positive number and its sign is decided below.
                if(gercek > 0)
                {
                    // Rows that `Yenile` has already made negative, such as returns or negative
                    // corrections, keep their sign through the `c.Tutar < 0` test. For example, a
                    // -30 correction re-entered as 40 becomes -40.
                    bool tahsilatTuru = c.IslemTuru.Contains("Tahsilat", StringComparison.OrdinalIgnoreCase) || c.IslemTuru.Contains("Ödeme", StringComparison.OrdinalIgnoreCase);
                    c.Tutar = (tahsilatTuru || c.Tutar < 0) ? -gercek : gercek;
                    // The balance is recomputed and saved right after the amount changes; `Yenile`
                    // then rebuilds the grid from the same data.
                    MarketVeritabani.MusteriBakiyesiniYenidenHesapla(musteri.ID);
                    MarketVeritabani.Kaydet();
                    MarketVeritabani.LogEkle("Cari Satır Düzenlendi", $"{musteri.AdSoyad} carisindeki #{c.ID} nolu işlem tutarı {gercek:N2} ₺ yapıldı.", "Uyari");
                    Yenile();
                }
            };

            // Both buttons open the same dialog; the boolean picks payment (true) or new debt
            // (false). `Yenile` runs after the dialog closes, however it was closed.
            btnTahsilat.Click += (s, e) => { new MarketTahsilatForm(musteri, true).ShowDialog(); Yenile(); };
            btnVeresiyeEkle.Click += (s, e) => { new MarketTahsilatForm(musteri, false).ShowDialog(); Yenile(); };
            btnWA.Click += (s, e) => { 
                // Keeps only digits and adds the country code 90. An 11-digit number starting with
                // 0 gets a leading 9, and a 10-digit number without 90 gets 90 in front. Other
                // lengths are passed on unchanged.
                string tel = new string(musteri.Telefon.Where(char.IsDigit).ToArray()); if(tel.StartsWith("0")) tel = "9" + tel; else if(!tel.StartsWith("90") && tel.Length == 10) tel = "90" + tel;
                string mesaj = $"Sayın *{musteri.AdSoyad}*, *{MarketVeritabani.Veri.MarketAdi}* nezdindeki güncel veresiye cari hesap bakiyeniz *{musteri.Bakiye:N2} TL*'dir. Sağlıklı ve bereketli günler dileriz.";
                // The message is percent-encoded so spaces, asterisks and Turkish letters survive
                // in the wa.me link query.
                string url = $"https://wa.me/{tel}?text={Uri.EscapeDataString(mesaj)}";
                // The link opens through the shell's default handler; any launch error is silently
                // ignored.
                try { Process.Start(new ProcessStartInfo(url) { UseShellExecute = true }); } catch { }
            };

            btnDuzelt.Click += (s, e) => { new MarketMusteriForm(musteri).ShowDialog(); Yenile(); };
            btnSatirSil.Click += (s, e) => {
                // Nothing happens without a selected row or when the movement ID is no longer in
                // the list.
                if(dgv.SelectedRows.Count > 0) {
                    int hid = Convert.ToInt32(dgv.SelectedRows[0].Cells["ID"].Value);
                    CariHareket c = MarketVeritabani.Veri.CariHareketler.FirstOrDefault(x => x.ID == hid);
                    if(c != null && MessageBox.Show($"'{c.IslemTuru} ({Math.Abs(c.Tutar):N2} ₺)' işlemi silinsin mi?\n(Güncel borç otomatik olarak yeniden hesaplanacaktır)", "Onay", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                        MarketVeritabani.Veri.CariHareketler.Remove(c); 
                        // After removal, the stored balance is recomputed from the remaining
                        // movements before saving.
                        MarketVeritabani.MusteriBakiyesiniYenidenHesapla(musteri.ID); 
                        MarketVeritabani.Kaydet(); 
                        // The removed object is still in scope, so the log can quote its amount
                        // and type.
                        MarketVeritabani.LogEkle("Cari İşlem Silindi", $"{musteri.AdSoyad} carisinden {c.Tutar:N2} ₺ tutarlı '{c.IslemTuru}' işlemi silindi.", "Kritik");
                        Yenile();
                    }
                }
            };

            btnEkstre.Click += (s, e) => {
                try {
                    PrintDocument pd = new PrintDocument();
                    // PaperSize units are hundredths of an inch: 315 is about 80 mm wide and 1000
                    // is ten inches long.
                    pd.DefaultPageSettings.PaperSize = new PaperSize("80mm Thermal", 315, 1000);
                    pd.DefaultPageSettings.Margins = new Margins(10, 10, 10, 10);
                    pd.PrintPage += (snd, ev) => {
                        if (ev.Graphics == null) return;
                        // y is the vertical drawing cursor advanced after each line; pw is the
                        // right end of the separator lines.
                        float y = 10f; float pw = 295f;
                        using (Font fTitle = new Font("Segoe UI", 10.5f, FontStyle.Bold))
                        using (Font fSub = new Font("Segoe UI", 9f, FontStyle.Bold))
                        using (Font fMono = new Font("Consolas", 8.5f, FontStyle.Regular))
                        using (Font fMonoB = new Font("Consolas", 9f, FontStyle.Bold))
                        {
                            ev.Graphics.DrawString(MarketVeritabani.Veri.MarketAdi, fTitle, Brushes.Black, 10f, y); y += 20;
                            ev.Graphics.DrawString(MarketVeritabani.Veri.MarketVergiNo, fMono, Brushes.Black, 10f, y); y += 16;
                            ev.Graphics.DrawString("MÜŞTERİ CARİ EKSTRESİ", fSub, Brushes.Black, 10f, y); y += 18;
                            ev.Graphics.DrawString("Müşteri : " + musteri.AdSoyad, fMonoB, Brushes.Black, 10f, y); y += 16;
                            ev.Graphics.DrawString($"GÜNCEL BORÇ: {musteri.Bakiye:N2} ₺", fTitle, Brushes.Black, 10f, y); y += 22;
                            
                            ev.Graphics.DrawLine(Pens.Black, 10f, y, pw, y); y += 8;
                            // Takes at most the 25 highest-ID movements of this customer, newest
                            // first, for a single page.
                            var hareketler = MarketVeritabani.Veri.CariHareketler.Where(x => x.MusteriID == musteri.ID).OrderByDescending(x => x.ID).Take(25).ToList();
                            foreach(var h in hareketler) {
                                string dt = h.Tarih.ToString("dd.MM.yy HH:mm");
                                ev.Graphics.DrawString(dt + " | " + h.IslemTuru, fMonoB, Brushes.Black, 10f, y); y += 14;
                                string detay = $"{h.Aciklama} -> {h.Tutar:N2} ₺";
                                // Drawing into a rectangle wraps long descriptions to the paper
                                // width instead of clipping them on one line.
                                RectangleF rect = new RectangleF(10f, y, pw - 10f, 30f);
                                ev.Graphics.DrawString(detay, fMono, Brushes.DimGray, rect);
                                y += 22;
                            }
                            using (Pen pDash = new Pen(Color.Black) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash }) ev.Graphics.DrawLine(pDash, 10f, y, pw, y);
                            y += 6;
                            using (Font fNot = new Font("Segoe UI", 8f, FontStyle.Italic)) ev.Graphics.DrawString("Mali değeri yoktur.", fNot, Brushes.Gray, 70f, y);
                        }
                    };
                    // The preview dialog raises `PrintPage` to render; any failure while building
                    // the document or previewing ends in the error box below.
                    using (PrintPreviewDialog p = new PrintPreviewDialog()) { p.Document = pd; p.Width = 450; p.Height = 650; p.ShowDialog(); }
                } catch (Exception ex) { MessageBox.Show("Ekstre yazdırılamadı: " + ex.Message, "Hata", MessageBoxButtons.OK, MessageBoxIcon.Error); }
            };

            // The log entry is written before removal so it can still quote the balance. Then all
            // of the customer's movements and the customer record are removed, the data is saved,
            // and the form closes.
            btnCariSil.Click += (s, e) => { if(MessageBox.Show("Cari silinsin mi?", "Onay", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes) { MarketVeritabani.LogEkle("Cari Müşteri Silindi", $"{musteri.AdSoyad} (Bakiye: {musteri.Bakiye:N2} ₺) cari kartı silindi.", "Kritik"); MarketVeritabani.Veri.CariHareketler.RemoveAll(x=>x.MusteriID==musteri.ID); MarketVeritabani.Veri.Musteriler.Remove(musteri); MarketVeritabani.Kaydet(); this.Close(); } };

            // The grid and labels already exist, so `Yenile` can run before the panels are added.
            // Panels are added fill-first and top-last, so `pnlUst` docks above the button bar.
            Yenile();
            this.Controls.Add(pnlIceri);
            this.Controls.Add(pnlButonCubugu);
            this.Controls.Add(pnlUst);
        }

        /// <summary>
        /// Rebuilds the grid from scratch and recomputes the balance from every movement of this
        /// customer. It also rewrites each movement's stored sign and saves.
        /// </summary>
        private void Yenile()
        {
            dgv.Rows.Clear();
            // Sorts by date and then by ID, so movements with the same timestamp keep their
            // creation order in the running balance.
            List<CariHareket> hps = MarketVeritabani.Veri.CariHareketler.Where(x => x.MusteriID == musteri.ID).OrderBy(x => x.Tarih).ThenBy(x => x.ID).ToList();
            decimal toplamBorc = 0, toplamOdenen = 0, koşmaBakiye = 0;
            var analiz = new List<(CariHareket item, decimal netEtki, decimal bakiyeSonrasi)>();
            foreach(var h in hps)
            {
                // Payment-like types reduce the debt: collections, receipt returns, credit returns
                // and payments.
                bool tahsilatTuru = h.IslemTuru.Contains("Tahsilat", StringComparison.OrdinalIgnoreCase) || h.IslemTuru.Contains("Fiş İadesi", StringComparison.OrdinalIgnoreCase) || h.IslemTuru.Contains("Veresiye İade", StringComparison.OrdinalIgnoreCase) || h.IslemTuru.Contains("Ödeme", StringComparison.OrdinalIgnoreCase);
                // Correction and reconciliation rows keep their signed amount; the rest take the
                // absolute value with the type's sign. For example, "Tahsilat" 50 becomes -50 and
                // a debt row of -80 becomes +80. The correction check comes first.
                decimal net = h.IslemTuru.Contains("Düzeltme", StringComparison.OrdinalIgnoreCase) || h.IslemTuru.Contains("Mutabakat", StringComparison.OrdinalIgnoreCase) ? h.Tutar : (tahsilatTuru ? -Math.Abs(h.Tutar) : Math.Abs(h.Tutar));
                // Stores the normalized sign, so later edits can rely on `c.Tutar < 0` for
                // payment-like rows.
                h.Tutar = net;
                if(net >= 0) toplamBorc += net; else toplamOdenen += Math.Abs(net);
                // Rounded at each step, so each row's "after" balance and the final balance stay
                // at two decimals.
                koşmaBakiye = Math.Round(koşmaBakiye + net, 2);
                analiz.Add((h, net, koşmaBakiye));
            }
            // The recomputed total replaces the stored balance, and every refresh saves.
            musteri.Bakiye = koşmaBakiye;
            MarketVeritabani.Kaydet();

            lblAd.Text = $"👤 {musteri.AdSoyad}\n📞 Tel: {musteri.Telefon}  |  📍 Not: {musteri.AdresNot}";
            lblMutabakatOzet.Text = $"📈 Toplam Borç: +{toplamBorc:N2} ₺   |   📉 Toplam Ödenen: -{toplamOdenen:N2} ₺\n✓ Matematiksel Kontrol: {toplamBorc:N2} - {toplamOdenen:N2} = {musteri.Bakiye:N2} ₺";
            lblBaslikBakiye.Text = $"KALAN BORÇ: {musteri.Bakiye:N2} ₺";
            // Yellow while debt remains; green at zero or credit.
            lblBaslikBakiye.ForeColor = musteri.Bakiye > 0 ? Color.FromArgb(250, 204, 21) : Color.FromArgb(74, 222, 128);

            // The running balance is built oldest-first, but rows are added in reverse, so the
            // grid lists the newest movement at the top with its correct balance after the
            // movement.
            foreach(var x in analiz.AsEnumerable().Reverse()) {
                // The text carries the sign and a label; positive amounts are shown as debt,
                // negative ones as payment.
                string t = x.netEtki < 0 ? $"-{Math.Abs(x.netEtki):N2} ₺ (Ödeme)" : $"+{Math.Abs(x.netEtki):N2} ₺ (Borç)";
                int ri = dgv.Rows.Add(x.item.ID, x.item.Tarih.ToString("dd.MM.yyyy HH:mm"), x.item.KasiyerAdi, x.item.IslemTuru, x.item.Aciklama, t, $"{x.bakiyeSonrasi:N2} ₺");
                dgv.Rows[ri].Cells["Tutar"].Style.ForeColor = x.netEtki < 0 ? Form1.RenkYesil : Form1.RenkKirmizi;
                dgv.Rows[ri].Cells["Kalan"].Style.ForeColor = Form1.RenkKoyuBar;
            }
        }
    }
}
