/*
 * Metinler'in bulut bölümü: veresiye bulut senkron ayar penceresinin (VeresiyeBulutAyarForm) metinleri.
 * TemaRenkleri: aynı pencerenin yazı tipi adları.
 */
namespace RalroRa
{
    public static partial class Metinler
    {
        public static class VeresiyeEkranlariMetinleri
        {
            public const string VBA_FORM_BASLIK = "Veresiye Bulut Senkron Ayarları";
            public const string VBA_LBL_URL = "Senkron Adresi:";
            public const string VBA_LBL_CIHAZ_KODU = "Cihaz Kodu:";
            public const string VBA_LBL_API_ANAHTAR = "API Anahtarı:";
            public const string VBA_BTN_KAYDET_BAGLAN = "💾 KAYDET VE BAĞLAN";
            public const string VBA_BTN_KAPAT = "KAPAT";
            public const string VBA_URL_BOS = "Senkron adresi boş bırakılamaz.";
            public const string VBA_HATA_BASLIK = "Veresiye Bulut Hatası";
            public const string VBA_BASARILI_BASLIK = "Bağlantı Başarılı";
            public const string VBA_BAGLANTI_OK = "Ayarlar kaydedildi ve bulut sunucusuyla bağlantı kuruldu.\nCihaz Kodu: ";
            public const string VBA_BAGLANTI_FAIL = "Ayarlar kaydedildi, ancak bulut sunucusuyla bağlantı kurulamadı:\n";
            public const string VBA_HATA_GENEL = "Sunucudan bilinmeyen bir hata döndü.";
            public const string VBA_HATA_DETAY = "Bağlantı denenirken hata oluştu:\n";
        }
    }

    public static class TemaRenkleri
    {
        public const string AnaFont = "Segoe UI";
        public const string AcikFontAdi = "Consolas";
    }
}
