/*
 * Changes the payment type of an already saved sales receipt to cash, card or credit account, and
 * keeps customer balances and the ledger in line with it. The constructor builds the header and
 * three option buttons. Each button's click handler does all the work: it reverses any old credit
 * amount, rewrites the receipt's cash, card and credit amounts, then either attaches the newly
 * picked customer or resets the receipt to a walk-in sale. It finally logs the change and closes
 * with OK.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RalroRa
{
    public class FisOdemeTuruDegistirForm : MarketDialogBase
    {
        /// <summary>
        /// The click handlers write the new payment fields directly into this receipt.
        /// </summary>
        private readonly SatisFisi fis;

        public FisOdemeTuruDegistirForm(SatisFisi fis)
        {
            this.fis = fis;
            Kur($"🔄 Fiş Ödeme Türünü Değiştir [{fis.FisNo}]", $"Mevcut Ödeme: {fis.OdemeTuru} ({fis.ToplamTutar:N2} ₺)  |  Z Raporu otomatik güncellenir", 480, 395, Form1.RenkTuruncu);

            // Math.Abs shows a return receipt's negative total as a positive amount.
            Label lbl = new Label { Text = $"• Fiş Tutarı: {Math.Abs(fis.ToplamTutar):N2} ₺   |   Mevcut Müşteri: {fis.MusteriAdi}\nLütfen yeni ödeme yöntemini seçin:", Location = new Point(20, 12), AutoSize = true, Font = new Font("Segoe UI", 9.5f, FontStyle.Bold), ForeColor = Form1.RenkYaziKoyu };
            PnlGovde.Controls.Add(lbl);

            PnlGovde.Controls.Add(YaziDegistirButonu("💵 NAKİT OLARAK DEĞİŞTİR", 65, Form1.RenkYesil, "Nakit"));
            PnlGovde.Controls.Add(YaziDegistirButonu("💳 KREDİ KARTI (POS) OLARAK DEĞİŞTİR", 118, Form1.RenkAktifTab, "Kredi Kartı"));
            PnlGovde.Controls.Add(YaziDegistirButonu("📒 VERESİYE (CARİ SEÇ) OLARAK DEĞİŞTİR", 171, Form1.RenkTuruncu, "Veresiye"));

            Button kapat = AltButonlar("Kapat", 0, Color.Gray);
            kapat.Click += (s, e) => this.Close();
        }

        /// <summary>
        /// Builds one full-width option button. yeniTur is the exact payment type text that the
        /// click handler compares against and writes into the receipt.
        /// </summary>
        private Button YaziDegistirButonu(string metin, int y, Color renk, string yeniTur)
        {
            Button b = new Button { Text = metin, Location = new Point(20, y), Size = new Size(420, 44), BackColor = renk, ForeColor = Color.White, Font = new Font("Segoe UI", 10f, FontStyle.Bold), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
            b.FlatAppearance.BorderSize = 0;
            
            b.Click += (s, e) =>
            {
                string eskiTur = fis.OdemeTuru;
                decimal mutlakTutar = Math.Abs(fis.ToplamTutar);
                // Returns are stored with negative amounts, so each new amount is the absolute
                // total times this sign. For example, a return of -50 gives carpan -1 and a new
                // amount of -50.
                int carpan = fis.IadeMi ? -1 : 1;

                VeresiyeMusteri musteriSecimi = null;
                // The credit customer is picked before any data is touched, so cancelling the
                // picker leaves the receipt and all balances unchanged.
                if (yeniTur == "Veresiye")
                {
                    using (VeresiyeMusteriSecForm mForm = new VeresiyeMusteriSecForm(mutlakTutar, fis.IadeMi))
                    {
                        if (mForm.ShowDialog() != DialogResult.OK || mForm.SecilenMusteri == null)
                        {
                            return; // müşteri seçilmedi, iptal
                        }
                        musteriSecimi = mForm.SecilenMusteri;
                    }
                }

                // Eğer eski durumda veresiye varsa eski müşterinin cari ekstresini düzelt
                if (fis.MusteriID > 0 && fis.VeresiyeTutar != 0)
                {
                    // Reversal example: with VeresiyeTutar 120, the old customer's balance drops
                    // by 120 and a -120 ledger line is posted. The ledger line is posted even when
                    // the customer is not found in the list.
                    VeresiyeMusteri eskiMusteri = MarketVeritabani.Veri.Musteriler.FirstOrDefault(x => x.ID == fis.MusteriID);
                    if (eskiMusteri != null)
                    {
                        eskiMusteri.Bakiye -= fis.VeresiyeTutar; // eski bakiyeden düş
                    }
                    MarketVeritabani.CariHareketEkle(fis.MusteriID, fis.MusteriAdi, "Ödeme Türü Düzeltme", fis.FisNo + $" ({yeniTur} olarak değiştirildi)", -fis.VeresiyeTutar, Form1.AktifKullanici.AdSoyad);
                }

                // Exactly one of the three amounts gets the full signed total and the other two
                // are zeroed, so a split payment becomes a single-type payment.
                fis.NakitTutar = yeniTur == "Nakit" ? (mutlakTutar * carpan) : 0;
                fis.KartTutar = yeniTur == "Kredi Kartı" ? (mutlakTutar * carpan) : 0;
                fis.VeresiyeTutar = yeniTur == "Veresiye" ? (mutlakTutar * carpan) : 0;
                // A return keeps its prefix; for example, a return switched to card becomes "İADE
                // (Kredi Kartı)".
                fis.OdemeTuru = fis.IadeMi ? "İADE (" + yeniTur + ")" : yeniTur;

                if (yeniTur == "Veresiye" && musteriSecimi != null)
                {
                    fis.MusteriID = musteriSecimi.ID;
                    fis.MusteriAdi = musteriSecimi.AdSoyad;
                    // EskiBakiye and YeniBakiye record the customer's balance before and after
                    // this receipt's signed amount is added.
                    fis.EskiBakiye = musteriSecimi.Bakiye;
                    musteriSecimi.Bakiye += (mutlakTutar * carpan);
                    fis.YeniBakiye = musteriSecimi.Bakiye;
                    
                    MarketVeritabani.CariHareketEkle(musteriSecimi.ID, musteriSecimi.AdSoyad, "Veresiye Satış (Düzeltme)", fis.FisNo + " Fiş Aktarımı", (mutlakTutar * carpan), Form1.AktifKullanici.AdSoyad);
                }
                else
                {
                    // For cash or card, the receipt is detached from any customer and shown as a
                    // walk-in sale.
                    fis.MusteriID = 0;
                    fis.MusteriAdi = "Perakende Müşteri";
                    fis.EskiBakiye = 0;
                    fis.YeniBakiye = 0;
                    MarketVeritabani.Kaydet();
                }
                
                MarketVeritabani.LogEkle("Fiş Ödeme Türü Değişti", $"{fis.FisNo} ({fis.ToplamTutar:N2} ₺) ödeme türü [{eskiTur}] -> [{yeniTur}] yapıldı.", "Uyari");
                MessageBox.Show($"✓ {fis.FisNo} nolu fişin ödeme türü [{yeniTur}] olarak güncellendi!\nZ Raporu ve Cari toplamları otomatik düzeltildi.", "Örnek Yazılım", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // OK tells the form that opened this dialog that the receipt was changed.
                this.DialogResult = DialogResult.OK;
                this.Close();
            };
            return b;
        }
    }
}
