/*
 * Two WinForms dialogs for credit ("veresiye") customer accounts, both derived from
 * MarketDialogBase and built with its Kur, PnlGovde, Alan and AltButonlar members.
 * MarketMusteriForm creates a customer card or edits an existing one. It checks the name and
 * amounts, then either appends a new VeresiyeMusteri to MarketVeritabani.Veri.Musteriler or
 * overwrites the given object's fields, and finally calls MarketVeritabani.Kaydet.
 * MarketTahsilatForm changes one customer's Bakiye by a collected or added amount. It records each
 * change through CariHareketEkle and LogEkle, with collections stored as negative movements and
 * added debt as positive ones.
 */
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace RalroRa
{
    // =========================================================================
    // ░░░ YENİ MÜŞTERİ DİALOĞU ░░░
    // =========================================================================
    public class MarketMusteriForm : MarketDialogBase
    {
        /// <summary>
        /// Passing null opens an empty card for a new customer; passing an existing customer fills
        /// the fields from it, and saving writes straight back into that same object.
        /// </summary>
        public MarketMusteriForm(VeresiyeMusteri mevcut = null)
        {
            // This one flag picks the heading text, the accent colour of the stripe, the save
            // button text and which save branch runs.
            bool duzenlemeMi = mevcut != null;
            Kur(duzenlemeMi ? "✏️ Veresiye Müşteri Kartını Düzenle" : "📒 Yeni Veresiye Müşteri Kartı Aç", "Müşteri iletişim, adres, limit ve devir bakiye bilgilerini tanımlayın", 620, 620, duzenlemeMi ? Form1.RenkTuruncu : Form1.RenkAktifTab);
            PnlGovde.BackColor = Form1.RenkArkaPlan;
            PnlGovde.Padding = new Padding(18);

            // Both the Paint handler below and the name box's TextChanged handler capture this
            // local, so each repaint draws whatever initials were set last; it keeps the
            // placeholder until the name text changes.
            string basHarf = "MÜ";
            Panel pnlProfil = new Panel { Dock = DockStyle.Top, Height = 70, BackColor = Color.White };
            // Draws a 1px border, a 6px accent stripe on the left edge and a 46px circle at
            // (18,12) with the initials centred in it. The circle ends at x=64, which is why the
            // labels start at x=78.
            pnlProfil.Paint += (s, e) =>
            {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                e.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                using (Pen borderPen = new Pen(Color.FromArgb(203, 213, 225), 1f))
                {
                    e.Graphics.DrawRectangle(borderPen, 0, 0, pnlProfil.Width - 1, pnlProfil.Height - 1);
                    using (SolidBrush stripeBrush = new SolidBrush(duzenlemeMi ? Form1.RenkTuruncu : Form1.RenkAktifTab))
                    {
                        e.Graphics.FillRectangle(stripeBrush, 0, 0, 6, pnlProfil.Height);
                        using (SolidBrush circleBrush = new SolidBrush(Color.FromArgb(30, 58, 138)))
                        {
                            e.Graphics.FillEllipse(circleBrush, 18, 12, 46, 46);
                            using (Font fProfile = new Font("Segoe UI", 12f, FontStyle.Bold))
                            {
                                using (StringFormat sfProfile = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                                    e.Graphics.DrawString(basHarf, fProfile, Brushes.White, new RectangleF(18, 12, 46, 46), sfProfile);
                            }
                        }
                    }
                }
            };

            Label lblKartBaslik = new Label { Text = mevcut?.AdSoyad ?? "Yeni Cari Hesap Kartı", Location = new Point(78, 14), AutoSize = true, Font = new Font("Segoe UI", 12f, FontStyle.Bold), ForeColor = Form1.RenkKoyuBar, BackColor = Color.White };
            Label lblKartAlt = new Label { Text = duzenlemeMi ? $"Müşteri No: #{mevcut.ID}  |  Kayıtlı Cari Müşteri" : "Ad soyad ve telefon girerek veresiye hesabı açın", Location = new Point(79, 40), AutoSize = true, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), ForeColor = Color.FromArgb(100, 116, 139), BackColor = Color.White };
            pnlProfil.Controls.AddRange(new Control[] { lblKartBaslik, lblKartAlt });

            Panel pnlSpacerProfil = new Panel { Dock = DockStyle.Top, Height = 12, BackColor = Color.Transparent };

            Panel pnlFormDis = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(18, 14, 18, 14) };
            pnlFormDis.Paint += (s, e) =>
            {
                using (Pen p = new Pen(Color.FromArgb(203, 213, 225), 1f))
                {
                    e.Graphics.DrawRectangle(p, 0, 0, pnlFormDis.Width - 1, pnlFormDis.Height - 1);
                }
            };

            // The three columns split 42/29/29 percent, giving phone, limit and carry-over balance
            // one row. The eight fixed rows add up to 296px, and the name, address and both button
            // bars span all three columns.
            TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 8 };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 42f));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 29f));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 29f));
            layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 22f)); // Satır 0: Adı Label
            layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 42f)); // Satır 1: Adı TextBox
            layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 22f)); // Satır 2: Telefon/Limit/Devir Label
            layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 42f)); // Satır 3: Telefon/Limit/Devir TextBox
            layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 22f)); // Satır 4: Adres Label
            layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 62f)); // Satır 5: Adres TextBox
            layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 42f)); // Satır 6: Hızlı Not Butonları
            layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 42f)); // Satır 7: Hızlı Borç Butonları

            Label lblAd = new Label { Text = "MÜŞTERİ ADI SOYADI (ZORUNLU):", Dock = DockStyle.Fill, TextAlign = ContentAlignment.BottomLeft, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), ForeColor = Color.FromArgb(71, 85, 105) };
            TextBox tAd = new TextBox { Text = mevcut?.AdSoyad ?? "", Dock = DockStyle.Fill, Font = new Font("Segoe UI", 11.5f, FontStyle.Bold), BackColor = Color.FromArgb(248, 250, 252), Margin = new Padding(3, 4, 3, 6) };
            tAd.TextChanged += (s, e) =>
            {
                // Trimming first means "  Ali  " shows as "Ali", and an all-blank name falls back
                // to the default card title.
                string ad = tAd.Text.Trim();
                lblKartBaslik.Text = string.IsNullOrEmpty(ad) ? "Yeni Cari Hesap Kartı" : ad;
                string[] parcalar = ad.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                // Initials come from the first letters of the first two words, so "ahmet yılmaz"
                // gives "AY". A single word uses its first two letters, so "Can" gives "CA".
                // Anything shorter than two characters, such as "A", falls back to "MÜ".
                basHarf = parcalar.Length >= 2 ? $"{parcalar[0][0]}{parcalar[1][0]}".ToUpper() : (ad.Length >= 2 ? ad.Substring(0, 2).ToUpper() : "MÜ");
                // The circle is only drawn in Paint, so without this invalidation it would keep
                // showing the old initials until the panel happened to repaint.
                pnlProfil.Invalidate();
            };

            Label lblTel = new Label { Text = "TELEFON (WHATSAPP):", Dock = DockStyle.Fill, TextAlign = ContentAlignment.BottomLeft, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), ForeColor = Color.FromArgb(71, 85, 105) };
            Label lblLimit = new Label { Text = "LİMİT (0=Sınırsız):", Dock = DockStyle.Fill, TextAlign = ContentAlignment.BottomLeft, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), ForeColor = Form1.RenkAktifTab, Margin = new Padding(6, 0, 0, 0) };
            Label lblBakiye = new Label { Text = "DEVİR BORÇ (₺):", Dock = DockStyle.Fill, TextAlign = ContentAlignment.BottomLeft, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), ForeColor = Form1.RenkKirmizi, Margin = new Padding(6, 0, 0, 0) };

            TextBox tTel = new TextBox { Text = mevcut?.Telefon ?? "", Dock = DockStyle.Fill, Font = new Font("Consolas", 11.5f, FontStyle.Bold), BackColor = Color.FromArgb(248, 250, 252), Margin = new Padding(3, 4, 6, 6) };
            // The "0.##" format drops trailing zeros, so a limit of 1500.50 shows as "1500.5" and
            // 0 shows as "0". A new card starts at 0, which the label describes as unlimited.
            TextBox tLimit = new TextBox { Text = mevcut == null ? "0" : mevcut.KrediLimiti.ToString("0.##"), Dock = DockStyle.Fill, Font = new Font("Consolas", 12f, FontStyle.Bold), BackColor = Color.FromArgb(239, 246, 255), ForeColor = Form1.RenkAktifTab, TextAlign = HorizontalAlignment.Right, Margin = new Padding(6, 4, 6, 6) };
            TextBox tBakiye = new TextBox { Text = mevcut == null ? "0" : mevcut.Bakiye.ToString("0.##"), Dock = DockStyle.Fill, Font = new Font("Consolas", 12f, FontStyle.Bold), BackColor = Color.FromArgb(254, 242, 242), ForeColor = Form1.RenkKirmizi, TextAlign = HorizontalAlignment.Right, Margin = new Padding(6, 4, 3, 6) };

            Label lblAdres = new Label { Text = "ADRES, MAHALLE VEYA ÖZEL NOTLAR:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.BottomLeft, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), ForeColor = Color.FromArgb(71, 85, 105) };
            TextBox tNot = new TextBox { Text = mevcut?.AdresNot ?? "", Dock = DockStyle.Fill, Multiline = true, Font = new Font("Segoe UI", 10f), BackColor = Color.FromArgb(248, 250, 252), Margin = new Padding(3, 4, 3, 6) };

            FlowLayoutPanel flpNotlar = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, Padding = new Padding(0, 6, 0, 0) };
            flpNotlar.Controls.Add(new Label { Text = "Hızlı Not:", AutoSize = true, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), ForeColor = Color.FromArgb(100, 116, 139), Margin = new Padding(0, 5, 8, 0) });
            string[] hazirNotlar = { "Mahalle Sakini", "Maaştan Maaşa", "Esnaf Komşu", "Tanıdık" };
            foreach (string nStr in hazirNotlar)
            {
                Button btnNot = new Button { Text = "+ " + nStr, AutoSize = true, Height = 28, Margin = new Padding(0, 0, 6, 0), BackColor = Color.FromArgb(226, 232, 240), ForeColor = Form1.RenkYaziKoyu, Font = new Font("Segoe UI", 8f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
                btnNot.FlatAppearance.BorderSize = 0;
                // A preset note replaces blank text or is appended after " - ", so clicking
                // "Tanıdık" then "Esnaf Komşu" gives "Tanıdık - Esnaf Komşu". Each foreach
                // iteration has its own nStr, so every button adds its own text.
                btnNot.Click += (s, e) => { tNot.Text = string.IsNullOrWhiteSpace(tNot.Text) ? nStr : tNot.Text.Trim() + " - " + nStr; };
                flpNotlar.Controls.Add(btnNot);
            }

            FlowLayoutPanel flpBorc = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, Padding = new Padding(0, 4, 0, 0) };
            flpBorc.Controls.Add(new Label { Text = "Hızlı Borç:", AutoSize = true, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), ForeColor = Color.FromArgb(100, 116, 139), Margin = new Padding(0, 6, 6, 0) });
            int[] hazirBorclar = { 0, 100, 250, 500, 1000 };
            foreach (int hb in hazirBorclar)
            {
                Button btnB = new Button { Text = hb == 0 ? "Sıfırla (0 ₺)" : $"+{hb} ₺", AutoSize = true, Height = 28, Margin = new Padding(0, 0, 6, 0), BackColor = hb == 0 ? Color.FromArgb(71, 85, 105) : Color.FromArgb(254, 215, 170), ForeColor = hb == 0 ? Color.White : Color.FromArgb(154, 52, 18), Font = new Font("Segoe UI", 8f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
                btnB.FlatAppearance.BorderSize = 0;
                // The 0 button resets the balance. Other buttons parse the current text with '.'
                // turned into ',' and add their amount, so "100" plus the 250 button gives "350".
                // If the text fails to parse, mv stays 0 and the result is just the button's
                // amount.
                btnB.Click += (s, e) => { if (hb == 0) { tBakiye.Text = "0"; } else { decimal.TryParse(tBakiye.Text.Replace(".", ","), out decimal mv); tBakiye.Text = (mv + hb).ToString("0.##"); } };
                flpBorc.Controls.Add(btnB);
            }

            layout.Controls.Add(lblAd, 0, 0);
            layout.SetColumnSpan(lblAd, 3);
            layout.Controls.Add(tAd, 0, 1);
            layout.SetColumnSpan(tAd, 3);
            layout.Controls.Add(lblTel, 0, 2);
            layout.Controls.Add(lblLimit, 1, 2);
            layout.Controls.Add(lblBakiye, 2, 2);
            layout.Controls.Add(tTel, 0, 3);
            layout.Controls.Add(tLimit, 1, 3);
            layout.Controls.Add(tBakiye, 2, 3);
            layout.Controls.Add(lblAdres, 0, 4);
            layout.SetColumnSpan(lblAdres, 3);
            layout.Controls.Add(tNot, 0, 5);
            layout.SetColumnSpan(tNot, 3);
            layout.Controls.Add(flpNotlar, 0, 6);
            layout.SetColumnSpan(flpNotlar, 3);
            layout.Controls.Add(flpBorc, 0, 7);
            layout.SetColumnSpan(flpBorc, 3);

            pnlFormDis.Controls.Add(layout);
            // Dock layout is worked out in reverse order of adding, so the profile panel, added
            // last, takes the top edge first. The spacer goes under it, and the filled form panel
            // takes the remaining space.
            PnlGovde.Controls.Add(pnlFormDis);
            PnlGovde.Controls.Add(pnlSpacerProfil);
            PnlGovde.Controls.Add(pnlProfil);

            // Making this the AcceptButton lets Enter in a single-line box run the same validation
            // and save as a click.
            var btnKaydet = AltButonlar(duzenlemeMi ? "✓ DEĞİŞİKLİKLERİ KAYDET" : "✓ YENİ MÜŞTERİ KARTINI AÇ", 0, Form1.RenkYesil);
            AcceptButton = btnKaydet;
            btnKaydet.Click += (s, e) =>
            {
                // The name is the only required field; on failure the dialog stays open with focus
                // on the name box.
                if (string.IsNullOrWhiteSpace(tAd.Text))
                {
                    MessageBox.Show("Lütfen müşterinin adını ve soyadını giriniz!", "Eksik Bilgi", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    tAd.Focus();
                    return;
                }

                // Blank text is accepted: TryParse fails, leaving nLimit at 0, and the second
                // condition is false for an empty or whitespace-only box. So "" saves a limit of
                // 0, while text such as "abc" is rejected.
                if (!decimal.TryParse(tLimit.Text.Replace(".", ","), out decimal nLimit) && tLimit.Text.Trim() != "")
                {
                    MessageBox.Show("Lütfen geçerli bir limit tutarı giriniz!", "Geçersiz Değer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    tLimit.Focus();
                    return;
                }
                // A negative limit is quietly turned into 0, but the carry-over balance below has
                // no such clamp, so a negative opening balance is stored as entered.
                if (nLimit < 0) nLimit = 0;
                if (!decimal.TryParse(tBakiye.Text.Replace(".", ","), out decimal nBakiye) && tBakiye.Text.Trim() != "")
                {
                    MessageBox.Show("Lütfen geçerli bir devir borç tutarı giriniz!", "Geçersiz Değer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    tBakiye.Focus();
                    return;
                }

                if (mevcut == null)
                {
                    // The new ID is one more than the largest existing ID, so IDs 3 and 7 give 8;
                    // an empty list starts at 1. Gaps left by removed customers are never reused.
                    int yeniID = MarketVeritabani.Veri.Musteriler.Count > 0 ? MarketVeritabani.Veri.Musteriler.Max(x => x.ID) + 1 : 1;
                    MarketVeritabani.Veri.Musteriler.Add(new VeresiyeMusteri { ID = yeniID, AdSoyad = tAd.Text.Trim(), Telefon = tTel.Text.Trim(), AdresNot = tNot.Text.Trim(), KrediLimiti = nLimit, Bakiye = nBakiye });
                    // A ledger entry for the opening debt is written only for a positive
                    // carry-over; zero or negative balances create the card with no movement.
                    if (nBakiye > 0)
                    {
                        MarketVeritabani.CariHareketEkle(yeniID, tAd.Text.Trim(), "Açılış Devir Borcu", "İlk Cari Kart Açılışı", nBakiye, Form1.AktifKullanici.AdSoyad);
                    }
                }
                else
                {
                    // In edit mode the fields, including Bakiye, are overwritten directly on the
                    // passed object, and this branch adds no ledger movement for a changed
                    // balance.
                    mevcut.AdSoyad = tAd.Text.Trim();
                    mevcut.Telefon = tTel.Text.Trim();
                    mevcut.AdresNot = tNot.Text.Trim();
                    mevcut.KrediLimiti = nLimit;
                    mevcut.Bakiye = nBakiye;
                }
                // Saving happens before DialogResult is set to OK, so a caller that checks for OK
                // sees data that has already been written through Kaydet.
                MarketVeritabani.Kaydet();
                DialogResult = DialogResult.OK;
                Close();
            };
        }
    }

    // =========================================================================
    // ░░░ TAHSİLAT / BORÇ EKLE DİALOĞU ░░░
    // =========================================================================
    public class MarketTahsilatForm : MarketDialogBase
    {
        /// <summary>
        /// m is changed in place; tahsilatMi picks between taking a payment, which lowers the
        /// balance, and adding debt, which raises it.
        /// </summary>
        public MarketTahsilatForm(VeresiyeMusteri m, bool tahsilatMi)
        {
            Kur(tahsilatMi ? $"💵 {m.AdSoyad} - Tahsilat" : $"➕ {m.AdSoyad} - Borç Ekle", $"Güncel Borç: {m.Bakiye:N2} ₺", 460, 360, tahsilatMi ? Form1.RenkYesil : Form1.RenkTuruncu);

            ComboBox cmb = new ComboBox { Location = new Point(20, 36), Width = ClientSize.Width - 45, Font = new Font("Segoe UI", 10.5f), DropDownStyle = ComboBoxStyle.DropDownList };
            // With DropDownList the text is always one of these items. For a collection, the
            // chosen method is passed as the movement type and written into the log message.
            cmb.Items.AddRange(tahsilatMi ? new object[] { "Nakit Tahsilat", "Kredi Kartı ile Tahsilat", "Havale / EFT" } : new object[] { "Manuel Veresiye Borç" });
            cmb.SelectedIndex = 0;
            PnlGovde.Controls.AddRange(new Control[] { new Label { Text = "İşlem Yöntemi:", Location = new Point(20, 14), AutoSize = true, Font = new Font("Segoe UI", 9.25f, FontStyle.Bold) }, cmb });

            // When collecting from a customer who owes money, the amount starts at the full
            // balance so paying it all off needs no typing; otherwise it starts at "0".
            TextBox tTutar = Alan("Tutar (₺):", 78, (m.Bakiye > 0 && tahsilatMi) ? m.Bakiye.ToString() : "0");
            TextBox tAciklama = Alan("Açıklama:", 138, tahsilatMi ? "Cari Tahsilat" : "Ek Borç");

            var btn = AltButonlar(tahsilatMi ? "✓ TAHSİLATI KAYDET" : "✓ BORCU EKLE", 0, tahsilatMi ? Form1.RenkYesil : Form1.RenkTuruncu);
            btn.Click += (s, e) =>
            {
                // An amount that fails to parse, or is zero or negative, makes the click do
                // nothing, and the dialog stays open with no message.
                if (!decimal.TryParse(tTutar.Text.Replace(".", ","), out decimal miktar) || miktar <= 0) return;
                if (tahsilatMi)
                {
                    // Nothing here compares the amount with the balance, so collecting 300 from a
                    // balance of 200 leaves Bakiye at -100. The ledger gets -miktar, keeping
                    // payments negative and debt positive.
                    m.Bakiye -= miktar;
                    MarketVeritabani.CariHareketEkle(m.ID, m.AdSoyad, cmb.Text, tAciklama.Text.Trim(), -miktar, Form1.AktifKullanici.AdSoyad);
                    MarketVeritabani.LogEkle("Veresiye Tahsilat", $"{m.AdSoyad} carisinden {miktar:N2} ₺ tahsilat alındı ({cmb.Text}).", "Normal");
                }
                else
                {
                    // Debt is added only if VeresiyeLimitKontrol returns true for this customer
                    // and amount; otherwise the click returns before the balance, ledger or log
                    // are touched.
                    if (!MarketVeritabani.VeresiyeLimitKontrol(m, miktar)) return;
                    m.Bakiye += miktar;
                    MarketVeritabani.CariHareketEkle(m.ID, m.AdSoyad, "Manuel Borç Ekleme", tAciklama.Text.Trim(), miktar, Form1.AktifKullanici.AdSoyad);
                    MarketVeritabani.LogEkle("Manuel Cari Borç", $"{m.AdSoyad} carisine {miktar:N2} ₺ manuel borç eklendi ({tAciklama.Text.Trim()}).", "Uyari");
                }
                Close();
            };
        }
    }
}
