using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MixerControls;
using Xunit;

namespace FenviVio.Tests
{
    [Collection("App")]
    public class EditorTests
    {
        private readonly App app;

        public EditorTests(App app) { this.app = app; }

        private static ToolStripMenuItem MenuItem(Form editor, string name)
        {
            return (ToolStripMenuItem)editor.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
        }

        private IAsyncResult shown;

        /// <summary>
        /// Runs the handler that shows a modal window, as a click does, and waits until it shows.
        /// </summary>
        private void Open(Action handler, Form window)
        {
            shown = app.Form.BeginInvoke(handler);
            Assert.True(app.WaitFor(() => window.Visible), window.Name + " shown");
        }

        /// <summary>
        /// Closes the window and waits until the handler that showed it has returned.
        /// </summary>
        private void Close(Form window)
        {
            app.Ui(() => window.Close());
            Assert.True(app.WaitFor(() => shown.IsCompleted), window.Name + " closed");
        }

        [Theory]
        [InlineData("Input")]
        [InlineData("Output")]
        public void FxCopyPastesOneChannelsSettingsOntoAnotherOfTheSameKindAndSendsThem(string kind)
        {
            MainForm f = app.Form;
            bool input = kind == "Input";
            Form editor = input ? (Form)f.inputFxEditor : f.outputFxEditor;
            Form otherEditor = input ? (Form)f.outputFxEditor : f.inputFxEditor;
            Action<int> open = i => { if (input) f.InputFxButtonClicked(f.inputFxButtons[i], null); else f.OutputFxButtonClicked(f.outputFxButtons[i], null); };
            Action<int> openOther = i => { if (input) f.OutputFxButtonClicked(f.outputFxButtons[i], null); else f.InputFxButtonClicked(f.inputFxButtons[i], null); };
            Func<RotoryKnob> gainKnob = () => input ? f.inputFxEditor.eqGainBaseKnob : f.outputFxEditor.eqGainBaseKnob;
            Func<int> storedGain = () => (input ? f.ampState.inputFxControls : f.ampState.outputFxControls)[1].eqGainBase;

            using (var amp = new AmpListener())
            {
                app.ConnectThroughSettings(amp, AppState.eConnectAction.None);

                Open(() => open(0), editor);
                app.Ui(() => { gainKnob().InternalValue = 150; MenuItem(editor, "cmiCopy").PerformClick(); });
                Close(editor);

                Open(() => openOther(1), otherEditor);
                Assert.False(app.Ui(() => MenuItem(otherEditor, "cmiPaste").Enabled), "paste offered in the other kind of editor");
                Close(otherEditor);

                Open(() => open(1), editor);
                amp.Clear();
                app.Ui(() => MenuItem(editor, "cmiPaste").PerformClick());
                Assert.Equal(150, app.Ui(() => gainKnob().InternalValue));
                Assert.True(amp.WaitForFrame("=s2@" + (input ? "i" : "o") + "eqb:" + app.Ui(() => gainKnob().DeviceValue) + "!"), string.Join(" ", amp.Frames));
                Close(editor);
                Assert.Equal(150, app.Ui(storedGain));

                app.Disconnect();
            }
        }


        [Fact]
        public void ReplyForAnItemOfAClosedEditorReachesTheStoredStateAndTheEditorShownAgain()
        {
            MainForm f = app.Form;
            Action open = () => f.InputFxButtonClicked(f.inputFxButtons[0], null);
            Open(open, f.inputFxEditor);
            Close(f.inputFxEditor);

            f.RxMessageParser("s1@ieqb:-60");
            Assert.True(app.WaitFor(() => f.ampState.inputFxControls[0].eqGainBase == f.inputFxEditor.EqGainFromDeviceValue(-60)));
            Open(open, f.inputFxEditor);
            Assert.Equal(-60, app.Ui(() => f.inputFxEditor.eqGainBaseKnob.DeviceValue));
            Close(f.inputFxEditor);
        }
    

        /// <summary>
        /// Clicks a toolbar button, then answers the file dialog it opens with the path.
        /// </summary>
        private void ClickAndAnswerFileDialog(string button, string title, string initialName, string path)
        {
            var toolbarButton = (ToolStripButton)typeof(MainForm).GetField(button, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(app.Form);
            IAsyncResult click = app.Form.BeginInvoke(new Action(() => toolbarButton.PerformClick()));
            Func<Form> dialog = () => Application.OpenForms.Cast<Form>().FirstOrDefault(d => d.Text == title);
            Assert.True(app.WaitFor(() => dialog() != null), title);
            app.Ui(() =>
            {
                dialog().Controls.OfType<ComboBox>().First(c => c.Text == initialName).Text = path;
                dialog().Controls.OfType<Button>().First(b => b.Text == (title == "Open" ? "Open" : "Save")).PerformClick();
            });
            Assert.True(app.WaitFor(() => click.IsCompleted));
        }

        [Fact]
        public void SavedConfigurationLoadsBackOntoTheControlsAndIsSentToTheAmplifier()
        {
            MainForm f = app.Form;
            string path = Path.Combine(Path.GetTempPath(), "FenviVio.Tests." + Guid.NewGuid().ToString("N") + ".cfg");
            using (var amp = new AmpListener())
            {
                app.ConnectThroughSettings(amp, AppState.eConnectAction.None);
                app.Ui(() => { f.inputFaders[4].InternalValue = 300; f.outputMuteButtons[3].InternalValue = 1; });
                ClickAndAnswerFileDialog("tsbtSave", "Save As", "DORSALIN.cfg", path);
                Assert.True(File.Exists(path));

                app.Ui(() => { f.inputFaders[4].InternalValue = 900; f.outputMuteButtons[3].InternalValue = 0; });
                amp.Clear();
                ClickAndAnswerFileDialog("tsbtOpen", "Open", "*.cfg", path);
                Assert.Equal(300, app.Ui(() => f.inputFaders[4].InternalValue));
                Assert.Equal(1, app.Ui(() => f.outputMuteButtons[3].InternalValue));
                Assert.EndsWith(Path.GetFileName(path), app.Ui(() => f.Text));
                Assert.True(amp.WaitForFrame("=s5@ivol:" + app.Ui(() => f.inputFaders[4].DeviceValue) + "!") && amp.WaitForFrame("=s4@omute:1!"),
                            string.Join(" ", amp.Frames));
                app.Disconnect();
            }
            File.Delete(path);
        }
    }
}
