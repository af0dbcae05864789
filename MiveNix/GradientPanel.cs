/*
 * Fills the panel's client area with a linear gradient from ColourOne to ColourTwo in
 * GradientDirection, defaulting to blue-to-white horizontally.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace MiveNix {
    public class GradientPanel : Panel {

        public GradientPanel() {
            // UserPaint makes the control draw itself, so the OnPaintBackground override below
            // paints the gradient.
            this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);

            ColourOne = Color.Blue;
            ColourTwo = Color.White;
            GradientDirection = LinearGradientMode.Horizontal;
        }

        public Color ColourOne { get; set; }

        public Color ColourTwo { get; set; }

        public LinearGradientMode GradientDirection { get; set; }

        protected override void OnPaintBackground(PaintEventArgs pevent) {
            base.OnPaintBackground(pevent);

            // A LinearGradientBrush cannot be built from a zero-width or zero-height rectangle,
            // such as a collapsed panel, so painting stops here.
            if (ClientRectangle.Width <= 0 || ClientRectangle.Height <= 0) {
                return;
            }

            // The brush is disposed once the fill completes.
            using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle, ColourOne, ColourTwo, GradientDirection)) {
                pevent.Graphics.FillRectangle(brush, ClientRectangle);
            }
        }

    }
}
