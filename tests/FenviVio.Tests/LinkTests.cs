/*
 * Connects the shared running app to an AmpListener through the Settings dialog over each kind of
 * link: network, USB and serial. Each test checks what is sent on connect, that frames from the
 * listener reach the controls, and that control changes go out as frames. Each test disconnects
 * before its listener is disposed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace FenviVio.Tests
{
    [Collection("App")]
    public class LinkTests
    {
        private readonly App app;

        public LinkTests(App app) { this.app = app; }

        [Fact]
        public void NetworkLinkConnectsSendsAndReceivesThenDisconnects()
        {
            using (var amp = new AmpListener())
            {
                app.ConnectThroughSettings(amp, AppState.eConnectAction.GetMixerState);
                Assert.IsType<Network>(app.Form.ampInterface);
                // The port given in Settings is stored in the registry under the current user; 0
                // is returned if the value is absent.
                Assert.Equal(amp.Port, (int)Registry.GetValue(@"HKEY_CURRENT_USER\Software\LordeTec\DigiLoop", "NetworkPort", 0));
                // GetMixerState makes the connect send these requests, =gall! among them.
                Assert.True(amp.WaitForFrame("=gverboot!") && amp.WaitForFrame("=gall!") && amp.WaitForFrame("=gnetasgip!"), string.Join(" ", amp.Frames));
                Assert.True(app.WaitFor(() => app.Form.stsCommStatus.Text == "127.0.0.1:" + amp.Port + "  Open"), app.Ui(() => app.Form.stsCommStatus.Text));

                // Two frames arrive in one write; the receive side must split them at '!' before
                // fader index 0, named s1, takes -250.
                amp.Send("=s1@ivol:-250!=svercpu:01005!");
                Assert.True(app.WaitFor(() => app.Form.inputFaders[0].DeviceValue == -250), "reply");

                app.Ui(() => app.Form.outputFaders[2].InternalValue = 500);
                // Output fader index 2 goes out as s3.
                Assert.True(amp.WaitForFrame("=s3@ovol:-120!"), string.Join(" ", amp.Frames));

                // These frames keep coming while the link is open, not only at connect.
                Assert.True(amp.WaitForFrame("=g1@looptest!") && amp.WaitForFrame("=gstaamp!"), "status poll");
                app.Disconnect();
            }
        }

        [Theory]
        [InlineData((int)AppState.eConnectAction.SetMixerState)]
        [InlineData((int)AppState.eConnectAction.None)]
        public void ConnectActionDecidesWhatIsSentOnConnect(int connectAction)
        {
            var action = (AppState.eConnectAction)connectAction;
            using (var amp = new AmpListener())
            {
                app.ConnectThroughSettings(amp, action);
                Assert.True(amp.WaitForFrame("=gverdsp2!"));
                // Waits up to two seconds for a volume frame for s1; with None the wait runs out,
                // which counts as nothing pushed.
                bool pushed = amp.WaitFor(f => f.Any(x => x.StartsWith("=s1@ivol:")), 2000);
                // SetMixerState pushes the app's state on connect, and None does not.
                Assert.Equal(action == AppState.eConnectAction.SetMixerState, pushed);
                // Neither action requests the full state.
                Assert.DoesNotContain("=gall!", amp.Frames);
                app.Disconnect();
            }
        }

        [Fact]
        public void ChangeOnTheUiThreadIsSentWhileTheReceiveThreadAppliesADeviceValue()
        {
            MainForm f = app.Form;
            var inside = new ManualResetEvent(false);
            var release = new ManualResetEvent(false);
            MixerControls.MixerControl busy = f.inputFaders[6];
            // Kept so the finally block can restore the fader's own translation.
            MixerControls.MixerControl.dXlateFromDeviceValue xlate = busy.XlateFromDeviceValue;
            // The receive thread stops inside the device-value update of this fader.
            busy.XlateFromDeviceValue = v => { inside.Set(); release.WaitOne(); return xlate(v); };
            try
            {
                using (var amp = new AmpListener())
                {
                    app.ConnectThroughSettings(amp, AppState.eConnectAction.None);
                    f.RxMessageParser("s7@ivol:-100");
                    // The receive thread is now held inside the update.
                    Assert.True(inside.WaitOne(5000));
                    // Flips the mute between 0 and 1. The assignment's value is the new state, and
                    // the frame must carry it while the receive thread is still held.
                    int mute = app.Ui(() => f.outputMuteButtons[1].InternalValue = 1 - f.outputMuteButtons[1].InternalValue);
                    Assert.True(amp.WaitForFrame("=s2@omute:" + mute + "!"), string.Join(" ", amp.Frames));
                    release.Set();
                    // Once released, the held update finishes and the fader takes the value.
                    Assert.True(app.WaitFor(() => busy.DeviceValue == -100));
                    app.Disconnect();
                }
            }
            finally
            {
                // Releasing again and restoring in finally means a failed assertion cannot leave
                // the receive thread held or the fader changed for later tests in the shared app.
                release.Set();
                busy.XlateFromDeviceValue = xlate;
            }
        }

        [Fact]
        public void UsbLinkConnectsThroughTheHidStandInSendsAndReceives()
        {
            using (var amp = new AmpListener())
            {
                // The Usb link reaches the listener through the port named in this variable.
                Environment.SetEnvironmentVariable("AMP_STANDIN_PORT", amp.Port.ToString());
                app.ConnectThroughSettings(settings =>
                {
                    settings.AmpConnection = MainForm.eAmpInterfaces.USB;
                    settings.ConnectAction = AppState.eConnectAction.GetMixerState;
                });
                Assert.IsType<Usb>(app.Form.ampInterface);
                Assert.True(amp.WaitForFrame("=gall!") && amp.WaitForFrame("=gdntdefaultname!"));
                amp.Send("=s4@ivol:-300!");
                Assert.True(app.WaitFor(() => app.Form.inputFaders[3].DeviceValue == -300));
                app.Ui(() => app.Form.inputMuteButtons[5].InternalValue = 1);
                Assert.True(amp.WaitForFrame("=s6@imute:1!"));

                app.Disconnect();
            }
        }

        [Fact]
        public void SerialLinkConnectsThroughAPseudoTerminalAndReceives()
        {
            string tty = Path.Combine(Path.GetTempPath(), "FenviVio.Tests.tty" + Guid.NewGuid().ToString("N"));
            using (var amp = new AmpListener())
            using (Process socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + tty + " tcp:127.0.0.1:" + amp.Port) { UseShellExecute = false }))
            {
                // socat makes a pseudo-terminal, links it at this path and relays it to the
                // listener's port; the link appears once socat is ready.
                Assert.True(SpinWait.SpinUntil(() => File.Exists(tty), 5000));
                // A port that is not there is shown in error, and the link stays closed.
                app.ConnectThroughSettings(settings =>
                {
                    settings.AmpConnection = MainForm.eAmpInterfaces.Serial;
                    // A path that does not exist, so this connect is expected to fail.
                    settings.CommPort = tty + ".absent";
                }, false);
                app.ConnectThroughSettings(settings =>
                {
                    settings.AmpConnection = MainForm.eAmpInterfaces.Serial;
                    settings.CommPort = tty;
                    settings.ConnectAction = AppState.eConnectAction.GetMixerState;
                });
                Assert.IsType<CommPort>(app.Form.ampInterface);
                Assert.True(amp.WaitForFrame("=gall!"));
                // For a serial link, the status shows the port's path.
                Assert.True(app.WaitFor(() => app.Form.stsCommStatus.Text == tty + "  Open"));
                amp.Send("=s2@imute:1!");
                Assert.True(app.WaitFor(() => app.Form.inputMuteButtons[1].InternalValue == 1));

                app.Disconnect();
                socat.Kill();
            }
        }
    }
}
