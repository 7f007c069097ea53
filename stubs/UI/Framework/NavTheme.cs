// Stand-in for the platform's theme (Torrimex.Obdatra.Common.UI): the current look of the panes and
// their controls, with the screen resolution, the named dimensions and fonts the panes ask for.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Torrimex.Obdatra.Common.UI
{
    /// <summary>
    /// Named dimensions a theme gives, in pixels.
    /// </summary>
    public enum ThemeDimension
    {
        ScrollArrowWidth,
        ScrollerWidth,
        Dimension_Splitter
    }

    /// <summary>
    /// The platform's theme: screen resolution, dimensions and fonts. A pane takes the current theme
    /// when it is first shown and hands it on to its controls.
    /// </summary>
    public class NavTheme
    {
        #region Fields

        private static readonly NavTheme _current = new NavTheme();

        private readonly Dictionary<ThemeDimension, int> _dimensions = new Dictionary<ThemeDimension, int>();
        private readonly Dictionary<string, Font> _fonts = new Dictionary<string, Font>();
        private readonly Font _defaultFont = new Font("Arial", 12F);

        #endregion

        #region Constructor

        private NavTheme()
        {
            _dimensions[ThemeDimension.ScrollArrowWidth] = 48;
            _dimensions[ThemeDimension.ScrollerWidth] = 48;
            _dimensions[ThemeDimension.Dimension_Splitter] = 48;

            _fonts["TreeBranchFont"] = new Font("Arial", 14F, FontStyle.Bold);
            _fonts["TreeLeafFont"] = new Font("Arial", 12F);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The theme the platform currently shows.
        /// </summary>
        public static NavTheme Current
        {
            get { return _current; }
        }

        /// <summary>
        /// The resolution of the screen the panes are shown on.
        /// </summary>
        public Size CurrentScreenResolution
        {
            get { return Screen.PrimaryScreen.Bounds.Size; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The size in pixels of a named dimension.
        /// </summary>
        public int GetDimension(ThemeDimension dimension)
        {
            return _dimensions[dimension];
        }

        /// <summary>
        /// The font of that name; a name the theme does not define gets the theme's plain font.
        /// </summary>
        public Font GetFont(string fontName)
        {
            Font font;
            if (_fonts.TryGetValue(fontName, out font))
            {
                return font;
            }
            return _defaultFont;
        }

        #endregion
    }
}
