using System;
using System.Windows.Forms;

namespace RalroRa
{
    internal static class Program
    {
        [STAThread]
        static void Main()
        {
            ApplicationConfiguration.Initialize();

            Application.Run(new Form1());
        }
    }

    internal static class ApplicationConfiguration
    {
        public static void Initialize()
        {
            // 1. Windows'un butonları ve yazıları modern (mavi-gri kenarlıklı) çizmesini sağlar
            Application.EnableVisualStyles();

            // 2. Metinlerin varsayılan olarak GDI (TextRenderer) ile çizilmesini sağlar
            Application.SetCompatibleTextRenderingDefault(false);

            // 3. Yüksek çözünürlüklü (4K) ekranlarda formun bulanık çıkmasını engeller
            Application.SetHighDpiMode(HighDpiMode.SystemAware);
        }
    }
}
