/*
 * .NET Framework 4.8'de olmayan, dosyaların .NET (Core) sürümlerinden beklediği birkaç API'nin tek köprüsü.
 * C# 14 uzantı üyeleri çağrı yerlerine dokunmadan aynı adlarla çalışır (nesne başlatıcılarında da).
 */
using System.Reflection;
using System.Runtime.CompilerServices;

namespace RalroRa
{
    internal static class NetCoreUyumlulugu
    {
        private static readonly ConditionalWeakTable<TextBox, string> IpucuMetinleri = new ConditionalWeakTable<TextBox, string>();

        extension(File)
        {
            public static void Move(string kaynak, string hedef, bool ustuneYaz)
            {
                if (ustuneYaz && File.Exists(hedef)) File.Delete(hedef);
                File.Move(kaynak, hedef);
            }
        }

        extension(Environment)
        {
            // Mono'da süreç modülü mono'nun kendisidir; programın kendi yolu giriş derlemesidir.
            public static string? ProcessPath => Assembly.GetEntryAssembly()?.Location;
        }

        extension(Application)
        {
            public static bool SetHighDpiMode(HighDpiMode mod) => true;
        }

        extension(TextBox kutu)
        {
            // Mono WinForms'ta ipucu yazısı çizilmez; değer yalnızca saklanır.
            public string PlaceholderText
            {
                get => IpucuMetinleri.TryGetValue(kutu, out var m) ? m : "";
                set { IpucuMetinleri.Remove(kutu); IpucuMetinleri.Add(kutu, value ?? ""); }
            }
        }
    }

    public enum HighDpiMode { DpiUnaware, SystemAware, PerMonitor, PerMonitorV2, DpiUnawareGdiScaled }
}

namespace System.Runtime.CompilerServices
{
    internal static class IsExternalInit { }
}
