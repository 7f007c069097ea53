// The host's part of the platform's shell, and no more: creates the Entertainment application, asks it for the
// pane named on the command line (music, video, cd, dvd) the way the shell does, has the pane's controller set
// up its menu and dialogs, and shows the pane in a window (or why the pane can't be given).
using System;
using System.Drawing;
using System.Windows.Forms;
using AxWMPLib;
using Torrimex.Obdatra.Applications.Common;
using Torrimex.Obdatra.Common.Enumerations;
using Torrimex.Obdatra.UI;

namespace Torrimex.Obdatra.Applications.Entertainment.Host
{
    /// <summary>
    /// Starts the host: Host.exe music|video|cd|dvd
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            Form window = CreateWindow(args.Length > 0 ? args[0] : "music");
            if (window == null)
            {
                Console.Error.WriteLine("usage: Host music|video|cd|dvd");
                return 2;
            }
            System.Windows.Forms.Application.Run(window);
            return 0;
        }

        /// <summary>
        /// The window showing the named pane, or null for an unknown name.
        /// </summary>
        public static Form CreateWindow(string paneName)
        {
            ApplicationType paneType;
            switch (paneName.ToLowerInvariant())
            {
                case "music": paneType = ApplicationType.ApplicationMediaMusic; break;
                case "video": paneType = ApplicationType.ApplicationMediaVideo; break;
                case "cd": paneType = ApplicationType.ApplicationMediaCDMusic; break;
                case "dvd": paneType = ApplicationType.ApplicationMediaDVD; break;
                default: return null;
            }

            EntertainmentApplication entertainment = new EntertainmentApplication();
            entertainment.WinMediaPlayerMain = new AxWindowsMediaPlayer();
            ApplicationBase application = entertainment;
            application.Initialise();
            ChangePaneContentsEventArgs paneArgs = new ChangePaneContentsEventArgs(paneType);

            Form window = new Form();
            window.ClientSize = new Size(800, 480);
            window.Text = "Entertainment";
            System.Windows.Forms.Label reason = new System.Windows.Forms.Label();
            reason.Visible = false;
            window.Controls.Add(reason);

            PaneBaseControl2D pane = application.DeliverPane(paneArgs) as PaneBaseControl2D;
            if (pane != null)
            {
                MenuController menuController = new MenuController();
                pane.Controller.SetUpApplicationMenu(menuController);
                pane.Controller.SetUpDialogs(menuController);
                // The shell asks for the DVD pane with autoplay when the user asks to watch a DVD.
                pane.DVDAutoPlay = paneType == ApplicationType.ApplicationMediaDVD;
            }
            if (pane == null || !pane.Available)
            {
                // The shell shows no pane that can't be given or isn't available: its notice and the reason instead.
                reason.Text = (pane == null ? string.Empty : string.Join(Environment.NewLine, pane.Notices) + Environment.NewLine)
                    + "Unavailable: " + application.GetAppUnavailableReason(paneArgs);
                reason.Dock = DockStyle.Fill;
                reason.Visible = true;
                return window;
            }
            pane.Dock = DockStyle.Fill;
            window.Controls.Add(pane);
            pane.BringToFront();
            window.Text = pane.PageTitle;
            // The shell plays with sound on.
            pane.SetMute(false);
            // The shell hands the zoom keys (-/+) to the pane shown, and Escape brings it back from full screen.
            window.KeyPreview = true;
            window.KeyDown += delegate(object sender, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Add || e.KeyCode == Keys.Subtract)
                {
                    e.Handled = pane.ZoomEvent(e.KeyCode);
                }
                else if (e.KeyCode == Keys.Escape && pane.IsFullScreen())
                {
                    pane.ReturnFromFullScreen();
                    e.Handled = true;
                }
            };
            return window;
        }
    }
}
