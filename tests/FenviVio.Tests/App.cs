using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FenviVio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FenviVio.Tests
{
    /// <summary>
    /// The program as Program.Main starts it: a MainForm run by Application.Run on its own UI
    /// thread, with its settings in a registry under the test host's own HOME (set by the test project).
    /// </summary>
    public sealed class App : IDisposable
    {
        internal MainForm Form;
        private readonly Thread uiThread;

        public App()
        {
            var shown = new ManualResetEvent(false);
            uiThread = new Thread(() =>
            {
                Application.ThreadException += (s, e) => Console.Error.WriteLine("UI thread: " + e.Exception);
                Form = new MainForm();
                Form.Shown += (s, e) => shown.Set();
                Application.Run(Form);
            });
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.IsBackground = true;
            uiThread.Start();
            if (!shown.WaitOne(60000))
                throw new TimeoutException("MainForm was not shown");
        }

        internal void Ui(Action action) { Form.Invoke(action); }

        internal T Ui<T>(Func<T> func) { return (T)Form.Invoke(func); }

        /// <summary>
        /// Polls the condition on the UI thread until it holds or the time runs out.
        /// </summary>
        internal bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                if (Ui(condition)) return true;
                Thread.Sleep(50);
            }
            return false;
        }

        /// <summary>
        /// Connects over Network to the listener with the given connect action.
        /// </summary>
        internal void ConnectThroughSettings(AmpListener amp, AppState.eConnectAction action)
        {
            ConnectThroughSettings(settings =>
            {
                settings.AmpConnection = MainForm.eAmpInterfaces.Network;
                settings.IPAddress = "127.0.0.1";
                settings.NetworkPort = amp.Port;
                settings.ConnectAction = action;
            });
        }

        /// <summary>
        /// Runs the Settings dialog as the toolbar does, changes the settings in it and presses OK;
        /// OK stores the settings, switches the link and connects, which opens it or fails.
        /// </summary>
        internal void ConnectThroughSettings(Action<AppState> change, bool opens = true)
        {
            IAsyncResult settings = Form.BeginInvoke(new Action(() => Form.appState.Settings()));
            Assert.True(WaitFor(() => Application.OpenForms.OfType<ControlPropertiesForm>().Any()));
            Ui(() =>
            {
                ControlPropertiesForm dialog = Application.OpenForms.OfType<ControlPropertiesForm>().First();
                change((AppState)dialog.propertyGrid.SelectedObject);
                dialog.DialogResult = DialogResult.OK;
            });
            Assert.True(WaitFor(() => settings.IsCompleted, 30000));
            // The link's own thread shows "Open" or "Error" when its connect step ends.
            Assert.True(WaitFor(() => Form.ampInterface.IsOpen == opens && Form.stsCommStatus.Text.EndsWith(opens ? "  Open" : "  Error")));
        }

        internal void Disconnect()
        {
            Ui(() => Form.tsbtAmp.PerformClick());
            Assert.True(WaitFor(() => !Form.ampInterface.IsOpen && Form.stsCommStatus.Text.EndsWith("Closed")), "still open");
        }

        public void Dispose()
        {
            Ui(() => Form.Close());
            uiThread.Join(10000);
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<App> { }
}
