/*
 * Ekranda ve etikette kullanılan ortak görünüm ayarları: yazı aileleri, sayı kültürü, para biçimi ve
 * etiket üzerindeki ekler. Etiket ölçü ayarı (EtiketOlcuAyarForm) bunlarla MarketVeriDeposu'ndaki
 * Etiket* ölçülerini gösterir ve etiketi çizer.
 */
using System;
using System.Globalization;

namespace RalroRa
{
    public static class GenelGorunumAyarlari
    {
        /// <summary>Ölçülerin ve puntoların yazılıp okunduğu kültür (ondalık ayırıcı virgül).</summary>
        public static readonly IFormatProvider RaporTurkceKulturu = new CultureInfo("tr-TR");
        public const string KullaniciArayuzuFontAdi = "Segoe UI";
        /// <summary>Barkod rakamları gibi eş aralıklı yazılan sayıların yazı ailesi.</summary>
        public const string SayiFontAdi = "Consolas";
        /// <summary>Etikette barkod rakamlarının önüne yazılır.</summary>
        public const string BarkodEtiketi = "Barkod: ";
        public const string ParaBicimi = "N2";
        public const string KiloSimge = " ₺/KG";
        public const string TL = " ₺";
    }
}
