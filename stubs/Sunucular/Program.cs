// Yer tutucu sunucuları elle başlatır: Sunucular.exe <bulut|pclink|efatura> <port>
using System;
using System.Reflection;

namespace Sunucular
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2) { Console.Error.WriteLine("Kullanım: Sunucular.exe <Bulut|PcLink|EFatura> <port>"); return 2; }
            string ad = char.ToUpperInvariant(args[0][0]) + args[0].Substring(1);
            Type tur = Array.Find(typeof(Program).Assembly.GetTypes(), t => t.Name.Equals(ad + "Sunucusu", StringComparison.OrdinalIgnoreCase));
            if (tur == null) { Console.Error.WriteLine("Bilinmeyen sunucu: " + args[0]); return 2; }
            using ((IDisposable)tur.GetMethod("Baslat", BindingFlags.Public | BindingFlags.Static).Invoke(null, new object[] { int.Parse(args[1]) }))
            {
                Console.WriteLine($"{tur.Name} http://127.0.0.1:{args[1]}/ üzerinde çalışıyor. Durdurmak için Enter.");
                Console.ReadLine();
            }
            return 0;
        }
    }
}
