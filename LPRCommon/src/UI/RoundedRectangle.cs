/*
 * Builds a closed GDI+ outline of a rectangle in which any chosen set of corners is rounded by
 * quarter-circle arcs and the rest are left square. The full overload walks clockwise from the
 * top-left corner, adding either an arc or two square-corner lines at each corner, with a straight
 * edge between corners. The other overloads unpack a RectangleF or fill in all corners and a 5.0F
 * radius, then pass down to that one. The class is used only through its static methods.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace LPRCommon.UI
{
	/// <summary>
	/// Abstract class which provides the ability to create a round rectangle as
	/// a GraphicsPath.  The GraphicsPath can then be used for drawing and
	/// filling a round rectangle.
	/// 
	/// Example of use:
    /// <code>
    ///     Graphics g = Graphics.FromHwnd( this.Handle );
    ///     Pen     p  = new Pen( Color.Red );
    /// 
    ///     // create a round rectangle GraphicsPath
    ///     RectangleF rect = new RectangleF( 100.0f, 10.0f,
    ///                                       this.ClientSize.Width  - 200.0f,
    ///                                       this.ClientSize.Height - 20.0f );
    ///     GraphicsPath gp = RoundedRectangle.Create( rect, 10.0f );
    /// 
    ///     // draw
    ///     g.DrawPath( p, gp );
    ///      
    ///     // cleanup
    ///     p.Dispose();
    ///     gp.Dispose();
    /// 
    ///     // and we're done
    ///     g.Dispose();
    /// </code>
	/// </summary>
	public abstract class RoundedRectangle
	{
		/// <summary>
		/// Rectangle corners that can be rounded.
		/// 
		/// Can be masked to select multiple corners.
		/// </summary>
		public enum RectangleCorners
		{
			/// <summary>
			/// Each corner is a separate bit so they can be combined with |; All is 0x0F.
			/// </summary>
			None = 0x00,
			TopLeft = 0x01,
			TopRight = 0x02,
			BottomLeft = 0x04,
			BottomRight = 0x08,
			All = TopLeft | TopRight | BottomLeft | BottomRight
		}


		/// <summary>
		/// Create new instance of GraphicsPath with round corners.
		/// </summary>
		public static GraphicsPath Create(float x, float y,
		                                  float width, float height,
		                                  float radius, RectangleCorners corners)
		{
			// For x=100, y=10, width=200, height=100, radius=10: right=300, bottom=110,
			// innerTop=20, innerRight=290, innerBottom=100, innerLeft=110, adius=20,
			// topRightX=280, bottomRightY=90.
			float right = x + width;
			float bottom = y + height;
			float innerTop = y + radius;
			float innerRight = right - radius;
			float innerBottom = bottom - radius;
			float innerLeft = x + radius;

			// AddArc takes a bounding square, so a square of side twice the radius gives a quarter
			// arc of that radius.
			float adius = radius * 2.0f;
			float topRightX = right - adius;
			float bottomRightY = bottom - adius;

			GraphicsPath path = new GraphicsPath();
			// Consecutive segments in one figure are joined automatically, so each corner's end
			// point flows into the next edge.
			path.StartFigure();
			
			// TopLeft
			if ((((int) (corners & RectangleCorners.TopLeft)) == ((int) RectangleCorners.TopLeft)))
			{
				path.AddArc(x, y, adius, adius, 180, 90);
			}
			else
			{
				// A square corner runs from the inner point on one edge through the true corner to
				// the inner point on the other, so the straight edges meet it exactly as they
				// would meet an arc.
				path.AddLine(x, innerTop, x, y);
				path.AddLine(x, y, innerLeft, y);
			}
			path.AddLine(innerLeft, y, innerRight, y);
			
			// TopRight
			if ((((int) (corners & RectangleCorners.TopRight)) == ((int) RectangleCorners.TopRight)))
			{
				// Starting at 270 degrees and sweeping 90 clockwise runs from (innerRight, y) down
				// to (right, innerTop); in the example that is (290,10) to (300,20).
				path.AddArc(topRightX, y, adius, adius, 270, 90);
			}
			else
			{
				path.AddLine(innerRight, y, right, y);
				path.AddLine(right, y, right, innerTop);
			}
			path.AddLine(right, innerTop, right, innerBottom);
			
			// BottomRight
			if ((((int) (corners & RectangleCorners.BottomRight)) == ((int) RectangleCorners.BottomRight)))
			{
				path.AddArc(topRightX, bottomRightY, adius, adius, 0, 90);
			}
			else
			{
				path.AddLine(right, innerBottom, right, bottom);
				path.AddLine(right, bottom, innerRight, bottom);
			}
			path.AddLine(innerRight, bottom, innerLeft, bottom);
			
			// BottomLeft
			if ((((int) (corners & RectangleCorners.BottomLeft)) == ((int) RectangleCorners.BottomLeft)))
			{
				// Sweeping from 90 to 180 degrees runs from (innerLeft, bottom) up to (x,
				// innerBottom).
				path.AddArc(x, bottomRightY, adius, adius, 90, 90);
			}
			else
			{
				path.AddLine(innerLeft, bottom, x, bottom);
				path.AddLine(x, bottom, x, innerBottom);
			}
			path.AddLine(x, innerBottom, x, innerTop);
			
			// Closing the figure joins the last point back to the start of the top-left corner.
			path.CloseFigure();
			
			// The caller owns the returned path and must dispose it.
			return path;
		}

		/// <summary>
		/// Create a new rectangle with rounded corners.
		/// </summary>
		public static GraphicsPath Create(RectangleF rect, float radius, RectangleCorners c)
		{
			return Create(rect.X, rect.Y, rect.Width, rect.Height, radius, c);
		}

		/// <summary>
		/// Create a new rectangle with all corners rounded.
		/// </summary>
		public static GraphicsPath Create(float x, float y, float width, float height, float radius)
		{
			return Create(x, y, width, height, radius, RectangleCorners.All);
		}

		/// <summary>
		/// Create a new rectangle with all corners rounded.
		/// </summary>
		public static GraphicsPath Create(RectangleF rect, float radius)
		{
			return Create(rect.X, rect.Y, rect.Width, rect.Height, radius);
		}

		/// <summary>
		/// Create a new rectangle with all corners rounded with a radius of 5.0F.
		/// </summary>
		public static GraphicsPath Create(float x, float y, float width, float height)
		{
			// With no radius given, every corner is rounded with a radius of 5.0F.
			return Create(x, y, width, height, 5.0F);
		}

		/// <summary>
		/// Create a new rectangle with all corners rounded with a radius of 5.0F.
		/// </summary>
		public static GraphicsPath Create(RectangleF rect)
		{
			return Create(rect.X, rect.Y, rect.Width, rect.Height);
		}

		// hidden constructor to prevent construction of this class
		protected RoundedRectangle()
		{
		}
	}
}
