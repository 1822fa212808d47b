/*
 * Records a payment on a credit customer's account. In collection mode money comes from the
 * customer and the balance falls; in the other mode money is paid out and the balance rises only
 * after a limit check. Card collections wait for Form1.HuginVeresiyeTahsilatYapAsync to approve
 * before anything changes, and cash collections open the drawer. Each completed entry adds an
 * account movement and a log record, then closes the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

namespace RalroRa
{
    // ========================================================================
    //   MODERN, KOMPAKT VE HİZALANMIŞ TAHSİLAT / TEDİYE PENCERESİ
    // ========================================================================
    public class MarketTahsilatForm : MarketDialogBase
    {
        public MarketTahsilatForm(VeresiyeMusteri m, bool tahsilatMi)
        {
            string baslik = tahsilatMi ? "PARA ALINDI / TAHSİLAT: " + m.AdSoyad : "MÜŞTERİYE PARA VERİLDİ / TEDİYE: " + m.AdSoyad;
            Kur(baslik, $"Mevcut Cari Bakiye: {m.Bakiye:C2}", 460, 360, tahsilatMi ? Form1.RenkYesil : Form1.RenkTuruncu);

            // 1. ÖDEME TÜRÜ SEÇİMİ
            var cmb = new ComboBox { Location = new Point(20, 36), Width = ClientSize.Width - 45, Font = new Font("Segoe UI", 10.5f), DropDownStyle = ComboBoxStyle.DropDownList };
            // Pay-out mode offers only cash, so the card and drawer branches below are reached
            // only when collecting.
            cmb.Items.AddRange(tahsilatMi ? new object[] { "NAKİT (ELDEN)", "KREDİ KARTI", "HAVALE / EFT" } : new object[] { "NAKİT (ELDEN ÖDEME)" });
            cmb.SelectedIndex = 0;
            PnlGovde.Controls.AddRange(new Control[] {
                new Label { Text = "ÖDEME YÖNTEMİ SEÇİNİZ:", Location = new Point(20, 14), AutoSize = true, Font = new Font("Segoe UI", 9.25f, FontStyle.Bold) },
                cmb
            });

            // 2. TUTAR
            var tTutar = Alan("İŞLEM TUTARI (₺):", 78, m.Bakiye > 0 && tahsilatMi ? m.Bakiye.ToString() : "0");

            // 3. AÇIKLAMA
            var tAciklama = Alan("İŞLEM AÇIKLAMASI:", 138, tahsilatMi ? "Cariye Borç Kapama Para Başı veya Tahsilat" : "Nakit Borç Kapatma Tedişi");

            // 4. KAYDET VE KONTROL BUTONU
            var btnKaydet = AltButonlar(tahsilatMi ? "💰 ÖDEMEYİ AL (BORCU KAPAT)" : "📤 ÖDEMEYİ YAP (BORCU AÇ)", 0, tahsilatMi ? Form1.RenkYesil : Form1.RenkTuruncu);

            btnKaydet.Click += async (s, e) =>
            {
                // Dots become commas before parsing, which suits a comma-decimal culture such as
                // Turkish: "12.50" → "12,50" → 12.50. Zero, negative or unparsable amounts do
                // nothing and show no message.
                if (decimal.TryParse(tTutar.Text.Replace(".", ","), out decimal tutar) && tutar > 0)
                {
                    if (tahsilatMi && cmb.Text.Contains("KREDİ KARTI", StringComparison.OrdinalIgnoreCase))
                    {
                        // Disabled during the await so a second click can't start another card
                        // charge; the finally re-enables it, checking IsDisposed in case the form
                        // was closed meanwhile.
                        btnKaydet.Enabled = false;
                        try
                        {
                            bool onay = await Form1.HuginVeresiyeTahsilatYapAsync(tutar, m.AdSoyad, Form1.CihazBenzersizKimlik, 0);
                            // A refused approval returns here, before the balance or any record
                            // changes.
                            if (!onay) return;
                        }
                        finally { if (!btnKaydet.IsDisposed) btnKaydet.Enabled = true; }
                    }
                    else if (tahsilatMi && cmb.Text.Contains("NAKİT", StringComparison.OrdinalIgnoreCase))
                    {
                        Form1.ParaCekmecesiAc();
                    }

                    if (tahsilatMi)
                    {
                        // Collection lowers the balance with no lower bound, so collecting more
                        // than is owed leaves it negative; the movement is recorded with a
                        // negative amount.
                        m.Bakiye -= tutar;
                        MarketVeritabani.CariHareketEkle(m.ID, m.AdSoyad, cmb.Text, tAciklama.Text.Trim(), -tutar, Form1.AktifKullanici.AdSoyad);
                        MarketVeritabani.LogEkle("TAHSİLAT", $"{m.AdSoyad} adlı veresiyeden {tutar:C2} nakit/kart alındı. Yöntem: {cmb.Text}", "Veresiye");
                    }
                    else
                    {
                        // When the limit check refuses, the method returns without closing, and
                        // the dialog stays open.
                        if (MarketVeritabani.VeresiyeLimitKontrol(m, tutar))
                        {
                            m.Bakiye += tutar;
                            // The method recorded is fixed text because this mode offers only the
                            // cash option.
                            MarketVeritabani.CariHareketEkle(m.ID, m.AdSoyad, "Nakit Ödeme (Tediye)", tAciklama.Text.Trim(), tutar, Form1.AktifKullanici.AdSoyad);
                            MarketVeritabani.LogEkle("TEDİYE", $"{m.AdSoyad} adlı müşteriye {tutar:C2} nakit verildi. Açıklama: {tAciklama.Text.Trim()}", "Veresiye");
                        }
                        else return;
                    }
                    // Reached only after a completed entry; each early return above leaves the
                    // dialog open.
                    Close();
                }
            };
        }
    }
}
