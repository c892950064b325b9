/*
 * Checks the main window of the shared running app. It covers the canvas layout, replies handed to
 * RxMessageParser, mouse handling through the canvas's private handlers, value entry, meter
 * drawing, knob dragging and the VU demo setting. Mouse events are built at the middle of a
 * control's logical bounds and turned into client points. They are then passed straight to the
 * handlers on the UI thread, so no real pointer takes part.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MixerControls;
using Xunit;

namespace FenviVio.Tests
{
    [Collection("App")]
    public class MainWindowTests
    {
        private readonly App app;

        public MainWindowTests(App app) { this.app = app; }

        [Fact]
        public void StartShowsTheWholeCanvasWithEveryControlApartAndOnIt()
        {
            app.Ui(() =>
            {
                MainForm f = app.Form;
                Assert.True(f.Visible);
                Assert.Equal(MainForm.APP_TITLEBAR_TEXT, f.Text);
                Assert.True(f.pbMain.Width > 0 && f.pbMain.Height > 0);

                // Every control that must be drawn and hit-tested; trim buttons exist only from
                // channel index 2, and type buttons only below index 4.
                var clickable = new List<MixerControl>();
                for (int i = 0; i < MainForm.INPUT_COUNT; i++)
                {
                    clickable.Add(f.inputKnobs[i, 0]);
                    clickable.Add(f.inputKnobs[i, 1]);
                    clickable.Add(f.inputMuteButtons[i]);
                    clickable.Add(f.inputFxButtons[i]);
                    clickable.Add(f.inputFaders[i]);
                    clickable.Add(f.inputVuMeters[i]);
                    clickable.Add(f.inputUserNames[i]);
                    if (i >= 2) clickable.Add(f.inputTrimButtons[i]);
                    if (i < 4) clickable.Add(f.inputTypeButtons[i]);
                }
                for (int o = 0; o < MainForm.OUTPUT_COUNT; o++)
                {
                    clickable.Add(f.outputFaders[o]);
                    clickable.Add(f.outputVuMeters[o]);
                    clickable.Add(f.outputMuteButtons[o]);
                    clickable.Add(f.outputFxButtons[o]);
                    clickable.Add(f.outputUserNames[o]);
                }
                clickable.AddRange(f.mainModeButtons);
                clickable.Add(f.mainVuA);
                clickable.Add(f.mainVuB);
                clickable.Add(f.mainStatusMessages);

                // The union of all their bounds. Rectangle.Empty is replaced by the first
                // control's bounds rather than joined to it, because a union with the empty
                // rectangle at 0,0 would stretch the result to the origin.
                Rectangle canvas = clickable.Aggregate(Rectangle.Empty, (r, c) => r.IsEmpty ? c.Boundary : Rectangle.Union(r, c.Boundary));
                foreach (MixerControl c in clickable)
                {
                    Assert.True(c.Visible && !c.Boundary.IsEmpty, c.Name);
                    // The middle point of each control must hit that control.
                    Assert.True(c.Contains(c.Boundary.Location + new Size(c.Size.Width / 2, c.Size.Height / 2)), c.Name);
                    // Every pair is compared, so no two controls may overlap.
                    foreach (MixerControl other in clickable)
                        Assert.True(c == other || !c.Boundary.IntersectsWith(other.Boundary), c.Name + " overlaps " + other.Name);
                }
                // The client area, turned into logical units, must hold the whole union, so no
                // control lies off the canvas.
                Assert.True(f.ClientToLogical(new Rectangle(Point.Empty, f.pbMain.ClientSize)).Contains(canvas));
            });
        }

        [Fact]
        public void ReplyFrameReachesTheControlItNamesThroughTheReceiveThread()
        {
            // Channel s3 is input fader index 2.
            app.Form.RxMessageParser("s3@ivol:-120");
            Assert.True(app.WaitFor(() => app.Form.inputFaders[2].DeviceValue == -120));
            // The user value is the device value in tenths, so -120 shows as "-12.0".
            Assert.Equal("-12.0", app.Ui(() => app.Form.inputFaders[2].UserValue));
        }

        [Fact]
        public void InputVuReportSetsTheLevelsAndTheClipFlagsOfItsMask()
        {
            MainForm f = app.Form;
            f.RxMessageParser("sivu:800000G41");
            // The meters for input indexes 6 and 0 must end up clipped and at these levels, while
            // index 1 stays unclipped.
            Assert.True(app.WaitFor(() => f.inputVuMeters[6].Clipped && f.inputVuMeters[0].Clipped
                                          && f.inputVuMeters[6].InternalValue == 1000 && f.inputVuMeters[0].InternalValue == 501));
            Assert.False(app.Ui(() => f.inputVuMeters[1].Clipped));
        }
    

        /// <summary>
        /// Sends a mouse event to the canvas's own handler at a point of the drawing.
        /// </summary>
        private void Mouse(string handler, MixerControl control, int dy = 0, int clicks = 1, int dx = 0)
        {
            MainForm f = app.Form;
            // The point is the control's middle in logical units, moved by dx and dy; a negative
            // dy moves it up.
            Point logical = control.Boundary.Location + new Size(control.Size.Width / 2 + dx, control.Size.Height / 2 + dy);
            // LogicalToClient is private and looked up by its Point parameter, which picks that
            // overload.
            var client = (Point)typeof(MainForm).GetMethod("LogicalToClient", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Point) }, null).Invoke(f, new object[] { logical });
            // The handler gets pbMain as its sender, as a real event from the canvas would.
            typeof(MainForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(f, new object[] { f.pbMain, new MouseEventArgs(MouseButtons.Left, clicks, client.X, client.Y, 0) });
        }

        [Fact]
        public void MouseDragsAFaderAndSendsItsValueAClickAloneLeavesItAndTheStereoButtonLinksAPair()
        {
            MainForm f = app.Form;
            app.Ui(() =>
            {
                f.inputFaders[0].InternalValue = 500;
                f.inputFaders[1].InternalValue = 200;
                Mouse("pbMain_MouseMove", f.inputFaders[0]);
                // A press and release with no move in between leave the fader at 500.
                Mouse("pbMain_MouseDown", f.inputFaders[0]);
                Mouse("pbMain_MouseUp", f.inputFaders[0]);
                Assert.Equal(500, f.inputFaders[0].InternalValue);

                Mouse("pbMain_MouseMove", f.inputStereoButtons[0]);
                Mouse("pbMain_MouseDown", f.inputStereoButtons[0]);
                Mouse("pbMain_MouseUp", f.inputStereoButtons[0]);
                // The stereo button now links input faders 0 and 1.
                Assert.Equal(1, f.inputStereoButtons[0].InternalValue);

                Mouse("pbMain_MouseMove", f.inputFaders[0]);
                Mouse("pbMain_MouseDown", f.inputFaders[0]);
                // A drag of 100 units upward sets fader 0, and the linked fader 1 follows to the
                // same value.
                Mouse("pbMain_MouseMove", f.inputFaders[0], -100);
                Mouse("pbMain_MouseUp", f.inputFaders[0], -100);
                Assert.True(f.inputFaders[0].InternalValue > 200);
                Assert.Equal(f.inputFaders[0].InternalValue, f.inputFaders[1].InternalValue);
                // The status bar shows the last frame sent, here the one for fader index 1 as s2.
                Assert.Equal("=s2@ivol:" + f.inputFaders[1].DeviceValue + "!", f.stsTxMessage.Text);

                Mouse("pbMain_MouseMove", f.inputStereoButtons[0]);
                Mouse("pbMain_MouseDown", f.inputStereoButtons[0]);
                Mouse("pbMain_MouseUp", f.inputStereoButtons[0]);
            });
        }

        [Fact]
        public void DoubleClickedValueEntrySetsTheValueAndABadOneIsRefused()
        {
            MainForm f = app.Form;
            // Null while no value entry form is open.
            Func<Form> entry = () => Application.OpenForms.OfType<ValueEntryForm>().FirstOrDefault();
            // Types the text into the value entry form once it shows, and presses OK.
            Action<string> answer = text =>
            {
                Assert.True(app.WaitFor(() => entry() != null));
                app.Ui(() =>
                {
                    ((ValueEntryForm)entry()).tbxValue.Text = text;
                    entry().AcceptButton.PerformClick();
                });
            };
            app.Ui(() => f.outputFaders[3].InternalValue = 100);
            app.Ui(() => Mouse("pbMain_MouseMove", f.outputFaders[3]));
            // Posted, because the double click opens a modal form that the test thread must
            // answer.
            IAsyncResult doubleClick = f.BeginInvoke(new Action(() =>
            {
                Mouse("pbMain_MouseDown", f.outputFaders[3]);
                Mouse("pbMain_MouseDoubleClick", f.outputFaders[3], 0, 2);
            }));
            answer("-20");
            Assert.True(app.WaitFor(() => doubleClick.IsCompleted));
            Assert.Equal("-20.0", app.Ui(() => f.outputFaders[3].UserValue));
            // The press that opened the dialog no longer drags the fader.
            app.Ui(() => Mouse("pbMain_MouseMove", f.outputFaders[3], 0, 1, -60));
            Assert.Equal("-20.0", app.Ui(() => f.outputFaders[3].UserValue));

            RotoryKnob knob = f.inputFxEditor.eqGainBaseKnob;
            int before = app.Ui(() => knob.InternalValue);
            IAsyncResult launch = f.BeginInvoke(new Action(() => f.LaunchValueEntryForm(knob, null)));
            answer("loud");
            // Text that is not a number is answered by a message box titled "Invalid Value", and
            // the knob keeps its value.
            Assert.True(app.WaitFor(() => Application.OpenForms.Cast<Form>().Any(m => m.Text == "Invalid Value")));
            app.Ui(() => Application.OpenForms.Cast<Form>().First(m => m.Text == "Invalid Value").Close());
            Assert.True(app.WaitFor(() => launch.IsCompleted));
            Assert.Equal(before, app.Ui(() => knob.InternalValue));

            // A negative gain typed into either FX editor is kept as typed.
            foreach (RotoryKnob gain in new[] { f.inputFxEditor.eqGainBaseKnob, f.outputFxEditor.eqGainBaseKnob })
            {
                launch = f.BeginInvoke(new Action(() => f.LaunchValueEntryForm(gain, null)));
                answer("-1");
                Assert.True(app.WaitFor(() => launch.IsCompleted));
                // "-1" typed in becomes device value -10, in tenths as on the faders.
                Assert.Equal(-10, app.Ui(() => gain.DeviceValue));
            }
        }
    

        [Fact]
        public void VuMeterKeepsItsPeakAsDarkBarsAfterTheLevelFalls()
        {
            InputVuMeter vu = app.Form.inputVuMeters[5];
            Color bar = app.Ui(() =>
            {
                // The level reaches the top and then falls to a quarter, leaving the peak above
                // it.
                vu.InternalValue = vu.MaxInternalValue;
                vu.InternalValue = vu.MaxInternalValue / 4;
                using (var bitmap = new Bitmap(vu.Boundary.Right, vu.Boundary.Bottom))
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    vu.Render(g, vu.Boundary);
                    // The middle of the 9th bar from the bottom, above the 4 bars still lit.
                    return bitmap.GetPixel(vu.Boundary.Right - 99 + 18, vu.Boundary.Bottom - 50 - 20 * 8 + 8);
                }
            });
            app.Ui(() => vu.InternalValue = 0);
            Assert.Equal(((SolidBrush)VuMeter.DarkGreenBrush).Color.ToArgb(), bar.ToArgb());
        }

        [Fact]
        public void CircularKnobDragAcrossTheLeftSideMovesByTheAngleSweptAndANewDragStartsAfresh()
        {
            app.Ui(() =>
            {
                var knob = new RotoryKnob();
                knob.SetRange(0, 1000);
                knob.AdjustType = ControlAdjustType.Circular;
                knob.InternalValue = 500;
                var left = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
                // Angles are taken around the knob's location, here the origin; a quarter turn is the whole range.
                knob.OnMouseDown(new Point(-100, 10), left);
                knob.OnMouseMove(new Point(-100, 10));
                knob.OnMouseMove(new Point(-100, -10));
                Assert.Equal(374, knob.InternalValue);
                knob.OnMouseUp(new Point(-100, -10), left);

                // A new press far from the first starts a fresh drag, so its first move does not
                // jump by the angle between the two presses.
                knob.OnMouseDown(new Point(100, 0), left);
                knob.OnMouseMove(new Point(100, 0));
                Assert.Equal(374, knob.InternalValue);
            });
        }

        [Fact]
        public void VuDemoSettingAnimatesTheMetersWithoutAnAmplifier()
        {
            MainForm f = app.Form;
            // Starting and then stopping a listener on port 0 yields a free port with nothing
            // listening, so the USB connect below fails.
            var closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            closed.Start();
            Environment.SetEnvironmentVariable("AMP_STANDIN_PORT", ((System.Net.IPEndPoint)closed.LocalEndpoint).Port.ToString());
            closed.Stop();
            app.ConnectThroughSettings(settings =>
            {
                settings.AmpConnection = MainForm.eAmpInterfaces.USB;
                settings.VuDemo = true;
            }, false);
            // The meters move even though the link is not open.
            Assert.True(app.WaitFor(() => f.inputVuMeters[3].InternalValue > 0 && f.outputVuMeters[0].InternalValue > 0));
            int level = app.Ui(() => f.inputVuMeters[3].InternalValue);
            // A changed level shows the meters are animated, not set once.
            Assert.True(app.WaitFor(() => f.inputVuMeters[3].InternalValue != level));
            app.Ui(() => f.appState.VuDemo = false);
        }
    }
}
