using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace CCUtils
{
    public static class DPIScaler
    {
        private static float h_scaleValue = 0, w_scaleValue = 0;
        private static bool scaleSet = false, scaleNeeded = false;
        private const float scaleFactor = 1.042f;

        /// <summary>
        /// This function will scale any form by pixel size to the global scale set from font sizing
        /// </summary>
        public static void ScaleForm(Form FrmToScale, float h_scale = 0, float w_scale = 0)
        {
            // Scale values are computed once from the first form passed and reused for every later
            // form or control.
            if (scaleSet == false)
            {
                using (Graphics gfx = FrmToScale.CreateGraphics())
                {
                    setScaleValue(gfx);
                }
            }

            if (scaleNeeded == true)
                FrmToScale.Size = scaleItem(FrmToScale.Size, h_scale, w_scale);
        }

        /// <summary>
        /// This function will scale any control by pixel size to the global scale set from font sizing
        /// Use this function to scale controls such as TreeViews, Tables, etc.
        /// </summary>
        public static void ScaleControl(Control CtrlToScale, float h_scale = 0, float w_scale = 0)
        {
            if (scaleSet == false)
            {
                using (Graphics gfx = CtrlToScale.CreateGraphics())
                {
                    setScaleValue(gfx);
                }
            }

            if (scaleNeeded == true)
                CtrlToScale.Size = scaleItem(CtrlToScale.Size, h_scale, w_scale);
        }

        /// <summary>
        /// Set global scale values based on incoming graphics object
        /// </summary>
        public static void setScaleValue(Graphics GfxHandle)
        {
            float dpiX = GfxHandle.DpiX;

            // Any horizontal DPI from 95.5 to 96.5 counts as the 100% setting, so scaleNeeded
            // stays false and later calls leave sizes unchanged.
            if ((dpiX >= 95.5) && (dpiX <= 96.5))
            {
                scaleSet = true;
            }
            else
            {
                // Factor is dpiX * 1.042 / 100, so at 120 DPI both values become 1.2504 and a
                // 400x300 form grows to 500x375.
                h_scaleValue = (dpiX * scaleFactor) / 100;
                w_scaleValue = (dpiX * scaleFactor) / 100;

                scaleNeeded = true; scaleSet = true;
            }
        }

        private static Size scaleItem(Size ItemSize, float h_scale = 0, float w_scale = 0)
        {
            // A positive override replaces the stored global value, so it also applies to every
            // later call that passes no override.
            if (h_scale > 0) h_scaleValue = h_scale;
            if (w_scale > 0) w_scaleValue = w_scale;

            // The cast to int truncates, so 401 * 1.2504 = 501.41 gives 501.
            ItemSize.Width = (int)(ItemSize.Width * w_scaleValue);
            ItemSize.Height = (int)(ItemSize.Height * h_scaleValue);

            return ItemSize;
        }

        /// <summary>
        /// This function checks to determine if a scaling is needed based on incoming graphics handle
        /// </summary>
        public static bool isScaleNeeded(Graphics GfxHandle)
        {
            float dpiX = GfxHandle.DpiX;

            // True outside the 95.5 to 96.5 range; unlike setScaleValue, this stores nothing.
            return !(dpiX >= 95.5) || !(dpiX <= 96.5);
        }
    }
}
