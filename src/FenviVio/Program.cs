/*
 * Starts the Windows Forms application with MainForm as its main window. Any exception thrown on
 * the UI thread and not caught goes to a handler that shows its message and then closes the
 * application.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace FenviVio
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The handler is attached before Application.Run, so it also covers exceptions raised
            // while the message loop is running.
            Application.ThreadException += new ThreadExceptionEventHandler(UncaughtThreadExceptionHandler);

            Application.Run(new MainForm());
        }

        static void UncaughtThreadExceptionHandler(object sender, ThreadExceptionEventArgs e)
        {
            MessageBox.Show(String.Format("Exception: {0}", e.Exception.Message), "Uncaught Exception", MessageBoxButtons.OK);
            Application.Exit();
        }
    }
}
