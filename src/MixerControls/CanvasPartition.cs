/*
 * Base for a rectangular region of the mixing canvas that owns a list of MixerControls, keeps them
 * positioned relative to its own location and routes mouse input to them. The control under the
 * pointer is found again on each move, and one that enters its adjusting state on mouse-down keeps
 * receiving moves until mouse-up. Changes to size, location, colour or visibility raise
 * RenderRequestEvent with the area to redraw, and subclasses draw themselves per ePass in Render.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace MixerControls
{
  public enum eStereoChannel { Left, Right }

  /// <summary>
  /// Render passes, in the order the canvas draws them.
  /// </summary>
  public enum ePass { Background, Overlay }

  /// <summary>
  /// A CanvasPartition is an abstract area on the mixing canvas that holds a set of 
  /// mixer controls and passes mouse input on to them
  /// </summary>
  public abstract class CanvasPartition
  {
    public delegate void dRenderRequest( Rectangle invalidRect );
    /// <summary>
    /// Initialised to an empty delegate so RenderRequest can raise it when nothing is subscribed.
    /// </summary>
    public event dRenderRequest               RenderRequestEvent  = delegate{};

    #region Public Variables
    /// <summary>
    /// Static, so one margin and one border pen are shared by every partition.
    /// </summary>
    public static  int                   PartitionMargin;
    public static  Pen                   BorderPen = Pens.White;
    #endregion

    #region Protected Variables and Classes
    /// <summary>
    /// Parallel to controlLocations: AddControl appends to both, so the same index gives a control
    /// and the position stored for it.
    /// </summary>
    public  List< MixerControl > partitionControls  = new List< MixerControl >();
    protected List< Point      > controlLocations   = new List< Point      >();
    protected static StringFormat strFormat         = new StringFormat();
    private   string              name              = "";
    protected Brush               bgColor           = Brushes.Black;
    private   Size                size              = Size.Empty;
    protected Point               location          = Point.Empty;
    protected Rectangle           boundary          = Rectangle.Empty;   // Boundary of the partition
    private   bool                visible           = false;

    /// <summary>
    /// adjustTarget is the control capturing the mouse during a drag; mouseOverTarget is the one
    /// under the pointer at the last move.
    /// </summary>
    protected MixerControl adjustTarget   = null;
    protected MixerControl mouseOverTarget   = null;

    #endregion

    #region Public Properties
    public abstract void Render( Graphics gdi, Rectangle clipRect, int pass );

    public string Name
    {
      get { return name; }
      set { name = value; }
    }
    
    public Brush BgColor
    {
      get { return bgColor; }
      set { bgColor = value; RenderRequest( boundary ); }
    }

    public Size Size
    {
      get { return size; }
      set { size = value; SetBoundaryRect(); }
    }

    public Point Location
    {
      get { return location; }
      set 
      {
        // Controls are shifted by the change in location: with an old location of (10,0), a
        // control at (30,5) and a new location of (100,20), the control goes to (20,5) and then to
        // (120,25).
        Point pt = new Point();
        // First move all the controls to a zero based location
        foreach ( MixerControl control in partitionControls)
        {
          pt.X = control.Location.X - location.X;
          pt.Y = control.Location.Y - location.Y;
          control.Location = pt;
        }

        location = value;

        // Now move all the controls to their new locations
        foreach (MixerControl control in partitionControls)
        {
          pt.X = control.Location.X + location.X;
          pt.Y = control.Location.Y + location.Y;
          control.Location = pt;
        }

        SetBoundaryRect();
      }
    }

    public Rectangle Boundary
    {
      get { return boundary; }
    }

    public bool Visible
    {
      set
      {
        if ( value == true  )
        {
          // Showing a hidden partition puts each control back at the absolute position recorded
          // when it was added; hiding leaves controls where they are.
          if (visible == false)
          {
            // Move all controls back to their original locations
            foreach (MixerControl control in partitionControls)
            {
              control.Location = controlLocations[partitionControls.IndexOf( control )];
            }
          }
          this.visible = value;
          this.RenderRequest( boundary );
        }
        else
        {
          this.visible = value;
        }
        
      }
      get { return visible; }
    }

    public MixerControl AdjustTarget
    {
      get { return adjustTarget; }
    }

    public MixerControl MouseOverTarget
    {
      get { return mouseOverTarget; }
    }

    #endregion
    
    public  void AddControl( MixerControl control, Point location)
    {
      this.AddControl( control, location.X, location.Y );
    }

    public void AddControl( MixerControl control, int locX, int locY )
    {
      // The stored position is absolute and uses the partition location at the time of the call.
      Point location = new Point( this.location.X + locX, this.location.Y + locY );
      this.partitionControls.Add( control );
      this.controlLocations.Add( location );
    }

    public void OnMouseDown( Point p, MouseEventArgs e )
    {
      if ( mouseOverTarget == null ) return;

      mouseOverTarget.OnMouseDown( p, e );

      // Capture starts only if the control reports Adjusting after handling its own mouse-down.
      if ( mouseOverTarget.Adjusting) adjustTarget = mouseOverTarget;
    }

    public void OnMouseMove( Point p )
    {
      mouseOverTarget = null;

      // Controls are tested in the order they were added, and the first one containing the point
      // wins.
      foreach (MixerControl control in partitionControls )
      {
        if ( control.Contains( p ) )
        {
          mouseOverTarget = control;
          break;
        }
      }

      // The captured control gets every move, even after the pointer leaves it.
      if ( adjustTarget != null ) adjustTarget.OnMouseMove( p );
    }

    public void OnMouseUp( Point p, MouseEventArgs e )
    {
      if ( adjustTarget == null) return ;

      adjustTarget.OnMouseUp( p, e );

      this.adjustTarget = null;
    }

    public void OnDoubleClick( Point p, MouseEventArgs e )
    {
      if ( mouseOverTarget == null ) return;

      mouseOverTarget.OnDoubleClick( p, e );
    }

    public void RenderRequest( Rectangle invalidRect )
    {
      RenderRequestEvent( invalidRect );
    }

    public bool Contains( Point p )
    {
      return boundary.Contains( p );
    }

    private void SetBoundaryRect()
    {
      // While Size is unset, setting Location leaves the boundary empty; the boundary is filled
      // once Size is set.
      if ( size.IsEmpty ) return;

      // Both the old and the new area are requested, so the area the partition leaves is redrawn
      // as well as the area where it lands.
      RenderRequest( boundary );

      boundary.X = location.X;
      boundary.Y = location.Y;

      boundary.Width = size.Width;
      boundary.Height = size.Height;

      PrepRenderingFactors();
      RenderRequest( boundary );
    }

    public virtual void PrepRenderingFactors()
    {
    }

  }
}
