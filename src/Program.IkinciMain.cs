/*
 * Starts the Windows Forms app: applies project configuration, then runs Form1 until it closes.
 */
using System;
using System.Windows.Forms;

namespace RalroRa
{
    internal static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment for clipboard and dialogs.
        /// </summary>
        [STAThread]
        static void Main()
        {
            ApplicationConfiguration.Initialize();

            Application.Run(new Form1());
        }
    }
}
