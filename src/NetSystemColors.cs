/*
 * Derives UI colors from the current Windows system colors by blending two of them with a weight,
 * so the results follow the user's theme. Some build on others: ControlColor blends over
 * BackgroundColor and PressedColor over SelectionColor.
 */
using System;
using System.Drawing;

namespace Albenor.Common.Update.Source
{
    // <summary>abgewandelte Version der Klasse in Common.Windows.NetHelper</summary> 
    class NetSystemColors
    {
        public static Color BackgroundColor
        {
            get
            {
                return CalculateColor(SystemColors.Window, SystemColors.Control, 220);
            }
        }

        /// <summary>
        /// neutrale Farbe aehnlich der des Dialogs
        /// </summary>
        public static Color ControlColor
        {
            get
            {
                return CalculateColor(SystemColors.Control, BackgroundColor, 195);
            }
        }

        /// <summary>
        /// eine dunkle (gedrueckte) Selektions-Farbe mit guter Textlesbarkeit
        /// </summary>
        public static Color PressedColor
        {
            get
            {
                return CalculateColor(SystemColors.Highlight, SelectionColor, 70);
            }
        }

        /// <summary>
        /// eine sehr helle Selektions-Farbe fuer die normale selektierte Zelle
        /// </summary>
        public static Color SelectionColorLight
        {
            get
            {
                return CalculateColor(SystemColors.Highlight, SystemColors.Window, 25);
            }
        }

        /// <summary>
        /// die normale Selektions-Farbe
        /// </summary>
        public static Color SelectionColor
        {
            get
            {
                return CalculateColor(SystemColors.Highlight, SystemColors.Window, 70);
            }
        }

        /// <summary>
        /// Mixes front into back with weight alpha/255 per channel; the inputs' own alpha is
        /// dropped and the result is opaque, so alpha 255 returns front and 0 returns back.
        /// Example: front R 255, back R 240, alpha 220 gives 255·220/255 + 240·35/255 = 220 + 32.9,
        /// which the byte cast truncates to 252.
        /// </summary>
        private static Color CalculateColor(Color front, Color back, int alpha)
        {
            Color frontColor = Color.FromArgb(255, front);
            Color backColor = Color.FromArgb(255, back);

            float fR = frontColor.R;
            float fG = frontColor.G;
            float fB = frontColor.B;

            float bR = backColor.R;
            float bG = backColor.G;
            float bB = backColor.B;

            byte nR = (byte)(fR * alpha / 255 + bR * ((255 - alpha) / 255f));
            byte nG = (byte)(fG * alpha / 255 + bG * ((255 - alpha) / 255f));
            byte nB = (byte)(fB * alpha / 255 + bB * ((255 - alpha) / 255f));

            return Color.FromArgb(255, nR, nG, nB);
        }
    }
}
