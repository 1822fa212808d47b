/*
 * Runs a checkout through a fixed chain of gates and then persists it. PosSatisTamamla checks the
 * license, an empty cart, credit-customer selection, the credit limit and register confirmation,
 * in that order. It then hands off to SatisiVeritabaninaKaydet, which saves the sale before
 * reporting it to the fiscal register and offers a selective cancel if reporting fails. All of
 * these share the form's aktifSepet cart, the posIadeModu refund flag and the txtBarkodGiris box,
 * which gets focus back after every exit. The dialog helpers build borderless modal forms whose
 * button clicks set a captured flag that the method returns. SayfaUrunStokCiz wires a toolbar of
 * buttons and a search box to one product grid through a captured critical-only flag.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Any early return leaves the cart untouched, so the cashier can retry. Example: a total
        /// of 120 paid by "Kredi Kartı" passes every gate and reaches the save step with nakit 0,
        /// kart 120 and veresiye 0.
        /// </summary>
        private void PosSatisTamamla(string odemeTuru)
        {
            // The timestamp is set before any gate, so even a rejected or cancelled checkout
            // counts as activity.
            _sonEtkilesim = DateTime.Now; // Satış yapıldı - AutoLogout sıfırla

            // LİSANS KONTROLÜ: İlk 5 ürünün ötesine geçilmesini engelle
            if (!MarketLisans.LisansliMi() && MarketVeritabani.Veri.Urunler.Count > 5)
            {
                // With no license and more than five products, only the protection check runs and
                // nothing is saved.
                KopyaKorumaKontrol();
                return;
            }

            // Sepet boşsa işlem yapma
            if (aktifSepet.Count == 0)
            {
                // An empty cart just returns focus to the barcode box and records nothing.
                txtBarkodGiris.Focus();
                return;
            }

            // TOPLAM TUTARI HESAPLA
            decimal toplamTutar = NetSepetTutari();
            // This stays null for cash and card sales, and the later limit check and customer
            // texts rely on that null to skip themselves.
            VeresiyeMusteri secilenMusteri = null;

            // EĞER VERESİYE İSE -> MÜŞTERİ SEÇ VE LİMİT KONTROL ET
            if (odemeTuru == "Veresiye")
            {
                // 1. Müşteri Seçtir (Yeni Pencere)
                using VeresiyeMusteriSecForm frmMusteri = new VeresiyeMusteriSecForm(toplamTutar, posIadeModu);
                // Cancelling the picker and confirming it without a selection both abort the sale.
                // The picker receives the total and the refund flag.
                if (frmMusteri.ShowDialog() != DialogResult.OK || frmMusteri.SecilenMusteri == null)
                {
                    txtBarkodGiris.Focus(); // Müşteri seçmeden vazgeçilirse işlemi iptal et
                    return;
                }
                secilenMusteri = frmMusteri.SecilenMusteri;
            }

            // 2. LİMİT DOLUSA İŞLEMİ DURDUR (İADE MODUNDA ATLANIR)
            if (!posIadeModu && secilenMusteri != null && !MarketVeritabani.VeresiyeLimitKontrol(secilenMusteri, toplamTutar))
            {
                // A failed limit check aborts here. In refund mode the check is skipped entirely,
                // so credit refunds are never limited.
                txtBarkodGiris?.Focus();
                return;
            }

            // Only cash or card sales outside refund mode need cashier confirmation. Credit sales
            // and refunds skip this dialog, yet they are still reported to the register in
            // SatisiVeritabaninaKaydet whenever it is enabled.
            if (MarketVeritabani.Veri.YazarkasaAktif && !posIadeModu && (odemeTuru == "Nakit" || odemeTuru == "Kredi Kartı"))
            {
                // Count gives the number of distinct lines and the sum gives total quantity, which
                // may be fractional. Example: lines with quantities 3 and 0.5 show as "2 çeşit |
                // 3.5 adet".
                decimal toplamAdet = aktifSepet.Sum(x => x.Miktar);
                // False means the cashier chose İptal, pressed Escape or closed the dialog some
                // other way.
                if (!HuginFisOnayPenceresiGoster(odemeTuru, toplamTutar, aktifSepet.Count, toplamAdet))
                {
                    txtBarkodGiris?.Focus();
                    return;
                }
            }

            // SATIŞ TAMAMLANDI - GÜNCELLENMİŞ KAYIT METODUNU ÇAĞIR
            decimal nakitPay = odemeTuru == "Nakit" ? toplamTutar : 0;
            // The whole total lands in exactly one bucket. An unrecognised payment type leaves all
            // three at zero.
            decimal kartPay = odemeTuru == "Kredi Kartı" ? toplamTutar : 0;
            decimal veresiyePay = odemeTuru == "Veresiye" ? toplamTutar : 0;

            // The callee is async void, so this call returns before the save and the register
            // report finish.
            SatisiVeritabaninaKaydet(odemeTuru, nakitPay, kartPay, veresiyePay, secilenMusteri);
        }

        /// <summary>
        /// The total is recomputed from the same unchanged cart, so it matches the caller's value.
        /// The order is save, log, report to the register, then clear the cart. Every exception,
        /// including one from an awaited register call, lands in the catch, because an async void
        /// method has no caller to receive it.
        /// </summary>
        private async void SatisiVeritabaninaKaydet(string odemeTuru, decimal nakitPay, decimal kartPay, decimal veresiyePay, VeresiyeMusteri musteri)
        {
            try
            {
                // 1. Satış kaydını oluştur
                decimal toplamTutar = NetSepetTutari();
                // With no customer the description is empty.
                string aciklama = musteri != null ? $"Müşteri: {musteri.AdSoyad}" : "";
                // The cart, the chosen credit customer, the refund flag and the change go to the
                // database. The returned receipt's FisNo is reused for the log, the selective
                // cancel and the success message.
                SatisFisi yeniSatis = MarketVeritabani.SatisYap(aktifSepet, odemeTuru, aciklama, nakitPay, kartPay, veresiyePay, musteri, posIadeModu, nakitPay > 0 ? ParaUstuTutar() : 0);
                // N2 formats the amount with two decimals and group separators, so 1234.5 becomes
                // 1,234.50 in an invariant-style culture.
                MarketVeritabani.LoglaKaydet("Satış yapıldı", $"Fiş No: {yeniSatis.FisNo} | Tutar: {toplamTutar:N2} TL | {odemeTuru}{(musteri != null ? $" | {musteri.AdSoyad}" : "")}", "Satış", toplamTutar, yeniSatis.FisNo);

                // ==========================================
                // 2. HUGIN HK-RP330 AKTİF YAZAR KASA ENTEGRASYONU
                // ==========================================
                if (MarketVeritabani.Veri.YazarkasaAktif)
                {
                    // huginOk starts false, so a payment type that matches no branch is treated as
                    // a failed report.
                    bool huginOk = false; SistemLog satisKaydi = MarketVeritabani.Veri.SistemLoglari.Last();
                    if (odemeTuru == "Nakit") huginOk = await HuginHk390NakitSatisRaporuGonder(toplamTutar);
                    else if (odemeTuru == "Kredi Kartı") huginOk = await HuginHk390KartSatisRaporuGonder(toplamTutar);
                    else if (odemeTuru == "Veresiye") huginOk = await HuginVeresiyeSatisRaporuGonder(toplamTutar, musteri?.AdSoyad ?? "Bilinmeyen Müşteri");
                    else if (odemeTuru == "ParcaliOdeme") huginOk = (nakitPay <= 0 || await HuginHk390NakitSatisRaporuGonder(nakitPay)) && (kartPay <= 0 || await HuginHk390KartSatisRaporuGonder(kartPay)) && (veresiyePay <= 0 || await HuginVeresiyeSatisRaporuGonder(veresiyePay, musteri?.AdSoyad ?? "Bilinmeyen Müşteri"));
                    // The receipt is marked (so "resend pending receipts" skips it) only when the register closed every
                    // document sent: each close logs "Başarılı", a failure the cashier went on past "Hata", missing settings nothing.
                    var okcKayitlari = MarketVeritabani.Veri.SistemLoglari.SkipWhile(l => l != satisKaydi).Where(l => l.IslemTuru.StartsWith("OKC")).ToList();
                    if (huginOk && okcKayitlari.Count > 0 && okcKayitlari.All(l => l.Kritiklik == "Başarılı")) { yeniSatis.OkcGonderildiMi = true; MarketVeritabani.Kaydet(); }
                    
                    // At this point the sale is already stored. A failed report cannot undo that,
                    // so the cashier only decides whether a selective cancel follows.
                    if (!huginOk)
                    {
                        DialogResult uyari = MessageBox.Show("⚠️ Satış veritabanına kaydedildi, ancak Hugin HK-RP330 yazar kasa modeminden çıktı alınamadı (Lütfen COM Port bağlantısını ve ayarları kontrol edin).\nİşlemi iptal etmek ve Seçimlik İptal yapmak ister misiniz?", "Hugin Yazıcı Hatası", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        // Answering No falls through to the success message and the normal cart
                        // clearing.
                        if (uyari == DialogResult.Yes)
                        {
                            // The cancel targets the stored sale by its FisNo. The cart is then
                            // cleared without any success message.
                            await HuginHk390SeçimlikIptalAsync(yeniSatis.FisNo);
                            aktifSepet.Clear();
                            PosSepetGuncelle();
                            txtBarkodGiris.Focus();
                            return;
                        }
                    }
                }

                // This is reached when the register is disabled, when the report succeeded or when
                // the cashier declined the cancel.
                MessageBox.Show(
                    $"Satış başarıyla kaydedildi!\n\nFiş No: {yeniSatis.FisNo}\nToplam: {toplamTutar:N2} TL\nÖdeme: {odemeTuru}" +
                    (musteri != null ? $"\nMüşteri: {musteri.AdSoyad}" : ""),
                    "Başarılı",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);

                // Sepeti temizle
                aktifSepet.Clear(); txtIskonto.Text = "0"; txtAlinanPara.Text = "0";
                // The cart is cleared only on this path, so after an exception it is still there
                // for another attempt.
                PosSepetGuncelle();
                txtBarkodGiris.Focus();

                // "Satış sonunda termal fişi otomatik aç" işaretliyse fiş önizleme/yazdırma penceresi açılır.
                if (MarketVeritabani.Veri.SatisSonrasiOtomatikFisYazdir) FisTasarimiOlustur(yeniSatis);
            }
            catch (Exception ex)
            {
                // Errors are told apart only by message text: one containing SYS_001 gets a
                // maintenance notice asking for a retry. Every other error gets a generic message
                // that does not include the exception text.
                if (ex.Message.Contains("SYS_001"))
                {
                    MessageBox.Show("Veri Tabanı Bakımı Devam Ediyor. Lütfen İşlemi Tekrarlayın.", "Sistem Meşgul", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show($"Satış kaydedilirken bir hata oluştu.\nLütfen tekrar deneyin veya teknik destek ile iletişime geçin.", "Satış Hatası", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        /// <summary>
        /// Shows a blocking, borderless notice with a title, a message and one button in a chosen
        /// accent color. It returns after the dialog closes and always disposes the dialog
        /// afterwards.
        /// </summary>
        private void HuginBilgiPenceresiGoster(string baslik, string mesaj, Color vurguRenk)
        {
            // The form has no border and no system caption, so the Tamam button, Enter and Escape
            // are the only ways to close it. TopMost keeps it above other windows.
            Form dlg = new Form
            {
                Text = baslik,
                Size = new Size(490, 250),
                StartPosition = FormStartPosition.CenterParent,
                FormBorderStyle = FormBorderStyle.None,
                BackColor = Color.FromArgb(15, 23, 42),
                TopMost = true,
                ShowInTaskbar = false
            };

            try
            {
                // The frame is painted by hand because the form has no border. The 1 offset and
                // the -3 size keep the 2 px pen inside the client area: at width 490 the rectangle
                // spans x 1 to 488.
                dlg.Paint += (s, e) =>
                {
                    using (Pen p = new Pen(vurguRenk, 2))
                        e.Graphics.DrawRectangle(p, 1, 1, dlg.Width - 3, dlg.Height - 3);
                };

                // Header
                Panel pnlHdr = new Panel { Dock = DockStyle.Top, Height = 44, BackColor = Color.FromArgb(23, 37, 84), Padding = new Padding(16, 0, 12, 0) };
                Label lblTitle = new Label
                {
                    Text = baslik, Dock = DockStyle.Fill,
                    ForeColor = Color.FromArgb(147, 197, 253),
                    Font = new Font(VfpArayuz.VarsayilanFont(), 10f, FontStyle.Bold),
                    TextAlign = ContentAlignment.MiddleLeft
                };
                pnlHdr.Controls.Add(lblTitle);

                // Kart
                Panel pnlKart = new Panel
                {
                    Location = new Point(20, 58), Size = new Size(450, 118),
                    BackColor = Color.FromArgb(30, 41, 59)
                };
                // The card panel gets a 1 px outline drawn just inside its edges, which is why one
                // is subtracted from its size.
                pnlKart.Paint += (s, e) => { using (Pen bp = new Pen(Color.FromArgb(51, 65, 85))) e.Graphics.DrawRectangle(bp, 0, 0, pnlKart.Width - 1, pnlKart.Height - 1); };

                Label lblIcerik = new Label
                {
                    Text = mesaj,
                    Location = new Point(16, 8), Size = new Size(424, 102),
                    ForeColor = Color.White,
                    Font = new Font(VfpArayuz.VarsayilanFont(), 9.5f, FontStyle.Bold),
                    TextAlign = ContentAlignment.MiddleLeft
                };
                pnlKart.Controls.Add(lblIcerik);

                Button btnTamam = new Button
                {
                    Text = "✅ Tamam", Location = new Point(290, 188), Size = new Size(180, 40),
                    BackColor = vurguRenk, ForeColor = Color.White,
                    Font = new Font(VfpArayuz.VarsayilanFont(), 9.5f, FontStyle.Bold),
                    FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand
                };
                btnTamam.FlatAppearance.BorderSize = 0;
                // Closing the dialog simply ends ShowDialog, since this dialog returns no result.
                btnTamam.Click += (s, e) => dlg.Close();

                dlg.AcceptButton = btnTamam;
                // The same button is both AcceptButton and CancelButton, so Enter and Escape both
                // dismiss the notice.
                dlg.CancelButton = btnTamam;

                // Güvenli Aktivasyon (Z-Index kaymasını önler)
                dlg.Shown += (s, e) =>
                {
                    // Activating the dialog and focusing the button once it is shown sends
                    // keystrokes straight to Tamam.
                    dlg.Activate();
                    dlg.BringToFront();
                    btnTamam.Focus();
                };

                dlg.Controls.AddRange(new Control[] { pnlHdr, pnlKart, btnTamam });
                // Passing this as owner makes CenterParent center the dialog on the main form and
                // blocks the caller until it closes.
                dlg.ShowDialog(this);
            }
            finally
            {
                // A modally shown form is not disposed when it closes, so its handle and child
                // controls are released here.
                if (dlg != null) dlg.Dispose();
            }
        }

        /// <summary>
        /// Returns true only when "Yazar Kasaya Gönder" is clicked or Enter is pressed. Escape,
        /// İptal and any other way of closing return false. The accent colors follow whether the
        /// payment type is card.
        /// </summary>
        private bool HuginFisOnayPenceresiGoster(string odemeTuru, decimal tutar, int kalemCesit, decimal toplamAdet)
        {
            bool onaylandi = false;
            // This comparison ignores case, while the caller matches "Kredi Kartı" exactly.
            bool kart = odemeTuru.Equals("Kredi Kartı", StringComparison.OrdinalIgnoreCase);
            Color vurgu = kart ? Color.FromArgb(37, 99, 235) : Color.FromArgb(16, 185, 129);
            Color noktaRenk = kart ? Color.FromArgb(29, 78, 216) : Color.FromArgb(5, 150, 105);
            string yazarKasaMesaji = kart ? "Ödeme yazar kasaya kart ödemesi olarak gönderilir." : "Uygulama cihaza aşağıdaki değerleri gönderir:";

            Form dlg = new Form
            {
                Text = "Yazar Kasa Fiş Onayı",
                Size = new Size(480, 265),
                StartPosition = FormStartPosition.CenterParent,
                FormBorderStyle = FormBorderStyle.None,
                BackColor = Color.FromArgb(15, 23, 42),
                TopMost = true,
                ShowInTaskbar = false,
                KeyPreview = true
            };

            try
            {
                dlg.Paint += (s, e) =>
                {
                    using (Pen p = new Pen(vurgu, 2))
                        e.Graphics.DrawRectangle(p, 1, 1, dlg.Width - 3, dlg.Height - 3);
                };

                // ── Başlık ──────────────────────────────────────────────────
                Panel pnlHdr = new Panel { Dock = DockStyle.Top, Height = 46, BackColor = Color.FromArgb(23, 37, 84), Padding = new Padding(16, 0, 16, 0) };
                Label lblHdr = new Label
                {
                    Text = "🖨️  Yazar Kasa Fiş Onayı",
                    Dock = DockStyle.Fill,
                    ForeColor = Color.FromArgb(147, 197, 253),
                    Font = new Font(VfpArayuz.VarsayilanFont(), 10f, FontStyle.Bold),
                    TextAlign = ContentAlignment.MiddleLeft
                };
                Label lblOdemeTipi = new Label
                {
                    Text = yazarKasaMesaji,
                    Dock = DockStyle.Right,
                    Width = 155,
                    ForeColor = Color.White,
                    Font = new Font(VfpArayuz.VarsayilanFont(), 8.5f, FontStyle.Bold),
                    TextAlign = ContentAlignment.MiddleRight
                };
                pnlHdr.Controls.Add(lblOdemeTipi);
                pnlHdr.Controls.Add(lblHdr);

                // ── Orta Panel ──────────────────────────────────────────────
                Panel pnlGovde = new Panel
                {
                    Location = new Point(18, 60),
                    Size = new Size(444, 128),
                    BackColor = Color.FromArgb(30, 41, 59)
                };
                pnlGovde.Paint += (s, e) =>
                {
                    using (Pen bp = new Pen(Color.FromArgb(51, 65, 85)))
                        e.Graphics.DrawRectangle(bp, 0, 0, pnlGovde.Width - 1, pnlGovde.Height - 1);
                };

                Label lblTahsilatMetni = new Label
                {
                    Text = "Yazar kasaya gönderilecek tutar:",
                    Location = new Point(16, 12), Size = new Size(412, 24),
                    ForeColor = Color.FromArgb(203, 213, 225),
                    Font = new Font(VfpArayuz.VarsayilanFont(), 9.5f, FontStyle.Bold)
                };
                // N2 shows the amount with two decimals, so 120 appears as 120.00 TL with the
                // current culture's separators.
                Label lblTutar = new Label
                {
                    Text = $"{tutar:N2} TL",
                    Location = new Point(16, 38), Size = new Size(412, 46),
                    ForeColor = Color.White,
                    Font = new Font(VfpArayuz.VarsayilanFont(), 22f, FontStyle.Bold),
                    TextAlign = ContentAlignment.MiddleLeft
                };
                // The 0.### format drops trailing zeros and keeps at most three decimals: 2 shows
                // as 2, 3.500 as 3.5 and 1.23456 as 1.235.
                Label lblOzet = new Label
                {
                    Text = $"Sepet: {kalemCesit} çeşit  |  {toplamAdet:0.###} adet",
                    Location = new Point(16, 92), Size = new Size(412, 24),
                    ForeColor = Color.FromArgb(148, 163, 184),
                    Font = new Font(VfpArayuz.VarsayilanFont(), 8.5f, FontStyle.Regular)
                };
                pnlGovde.Controls.AddRange(new Control[] { lblTahsilatMetni, lblTutar, lblOzet });

                // ── Butonlar ─────────────────────────────────────────────────
                Button btnIptal = new Button
                {
                    Text = "❌ İptal",
                    Location = new Point(18, 202), Size = new Size(195, 42),
                    BackColor = Color.FromArgb(51, 65, 85), ForeColor = Color.FromArgb(226, 232, 240),
                    Font = new Font(VfpArayuz.VarsayilanFont(), 9.5f, FontStyle.Bold),
                    FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand
                };
                btnIptal.FlatAppearance.BorderSize = 0;
                // The lambdas capture onaylandi and set it before Close, so its value is final
                // when ShowDialog returns.
                btnIptal.Click += (s, e) => { onaylandi = false; dlg.Close(); };

                Button btnOnayla = new Button
                {
                    Text = "🖨️  Yazar Kasaya Gönder",
                    Location = new Point(225, 202), Size = new Size(237, 42),
                    BackColor = noktaRenk, ForeColor = Color.White,
                    Font = new Font(VfpArayuz.VarsayilanFont(), 9.5f, FontStyle.Bold),
                    FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand
                };
                btnOnayla.FlatAppearance.BorderSize = 0;
                btnOnayla.Click += (s, e) => { onaylandi = true; dlg.Close(); };

                // Enter confirms and Escape cancels.
                dlg.AcceptButton = btnOnayla;
                dlg.CancelButton = btnIptal;

                // Güvenli Aktivasyon (Z-Index kaymasını önler)
                dlg.Shown += (s, e) =>
                {
                    dlg.Activate();
                    dlg.BringToFront();
                    // The dialog opens focused on the confirm button, so Enter sends the sale at
                    // once.
                    btnOnayla.Focus();
                };

                dlg.Controls.AddRange(new Control[] { pnlHdr, pnlGovde, btnIptal, btnOnayla });
                dlg.ShowDialog(this);
                // This is read only after the modal loop has ended, when the button handlers have
                // already run.
                return onaylandi;
            }
            finally
            {
                if (dlg != null) dlg.Dispose();
            }
        }

        /// <summary>
        /// Shows a paper-out notice that prints the given docId in its text. The method returns
        /// true only when the single button is clicked or Enter is pressed. There is no
        /// CancelButton, so Escape does nothing, and any other way of closing leaves the result
        /// false.
        /// </summary>
        private bool HuginKagitBittiPenceresiGoster(string docId)
        {
            bool devamEt = false;
            Form dlg = new Form
            {
                Text = "Hugin Kağıt Uyarısı",
                Size = new Size(500, 255),
                StartPosition = FormStartPosition.CenterParent,
                FormBorderStyle = FormBorderStyle.None,
                BackColor = Color.FromArgb(15, 23, 42),
                TopMost = true,
                ShowInTaskbar = false
            };

            try
            {
                Color vurgu = Color.FromArgb(37, 99, 235);

                dlg.Paint += (s, e) =>
                {
                    using (Pen p = new Pen(vurgu, 2)) e.Graphics.DrawRectangle(p, 1, 1, dlg.Width - 3, dlg.Height - 3);
                };

                Panel pnlHdr = new Panel { Dock = DockStyle.Top, Height = 46, BackColor = Color.FromArgb(23, 37, 84), Padding = new Padding(16, 0, 12, 0) };
                Label lblHdr = new Label
                {
                    Text = "Hugin HK-RP330 Yazar Kasa Bilgilendirmesi",
                    Dock = DockStyle.Fill, ForeColor = Color.FromArgb(147, 197, 253),
                    Font = new Font(VfpArayuz.VarsayilanFont(), 10, FontStyle.Bold),
                    TextAlign = ContentAlignment.MiddleLeft
                };
                pnlHdr.Controls.Add(lblHdr);

                Panel pnlKart = new Panel { Location = new Point(20, 60), Size = new Size(460, 118), BackColor = Color.FromArgb(30, 41, 59) };
                pnlKart.Paint += (s, e) => { using (Pen bp = new Pen(Color.FromArgb(51, 65, 85))) e.Graphics.DrawRectangle(bp, 0, 0, pnlKart.Width - 1, pnlKart.Height - 1); };

                Label lblIcerik = new Label
                {
                    Text = $"📜 Yazar Kasa Kağıdı Bitti veya Takılı Kaldı!\n\nHugin HK-RP330 cihazının rulosunda kalan fişler (Doc ID: {docId}) tam olarak basılmadı.\n\n1. Lütfen cihazın kapağını açıp kağıdı tekrar yerleştirin.\n2. Çıkan tüm fiş çıktılarını toplayın.\n3. Ardından aşağıdaki butona basarak işlemi tamamlayın.",
                    Location = new Point(16, 10), Size = new Size(432, 98),
                    ForeColor = Color.White, Font = new Font(VfpArayuz.VarsayilanFont(), 9.5f, FontStyle.Bold),
                    TextAlign = ContentAlignment.MiddleLeft
                };
                pnlKart.Controls.Add(lblIcerik);

                Button btnDevam = new Button
                {
                    Text = "Çıktılar Tamamlandı / Satışı Bitir",
                    Location = new Point(20, 192), Size = new Size(460, 44),
                    BackColor = RenkYesil, ForeColor = Color.White,
                    Font = new Font(VfpArayuz.VarsayilanFont(), 10, FontStyle.Bold),
                    FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand
                };
                btnDevam.FlatAppearance.BorderSize = 0;
                // devamEt is set before closing, so the return statement below sees the click.
                btnDevam.Click += (s, e) => { devamEt = true; dlg.Close(); };

                // Only an AcceptButton is set, so Escape cannot dismiss this notice.
                dlg.AcceptButton = btnDevam;
                dlg.Controls.AddRange(new Control[] { pnlHdr, pnlKart, btnDevam });
                dlg.ShowDialog(this);
                return devamEt;
            }
            finally
            {
                if (dlg != null) dlg.Dispose();
            }
        }

        /// <summary>
        /// Static, so it can run without a form instance. Its result depends only on whether
        /// EnumerateCandidatePorts reports at least one port: if it does, a log entry is written
        /// and the method returns true. Every failure, including the thrown no-port error, is
        /// logged and returned as false instead of propagating.
        /// </summary>
        public static async Task<bool> HuginVeresiyeTahsilatYapAsync(decimal tahsilatTutar, string musteriAdi, string odemeTipi = "EFT_POS", int kdvOrani = 0)
        {
            try
            {
                int bulundu = await GuardedComPort.EnumerateCandidatePorts();
                // Treating any count of zero or below as failure covers both an empty result and a
                // negative one.
                if (bulundu <= 0)
                {
                    // The exception only steers control to the catch below, which logs its message
                    // and returns false.
                    throw new Exception("Sistemde aktif bir COM portu bulunamadı. Lütfen USB-RS232 kablonuzun bilgisayara takılı olduğundan emin olun.");
                }

                // The log call sits in its own empty catch, so a logging failure cannot turn a
                // successful result into false. F2 has no group separator: 1234.5 is logged as
                // 1234.50TL.
                try { MarketVeritabani.LoglaKaydet("Veresiye tahsilat yazıldı", $"Müşteri: {musteriAdi} | Tutar: {tahsilatTutar:F2}TL", "YAZICI"); } catch { }
                return true;
            }
            catch (Exception ex)
            {
                // This catch logs the failure together with the exception message, and again
                // ignores any error from the logger itself.
                try { MarketVeritabani.LoglaKaydet("Veresiye tahsilat hatası", $"Müşteri: {musteriAdi} | Tutar: {tahsilatTutar:F2}TL | Hata: {ex.Message}", "YAZICI"); } catch { }
                return false;
            }
        }

        /// <summary>
        /// Passes "KREDI" as the payment type and returns the shared method's task unchanged, so
        /// the result follows the same rules.
        /// </summary>
        public static Task<bool> HuginVeresiyeKartTahsilatYapAsync(decimal tahsilatTutar, string musteriAdi, int kdvOrani = 0)
        {
            return HuginVeresiyeTahsilatYapAsync(tahsilatTutar, musteriAdi, "KREDI", kdvOrani);
        }
        #region BOLUM 5: URUN VE STOK YONETIMI

        // =================================================================================
        // 5. ÜRÜN VE STOK YÖNETİMİ (SayfaUrunStokCiz)
        // =================================================================================
        #endregion
    }
}
