using System;
using Torrimex.Obdatra.Applications.Common;
using Torrimex.Obdatra.Common.UI;

namespace Torrimex.Obdatra.Applications.Entertainment
{
    #region Delegates

    /// <summary>
    /// Asks the pane to show a two-button message for the library controller.
    /// </summary>
    public delegate void ShowMessageDelegate(object sender, ShowMessageEventArgs e);

    /// <summary>
    /// Asks the pane to close the open dialog and/or open another one (the busy dialog while work runs).
    /// </summary>
    public delegate void ShowBusyPaneDelegate(object sender, ShowBusyPaneEventArgs e);

    /// <summary>
    /// Tells the pane that the library controller starts or ends a long piece of work.
    /// </summary>
    public delegate void SystemBusyDelegate(object sender, SystemBusyEventArgs e);

    /// <summary>
    /// A portable drive has been inserted.
    /// </summary>
    public delegate void DriveInsertedDelegate(object sender, DriveInsertedEventArgs e);

    /// <summary>
    /// A portable drive has been removed; it carries the same drive counts as an insert.
    /// </summary>
    public delegate void DriveRemovedDelegate(object sender, DriveInsertedEventArgs e);

    /// <summary>
    /// A dialog's view-by choice has changed and is to be saved.
    /// </summary>
    public delegate void DialogViewByChangedDelegate(object sender, DialogViewByEventArgs e);

    #endregion

    #region Event args

    /// <summary>
    /// The message, title, button texts and answer handler of a message for the pane.
    /// </summary>
    public class ShowMessageEventArgs : EventArgs
    {
        private string _message;
        private string _title;
        private string _topButtonText;
        private string _bottomButtonText;
        private NavMessageResponseDelegate _method;

        public ShowMessageEventArgs(string message, string title, string topButtonText, string bottomButtonText, NavMessageResponseDelegate method)
        {
            _message = message;
            _title = title;
            _topButtonText = topButtonText;
            _bottomButtonText = bottomButtonText;
            _method = method;
        }

        public string Message
        {
            get { return _message; }
        }

        public string Title
        {
            get { return _title; }
        }

        public string TopButtonText
        {
            get { return _topButtonText; }
        }

        public string BottomButtonText
        {
            get { return _bottomButtonText; }
        }

        /// <summary>
        /// Called with the user's answer.
        /// </summary>
        public NavMessageResponseDelegate Method
        {
            get { return _method; }
        }
    }

    /// <summary>
    /// The key of the dialog to close (empty: none) and of the dialog to open (empty: none).
    /// </summary>
    public class ShowBusyPaneEventArgs : EventArgs
    {
        private string _hideDialogKey;
        private string _showDialogKey;

        public ShowBusyPaneEventArgs(string hideDialogKey, string showDialogKey)
        {
            _hideDialogKey = hideDialogKey;
            _showDialogKey = showDialogKey;
        }

        public string HideDialogKey
        {
            get { return _hideDialogKey; }
        }

        public string ShowDialogKey
        {
            get { return _showDialogKey; }
        }
    }

    /// <summary>
    /// True while the work runs and the pane is to show itself unavailable; false when it is done.
    /// </summary>
    public class SystemBusyEventArgs : EventArgs
    {
        private bool _showUnavailable;

        public SystemBusyEventArgs(bool showUnavailable)
        {
            _showUnavailable = showUnavailable;
        }

        public bool ShowUnavailable
        {
            get { return _showUnavailable; }
        }
    }

    /// <summary>
    /// The portable drives present after an insert or a removal.
    /// </summary>
    public class DriveInsertedEventArgs : EventArgs
    {
        private int _drivesAvailable;
        private bool _hasMediaDirectories;
        private bool _currentShareOnline;

        public DriveInsertedEventArgs(int drivesAvailable, bool hasMediaDirectories, bool currentShareOnline)
        {
            _drivesAvailable = drivesAvailable;
            _hasMediaDirectories = hasMediaDirectories;
            _currentShareOnline = currentShareOnline;
        }

        /// <summary>
        /// Number of portable drives present.
        /// </summary>
        public int DrivesAvailable
        {
            get { return _drivesAvailable; }
        }

        /// <summary>
        /// True when a present drive holds the pane's media folder (Music or Video).
        /// </summary>
        public bool HasMediaDirectories
        {
            get { return _hasMediaDirectories; }
        }

        /// <summary>
        /// True when every drive whose media is in use from the library is still present.
        /// </summary>
        public bool CurrentShareOnline
        {
            get { return _currentShareOnline; }
        }
    }

    /// <summary>
    /// The state name under which a dialog's view is saved, and the view chosen.
    /// </summary>
    public class DialogViewByEventArgs : EventArgs
    {
        private string _dialogName;
        private string _dialogViewBy;

        public DialogViewByEventArgs(string dialogName, string dialogViewBy)
        {
            _dialogName = dialogName;
            _dialogViewBy = dialogViewBy;
        }

        public string DialogName
        {
            get { return _dialogName; }
        }

        public string DialogViewBy
        {
            get { return _dialogViewBy; }
        }
    }

    #endregion
}
