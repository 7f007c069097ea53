using System;
using System.Drawing;
using System.Windows.Forms;

namespace Torrimex.Obdatra.Applications.Entertainment.EntertainmentControls
{
    /// <summary>
    /// Handles a click on the video screen of the hard-disc video pane.
    /// </summary>
    public delegate void VideoScreenClickedDelegate(object sender, EventArgs e);

    /// <summary>
    /// The surface the hard-disc video plays on: the pane gives its window handle to DirectShow as
    /// the owner of the video window. Where no video covers it, it shows black.
    /// </summary>
    public class HDVPlay : Control
    {
        public HDVPlay()
        {
            BackColor = Color.Black;
        }

        /// <summary>
        /// The pane takes this handle before it is shown; the window is made a child of its parent's
        /// window (the parent's is made first), so that it shows inside the pane once made visible.
        /// </summary>
        protected override void CreateHandle()
        {
            if (Parent != null && !Parent.IsHandleCreated)
            {
                IntPtr parentHandle = Parent.Handle;
            }
            base.CreateHandle();
        }

        /// <summary>
        /// Sizes the surface to the video window; the pane gives DirectShow the same size.
        /// </summary>
        public void SetWindowSize(int width, int height)
        {
            Size = new Size(width, height);
        }
    }
}
