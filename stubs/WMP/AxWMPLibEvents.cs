// Stands in for the event delegates and event classes of the Windows Media Player control wrapper
// (AxWMPLib), with the fields the application reads.
namespace AxWMPLib
{
    public delegate void _WMPOCXEvents_PlayStateChangeEventHandler(object sender, _WMPOCXEvents_PlayStateChangeEvent e);

    public delegate void _WMPOCXEvents_CurrentItemChangeEventHandler(object sender, _WMPOCXEvents_CurrentItemChangeEvent e);

    public delegate void _WMPOCXEvents_CdromMediaChangeEventHandler(object sender, _WMPOCXEvents_CdromMediaChangeEvent e);

    public delegate void _WMPOCXEvents_MediaErrorEventHandler(object sender, _WMPOCXEvents_MediaErrorEvent e);

    public delegate void _WMPOCXEvents_OpenStateChangeEventHandler(object sender, _WMPOCXEvents_OpenStateChangeEvent e);

    public delegate void _WMPOCXEvents_ClickEventHandler(object sender, _WMPOCXEvents_ClickEvent e);

    public delegate void _WMPOCXEvents_MouseDownEventHandler(object sender, _WMPOCXEvents_MouseDownEvent e);

    /// <summary>
    /// The player's play state has changed.
    /// </summary>
    public class _WMPOCXEvents_PlayStateChangeEvent
    {
        /// <summary>
        /// The new state, a WMPLib.WMPPlayState number.
        /// </summary>
        public readonly int newState;

        public _WMPOCXEvents_PlayStateChangeEvent(int newState)
        {
            this.newState = newState;
        }
    }

    /// <summary>
    /// The current item has changed.
    /// </summary>
    public class _WMPOCXEvents_CurrentItemChangeEvent
    {
    }

    /// <summary>
    /// The disc in an optical drive has changed.
    /// </summary>
    public class _WMPOCXEvents_CdromMediaChangeEvent
    {
        /// <summary>
        /// The drive's number in the player's cdromCollection.
        /// </summary>
        public readonly int cdromNum;

        public _WMPOCXEvents_CdromMediaChangeEvent(int cdromNum)
        {
            this.cdromNum = cdromNum;
        }
    }

    /// <summary>
    /// A media item could not be opened.
    /// </summary>
    public class _WMPOCXEvents_MediaErrorEvent
    {
        /// <summary>
        /// The item (a WMPLib.IWMPMedia2 carrying the error).
        /// </summary>
        public readonly object pMediaObject;

        public _WMPOCXEvents_MediaErrorEvent(object pMediaObject)
        {
            this.pMediaObject = pMediaObject;
        }
    }

    /// <summary>
    /// The player has opened a media item.
    /// </summary>
    public class _WMPOCXEvents_OpenStateChangeEvent
    {
    }

    /// <summary>
    /// The player's picture was clicked.
    /// </summary>
    public class _WMPOCXEvents_ClickEvent
    {
    }

    /// <summary>
    /// A mouse button went down on the player's picture.
    /// </summary>
    public class _WMPOCXEvents_MouseDownEvent
    {
    }
}
