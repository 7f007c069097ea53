// Drawing shared by the stand-in list controls (NavGrid, NavTreeBranch, NavImageLabel): a row's image scaled
// to fit and its text on one line. Stands in for no platform type; internal to the stand-ins.
using System;
using System.Drawing;

namespace Torrimex.Obdatra.Common.UI
{
    /// <summary>
    /// Draws the parts of a list row.
    /// </summary>
    internal static class RowPainter
    {
        /// <summary>
        /// Draws the image (if any) as large as fits in the rectangle, keeping its proportions, centred.
        /// </summary>
        internal static void DrawImage(Graphics g, Image image, RectangleF rect)
        {
            if (image == null || rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }
            float scale = Math.Min(rect.Width / image.Width, rect.Height / image.Height);
            SizeF size = new SizeF(image.Width * scale, image.Height * scale);
            g.DrawImage(image, rect.X + (rect.Width - size.Width) / 2, rect.Y + (rect.Height - size.Height) / 2, size.Width, size.Height);
        }

        /// <summary>
        /// Draws the text on one line, centred vertically, cut with an ellipsis when it is too long.
        /// </summary>
        internal static void DrawText(Graphics g, string text, Font font, Brush brush, RectangleF rect, StringAlignment alignment)
        {
            using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
            {
                format.Alignment = alignment;
                format.LineAlignment = StringAlignment.Center;
                format.Trimming = StringTrimming.EllipsisCharacter;
                g.DrawString(text, font, brush, rect, format);
            }
        }
    }
}
