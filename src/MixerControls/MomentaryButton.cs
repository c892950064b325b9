/*
 * A mixer button that shows the pressed image while the left mouse button is held and the released
 * image otherwise, and can give a title for each state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing.Imaging;

namespace MixerControls
{
	public class MomentaryButton : MixerControl
	{
		private List<string> titleList = new List<string>();

		public void AddTile(string title)
		{
			titleList.Add(title);
		}

		public override void Render(Graphics gdi, Rectangle clipRect)
		{
			if (boundary.IntersectsWith(clipRect) == false || Visible == false) return;
			// internalValue indexes both imageList and titleList: 0 is released and 1 is pressed.
			gdi.DrawImage(imageList[internalValue], boundary);
		}

		public override string ToString()
		{
			if (internalValue >= titleList.Count) return "";
			return titleList[internalValue];
		}

		public override void OnMouseDown(Point p, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				adjusting = true;
				adjustStartLocation = p;
				adjustStartValue = InternalValue;
				selected = true;
				InternalValue = 1;
				RenderRequest();
			}
			else if (e.Button == MouseButtons.Right)
			{
				ShowProperties();
			}
		}

		public override void OnMouseUp(Point p, MouseEventArgs e)
		{
			// Only a release that follows a left-button press resets the button.
			if (adjusting == false) return;
			adjusting = false;
			selected = false;
			InternalValue = 0;
			RenderRequest();
		}
	}
}
