// Stand-in for the platform's 2D pane (Torrimex.Obdatra.Applications.Common.PaneBaseControl2D): a pane
// framed by a border, with a title, an area for its content, its menu at the side, a notice shown while
// it is unavailable, two-button messages and dialogs shown over the content.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Torrimex.Obdatra.Common.Enumerations;
using Torrimex.Obdatra.Common.UI;
using Torrimex.Obdatra.UI;

namespace Torrimex.Obdatra.Applications.Common
{
    /// <summary>
    /// A 2D pane. Inside its border (pnlBorder*), pnlPane holds the title (when ShowTitle), the menu
    /// panel pnlMenus on the right, and the derived pane's content, laid out in AvailableRegion. The
    /// pane takes the current theme when it is first shown.
    /// </summary>
    public class PaneBaseControl2D : PaneBaseControl
    {
        #region Fields

        private const int BorderWidth = 4;
        private const int TitleHeight = 40;
        private const int MenuWidth = 160;

        protected Panel pnlPane = new Panel();
        protected Panel pnlMenus = new Panel();
        protected Panel pnlBorderLeft = new Panel();
        protected Panel pnlBorderRight = new Panel();
        protected Panel pnlBorderTop = new Panel();
        protected Panel pnlBorderBottom = new Panel();

        protected NavTheme _currentTheme;
        protected NavMenu _ApplicationMenu;
        protected HelpProvider _HelpProvider = new HelpProvider();
        protected FocusManager _PaneFocusManager = new FocusManager();
        protected ApplicationType _ApplicationType;

        private readonly Label _title = new Label();
        private readonly Panel _noticePanel = new Panel();
        private readonly Label _noticeText = new Label();
        private readonly Panel _messagePanel = new Panel();
        private readonly Label _messageCaption = new Label();
        private readonly Label _messageText = new Label();
        private readonly Button _messageTopButton = new Button();
        private readonly Button _messageBottomButton = new Button();
        private readonly Dictionary<string, NavDialog> _dialogs = new Dictionary<string, NavDialog>();

        private NavMessageResponseDelegate _messageResponse;
        private NavDialog _openDialog;
        private string _pageTitle = string.Empty;
        private bool _showTitle;
        private bool _available = true;
        private string[] _notices;
        private bool _dvdAutoPlay;
        private bool _controlClicked;

        #endregion

        #region Constructor

        public PaneBaseControl2D()
        {
            SuspendLayout();

            Panel[] borders = { pnlBorderLeft, pnlBorderRight, pnlBorderTop, pnlBorderBottom };
            DockStyle[] sides = { DockStyle.Left, DockStyle.Right, DockStyle.Top, DockStyle.Bottom };
            for (int i = 0; i < borders.Length; i++)
            {
                borders[i].Dock = sides[i];
                borders[i].Width = BorderWidth;
                borders[i].Height = BorderWidth;
                borders[i].BackColor = Color.FromArgb(0, 90, 130);
                Controls.Add(borders[i]);
            }

            pnlPane.Name = "pnlPane";
            pnlPane.Dock = DockStyle.Fill;
            pnlPane.BackColor = Color.White;
            pnlPane.Paint += new PaintEventHandler(PnlPane_Paint);
            pnlPane.Layout += new LayoutEventHandler(PnlPane_Layout);
            Controls.Add(pnlPane);
            pnlPane.BringToFront();

            _title.Dock = DockStyle.Top;
            _title.Height = TitleHeight;
            _title.Font = new Font("Arial", 16F, FontStyle.Bold);
            _title.TextAlign = ContentAlignment.MiddleLeft;
            _title.BackColor = Color.FromArgb(0, 150, 195);
            _title.ForeColor = Color.White;
            _title.Visible = false;
            pnlPane.Controls.Add(_title);

            pnlMenus.Name = "pnlMenus";
            pnlMenus.Dock = DockStyle.Right;
            pnlMenus.Width = MenuWidth;
            pnlMenus.BackColor = Color.FromArgb(225, 235, 240);
            pnlPane.Controls.Add(pnlMenus);

            _noticeText.Dock = DockStyle.Fill;
            _noticeText.Font = new Font("Arial", 18F, FontStyle.Bold);
            _noticeText.TextAlign = ContentAlignment.MiddleCenter;
            _noticePanel.Controls.Add(_noticeText);
            _noticePanel.BackColor = Color.FromArgb(240, 240, 240);
            _noticePanel.Visible = false;
            pnlPane.Controls.Add(_noticePanel);

            _messageBottomButton.Dock = DockStyle.Bottom;
            _messageBottomButton.Height = 48;
            _messageBottomButton.Click += new EventHandler(MessageBottomButton_Click);
            _messageTopButton.Dock = DockStyle.Bottom;
            _messageTopButton.Height = 48;
            _messageTopButton.Click += new EventHandler(MessageTopButton_Click);
            _messageText.Dock = DockStyle.Fill;
            _messageText.Font = new Font("Arial", 14F);
            _messageText.TextAlign = ContentAlignment.MiddleCenter;
            _messageCaption.Dock = DockStyle.Top;
            _messageCaption.Height = TitleHeight;
            _messageCaption.Font = new Font("Arial", 16F, FontStyle.Bold);
            _messageCaption.TextAlign = ContentAlignment.MiddleCenter;
            _messagePanel.Controls.Add(_messageText);
            _messagePanel.Controls.Add(_messageCaption);
            _messagePanel.Controls.Add(_messageTopButton);
            _messagePanel.Controls.Add(_messageBottomButton);
            _messagePanel.BackColor = Color.FromArgb(255, 250, 230);
            _messagePanel.BorderStyle = BorderStyle.FixedSingle;
            _messagePanel.Visible = false;
            pnlPane.Controls.Add(_messagePanel);

            ResumeLayout(false);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The pane's application menu, shown in pnlMenus (while a dialog is open, the dialog's menu
        /// is shown instead).
        /// </summary>
        public NavMenu ApplicationMenu
        {
            get { return _ApplicationMenu; }
            set
            {
                _ApplicationMenu = value;
                if (_openDialog == null)
                {
                    ShowMenu(value);
                }
            }
        }

        public string PageTitle
        {
            get { return _pageTitle; }
            set
            {
                _pageTitle = value;
                UpdateTitle();
            }
        }

        public bool ShowTitle
        {
            get { return _showTitle; }
            set
            {
                _showTitle = value;
                _title.Visible = value;
                LayoutOverlays();
            }
        }

        /// <summary>
        /// False covers the content with the Notices and greys the menu.
        /// </summary>
        public bool Available
        {
            get { return _available; }
            set
            {
                _available = value;
                if (_ApplicationMenu != null)
                {
                    _ApplicationMenu.Available = value;
                }
                UpdateNotices();
            }
        }

        /// <summary>
        /// The lines shown while the pane is unavailable.
        /// </summary>
        public string[] Notices
        {
            get { return _notices; }
            set
            {
                _notices = value;
                UpdateNotices();
            }
        }

        /// <summary>
        /// The part of pnlPane left for the content: below the title (when shown), left of the menu.
        /// </summary>
        public Rectangle AvailableRegion
        {
            get
            {
                int paneWidth = ClientSize.Width - pnlBorderLeft.Width - pnlBorderRight.Width;
                int paneHeight = ClientSize.Height - pnlBorderTop.Height - pnlBorderBottom.Height;
                int top = _showTitle ? TitleHeight : 0;
                return new Rectangle(0, top, Math.Max(0, paneWidth - MenuWidth), Math.Max(0, paneHeight - top));
            }
        }

        /// <summary>
        /// True while the shell holds the pane without showing it.
        /// </summary>
        public bool PaneIsInCache
        {
            get { return Parent == null || !Visible; }
        }

        /// <summary>
        /// Whether the pane is shown inside its border (always, in this shell).
        /// </summary>
        public bool BorderVisible
        {
            get { return true; }
        }

        /// <summary>
        /// Set when a control of the pane that takes no focus (a video surface) was clicked.
        /// </summary>
        public bool ControlClicked
        {
            get { return _controlClicked; }
            set { _controlClicked = value; }
        }

        public virtual bool DVDAutoPlay
        {
            get { return _dvdAutoPlay; }
            set { _dvdAutoPlay = value; }
        }

        /// <summary>
        /// The mode the theme draws the pane's controls in.
        /// </summary>
        protected virtual UIMode PaneMode
        {
            get { return UIMode.Mode_2D; }
        }

        #endregion

        #region Methods

        public FocusManager GetFocusManager()
        {
            return _PaneFocusManager;
        }

        public void SetHelpTopic(string topic)
        {
            _HelpProvider.SetHelpKeyword(this, topic);
            _HelpProvider.SetHelpNavigator(this, HelpNavigator.Topic);
        }

        /// <summary>
        /// Shows a message over the content with two buttons (no bottom button when its text is null);
        /// the answer goes to the callback (Confirmed: the top button).
        /// </summary>
        public void ShowMessage(string message, string title, string topButtonText, string bottomButtonText, NavMessageResponseDelegate callback)
        {
            _messageResponse = callback;
            _messageCaption.Text = title;
            _messageText.Text = message;
            _messageTopButton.Text = topButtonText;
            _messageBottomButton.Text = bottomButtonText;
            _messageBottomButton.Visible = (bottomButtonText != null);
            _messagePanel.Bounds = AvailableRegion;
            _messagePanel.Visible = true;
            _messagePanel.BringToFront();
            pnlMenus.Enabled = false;
        }

        /// <summary>
        /// Shows a message over the content with a Return button that closes it.
        /// </summary>
        public void ShowMessageReturn(string message, string title)
        {
            ShowMessage(message, title, "Return", null, null);
        }

        /// <summary>
        /// Adds a dialog the pane can open by its key.
        /// </summary>
        public void RegisterDialog(NavDialog dialog)
        {
            _dialogs[dialog.Key] = dialog;
            dialog.Visible = false;
            pnlPane.Controls.Add(dialog);
        }

        /// <summary>
        /// Shows the registered dialog over the content, with its menu and title (closing any other).
        /// </summary>
        public void OpenDialog(string key)
        {
            NavDialog dialog = _dialogs[key];
            if (_openDialog != null && _openDialog != dialog)
            {
                _openDialog.Visible = false;
            }
            _openDialog = dialog;
            dialog.Bounds = AvailableRegion;
            dialog.Visible = true;
            dialog.BringToFront();
            ShowMenu(dialog.DialogMenu);
            UpdateTitle();
        }

        /// <summary>
        /// Hides the open dialog and brings back the pane's menu and title.
        /// </summary>
        public void CloseDialog()
        {
            if (_openDialog != null)
            {
                _openDialog.Visible = false;
                _openDialog = null;
            }
            ShowMenu(_ApplicationMenu);
            UpdateTitle();
        }

        /// <summary>
        /// Called by the shell when the pane becomes the one shown.
        /// </summary>
        public virtual void ActivatePane()
        {
        }

        /// <summary>
        /// Called by the shell when the interface mode changes.
        /// </summary>
        public virtual void AppUIModeChanged(UIMode newMode)
        {
        }

        /// <summary>
        /// A zoom key (+/-) pressed while the pane is shown; true when the pane used it.
        /// </summary>
        public virtual bool ZoomEvent(Keys keyCode)
        {
            return false;
        }

        public virtual void SetMute(bool muteOn)
        {
        }

        /// <summary>
        /// Called by the shell before another pane plays sound.
        /// </summary>
        public virtual void PausePlaybackIfPlaying()
        {
        }

        /// <summary>
        /// Called by the shell when that other pane is done.
        /// </summary>
        public virtual void ResumePlaybackIfPaused()
        {
        }

        public virtual bool IsFullScreen()
        {
            return false;
        }

        public virtual void ReturnFromFullScreen()
        {
        }

        /// <summary>
        /// How the shell shows this pane's menu indicator.
        /// </summary>
        protected virtual MenuIndicatorMode UseMenuIndicator()
        {
            return MenuIndicatorMode.Grey;
        }

        /// <summary>
        /// Applies _currentTheme to the pane; derived panes hand it on to their controls.
        /// </summary>
        protected virtual void RefreshTheme()
        {
            LayoutOverlays();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (_currentTheme == null)
            {
                _currentTheme = NavTheme.Current;
                RefreshTheme();
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            LayoutOverlays();
        }

        private void ShowMenu(NavMenu menu)
        {
            pnlMenus.Controls.Clear();
            if (menu != null)
            {
                menu.Dock = DockStyle.Fill;
                pnlMenus.Controls.Add(menu);
            }
        }

        private void UpdateTitle()
        {
            _title.Text = (_openDialog != null) ? _openDialog.DialogTitle : _pageTitle;
        }

        private void UpdateNotices()
        {
            _noticeText.Text = (_notices == null) ? string.Empty : string.Join(Environment.NewLine, _notices);
            _noticePanel.Visible = !_available;
            if (!_available)
            {
                _noticePanel.Bounds = AvailableRegion;
                _noticePanel.BringToFront();
            }
        }

        private void CloseMessage(bool confirmed)
        {
            _messagePanel.Visible = false;
            pnlMenus.Enabled = true;
            NavMessageResponseDelegate callback = _messageResponse;
            _messageResponse = null;
            if (callback != null)
            {
                callback(this, new NavMessageResponseEventArgs(confirmed));
            }
        }

        private void MessageTopButton_Click(object sender, EventArgs e)
        {
            CloseMessage(true);
        }

        private void MessageBottomButton_Click(object sender, EventArgs e)
        {
            CloseMessage(false);
        }

        /// <summary>
        /// The pane's backdrop is dark (the application's transparent notices are white); its controls
        /// keep the white they take from pnlPane.
        /// </summary>
        private void PnlPane_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(Color.FromArgb(20, 30, 40));
        }

        /// <summary>
        /// The menu stays over the content, which a pane may size to the whole of pnlPane (a video).
        /// </summary>
        private void PnlPane_Layout(object sender, LayoutEventArgs e)
        {
            if (pnlMenus.Parent == pnlPane && pnlPane.Controls.GetChildIndex(pnlMenus) != 0)
            {
                pnlMenus.BringToFront();
            }
        }

        /// <summary>
        /// Keeps the notice, message and open dialog over the content region.
        /// </summary>
        private void LayoutOverlays()
        {
            Rectangle region = AvailableRegion;
            _noticePanel.Bounds = region;
            _messagePanel.Bounds = region;
            if (_openDialog != null)
            {
                _openDialog.Bounds = region;
            }
        }

        #endregion
    }
}
