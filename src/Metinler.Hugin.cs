/*
 * Yazarkasa (Hugin PC-Link) bölümünün metinleri: HuginDeviceHelper'ın MAC adresi biçimi ve hata metni.
 * Metinler sınıfının diğer bölümleri Metinler.cs ve Metinler.*.cs dosyalarındadır.
 */
namespace RalroRa
{
    public static partial class Metinler
    {
        public static class Ortak
        {
            /// <summary>MAC adresinin baytları arasındaki ayraç (08-97-98-FA-9B-11 biçimi).</summary>
            public const string KAYNAK_MAC_AYRAC = "-";
            /// <summary>Bir baytın iki haneli büyük harf onaltılık biçimi.</summary>
            public const string TUMU_U41 = "X2";
        }

        public static class Hugin
        {
            public const string MAC_ADRESI_BULUNAMADI = "Bu bilgisayarda kullanılabilir bir ağ kartı MAC adresi bulunamadı.";
        }
    }
}
