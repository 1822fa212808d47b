/*
 * Defines the market's record types and a container, MarketVeriDeposu, that holds the shop
 * settings plus one list per record kind. It also defines a dialog that adds a debt to one
 * supplier. Records refer to each other by integer IDs such as MusteriID, ToptanciID and UrunID,
 * with a copy of the related name, not by object references. The dialog shares state through the
 * static MarketVeritabani.Veri. On a valid amount it raises the supplier's Borcumuz, appends a
 * ToptanciHareket with the next ID, calls MarketVeritabani.Kaydet, and closes with
 * DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RalroRa
{
    #region MARKET SINIFLARI (Market'e Özel Veriler)

    /// <summary>
    /// Product record. Stock amounts and the critical level are decimals, so fractional quantities
    /// can be stored next to whole units. KritikStok starts at 10 for a new product.
    /// </summary>
    public class MarketUrun
    {
        public int ID { get; set; }
        public string Barkod { get; set; } = "";
        public string Kategori { get; set; } = "TEMEL GIDA";
        public string UrunAdi { get; set; } = "";
        public string Birim { get; set; } = "Adet";
        public decimal AlisFiyati { get; set; }
        /// <summary>
        /// Both VAT rate fields are ints and default to 1 on a new product unless they are set.
        /// </summary>
        public int AlisKdvOrani { get; set; } = 1;
        public decimal SatisFiyati { get; set; }
        public int SatisKdvOrani { get; set; } = 1;
        public decimal StokMiktari { get; set; }
        public decimal DepoStok { get; set; }
        public decimal KritikStok { get; set; } = 10;
        public decimal EskiAlisFiyati { get; set; }
        public bool PosVitrindeGoster { get; set; } = true;
        public string ResimYolu { get; set; } = "";
        public string HuginOnEk { get; set; } = "";
        public string HuginUrunKodu { get; set; } = "";
    }

    /// <summary>
    /// User record with five permission flags. A new user gets Rol "Kasiyer" and only
    /// YetkiVeresiyeDefteri set to true; the other four flags start false.
    /// </summary>
    public class Kullanici
    {
        public int ID { get; set; }
        public string KullaniciAdi { get; set; } = "";
        public string Sifre { get; set; } = "1234";
        public string AdSoyad { get; set; } = "";
        public string Rol { get; set; } = "Kasiyer";
        public bool YetkiVeresiyeDefteri { get; set; } = true;
        public bool YetkiIadeAlma { get; set; }
        public bool YetkiFiyatIndirim { get; set; }
        public bool YetkiStokYonetimi { get; set; }
        public bool YetkiZRaporu { get; set; }
    }

    /// <summary>
    /// A cart line stores its own copies of the product's ID, barcode, name, prices and VAT rates,
    /// so a later edit to the MarketUrun does not change this line.
    /// </summary>
    public class SepetKalemi
    {
        public int UrunID { get; set; }
        public string Barkod { get; set; } = "";
        public string UrunAdi { get; set; } = "";
        public decimal Miktar { get; set; }
        public string Birim { get; set; } = "Adet";
        public decimal AlisFiyati { get; set; }
        public decimal BirimFiyat { get; set; }
        public int AlisKdvOrani { get; set; }
        public int SatisKdvOrani { get; set; }
        /// <summary>
        /// Math.Round here uses the default to-even rule at midpoints. For example, 1.5 × 3.335 =
        /// 5.0025 gives 5.00, and 0.5 × 0.25 = 0.125 gives 0.12, not 0.13. The value is recomputed
        /// on every read.
        /// </summary>
        public decimal Toplam => Math.Round(Miktar * BirimFiyat, 2);
    }

    /// <summary>
    /// Credit customer. Bakiye and KrediLimiti are separate stored values, and nothing in this type
    /// links them to each other.
    /// </summary>
    public class VeresiyeMusteri
    {
        public int ID { get; set; }
        public string AdSoyad { get; set; } = "";
        public string Telefon { get; set; } = "";
        public decimal Bakiye { get; set; }
        public decimal KrediLimiti { get; set; }
        public string AdresNot { get; set; } = "";
    }

    /// <summary>
    /// One movement on a credit customer's account. The customer is referenced by MusteriID, and
    /// MusteriAdi holds a copy of the name.
    /// </summary>
    public class CariHareket
    {
        public int ID { get; set; }
        public int MusteriID { get; set; }
        public string MusteriAdi { get; set; } = "";
        public DateTime Tarih { get; set; }
        public string IslemTuru { get; set; } = "";
        public decimal Tutar { get; set; }
        public string Aciklama { get; set; } = "";
        public string KasiyerAdi { get; set; } = "";
    }

    public class Toptanci
    {
        public int ID { get; set; }
        public string FirmaAdi { get; set; } = "";
        public string Yetkili { get; set; } = "";
        public string Telefon { get; set; } = "";
        public decimal Borcumuz { get; set; }
        public string Notlar { get; set; } = "";
    }

    public class ToptanciHareket
    {
        public int ID { get; set; }
        public int ToptanciID { get; set; }
        public string ToptanciAdi { get; set; } = "";
        public string FirmaAdi { get; set; } = "";
        /// <summary>
        /// The initializer runs once per new instance, so a default-constructed movement is stamped
        /// with the time it was created. The debt dialog below overwrites this value.
        /// </summary>
        public DateTime Tarih { get; set; } = DateTime.Now;
        public string IslemTuru { get; set; } = "";
        public string Detay { get; set; } = "";
        public string Aciklama { get; set; } = "";
        public decimal Tutar { get; set; }
    }

    public class KasaGider
    {
        public int ID { get; set; }
        public decimal Tutar { get; set; }
        /// <summary>
        /// Like ToptanciHareket.Tarih, this defaults to the time the instance was built.
        /// </summary>
        public DateTime Tarih { get; set; } = DateTime.Now;
        public string GiderTuru { get; set; } = "";
        public string Aciklama { get; set; } = "";
        public string Kasiyer { get; set; } = "";
    }

    public class SistemLog
    {
        public int ID { get; set; }
        public DateTime Tarih { get; set; }
        public string Kasiyer { get; set; } = "";
        public string IslemTuru { get; set; } = "";
        public string Detay { get; set; } = "";
        public string Kritiklik { get; set; } = "Normal";
    }

    /// <summary>
    /// Sales receipt. The payment split is stored in three fields (NakitTutar, KartTutar,
    /// VeresiyeTutar), next to ToplamTutar, AlinanPara and ParaUstu. Kalemler starts as an empty
    /// list, so it can be enumerated without a null check.
    /// </summary>
    public class SatisFisi
    {
        public int ID { get; set; }
        public string FisNo { get; set; } = "";
        public DateTime Tarih { get; set; }
        public string KasiyerAdi { get; set; } = "";
        public string OdemeTuru { get; set; } = "";
        public int MusteriID { get; set; }
        public string MusteriAdi { get; set; } = "";
        public decimal Iskonto { get; set; }
        public decimal NakitTutar { get; set; }
        public decimal KartTutar { get; set; }
        public decimal VeresiyeTutar { get; set; }
        public decimal ToplamTutar { get; set; }
        public decimal AlinanPara { get; set; }
        public decimal ParaUstu { get; set; }
        public decimal NetKar { get; set; }
        public bool IadeMi { get; set; }
        public bool OkcGonderildiMi { get; set; }
        public string OkcDurumNotu { get; set; } = "";
        public decimal EskiBakiye { get; set; }
        public decimal YeniBakiye { get; set; }
        public List<SepetKalemi> Kalemler { get; set; } = new List<SepetKalemi>();
    }

    #endregion

    #region VERİ DEPOSU (Market'e Özel)

    /// <summary>
    /// Holds every setting and every list. Each list property starts as an empty List, so a new
    /// instance has no null collections unless a caller assigns null.
    /// </summary>
    public class MarketVeriDeposu
    {
        public string MarketAdi { get; set; } = "ÖRNEK MARKET & ŞARKÜTERİ (DEMO)";
        public string MarketVergiNo { get; set; } = "Vergi No Tanımlanmadı";
        public string MarketAdresTel { get; set; } = "Örnekşehir / Örnekil | Tel: 0000 000 00 00";
        public string FisAltNotu { get; set; } = "Bizi Tercih Ettiğiniz İçin Teşekkür Ederiz. Mali Değeri Yoktur.";
        public string MusteriEkraniKayanYazi { get; set; } = "HOŞ GELDİNİZ - KEYİFLİ ALIŞVERİŞLER DİLERİZ!";
        public bool SatisSonrasiOtomatikFisYazdir { get; set; }
        public bool FisteKdvGoster { get; set; }
        public string FisKagitBoyutu { get; set; } = "80mm Standart Termal Fiş";
        public string VarsayilanYazici { get; set; } = "";
        public string FisYazicisi { get; set; } = "";
        public int FisKopya { get; set; } = 1;
        public bool FisDirektBas { get; set; }
        public string EtiketYazicisi { get; set; } = "";

        // Hugin
        public string HuginBaseUrl { get; set; } = va.aff.u();
        /// <summary>
        /// These initializers call va.aff members each time an instance is constructed, so the
        /// defaults come from those calls, not from literals.
        /// </summary>
        public string HuginSoftwareId { get; set; } = va.aff.h();
        public string HuginHardwareId { get; set; } = va.aff.h();
        public string HuginSerialNo { get; set; } = va.aff.h();

        // Ekran ve Etiket Ayarları
        public string PosEkranModu { get; set; } = va.aff.hI();
        public double EtiketGenislikMm { get; set; } = 60.0;
        public double EtiketYukseklikMm { get; set; } = 40.0;
        public int EtiketAciDerece { get; set; } = 0;
        public float EtiketFiyatPunt { get; set; } = 16.0f;
        public float EtiketAdPunt { get; set; } = 9.5f;
        public int EtiketKaydirX { get; set; } = 0;
        public int EtiketKaydirY { get; set; } = 0;
        public string LisansAnahtari { get; set; } = "";
        public List<string> LisansAnahtarlari { get; set; } = new List<string>();
        
        public bool YazarkasaAktif { get; set; }
        public bool CokluKasaModuluAktif { get; set; }
        public bool YazarkasaModuluAktif { get; set; }
        public bool HuginSatisiKilitle { get; set; } = false;
        public bool BulutYedekModuluAktif { get; set; }
        public bool TeraziModuluAktif { get; set; }
        public string YazarkasaMarka { get; set; } = "Hugin (GMP3 / Ethernet & COM)";
        public string YazarkasaBaglantiTuru { get; set; } = "Ethernet (TCP/IP)";
        public string YazarkasaIpPort { get; set; } = "192.168.1.150:4444";
        /// <summary>
        /// A new instance starts this counter at -1.
        /// </summary>
        public int BulutKalanGun { get; set; } = -1;
        public string BulutBitisTarihi { get; set; } = "";
        public bool KapanistaOtomatikBulutYedek { get; set; } = true;
        public string SonBulutYedekTarihi { get; set; } = "Henüz Yedeklenmedi";
        public string BulutSunucuUrl { get; set; } = "https://www.ornekbilisim.example/bulut/yedek_api.php";

        public bool TeraziOtomatikSor { get; set; } = true;
        public string TeraziComPort { get; set; } = "COM3";
        public int TeraziBaudRate { get; set; } = 9600;

        /// <summary>
        /// Kategoriler starts empty here, even though MarketUrun.Kategori has a non-empty default.
        /// </summary>
        public List<string> Kategoriler { get; set; } = new List<string>();
        public List<Kullanici> Kullanicilar { get; set; } = new List<Kullanici>();
        public List<MarketUrun> Urunler { get; set; } = new List<MarketUrun>();
        public List<VeresiyeMusteri> Musteriler { get; set; } = new List<VeresiyeMusteri>();
        public List<CariHareket> CariHareketler { get; set; } = new List<CariHareket>();
        public List<Toptanci> Toptancilar { get; set; } = new List<Toptanci>();
        public List<ToptanciHareket> ToptanciHareketleri { get; set; } = new List<ToptanciHareket>();
        /// <summary>
        /// Alias for ToptanciHareketleri. Both getters return the same List object, and assigning
        /// either one replaces the list seen through both names.
        /// </summary>
        public List<ToptanciHareket> ToptanciHareketler
        {
            get { return ToptanciHareketleri; }
            set { ToptanciHareketleri = value; }
        }
        public List<KasaGider> Giderler { get; set; } = new List<KasaGider>();
        public List<SatisFisi> SatisFisleri { get; set; } = new List<SatisFisi>();
        public List<SistemLog> SistemLoglari { get; set; } = new List<SistemLog>();
    }

    #endregion

    #region TOPTANCI BORÇ FORMU

    /// <summary>
    /// Modal dialog that records a new debt or invoice for the given supplier. It mutates the
    /// passed Toptanci directly and appends to the shared movement list.
    /// </summary>
    public class ToptanciBorcEkleForm : Form
    {
        public ToptanciBorcEkleForm(Toptanci top)
        {
            Text = top.FirmaAdi + " - Borç / Fatura Ekle | ÖRNEK BİLİŞİM";
            Size = new Size(460, 420);
            StartPosition = FormStartPosition.CenterParent;
            BackColor = Color.FromArgb(15, 23, 42);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;

            Label lblBaslik = new Label
            {
                Text = "📄 " + top.FirmaAdi + " - Borç / Fatura Ekle",
                Font = new Font("Segoe UI", 11, FontStyle.Bold),
                ForeColor = Color.FromArgb(192, 132, 252),
                Location = new Point(20, 16),
                AutoSize = true
            };

            Label lblTur = new Label { Text = "Borç / Fatura Türü:", ForeColor = Color.White, Location = new Point(20, 60), AutoSize = true };
            ComboBox cmbTur = new ComboBox
            {
                Location = new Point(20, 82),
                Width = 400,
                Font = new Font("Segoe UI", 10, FontStyle.Bold),
                DropDownStyle = ComboBoxStyle.DropDownList
            };
            // The text of the chosen item is stored as IslemTuru, so renaming these entries
            // changes the type stored in new movements.
            cmbTur.Items.AddRange(new object[] { "Alım Faturası (Borç Ekle)", "Açılış / Devir Borcu", "Ek Hizmet / Fark Faturası" });
            // The DropDownList style blocks free typing, and preselecting index 0 guarantees
            // cmbTur.Text is never empty when saving.
            cmbTur.SelectedIndex = 0;

            Label lblTutar = new Label { Text = "Eklenecek Tutar (₺):", ForeColor = Color.White, Location = new Point(20, 126), AutoSize = true };
            TextBox tTutar = new TextBox
            {
                Text = "0",
                Location = new Point(20, 148),
                Width = 190,
                Font = new Font("Consolas", 12, FontStyle.Bold),
                BackColor = Color.FromArgb(254, 249, 195)
            };

            Label lblTarih = new Label { Text = "Fatura Tarihi:", ForeColor = Color.White, Location = new Point(230, 126), AutoSize = true };
            DateTimePicker dtpTarih = new DateTimePicker
            {
                Location = new Point(230, 148),
                Width = 190,
                Font = new Font("Segoe UI", 9.5f),
                Format = DateTimePickerFormat.Short,
                Value = DateTime.Now
            };

            Label lblAcik = new Label { Text = "Fatura No / Açıklama:", ForeColor = Color.White, Location = new Point(20, 192), AutoSize = true };
            TextBox tAcik = new TextBox 
            { 
                Text = "Plasiyer Faturası", 
                Location = new Point(20, 214), 
                Width = 400,
                Font = new Font("Segoe UI", 10)
            };

            Button btnGuncelle = new Button
            {
                Text = "✓ BORCU HESABA EKLE",
                Location = new Point(20, 280),
                Width = 400,
                Height = 48,
                BackColor = Form1.RenkMor,
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 10, FontStyle.Bold),
                FlatStyle = FlatStyle.Flat
            };
            btnGuncelle.FlatAppearance.BorderSize = 0;
            // The lambda captures the local controls and top, so all reads happen at click time.
            btnGuncelle.Click += (s, e) =>
            {
                // Dots become commas before parsing with the current culture. Under a
                // comma-decimal culture, "12.50" is read as 12.50. Zero, negative and unparsable
                // input fall to the else branch.
                if (decimal.TryParse(tTutar.Text.Replace(".", ","), out decimal t) && t > 0)
                {
                    // Keeps the chosen day but takes the time of day from the click. For example,
                    // a picked day with a click at 14:05 gives that day at 14:05.
                    DateTime seciliTarih = dtpTarih.Value.Date.Add(DateTime.Now.TimeOfDay);
                    // The caller's Toptanci object is updated in place before the movement is
                    // added, so the new balance is already on the object when Kaydet runs.
                    top.Borcumuz += t;
                    // The next ID is the highest existing ID plus one, or 1 on an empty list. For
                    // example, IDs 3 and 7 give 8; gaps are never reused.
                    int nextId = MarketVeritabani.Veri.ToptanciHareketleri.Count > 0 
                        ? MarketVeritabani.Veri.ToptanciHareketleri.Max(x => x.ID) + 1 
                        : 1;

                    // Detay and Aciklama both get the same trimmed text. ToptanciAdi and FirmaAdi
                    // both get a copy of the supplier's name.
                    MarketVeritabani.Veri.ToptanciHareketleri.Add(new ToptanciHareket
                    {
                        ID = nextId,
                        ToptanciID = top.ID,
                        ToptanciAdi = top.FirmaAdi,
                        FirmaAdi = top.FirmaAdi,
                        Tarih = seciliTarih,
                        IslemTuru = cmbTur.Text,
                        Detay = tAcik.Text.Trim(),
                        Aciklama = tAcik.Text.Trim(),
                        Tutar = t
                    });
                    // Called only after both the balance change and the new movement are in
                    // memory, so the call sees the two changes together.
                    MarketVeritabani.Kaydet();
                    // Setting DialogResult before Close lets a ShowDialog caller see OK. Closing
                    // any other way leaves the default result, and nothing is changed.
                    DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    // The form stays open after this message, so the user can correct the amount.
                    MessageBox.Show("Geçerli bir tutar girin!");
                }
            };

            // Controls become visible only once added here. The button's handler already holds
            // references to the inputs it reads.
            Controls.AddRange(new Control[] { lblBaslik, lblTur, cmbTur, lblTutar, tTutar, lblTarih, dtpTarih, lblAcik, tAcik, btnGuncelle });
        }
    }

    #endregion

}
