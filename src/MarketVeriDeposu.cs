/*
 * Holds the whole shop state in one mutable object, with settings as scalar properties and records
 * as lists. Every list is created when the object is built, so a new instance has no missing
 * lists. String defaults come from calls to va.aff made for each new instance, so their values are
 * not fixed here. Module flags sit beside the settings they switch, and one property is a second
 * name for another list.
 */
using System.Collections.Generic;

namespace RalroRa
{
    // Sistem Ayarları ve Ana Yapı
    public class MarketVeriDeposu
    {
        /// <summary>
        /// Each string default is computed for each instance by calling into va.aff. Building or
        /// deserializing this type therefore runs those calls once per property.
        /// </summary>
        public string MarketAdi { get; set; } = va.aff.hf();
        public string MarketVergiNo { get; set; } = va.aff.hG();
        public string MarketAdresTel { get; set; } = va.aff.hg();
        public string FisAltNotu { get; set; } = va.aff.hH();
        public string MusteriEkraniKayanYazi { get; set; } = va.aff.hh();
        public string FisKagitBoyutu { get; set; } = va.aff.Ef();
        public bool SatisSonrasiOtomatikFisYazdir { get; set; } = false;
        public bool FisteKdvGoster { get; set; } = false; // KDV satırını fişte göster/gizle

        // Hugin
        public string HuginBaseUrl { get; set; } = va.aff.u();
        public string HuginSoftwareId { get; set; } = va.aff.h();
        public string HuginHardwareId { get; set; } = va.aff.h();
        public string HuginSerialNo { get; set; } = va.aff.h();

        // Ekran ve Etiket Ayarları
        public string PosEkranModu { get; set; } = va.aff.hI();
        public bool PosKarGoster { get; set; } = false; // Satış Kâr Hesabı (varsayılan kapalı)
        /// <summary>
        /// The defaults describe a 60 by 40 mm label with no rotation, 16-point price text,
        /// 9.5-point name text and no X or Y offset.
        /// </summary>
        public double EtiketGenislikMm { get; set; } = 60.0;
        public double EtiketYukseklikMm { get; set; } = 40.0;
        public int EtiketAciDerece { get; set; } = 0;
        public float EtiketFiyatPunt { get; set; } = 16.0f;
        public float EtiketAdPunt { get; set; } = 9.5f;
        public int EtiketKaydirX { get; set; } = 0;
        public int EtiketKaydirY { get; set; } = 0;

        // Lisans Anahtarı
        public string LisansAnahtari { get; set; } = va.aff.h();

        // Lisans anahtarları
        public List<string> LisansAnahtarlari { get; set; } = new List<string>();

        // Yazarkasa
        public bool YazarkasaAktif { get; set; } = false;
        public string YazarkasaMarka { get; set; } = va.aff.hi();
        public string YazarkasaBaglantiTuru { get; set; } = va.aff.hJ();
        public string YazarkasaIpPort { get; set; } = va.aff.hj();

        // Modüller (Ayrıştırılmış Lisanslar)
        public bool CokluKasaModuluAktif { get; set; } = false;
        public bool YazarkasaModuluAktif { get; set; } = false;
        public bool HuginSatisiKilitle { get; set; } = false;
        public bool BulutYedekModuluAktif { get; set; } = false;

        // Bulut Yedekleme Lisans Bilgileri
        public int BulutKalanGun { get; set; } = -1;
        public string BulutBitisTarihi { get; set; } = va.aff.h();

        // Kapanışta otomatik bulut yedek (varsayılan açık)
        public bool KapanistaOtomatikBulutYedek { get; set; } = true;
        public string SonBulutYedekTarihi { get; set; } = va.aff.hK();
        public string BulutSunucuUrl { get; set; } = va.aff.hk();

        // Terazi Otomasyonu
        public bool TeraziModuluAktif { get; set; } = false;
        public bool TeraziOtomatikSor { get; set; } = true;
        public string TeraziComPort { get; set; } = va.aff.hL();
        /// <summary>
        /// 9600 baud is the default rate for the serial port named by TeraziComPort.
        /// </summary>
        public int TeraziBaudRate { get; set; } = 9600;

        // DinamikKategoriler
        public List<string> Kategoriler { get; set; } = new List<string>();

        /// <summary>
        /// Record lists start empty rather than null, but their setters accept any list, including
        /// null, and replace the previous one.
        /// </summary>
        public List<Kullanici> Kullanicilar { get; set; } = new List<Kullanici>();
        public List<MarketUrun> Urunler { get; set; } = new List<MarketUrun>();
        public List<VeresiyeMusteri> Musteriler { get; set; } = new List<VeresiyeMusteri>();
        public List<CariHareket> CariHareketler { get; set; } = new List<CariHareket>();
        public List<Toptanci> Toptancilar { get; set; } = new List<Toptanci>();
        public List<ToptanciHareket> ToptanciHareketleri { get; set; } = new List<ToptanciHareket>();
        /// <summary>
        /// This is another name for ToptanciHareketleri. Both names read and write the same list,
        /// so assigning through either one changes what the other returns. A serializer that writes
        /// every public property writes this list under both names.
        /// </summary>
        public List<ToptanciHareket> ToptanciHareketler { get => ToptanciHareketleri; set => ToptanciHareketleri = value; }
        public List<KasaGider> Giderler { get; set; } = new List<KasaGider>();
        public List<SatisFisi> SatisFisleri { get; set; } = new List<SatisFisi>();
        public List<SistemLog> SistemLoglari { get; set; } = new List<SistemLog>();
    }
}
