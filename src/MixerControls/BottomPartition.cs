/*
 * Draws the bottom partition in two passes: the background pass fills the area and renders each
 * held control, and the overlay pass draws an inset border, a horizontal rule ControlHeight below
 * the top and a vertical divider after every second column.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MixerControls
{
  /// <summary>
  /// Handles the control of the bottom area and its graphical elements
  /// </summary>
  class BottomPartition : CanvasPartition
  {
    #region Public Variables
    /// <summary>
    /// Static, so every BottomPartition shares one control height.
    /// </summary>
    public static  int                   ControlHeight;
    public int ColumnCount;
    public int ColumnWidth;
    #endregion

    public override void Render( Graphics gdi, Rectangle clipRect, int pass )
    {
      // Check if the invalid area intersects
      if ( !clipRect.IntersectsWith( boundary ) ) return;

      if ( pass == (int)ePass.Background )
      {
        gdi.FillRectangle( BgColor, boundary );

        foreach ( MixerControl control  in this.partitionControls )
        {
          control.Render( gdi, clipRect );
        }
      }
      if ( pass == (int)ePass.Overlay )
      {
        Rectangle newArea;
        int boundSpacing;

        newArea = boundary;
        newArea.Inflate( -PartitionMargin / 2, 0 );
        newArea.Height = newArea.Height - PartitionMargin / 2;
        gdi.DrawRectangle( BorderPen, newArea);
        gdi.DrawLine( BorderPen, newArea.Left, boundary.Top + ControlHeight,
                                 newArea.Right, boundary.Top + ControlHeight );

        int yt = boundary.Bottom - PartitionMargin / 2;
        // Example: X=0, PartitionMargin=10 and ColumnWidth=60 give a spacing of 50 and a starting
        // x of 55; odd values of i only advance x, so dividers fall at 105 for i=2 and 205 for
        // i=4.
        boundSpacing = ColumnWidth - PartitionMargin;
        int yb = boundary.Top;
        int x = boundary.X + PartitionMargin / 2 + boundSpacing;
        for ( int i = 1; i <= ColumnCount; i++ )
        {
          if ( i % 2 == 0 )
            gdi.DrawLine( BorderPen, x, yb, x, yt );
          x = x + boundSpacing;
        }
      }

    }
  }
}
