/*
 * Draws the image in imageList at index internalValue, so the value chooses which picture is
 * shown. ToString returns the title added at that same index, or an empty string when no title was
 * added for it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace MixerControls
{
    /// <summary>
    /// Push button control.  Base class for a button with it's own menu
    /// </summary>
    public class PushButton : MixerControl
    {
        /// <summary>
        /// Titles are indexed in the order AddTile is called, starting at 0.
        /// </summary>
        public void AddTile(string title)
        {
            titleList.Add(title);
        }

        List<string> titleList = new List<string>();

        public override void Render(Graphics gdi, Rectangle clipRect)
        {
            if (!boundary.IntersectsWith(clipRect) || !this.Visible)
                return;

            // internalValue must be a valid index into imageList for the draw to succeed.
            gdi.DrawImage(imageList[internalValue], boundary);
        }

        public override string ToString()
        {
            if (internalValue >= titleList.Count)
                return "";

            return titleList[internalValue];
        }
    }
}
