/*
 * Starts the app as a single instance, sets Turkish culture for all threads, and sends every
 * unhandled exception to a handler that appends it to a log file beside the executable and shows a
 * message. It warns when the system clock's year is below a fixed threshold, then runs Form1 and
 * releases the instance lock when the form exits.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace RalroRa
{
    static class Program
    {
        /// <summary>
        /// Kept in a static field so the mutex stays referenced for the whole run. It is released
        /// and disposed in Main's finally block.
        /// </summary>
        private static Mutex _tekOrnekKilidi;

        [STAThread]
        static void Main()
        {
            // If another process already created this named mutex, yeniOrnek is false. This
            // instance then shows a notice and exits before any form is created.
            _tekOrnekKilidi = new Mutex(true, "JaldaVio_TekOrnek_Mutex", out bool yeniOrnek);
            if (!yeniOrnek)
            {
                MessageBox.Show(Metinler.Program.AYNI_ANDA_UC_PROGRAM,
                    Metinler.Program.CALISIYOR_BASLIK, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The defaults cover threads created later. The current thread already exists, so it
            // is set explicitly.
            CultureInfo trKultur = new CultureInfo("tr-TR");
            CultureInfo.DefaultThreadCurrentCulture = trKultur;
            CultureInfo.DefaultThreadCurrentUICulture = trKultur;
            Thread.CurrentThread.CurrentCulture = trKultur;
            Thread.CurrentThread.CurrentUICulture = trKultur;

            // CatchException sends UI-thread exceptions to ThreadException. The AppDomain handler
            // covers other threads, and its ExceptionObject is not always an Exception, hence the
            // type check.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += (s, e) => HatayiLoglaVeGoster(e.Exception, Metinler.Program.KAYNAK_UI);
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                if (e.ExceptionObject is Exception ex) HatayiLoglaVeGoster(ex, Metinler.Program.KAYNAK_CORE);
            };

            ApplicationConfiguration.Initialize();

            // This is only a warning; startup continues after it.
            if (DateTime.Now.Year < 2026)
            {
                MessageBox.Show(Metinler.Program.SISTEM_SAATI_SARTI(DateTime.Now),
                    Metinler.Program.SISTEM_SAATI_BASLIK, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            try
            {
                Application.Run(new Form1());
            }
            catch (Exception ex)
            {
                HatayiLoglaVeGoster(ex, Metinler.Program.KAYNAK_MAIN);
            }
            finally
            {
                _tekOrnekKilidi?.ReleaseMutex();
                _tekOrnekKilidi?.Dispose();
            }
        }

        /// <summary>
        /// A failure to write the log is ignored, so the message box is still shown. StackTrace is
        /// null for an exception that was never thrown, so an empty string is logged instead.
        /// </summary>
        private static void HatayiLoglaVeGoster(Exception ex, string kaynak)
        {
            try
            {
                string logDosyasi = Path.Combine(AppContext.BaseDirectory, Metinler.Program.DOSYA_HATA_LOG);
                string kayit = Metinler.Program.LOG_TAM_KAYIT(DateTime.Now, kaynak, ex.Message, ex.StackTrace ?? "");
                File.AppendAllText(logDosyasi, kayit, Encoding.UTF8);
            }
            catch { }

            MessageBox.Show(Metinler.Program.SISTEM_HATASI + ex.Message + Metinler.Program.LOG_KAYIT_TAKI,
                Metinler.Program.SISTEM_KRITIK_HATA, MessageBoxButtons.OK, MessageBoxIcon.Warning);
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
