/*
 * Makes the whole button face open its ContextMenuStrip on a left press, and paints a small down
 * arrow whenever a menu is attached. Both behaviours depend only on Menu being set; without it the
 * control acts and looks like a plain button.
 */
using System.Drawing.Design;
using System.Windows.Forms.Design;

///////////////////////////////////////////////////////////////////////////////
// MenuButton class
//
// A enhanced button control that pops up a menu even when the user hits the
// button itself, not just the drop-down arrow.  The standard drop-down button
// control provided by .NET requires the user to hit the arrow at the right,
// which can be awkward given that the appartion of the arrow is platform-
// and theme-dependent.
//
// By default the menu appears below the control, but if you set the
// ShowMenuUnderCursor property to true, it will be shown right at the mouse cursor.

namespace LPRCommon.UI
{
    public class MenuButton : System.Windows.Forms.Button
    {
        [System.ComponentModel.DefaultValue(null)]
        public System.Windows.Forms.ContextMenuStrip Menu { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public bool ShowMenuUnderCursor { get; set; }

        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs mevent)
        {
            base.OnMouseDown(mevent);
            // Base handling runs first so the button's pressed state and MouseDown event still
            // happen. Right and middle presses never open the menu.
            if (Menu != null && mevent.Button == System.Windows.Forms.MouseButtons.Left)
            {
                System.Drawing.Point point;

                // Both points are client coordinates of this button: either the cursor location or
                // (0, Height), its bottom-left corner.
                if(ShowMenuUnderCursor)
                    point = mevent.Location;
                else
                    point = new System.Drawing.Point(0, Height);

                Menu.Show(this, point);
            }
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs pevent)
        {
            base.OnPaint(pevent);

            if(Menu != null)
            {
                // Draw a down arrow where a drop down button would be

                int x = ClientRectangle.Width - 14;
                // For a 75x23 client area, x = 61 and y = 10, giving the triangle (61,10),
                // (68,10), (64,14): 7 pixels wide, 4 tall and 14 pixels from the right edge.
                int y = ClientRectangle.Height / 2 - 1;

                // The arrow is greyed when the button is disabled.
                System.Drawing.Brush brush = Enabled ?
                    System.Drawing.SystemBrushes.ControlText :
                    System.Drawing.SystemBrushes.ButtonShadow;

                System.Drawing.Point[] pts = new System.Drawing.Point[3];
                pts[0] = new System.Drawing.Point(x, y);
                pts[1] = new System.Drawing.Point(x + 7, y);
                pts[2] = new System.Drawing.Point(x + 3, y + 4);

                pevent.Graphics.FillPolygon(brush, pts);
            }
        }
    }
}
