/*
 * Four modal dialogs built on MarketDialogBase read and change the shared product, customer and
 * receipt data in MarketVeritabani.Veri. Each builds its layout with Kur, Alan and AltButonlar,
 * and then wires keyboard and click handlers to local functions. The price checker and the product
 * picker only read the product list; the picker hands its choice back through SecilenUrun and
 * SecilenMiktar with DialogResult.OK. The price dialog returns only YeniFiyat and leaves the
 * basket line unchanged. The payment-type dialog rewrites the receipt in place, reverses any
 * earlier credit-account entry, books the new one, and logs the change.
 */
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace RalroRa
{
    // ==========================================================================
    // BARKODLAMA KIŞISEL TAŞIYICI — ANLIK FİYAT GÖR
    // Kasiyere gitmeden müşteri kendi barkodu tarayıp fiyatı görebilir
    // ==========================================================================
    public class FiyatGorKioskForm : MarketDialogBase
    {
        public FiyatGorKioskForm()
        {
            Kur(Dil.T("BarkodlamaKisisel"), Dil.T("BarkodlamaKisiselAciklama"), 520, 340, Form1.RenkTeal);
            TextBox txtBarkod = Alan(Dil.T("OkutulanBarkod"), 10, Dil.T("TaraBasla"));
            Label lblSonuc = new Label { Text = "", Location = new Point(20, 75), Size = new Size(470, 120), Font = new Font(Form1.TemaAnaFont, 12, FontStyle.Bold), ForeColor = Form1.RenkYaziKoyu };
            PnlGovde.Controls.Add(lblSonuc);

            void Bul()
            {
                string aranan = txtBarkod.Text.Trim();
                if (string.IsNullOrEmpty(aranan)) return;
                // The first product in list order wins, whether it matched on exact barcode or on
                // a case-insensitive name fragment, so an earlier product whose name contains the
                // scanned text is shown before a later exact barcode match.
                var url = MarketVeritabani.Veri.Urunler.FirstOrDefault(x => x.Barkod == aranan || x.UrunAdi.Contains(aranan, StringComparison.OrdinalIgnoreCase));
                if (url != null) { lblSonuc.ForeColor = Form1.RenkYesil; lblSonuc.Text = $"{url.UrunAdi}\n{Dil.T("Fiyat")}: {url.SatisFiyati:N2} ₺\n{Dil.T("Stok")}: {url.StokMiktari:0.##} {url.Birim}\n{Dil.T("Kategori")}: {url.Kategori}"; } else { lblSonuc.ForeColor = Form1.RenkKirmizi; lblSonuc.Text = Dil.T("UrunBulunamadi"); }
                // Selecting the text means the next scan or typed entry replaces it instead of
                // being appended.
                txtBarkod.SelectAll();
            }

            txtBarkod.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    // Suppressing the key press keeps Enter from reaching the text box after the
                    // lookup runs.
                    e.SuppressKeyPress = true;
                    Bul();
                }
            };
            // The bottom button closes the dialog.
            AltButonlar(Dil.T("Kapat"), 0, Form1.RenkTeal).Click += (s, e) => Close();
        }
    }

    // ==========================================================================
    // POS ÜRÜN REHBERİ — KATEGORİ BAZLI, BARKODSUZ ÜRÜN BULMA + MİKTAR SOR
    // ==========================================================================
    public class PosUrunBulRehberForm : MarketDialogBase
    {
        public MarketUrun? SecilenUrun { get; private set; }
        /// <summary>
        /// Starts at 1, and Sec overwrites it from the quantity box each time a row is picked.
        /// </summary>
        public decimal SecilenMiktar { get; private set; } = 1;

        public PosUrunBulRehberForm()
        {
            Kur(Dil.T("UrunBulVeMiktar"), Dil.T("BarkodsuzUrunAciklama"), 740, 520, Form1.RenkAktifTab);
            Panel pnlAra = new Panel { Dock = DockStyle.Top, Height = 46, BackColor = Color.White, Padding = new Padding(0, 4, 0, 6) };
            TextBox txtAra = new TextBox { PlaceholderText = Dil.T("RehberAramaPH"), Location = new Point(0, 4), Width = 510, Font = new Font(Form1.TemaAnaFont, 11.5F, FontStyle.Bold), BackColor = Color.FromArgb(254, 249, 195) };
            Label lblMiktar = new Label { Text = Dil.T("Miktar"), Location = new Point(510, 9), AutoSize = true, Font = new Font(Form1.TemaAnaFont, 9.5F, FontStyle.Bold) };
            // The quantity box accepts 1 to 1000, so SecilenMiktar can never be zero or negative.
            NumericUpDown nudMiktar = new NumericUpDown { Location = new Point(578, 5), Width = 115, Font = new Font(Form1.TemaAnaFont, 11, FontStyle.Bold), Minimum = 1, Maximum = 1000, Value = 1 };
            pnlAra.Controls.AddRange(new Control[] { txtAra, lblMiktar, nudMiktar });

            DataGridView dgv = Form1.ModernGrid();
            dgv.Columns.Add("ID", "ID"); dgv.Columns["ID"].FillWeight = 35;
            dgv.Columns.Add("Barkod", "Barkod"); dgv.Columns["Barkod"].FillWeight = 90;
            dgv.Columns.Add("Kategori", Dil.T("Kategori")); dgv.Columns["Kategori"].FillWeight = 85;
            dgv.Columns.Add("Urun", Dil.T("UrunAdi")); dgv.Columns["Urun"].FillWeight = 160;
            dgv.Columns.Add("Fiyat", Dil.T("Fiyat")); dgv.Columns["Fiyat"].FillWeight = 75;
            dgv.Columns.Add("Stok", Dil.T("Stok")); dgv.Columns["Stok"].FillWeight = 75;

            void Yenile()
            {
                // The grid is cleared and refilled on every keystroke, and an empty query lists
                // all products up to the row cap.
                dgv.SuspendLayout(); dgv.Rows.Clear(); string q = txtAra.Text.Trim();
                // Take(100) caps the grid at the first 100 matches, so a broad query can hide
                // later products until it is narrowed.
                foreach (var u in MarketVeritabani.Veri.Urunler.Where(x => string.IsNullOrEmpty(q) || Form1.TurkceIcerir(x.UrunAdi, q) || Form1.TurkceIcerir(x.Barkod, q) || Form1.TurkceIcerir(x.Kategori, q)).Take(100))
                {
                    int i = dgv.Rows.Add(u.ID, u.Barkod, u.Kategori, u.UrunAdi, $"{u.SatisFiyati:N2} ₺", $"{u.StokMiktari:0.##} {u.Birim}");
                    // Stock at or below KritikStok is shown in red, for example stock 5 with a
                    // critical level of 5.
                    dgv.Rows[i].Cells["Stok"].Style.ForeColor = u.StokMiktari <= u.KritikStok ? Form1.RenkKirmizi : Form1.RenkYesil;
                }
                dgv.ResumeLayout();
            }

            // The product is looked up again by the hidden ID cell, so the grid's formatted price
            // and stock text are never parsed; the dialog closes with OK only when that ID still
            // exists.
            void Sec() { if (dgv.SelectedRows.Count == 0) return; int id = Convert.ToInt32(dgv.SelectedRows[0].Cells["ID"].Value); SecilenUrun = MarketVeritabani.Veri.Urunler.FirstOrDefault(x => x.ID == id); SecilenMiktar = nudMiktar.Value; if (SecilenUrun != null) { DialogResult = DialogResult.OK; Close(); } }
            // Down arrow moves focus into the grid for row selection, and Enter in the search box
            // picks the currently selected row; both are ignored when the grid is empty.
            txtAra.TextChanged += (s, e) => Yenile(); txtAra.KeyDown += (s, e) => { if (e.KeyCode == Keys.Down && dgv.Rows.Count > 0) { dgv.Focus(); e.Handled = true; } else if (e.KeyCode == Keys.Enter && dgv.Rows.Count > 0) { e.SuppressKeyPress = true; Sec(); } };
            dgv.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) { e.SuppressKeyPress = true; Sec(); } }; dgv.CellDoubleClick += (s, e) => Sec();
            PnlGovde.Controls.Add(dgv); PnlGovde.Controls.Add(pnlAra);
            // The grid is filled once here so the full list shows before anything is typed.
            Yenile();
            Button btnSec = AltButonlar(Dil.T("SecVeSepeteEkle"), 0, Form1.RenkYesil); btnSec.Click += (s, e) => Sec();
            // Focus is set once the form is shown, so typing or scanning goes straight into the
            // search box.
            this.Shown += (s, e) => txtAra.Focus();
        }
    }

    // ==========================================================================
    // SEPETTEKİ ÜRÜNÜ ELLE FİYAT DEĞİŞTİRME
    // ==========================================================================
    public class OzelFiyatDegistirForm : MarketDialogBase
    {
        /// <summary>
        /// Set only when the entered value parses and is zero or more; the caller applies it to the
        /// basket line.
        /// </summary>
        public decimal YeniFiyat { get; private set; }
        public OzelFiyatDegistirForm(SepetKalemi kalem)
        {
            Kur(Dil.T("FiyatDegistirTitle"), $"{kalem.UrunAdi} {Dil.T("FiyatDegistirAciklama")}", 420, 240, Form1.RenkTuruncu);
            // The box is prefilled with the current unit price, with at most two decimals.
            TextBox txtFiyat = Alan(Dil.T("YeniFiyatTL"), 15, kalem.BirimFiyat.ToString("0.##"));
            Button btn = AltButonlar(Dil.T("FiyatiGuncelle"), 0, Form1.RenkYesil); this.AcceptButton = btn;
            // Dots are turned into commas before parsing, and text that does not parse or a
            // negative value leaves the dialog open with no message.
            btn.Click += (s, e) => { if (decimal.TryParse(txtFiyat.Text.Replace(".", ","), out decimal f) && f >= 0) { YeniFiyat = f; DialogResult = DialogResult.OK; Close(); } };
        }
    }

    // ==========================================================================
    // SATIŞ SONRASI FİŞ ÖDEME TÜRÜ DEĞİŞTİRME (NAKİT / KART / VERESİYE)
    // ==========================================================================
    public class FisOdemeTuruDegistirForm : MarketDialogBase
    {
        public FisOdemeTuruDegistirForm(SatisFisi fis)
        {
            Kur($"{Dil.T("FisNoShort")}: {fis.FisNo} | {Dil.T("OdemeTuruDegistirTitle")}", $"{Dil.T("MevcutOdeme")}: {fis.OdemeTuru} | {Dil.T("ToplamTutar")}: {fis.ToplamTutar:N2} ₺", 480, 395, Form1.RenkTuruncu);
            // The {0} and {1} placeholders in the translated note are replaced with the receipt's
            // absolute total and customer name.
            Label lblBilgi = new Label { Text = $"⚠️ {Dil.T("TutarDonusumNotu").Replace("{0}", Math.Abs(fis.ToplamTutar).ToString("N2")).Replace("{1}", fis.MusteriAdi)}", Location = new Point(20, 12), AutoSize = true, Font = new Font(Form1.TemaAnaFont, 9.5F, FontStyle.Bold), ForeColor = Form1.RenkYaziKoyu };
            PnlGovde.Controls.Add(lblBilgi);

            // Each button carries the target payment type's translated name in yeniTur, and the
            // click handler compares against those same translated strings to pick the branch.
            Button Buton(string metin, int y, Color renk, string yeniTur)
            {
                Button btn = new Button { Text = metin, Location = new Point(20, y), Size = new Size(420, 44), BackColor = renk, ForeColor = Color.White, Font = new Font(Form1.TemaAnaFont, 10, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
                btn.FlatAppearance.BorderSize = 0;
                btn.Click += (s, e) =>
                {
                    string eskiTur = fis.OdemeTuru;
                    // Amounts are handled as a positive total with a separate sign, so a return of
                    // -50 gives tutar 50 and faktor -1, and every new split amount becomes -50.
                    decimal tutar = Math.Abs(fis.ToplamTutar);
                    int faktor = fis.IadeMi ? -1 : 1;

                    VeresiyeMusteri? yeniMusteri = null;
                    if (yeniTur == Dil.T("OdemeVeresiye"))
                    {
                        VeresiyeMusteriSecForm musteriSec = new VeresiyeMusteriSecForm(tutar, fis.IadeMi);
                        // Cancelling the customer choice returns before anything on the receipt or
                        // any balance is touched.
                        if (musteriSec.ShowDialog() != DialogResult.OK || musteriSec.SecilenMusteri == null) return;
                        yeniMusteri = musteriSec.SecilenMusteri;
                    }

                    // 1. Eski Veresiye Bakiyesini ve Cari Hareketi Tersine İptal Et
                    if (fis.MusteriID > 0 && fis.VeresiyeTutar != 0)
                    {
                        var eskiMusteri = MarketVeritabani.Veri.Musteriler.FirstOrDefault(x => x.ID == fis.MusteriID);
                        // This reverses the earlier credit: a receipt that put 50 on an account
                        // lowers that balance by 50, and a return receipt with -50 raises it back
                        // by 50.
                        if (eskiMusteri != null) eskiMusteri.Bakiye -= fis.VeresiyeTutar;
                        // The matching account movement is recorded with the negated amount, even
                        // if the customer record itself is no longer found.
                        MarketVeritabani.CariHareketEkle(fis.MusteriID, fis.MusteriAdi, Dil.T("TipHareket"), $"{fis.FisNo} - {yeniTur} ({Dil.T("Multi_Duzenleme")})", -fis.VeresiyeTutar, Form1.AktifKullanici.AdSoyad);
                    }

                    // 2. Fişteki Ödeme Dağılımının Yeni Türe Göre Standartlaştırılması
                    fis.NakitTutar = yeniTur == Dil.T("OdemeNakit") ? tutar * faktor : 0;
                    // Only the chosen type keeps the amount and the other two become zero, so a
                    // mixed cash and card receipt collapses into one payment type.
                    fis.KartTutar = yeniTur == Dil.T("OdemeKart") ? tutar * faktor : 0;
                    fis.VeresiyeTutar = yeniTur == Dil.T("OdemeVeresiye") ? tutar * faktor : 0;
                    // Return receipts keep the translated return prefix around the new type name.
                    fis.OdemeTuru = fis.IadeMi ? $"{Dil.T("OdemeIadePrefix")} ({yeniTur})" : yeniTur;

                    // 3. Yeni Veresiye Bilgilerini Fişe ve Cari Hareketlere Uygula
                    if (yeniTur == Dil.T("OdemeVeresiye") && yeniMusteri != null)
                    {
                        fis.MusteriID = yeniMusteri.ID;
                        fis.MusteriAdi = yeniMusteri.AdSoyad;
                        // The old balance is captured before the addition, so with a balance of
                        // 200 and a 50 sale EskiBakiye is 200 and YeniBakiye 250; for a return of
                        // 50 it becomes 150.
                        fis.EskiBakiye = yeniMusteri.Bakiye;
                        yeniMusteri.Bakiye += tutar * faktor;
                        fis.YeniBakiye = yeniMusteri.Bakiye;
                        // Split('(')[0] keeps only the translated text before the first
                        // parenthesis as the movement description.
                        MarketVeritabani.CariHareketEkle(yeniMusteri.ID, yeniMusteri.AdSoyad, Dil.T("TipTaksit"), $"{fis.FisNo} - {Dil.T("TaksitOdemesiFiyatDuzenleme").Split('(')[0]}", tutar * faktor, Form1.AktifKullanici.AdSoyad);
                    }
                    else
                    {
                        // Cash and card receipts are detached from any account and reset to the
                        // retail customer with zero balances.
                        fis.MusteriID = 0; fis.MusteriAdi = Dil.T("PerakendeMusteri");
                        fis.EskiBakiye = 0; fis.YeniBakiye = 0;
                        MarketVeritabani.Kaydet();
                    }

                    string logKat = Dil.T("SistemDuzeltme");
                    // The log template has its "{0} " placeholder and the space after it removed,
                    // then the old and new payment types are filled into {1} and {2}.
                    MarketVeritabani.LogEkle(logKat, $"{fis.FisNo} {Dil.T("FisNoNo")} {fis.ToplamTutar:N2} ₺ {Dil.T("LogOdemeTuruAPI").Replace("{0} ", "").Replace("{1}", eskiTur).Replace("{2}", yeniTur)}", Dil.T("DenetimFiyatKategorisi"));
                    MessageBox.Show($"{fis.FisNo} {Dil.T("FisNoNo")} {Dil.T("OdemeTuruGuncellendi").Replace("{0}", yeniTur)}", Dil.T("Basari"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    DialogResult = DialogResult.OK; Close();
                };
                return btn;
            }

            // Buttons are stacked 53 pixels apart for 44-pixel heights, leaving a 9-pixel gap
            // between them.
            PnlGovde.Controls.Add(Buton(Dil.T("NakitVer"), 65, Form1.RenkYesil, Dil.T("OdemeNakit")));
            PnlGovde.Controls.Add(Buton(Dil.T("KrediKartiCekim"), 118, Form1.RenkAktifTab, Dil.T("OdemeKart")));
            PnlGovde.Controls.Add(Buton(Dil.T("VeresiyeCariAl"), 171, Form1.RenkTuruncu, Dil.T("OdemeVeresiye")));
            // This button closes the dialog without setting DialogResult, so nothing on the
            // receipt changes.
            AltButonlar(Dil.T("Vazgec_Denetim"), 0, Color.Gray).Click += (s, e) => Close();
        }
    }
}
