/*
 * Reports each finished sale to a Hugin fiscal register over PC-Link as a one-line document with a
 * single payment. The flow is: open a document, keep its ID in _aktifHuginDocumentId, send the
 * item and payment, and accept a closed or successful reply. On failure it logs the error, tries
 * to cancel the open document, and then either blocks the sale or asks the cashier, depending on
 * HuginSatisiKilitle. The status indicator reads the same ID field to show the register as busy,
 * and the selective-cancel method cancels whatever document that field still holds. SepetKdvOrani
 * falls back to 1 for an empty basket.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Text;       // Metin netleştirme için gerekli
using System.Drawing.Printing;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using CylaNix.Hugin;
using static System.ComponentModel.Design.ObjectSelectorEditor;
using static System.Net.WebRequestMethods;
using Timer = System.Windows.Forms.Timer;

namespace RalroRa
{
    public partial class Form1 : Form
    {
        // Yazarkasada o an açık duran PC-Link belgesi (satış raporu sürerken) ve meşgul bayrağı.
        private bool _huginIslemSuruyor;
        /// <summary>
        /// Set as soon as a document opens. Cleared after a successful report or a successful
        /// cancel. While it is non-empty, the indicator shows busy.
        /// </summary>
        private string? _aktifHuginDocumentId;

        // ==========================================
        // HARİCİ HUGIN OKC İŞLEMLERİ (YÖNETİCİ DURUM PANELİ)
        // ==========================================
        private async void OkcDurumGostergesiGuncelleAsync()
        {
            // The label may not exist yet or may already be disposed with its page.
            if (lblOkcDurum == null || lblOkcDurum.IsDisposed) return;

            MarketVeriDeposu okcVeri = MarketVeritabani.Veri;
            if (!okcVeri.YazarkasaAktif)
            {
                lblOkcDurum.Visible = false;
                return;
            }

            lblOkcDurum.Visible = true;

            // A busy register is reported without running a connection test, so no test reaches
            // the device while a document is open.
            if (_huginIslemSuruyor || !string.IsNullOrWhiteSpace(_aktifHuginDocumentId))
            {
                lblOkcDurum.Text = "● OKC: MEŞGUL";
                lblOkcDurum.BackColor = Color.FromArgb(30, 58, 138);
                lblOkcDurum.ForeColor = Color.FromArgb(147, 197, 253);
                return;
            }

            // Task.Run keeps the connection test off the UI thread. The await resumes on the UI
            // thread, where the label can be changed.
            bool okcBaglantisi = await Task.Run(() => HuginOkcNativeClient.TestConnection2(x => { }));

            // The page may have closed while the test was running.
            if (lblOkcDurum.IsDisposed) return;

            if (okcBaglantisi)
            {
                lblOkcDurum.Text = "● OKC: HAZIR";
                lblOkcDurum.BackColor = Color.FromArgb(6, 78, 59);
                lblOkcDurum.ForeColor = Color.FromArgb(74, 222, 128);
            }
            else
            {
                lblOkcDurum.Text = "● OKC: HATALI";
                lblOkcDurum.BackColor = Color.FromArgb(124, 45, 18);
                lblOkcDurum.ForeColor = Color.FromArgb(253, 186, 116);
            }
        }

        /// <summary>
        /// Returns true when the sale may go ahead and false when it must stop. With the register
        /// disabled, or in return mode, nothing is sent and the result is true.
        /// </summary>
        public async Task<bool> HuginPcLinkIleGupSatisAsync(
            string odemeTipi,
            string musteriAdi,
            decimal tahsilatTutar,
            int kdvOrani)
        {
            MarketVeriDeposu veri = MarketVeritabani.Veri;

            // İade modundaki satış yazarkasaya satış belgesi olarak gönderilmez (bekleyen fişler de iadeleri atlar).
            if (!veri.YazarkasaAktif || posIadeModu)
                return true;

            // Card payment is "BANK" or any type containing "Kart". "Kredi Kartı" becomes BANK,
            // while "Nakit" and "Veresiye" both become CASH.
            bool hugintypeKart =
                string.Equals(odemeTipi, "BANK", StringComparison.OrdinalIgnoreCase) ||
                odemeTipi.Contains("Kart", StringComparison.OrdinalIgnoreCase);

            string huginPaymentType = hugintypeKart ? "BANK" : "CASH";
            string odemeTipiLog = hugintypeKart ? "Kart" : "Nakit";

            // Without a serial number or URL no document can be opened. A locked setup stops the
            // sale; otherwise the cashier's Yes lets it continue.
            if (string.IsNullOrWhiteSpace(veri.HuginSerialNo) ||
                string.IsNullOrWhiteSpace(veri.HuginBaseUrl))
            {
                if (veri.HuginSatisiKilitle)
                {
                    MessageBox.Show(
                        "Yazar Kasa aktif, fakat PC-Link Seri No veya Cihaz URL bilgisi eksik. Satış tamamlanamadı.",
                        "Hugin Hatası",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);

                    return false;
                }

                return MessageBox.Show(
                    odemeTipiLog + " ödemesi alındı ancak Hugin PC-Link bilgileri eksik olduğu için fiş kesilemedi.\n\nSatışa yine de devam edilsin mi?",
                    "Hugin Hatası",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning) == DialogResult.Yes;
            }

            string? aktifDocumentId = null;

            try
            {
                // An empty hardware ID falls back to the primary MAC address. An empty software ID
                // falls back to the tax number, or to empty.
                string hardwareId = !string.IsNullOrWhiteSpace(veri.HuginHardwareId)
                    ? veri.HuginHardwareId.Trim()
                    : HuginDeviceHelper.GetPrimaryMacAddress();

                string softwareId = !string.IsNullOrWhiteSpace(veri.HuginSoftwareId)
                    ? veri.HuginSoftwareId.Trim()
                    : (veri.MarketVergiNo ?? "").Trim();

                var options = new HuginOptions
                {
                    BaseUrl = veri.HuginBaseUrl.Trim(),
                    SoftwareId = softwareId,
                    HardwareId = hardwareId,
                    SerialNo = veri.HuginSerialNo.Trim(),
                    AllowUntrustedCertForLocalTest = false
                };

                using HuginPcLinkClient huginClient = new HuginPcLinkClient(options);

                HuginEnvelope<DocumentData> startResponse =
                    await huginClient.StartSaleDocumentAsync();

                aktifDocumentId = startResponse.Data?.DocumentId;
                // The ID is kept in a local as well as the field, so the catch block can still
                // cancel this exact document.
                _aktifHuginDocumentId = aktifDocumentId;

                // Throwing here lands in the catch with no document ID, so no cancel is attempted.
                if (string.IsNullOrWhiteSpace(aktifDocumentId))
                    throw new InvalidOperationException("PC-Link çağrısında documentId dönmedi.");

                string temizMusteri = string.IsNullOrWhiteSpace(musteriAdi)
                    ? ""
                    : musteriAdi.Trim().ToUpper();

                string urunAdi = string.IsNullOrWhiteSpace(temizMusteri)
                    ? "MARKET URUNU"
                    : "CARI / VERESIYE - " + temizMusteri;

                // The prefix "CARI / VERESIYE - " is 18 characters long, so only the first 12
                // characters of the customer name fit within the 30-character limit.
                if (urunAdi.Length > 30)
                    urunAdi = urunAdi.Substring(0, 30);

                // One item and one payment carry the same amount, so the document balances at one
                // VAT rate.
                var request = new UpdateDocumentRequest
                {
                    Items = new List<HuginItem>
                    {
                        new HuginItem
                        {
                            Name = urunAdi,
                            Amount = HuginPcLinkClient.FormatAmount(tahsilatTutar),
                            VatRate = kdvOrani
                        }
                    },
                    Payments = new List<HuginPayment>
                    {
                        new HuginPayment
                        {
                            Type = huginPaymentType,
                            Amount = HuginPcLinkClient.FormatAmount(tahsilatTutar)
                        }
                    }
                };

                HuginEnvelope<DocumentData> updateResponse =
                    await huginClient.SendItemsAndPaymentAsync(
                        aktifDocumentId,
                        request);

                // Either a Closed document status or a Success envelope status is accepted.
                // Anything else throws, with the device's reply as the message.
                if (!string.Equals(updateResponse.Data?.Status, "Closed", StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(updateResponse.Status, "Success", StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidOperationException(
                        "Fiş & ödeme aktarımı yapılamadı. " +
                        "Cihaz Yanıtı: " + (updateResponse.Data?.Status ?? updateResponse.Status) +
                        " | " + updateResponse.Message);
                }

                MarketVeritabani.LogEkle(
                    "OKC " + odemeTipiLog + " Ödemesi Gerçekleşti",
                    $"{musteriAdi} | {tahsilatTutar:N2} TL | Fiş No: {aktifDocumentId}.",
                    "Başarılı");

                // Clearing the field frees the indicator from busy.
                _aktifHuginDocumentId = null;
                return true;
            }
            catch (Exception ex)
            {
                MarketVeritabani.LogEkle(
                    "OKC " + odemeTipiLog + " Ödeme Hatası",
                    ex.Message,
                    "Hata");

                if (!string.IsNullOrWhiteSpace(aktifDocumentId))
                {
                    try
                    {
                        // The first client's using scope ended with the try block, so the cancel
                        // needs a new client built from the same settings.
                        string hardwareId = !string.IsNullOrWhiteSpace(veri.HuginHardwareId)
                            ? veri.HuginHardwareId.Trim()
                            : HuginDeviceHelper.GetPrimaryMacAddress();

                        string softwareId = !string.IsNullOrWhiteSpace(veri.HuginSoftwareId)
                            ? veri.HuginSoftwareId.Trim()
                            : (veri.MarketVergiNo ?? "").Trim();

                        var options = new HuginOptions
                        {
                            BaseUrl = veri.HuginBaseUrl.Trim(),
                            SoftwareId = softwareId,
                            HardwareId = hardwareId,
                            SerialNo = veri.HuginSerialNo.Trim(),
                            AllowUntrustedCertForLocalTest = false
                        };

                        using HuginPcLinkClient cancelClient = new HuginPcLinkClient(options);
                        await cancelClient.CancelDocumentAsync(aktifDocumentId);
                        // The field is cleared only when the cancel succeeds. A failed cancel
                        // leaves the ID for HuginHk390SeçimlikIptalAsync and keeps the indicator
                        // busy.
                        _aktifHuginDocumentId = null;
                    }
                    catch
                    {
                        // İptal raporu hatası.
                    }
                }

                // A locked setup refuses the sale. Otherwise the cashier's answer decides.
                if (veri.HuginSatisiKilitle)
                {
                    MessageBox.Show(
                        "Yazar Kasa yanıt vermiyor.\n\nHata Detayı: " + ex.Message + "\n\nSatış mali cihaza düşmeden tamamlanmadı. Lütfen cihaza ödeme gönderip tekrar deneyin.",
                        "Hugin Hatası",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);

                    return false;
                }

                return MessageBox.Show(
                    odemeTipiLog.ToLower() + " ödemesi alındı ancak cihaz bağlantı hatası nedeniyle fiş kesilemedi (" + ex.Message + ").\n\nCihaz erişimi hatalı kaldığında satışa devam edilsin mi?",
                    odemeTipiLog + " - Yazar Kasa Hatası",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning) == DialogResult.Yes;
            }
        }

        // ==========================================
        // SATIŞ SONU YAZARKASA RAPORU (Form1.KasaSatisi.cs SatisiVeritabaninaKaydet)
        // ==========================================
        private Task<bool> HuginHk390NakitSatisRaporuGonder(decimal tutar) => HuginPcLinkIleGupSatisAsync("Nakit", "", tutar, SepetKdvOrani());

        /// <summary>
        /// "Kredi Kartı" contains "Kart", so this report is sent as a BANK payment.
        /// </summary>
        private Task<bool> HuginHk390KartSatisRaporuGonder(decimal tutar) => HuginPcLinkIleGupSatisAsync("Kredi Kartı", "", tutar, SepetKdvOrani());

        /// <summary>
        /// The customer name goes into the item name, and the payment is reported as CASH.
        /// </summary>
        private Task<bool> HuginVeresiyeSatisRaporuGonder(decimal tutar, string musteriAdi) => HuginPcLinkIleGupSatisAsync("Veresiye", musteriAdi, tutar, SepetKdvOrani());

        // Cihaza tek satır gönderilir: oranı sepette tutarı en büyük olan KDV oranıdır.
        private int SepetKdvOrani() => aktifSepet.Count == 0 ? 1 : aktifSepet.GroupBy(k => k.SatisKdvOrani).OrderByDescending(g => g.Sum(k => k.Toplam)).First().Key;

        /// <summary>Rapor başarısız kaldığında yazarkasada hâlâ açık duran belgeyi iptal eder.</summary>
        private async Task HuginHk390SeçimlikIptalAsync(string fisNo)
        {
            MarketVeriDeposu veri = MarketVeritabani.Veri;
            // This method works only on the document left open by a failed report. It does not use
            // fisNo to locate a document.
            string? belgeNo = _aktifHuginDocumentId;
            if (string.IsNullOrWhiteSpace(belgeNo))
            {
                // With no open document, only a warning is logged.
                MarketVeritabani.LogEkle("OKC Seçimlik İptal", $"Fiş No: {fisNo} | Yazarkasada açık belge yok.", "Uyari");
                return;
            }
            try
            {
                using HuginPcLinkClient iptalClient = new HuginPcLinkClient(new HuginOptions
                {
                    BaseUrl = veri.HuginBaseUrl.Trim(),
                    SoftwareId = !string.IsNullOrWhiteSpace(veri.HuginSoftwareId) ? veri.HuginSoftwareId.Trim() : (veri.MarketVergiNo ?? "").Trim(),
                    HardwareId = !string.IsNullOrWhiteSpace(veri.HuginHardwareId) ? veri.HuginHardwareId.Trim() : HuginDeviceHelper.GetPrimaryMacAddress(),
                    SerialNo = veri.HuginSerialNo.Trim(),
                    AllowUntrustedCertForLocalTest = false
                });
                await iptalClient.CancelDocumentAsync(belgeNo);
                // The field is cleared only after the device accepts the cancel.
                _aktifHuginDocumentId = null;
                MarketVeritabani.LogEkle("OKC Seçimlik İptal", $"Fiş No: {fisNo} | Belge: {belgeNo} iptal edildi.", "Başarılı");
            }
            catch (Exception ex)
            {
                // A failed cancel is only logged, and the document ID stays in place for another
                // attempt.
                MarketVeritabani.LogEkle("OKC Seçimlik İptal Hatası", $"Fiş No: {fisNo} | {ex.Message}", "Hata");
            }
        }

        // ==========================================
        // UZAK DESTEK KODU - ÖZEL BÖLÜM (Form1.UzakDestek.cs, derlemeye girmez)
        // ==========================================

    }
}
