/*
 * Arayüzün varsayılan yazı tipi ailesi. Kasa pencereleri (Form1.KasaSatisi.cs) new Font(VfpArayuz.VarsayilanFont(), ...)
 * ile çağırır; programın geri kalanı gibi "Segoe UI" verir.
 */
namespace RalroRa
{
    public static class VfpArayuz
    {
        public static string VarsayilanFont() => "Segoe UI";
    }
}
