using RWey.Utilities.Extensions;
using System.Drawing.Design;
using System.Windows.Forms;

namespace MixerControls
{
    /// <summary>
    /// Stereo button that holds links to the faders it is paired with.
    /// </summary>
    public class StereoButton : PushButton
    {
        // references to associated controls on a stereo button
        public InputFader LeftFader;

        public InputFader RightFader;

        public OutputFader TopFader;

        public OutputFader BottomFader;
    }
}
