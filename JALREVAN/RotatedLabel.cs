/*
 * Paints NewText in ForeColor, rotated by RotateAngle degrees about the label's right edge a
 * quarter of its height down. Base painting then runs on the same transformed graphics.
 */
using System.Drawing;
using System.Windows.Forms;

namespace JALREVAN {

    internal class RotatedLabel : Label {

        public int RotateAngle { get; set; }
        public string NewText { get; set; }

        protected override void OnPaint(PaintEventArgs e) {
            Brush myforeground = new SolidBrush(ForeColor);
            e.Graphics.TranslateTransform(Width, Height / 4);
            e.Graphics.RotateTransform(RotateAngle);
            e.Graphics.DrawString(NewText, Font, myforeground, 0, 0);
            myforeground.Dispose();
            base.OnPaint(e);
        }
    }

}
