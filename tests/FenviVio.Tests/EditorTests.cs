/*
 * Drives the FX editors, configuration save and load, and the calibration window of the shared
 * running app, mostly against an AmpListener to check the frames each action sends. A modal window
 * is opened by posting its handler to the UI thread with BeginInvoke, which leaves the test thread
 * free to find the window and act on it. Close then waits for that posted handler to return.
 * Private menu items and toolbar buttons are reached by reflection on their field names.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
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

        /// <summary>
        /// Reads a private field of the editor by name; with a wrong name GetField returns null and
        /// the lookup fails.
        /// </summary>
        private static ToolStripMenuItem MenuItem(Form editor, string name)
        {
            return (ToolStripMenuItem)editor.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
        }

        /// <summary>
        /// Holds the result of the last Open, so each Close must follow its own Open.
        /// </summary>
        private IAsyncResult shown;

        /// <summary>
        /// Runs the handler that shows a modal window, as a click does, and waits until it shows.
        /// </summary>
        private void Open(Action handler, Form window)
        {
            // BeginInvoke returns at once, while the handler stays inside its modal window on the
            // UI thread.
            shown = app.Form.BeginInvoke(handler);
            Assert.True(app.WaitFor(() => window.Visible), window.Name + " shown");
        }

        /// <summary>
        /// Closes the window and waits until the handler that showed it has returned.
        /// </summary>
        private void Close(Form window)
        {
            app.Ui(() => window.Close());
            // The handler returns only after its modal window closes, so this also confirms the
            // window is gone.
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
            // Opens the editor for channel i, of the kind under test or of the other kind, through
            // the same handler a button click runs.
            Action<int> open = i => { if (input) f.InputFxButtonClicked(f.inputFxButtons[i], null); else f.OutputFxButtonClicked(f.outputFxButtons[i], null); };
            Action<int> openOther = i => { if (input) f.OutputFxButtonClicked(f.outputFxButtons[i], null); else f.InputFxButtonClicked(f.inputFxButtons[i], null); };
            Func<RotoryKnob> gainKnob = () => input ? f.inputFxEditor.eqGainBaseKnob : f.outputFxEditor.eqGainBaseKnob;
            // Reads the stored base gain of channel index 1, the channel pasted onto below.
            Func<int> storedGain = () => (input ? f.ampState.inputFxControls : f.ampState.outputFxControls)[1].eqGainBase;

            using (var amp = new AmpListener())
            {
                app.ConnectThroughSettings(amp, AppState.eConnectAction.None);

                Open(() => open(0), editor);
                // Sets the base gain of channel index 0 to 150 and copies that channel's settings.
                app.Ui(() => { gainKnob().InternalValue = 150; MenuItem(editor, "cmiCopy").PerformClick(); });
                Close(editor);

                Open(() => openOther(1), otherEditor);
                // Paste stays disabled in the editor of the other kind, so input settings are
                // never pasted onto an output or the reverse.
                Assert.False(app.Ui(() => MenuItem(otherEditor, "cmiPaste").Enabled), "paste offered in the other kind of editor");
                Close(otherEditor);

                Open(() => open(1), editor);
                // Clears earlier frames, so only what the paste sends is looked for.
                amp.Clear();
                app.Ui(() => MenuItem(editor, "cmiPaste").PerformClick());
                Assert.Equal(150, app.Ui(() => gainKnob().InternalValue));
                // The frame names channel index 1 as s2, because frames count channels from one.
                // It carries the knob's device value, not its internal 150.
                Assert.True(amp.WaitForFrame("=s2@" + (input ? "i" : "o") + "eqb:" + app.Ui(() => gainKnob().DeviceValue) + "!"), string.Join(" ", amp.Frames));
                Close(editor);
                // After the editor closes, the stored state of channel index 1 holds the pasted
                // gain.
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

            // Called on the test thread, as the receive thread would call it. The editor is
            // closed, yet its translation of -60 must still reach the stored state.
            f.RxMessageParser("s1@ieqb:-60");
            Assert.True(app.WaitFor(() => f.ampState.inputFxControls[0].eqGainBase == f.inputFxEditor.EqGainFromDeviceValue(-60)));
            Open(open, f.inputFxEditor);
            Assert.Equal(-60, app.Ui(() => f.inputFxEditor.eqGainBaseKnob.DeviceValue));
            Close(f.inputFxEditor);
        }
    

        private static ToolStripButton ToolbarButton(MainForm f, string button)
        {
            return (ToolStripButton)typeof(MainForm).GetField(button, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
        }

        /// <summary>
        /// Clicks a toolbar button, then answers the file dialog it opens with the path, and closes
        /// the message box with the given title that follows.
        /// </summary>
        private void ClickAndAnswerFileDialog(string button, string title, string initialName, string path, string message = null)
        {
            var toolbarButton = ToolbarButton(app.Form, button);
            IAsyncResult click = app.Form.BeginInvoke(new Action(() => toolbarButton.PerformClick()));
            // Finds an open window by its title text; returns null while no such window is shown.
            Func<string, Form> window = text => Application.OpenForms.Cast<Form>().FirstOrDefault(d => d.Text == text);
            Assert.True(app.WaitFor(() => window(title) != null), title);
            app.Ui(() =>
            {
                // The file name box is found by its initial text, initialName, and is given the
                // full path.
                window(title).Controls.OfType<ComboBox>().First(c => c.Text == initialName).Text = path;
                // The Open dialog's button reads "Open", and any other dialog's button reads
                // "Save".
                window(title).Controls.OfType<Button>().First(b => b.Text == (title == "Open" ? "Open" : "Save")).PerformClick();
            });
            if (message != null)
            {
                Assert.True(app.WaitFor(() => window(message) != null), message);
                app.Ui(() => window(message).Close());
            }
            // The click handler returns only after the dialog and any message box have closed.
            Assert.True(app.WaitFor(() => click.IsCompleted));
        }

        /// <summary>
        /// A type of this test's own, which marks when a formatter builds it.
        /// </summary>
        [Serializable]
        private sealed class NotAConfiguration
        {
            /// <summary>
            /// Static because the formatter builds its own instance; it stays false unless some
            /// load deserializes this type.
            /// </summary>
            internal static bool built;

            [OnDeserialized]
            private void Built(StreamingContext context) { built = true; }
        }

        [Fact]
        public void SavedConfigurationLoadsBackOntoTheControlsAndIsSentToTheAmplifier()
        {
            MainForm f = app.Form;
            // A unique temporary path, so runs never read each other's files.
            string path = Path.Combine(Path.GetTempPath(), "FenviVio.Tests." + Guid.NewGuid().ToString("N") + ".cfg");
            using (var amp = new AmpListener())
            {
                app.ConnectThroughSettings(amp, AppState.eConnectAction.None);
                // Input fader index 4 is set to 300 and output index 3 is muted; these values are
                // saved, changed and then expected back after the load.
                app.Ui(() => { f.inputFaders[4].InternalValue = 300; f.outputMuteButtons[3].InternalValue = 1; });
                ClickAndAnswerFileDialog("tsbtSave", "Save As", "DORSALIN.cfg", path);
                Assert.True(File.Exists(path));

                app.Ui(() => { f.inputFaders[4].InternalValue = 900; f.outputMuteButtons[3].InternalValue = 0; });
                amp.Clear();
                ClickAndAnswerFileDialog("tsbtOpen", "Open", "*.cfg", path);
                Assert.Equal(300, app.Ui(() => f.inputFaders[4].InternalValue));
                Assert.Equal(1, app.Ui(() => f.outputMuteButtons[3].InternalValue));
                // After the load, the title ends with the loaded file's name.
                Assert.EndsWith(Path.GetFileName(path), app.Ui(() => f.Text));
                // Loading also sends the restored values, input index 4 as s5 and output index 3
                // as s4.
                Assert.True(amp.WaitForFrame("=s5@ivol:" + app.Ui(() => f.inputFaders[4].DeviceValue) + "!") && amp.WaitForFrame("=s4@omute:1!"),
                            string.Join(" ", amp.Frames));

                // A file that holds anything but a configuration is refused before its objects are built.
                using (FileStream other = File.Create(path))
                    new BinaryFormatter().Serialize(other, new NotAConfiguration());
                // Kept to prove below that the refused load leaves the same state object in place.
                object loaded = app.Ui(() => f.ampState);
                // The refusal shows a message box titled "File Load Error", which the helper
                // closes.
                ClickAndAnswerFileDialog("tsbtOpen", "Open", "*.cfg", path, "File Load Error");
                Assert.False(NotAConfiguration.built);
                Assert.Same(loaded, app.Ui(() => f.ampState));
                app.Disconnect();
            }
            File.Delete(path);
        }

        [Fact]
        public void CalibrationStoresTheLevelOfTheLoopShownAndReadsBothLoopCurrents()
        {
            MainForm f = app.Form;
            CalibrationForm cal = f.calibrationForm;
            Action calibrate = () => ToolbarButton(f, "tsbtCalibrate").PerformClick();
            using (var amp = new AmpListener())
            {
                app.ConnectThroughSettings(amp, AppState.eConnectAction.None);
                // Speaker mode calibrates with the plain loop button held at B.
                app.Ui(() => f.mainModeButtons[2].InternalValue = 1);
                Open(calibrate, cal);
                Close(cal);

                // Phased array shows its own loop button, at A.
                app.Ui(() => f.mainModeButtons[1].InternalValue = 1);
                Open(calibrate, cal);
                app.Ui(() => cal.calVolumeKnob.UserValue = "-12");
                app.Ui(() => cal.calVolumeOffsetKnob.UserValue = "-1");
                // The offset knob reads back with one decimal place.
                Assert.Equal("-1.0", app.Ui(() => cal.calVolumeOffsetKnob.UserValue));
                app.Ui(() => cal.pbMain.Refresh());
                Assert.Equal(8, CanvasPartition.BorderPen.Width);
                // Only frames sent from here on count, so the frame checked below comes from
                // closing the window.
                amp.Clear();
                Close(cal);
                Assert.True(amp.WaitForFrame("=s1@ocal:-120!"), string.Join(" ", amp.Frames));

                // In the AB state each loop's current has its own average.
                Open(calibrate, cal);
                // Value 2 is the AB state named in the comment above.
                app.Ui(() => cal.calPhasedArrayButton.InternalValue = 2);
                // Handed to the parser on the test thread; the loop A and loop B readouts must
                // then show two different averages.
                f.RxMessageParser("sloopcur:100,0,300,0");
                Assert.True(app.WaitFor(() => cal.calCurrentReadout.Name == "2.50" && cal.calCurrentLoopBReadout.Name == "7.50"),
                            app.Ui(() => cal.calCurrentReadout.Name + " " + cal.calCurrentLoopBReadout.Name));
                Close(cal);

                // Returns the main mode to index 0 before disconnecting.
                app.Ui(() => f.mainModeButtons[0].InternalValue = 1);
                app.Disconnect();
            }
        }
    }
}
