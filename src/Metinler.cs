/*
 * Programın kendi ekran ve kayıt metinleri, bölüm bölüm. Yalnızca derlenen dosyaların çağırdığı üyeler
 * vardır; diğer bölümler aynı sınıfın başka parçalarındadır (Metinler.*.cs).
 */
namespace RalroRa
{
    public static partial class Metinler
    {
        public static class Program
        {
            public const string AYNI_ANDA_UC_PROGRAM = "Program zaten açık. Aynı anda ikinci bir kopya çalıştırılamaz.";
            public const string CALISIYOR_BASLIK = "Program Çalışıyor";
            public const string KAYNAK_UI = "Arayüz";
            public const string KAYNAK_CORE = "Çekirdek";
            public const string KAYNAK_MAIN = "Ana Döngü";
            public const string SISTEM_SAATI_BASLIK = "Sistem Saati Hatalı";
            public const string DOSYA_HATA_LOG = "HataKayitlari.log";
            public const string SISTEM_HATASI = "Beklenmeyen bir sistem hatası oluştu:\n\n";
            public const string LOG_KAYIT_TAKI = "\n\nAyrıntılar hata kayıt dosyasına yazıldı.";
            public const string SISTEM_KRITIK_HATA = "Kritik Sistem Hatası";

            public static string SISTEM_SAATI_SARTI(DateTime simdi) =>
                $"Bilgisayarın tarihi {simdi:dd.MM.yyyy HH:mm} görünüyor. Satış ve rapor tarihlerinin doğru olması için sistem saatini düzeltin.";

            public static string LOG_TAM_KAYIT(DateTime zaman, string kaynak, string mesaj, string yigin) =>
                $"[{zaman:yyyy-MM-dd HH:mm:ss}] [{kaynak}] {mesaj}{Environment.NewLine}{yigin}{Environment.NewLine}{new string('-', 60)}{Environment.NewLine}";
        }
    }
}
