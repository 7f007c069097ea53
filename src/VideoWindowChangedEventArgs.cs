using System;
using System.Drawing;

namespace Torrimex.Obdatra.Applications.Entertainment
{
    /// <summary>
    /// The size and place of the video window, in pixels of the window that shows it.
    /// </summary>
    public class VideoWindowChangedEventArgs : EventArgs
    {
        private Point _location;
        private int _height;
        private int _width;

        #region Properties

        public Point Location
        {
            get { return _location; }
            set { _location = value; }
        }

        public int Height
        {
            get { return _height; }
            set { _height = value; }
        }

        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }
        #endregion
    }
}
