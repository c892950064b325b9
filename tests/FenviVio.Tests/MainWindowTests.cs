using System.Collections.Generic;
using System.Drawing;
using System.Linq;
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

                Rectangle canvas = clickable.Aggregate(Rectangle.Empty, (r, c) => r.IsEmpty ? c.Boundary : Rectangle.Union(r, c.Boundary));
                foreach (MixerControl c in clickable)
                {
                    Assert.True(c.Visible && !c.Boundary.IsEmpty, c.Name);
                    Assert.True(c.Contains(c.Boundary.Location + new Size(c.Size.Width / 2, c.Size.Height / 2)), c.Name);
                    foreach (MixerControl other in clickable)
                        Assert.True(c == other || !c.Boundary.IntersectsWith(other.Boundary), c.Name + " overlaps " + other.Name);
                }
                Assert.True(f.ClientToLogical(new Rectangle(Point.Empty, f.pbMain.ClientSize)).Contains(canvas));
            });
        }

        [Fact]
        public void ReplyFrameReachesTheControlItNamesThroughTheReceiveThread()
        {
            app.Form.RxMessageParser("s3@ivol:-120");
            Assert.True(app.WaitFor(() => app.Form.inputFaders[2].DeviceValue == -120));
            Assert.Equal("-12.0", app.Ui(() => app.Form.inputFaders[2].UserValue));
        }
    }
}
