// Stand-in for the platform's common services (Torrimex.Obdatra.Common): application settings (product code,
// maximum video bit rate, image resource base), network availability, synthetic mouse clicks, the mouse cursor,
// and thread helpers. Settings come from the ProductCode, MaxVideoBitRate, ImageResourceBasePath,
// NetworkAvailable and CursorFeatures settings.
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Torrimex.Obdatra.Logging;
using Torrimex.Obdatra.StandIns;

namespace Torrimex.Obdatra.Common
{
    #region Application settings

    /// <summary>
    /// The product the platform runs as.
    /// </summary>
    public enum ProductCode
    {
        Classic,
        WM5Disc,
        Pocket
    }

    /// <summary>
    /// The platform's application settings.
    /// </summary>
    public static class AppSettingsHelper
    {
        private const string ProductCodeKey = "ProductCode";
        private const string MaxVideoBitRateKey = "MaxVideoBitRate";
        private const string ImageResourceBasePathKey = "ImageResourceBasePath";

        /// <summary>
        /// The product (setting ProductCode: Classic, WM5Disc or Pocket); Classic when not set.
        /// </summary>
        public static ProductCode Product
        {
            get
            {
                return (ProductCode)Enum.Parse(typeof(ProductCode), StandInSettings.Get(ProductCodeKey, ProductCode.Classic.ToString()), true);
            }
            set
            {
                StandInSettings.Set(ProductCodeKey, value.ToString());
            }
        }

        /// <summary>
        /// The highest video bit rate played without a warning (setting MaxVideoBitRate, in the unit of the
        /// video library's BitRate column); no limit when not set.
        /// </summary>
        public static int MaxVideoBitRate
        {
            get
            {
                return int.Parse(StandInSettings.Get(MaxVideoBitRateKey, int.MaxValue.ToString()));
            }
            set
            {
                StandInSettings.Set(MaxVideoBitRateKey, value.ToString());
            }
        }

        /// <summary>
        /// The prefix of the image resource names (setting ImageResourceBasePath); empty when not set.
        /// </summary>
        public static string ImageResourceBasePath
        {
            get
            {
                return StandInSettings.Get(ImageResourceBasePathKey, string.Empty);
            }
            set
            {
                StandInSettings.Set(ImageResourceBasePathKey, value);
            }
        }
    }

    #endregion

    #region Network availability

    /// <summary>
    /// Whether the network is up.
    /// </summary>
    public sealed class NetworkAvailabilityHandler
    {
        private const string NetworkAvailableKey = "NetworkAvailable";

        private static readonly NetworkAvailabilityHandler _instance = new NetworkAvailabilityHandler();

        private NetworkAvailabilityHandler()
        {
        }

        public static NetworkAvailabilityHandler Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Whether the network is available (setting NetworkAvailable: true or false); true when not set.
        /// </summary>
        public bool IsNetworkAvailable
        {
            get
            {
                return bool.Parse(StandInSettings.Get(NetworkAvailableKey, bool.TrueString));
            }
            set
            {
                StandInSettings.Set(NetworkAvailableKey, value.ToString());
            }
        }
    }

    #endregion

    #region Window messages

    /// <summary>
    /// Sends window messages to controls.
    /// </summary>
    public static class WindowMessage
    {
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;
        private const int MK_LBUTTON = 0x0001;

        private static readonly MethodInfo _wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// Clicks the left mouse button on the control at the point (x, y) of its client area: a button-down
        /// then a button-up message, handled by the control as a real click.
        /// </summary>
        public static void SendLButton(Control target, int x, int y)
        {
            IntPtr point = new IntPtr((y << 16) | (x & 0xFFFF));
            SendMessage(target, WM_LBUTTONDOWN, new IntPtr(MK_LBUTTON), point);
            SendMessage(target, WM_LBUTTONUP, IntPtr.Zero, point);
        }

        private static void SendMessage(Control target, int msg, IntPtr wParam, IntPtr lParam)
        {
            Message message = Message.Create(target.Handle, msg, wParam, lParam);
            _wndProc.Invoke(target, new object[] { message });
        }
    }

    #endregion

    #region Cursor

    /// <summary>
    /// Cursor behaviours a platform installation may have.
    /// </summary>
    [Flags]
    public enum CursorFeature
    {
        None = 0,
        /// <summary>
        /// The cursor is kept inside the application's window.
        /// </summary>
        ConstrainInApp = 1
    }

    /// <summary>
    /// Shows and hides the mouse cursor and tells which cursor features are configured.
    /// </summary>
    public sealed class CursorManager
    {
        private const string CursorFeaturesKey = "CursorFeatures";

        private static readonly CursorManager _instance = new CursorManager();

        private bool _showing = true;

        private CursorManager()
        {
        }

        public static CursorManager Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// The configured cursor features (setting CursorFeatures: feature names separated by commas); None
        /// when not set.
        /// </summary>
        public CursorFeature Features
        {
            get
            {
                return (CursorFeature)Enum.Parse(typeof(CursorFeature), StandInSettings.Get(CursorFeaturesKey, CursorFeature.None.ToString()), true);
            }
            set
            {
                StandInSettings.Set(CursorFeaturesKey, value.ToString());
            }
        }

        /// <summary>
        /// Shows or hides the mouse cursor.
        /// </summary>
        public void CursorShowing(bool showing)
        {
            if (showing == _showing)
            {
                return;
            }
            if (showing)
            {
                Cursor.Show();
            }
            else
            {
                Cursor.Hide();
            }
            _showing = showing;
        }

        public bool HasFeature(CursorFeature feature)
        {
            return (Features & feature) == feature;
        }
    }

    #endregion

    #region Threads

    /// <summary>
    /// Ends threads.
    /// </summary>
    public static class ThreadKiller
    {
        /// <summary>
        /// Aborts the thread if it is still running and clears the reference.
        /// </summary>
        public static void Kill(ref Thread thread)
        {
            if (thread != null && thread.IsAlive)
            {
                thread.Abort();
            }
            thread = null;
        }
    }

    /// <summary>
    /// Records which threads run.
    /// </summary>
    public static class ThreadMonitor
    {
        /// <summary>
        /// Writes the thread's name and id to the trace log.
        /// </summary>
        public static void LogThreadID(Thread thread)
        {
            TraceLogFilter.Default.WriteLine(TraceLevel.Verbose, "Thread \"{0}\" has id {1}", thread.Name, thread.ManagedThreadId);
        }
    }

    #endregion
}
