/*
 * Connects the entertainment application menu to a DVD/video pane, so that each menu action is
 * forwarded to the pane. The constructor keeps the pane and gives the application the pane's media
 * player. SetUpApplicationMenu must run before any handler fires: it gets the menu built with the
 * handler list, opens the main panel, resets the shuffle and repeat labels, and sets the CD/DVD
 * buttons. Most handlers call one Run method on the pane. The rest switch the visible menu panel
 * or update the local play flag.
 */
using System.Windows.Forms;

using Torrimex.Toolkit.LanguageTranslation;
using Torrimex.Toolkit.ExceptionManagement;
using Torrimex.Obdatra.Applications.Common;
using Torrimex.Obdatra.Common.UI;
using Torrimex.Obdatra.UI;


namespace Torrimex.Obdatra.Applications.Entertainment
{
    public sealed class DVDVideoController : ControllerBase
    {
        #region Local variables

        /// <summary>
        /// Every handler works through this pane, and the menu is stored on it. It is set once, in
        /// the constructor.
        /// </summary>
        private DVDVideoPaneForm _pane = null;
        /// <summary>
        /// Flipped on each play press and cleared by stop. The pane is not asked for its own state.
        /// </summary>
        private bool _playing = false;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the DVD video class.
        /// </summary>
        /// <param name="pane">The DVD/video pane</param>
        /// <param name="app">The entertainment application</param>
        public DVDVideoController(DVDVideoPaneForm pane, EntertainmentApplication app)
        {
            _pane = pane;
            // Both the application and this pane now refer to one player instance.
            app.WinMediaPlayerMain = _pane.MediaPlayer;
        }
        #endregion

        #region Application Menu Item Methods

        /// <summary>
        /// SetUpApplicationMenu
        /// </summary>
        /// <param name="menuController">The menu controller.</param>
        public override void SetUpApplicationMenu(MenuController menuController)
        {
            // The menu must exist before the SetCurrentPanel and GetButton calls below, because
            // they read it from the pane.
            _pane.ApplicationMenu = menuController.GetMenu(ApplicationMenu.ENTERTAINMENT,
                                                           GetApplicationMenuDelegates());

            // The panel name must match a panel defined in the entertainment menu, like the names
            // used in the panel-switch handlers.
            _pane.ApplicationMenu.SetCurrentPanel("MainPanel");

            //Make sure this is set to Off because when the panel is disposed and recreated the
            //shuffle and repeats need to be reset.
            _pane.ApplicationMenu.GetButton("CDPanel", "btnShuffle").AdditionalButtonText = LT.Get("Off");
            _pane.ApplicationMenu.GetButton("CDPanel", "btnRepeat").AdditionalButtonText = LT.Get("Off");

            //set Buttons
            _pane.SetCDDVDAvailable();
        }

        /// <summary>
        /// Initialises the 'ApplicationMenu' container
        /// object' delegates list.
        /// </summary>
        /// <returns>The delegates that are initiated when the items in the menu are clicked</returns>
        private System.Collections.ArrayList GetApplicationMenuDelegates()
        {
            // The list is an untyped ArrayList, so it can mix MultiChangedEventHandler entries
            // with the two scroller delegate types at the end. Adding, removing or reordering
            // entries changes the list GetMenu receives.
            System.Collections.ArrayList delegates = new System.Collections.ArrayList();

            //main panel delegates
            delegates.Add(new MultiChangedEventHandler(DummyDelegate0));
            delegates.Add(new MultiChangedEventHandler(DoPlay));
            delegates.Add(new MultiChangedEventHandler(DoStop));
            delegates.Add(new MultiChangedEventHandler(DoRepeat));
            delegates.Add(new MultiChangedEventHandler(DoDVDMenu));
            delegates.Add(new MultiChangedEventHandler(DoFullScreen));
            delegates.Add(new MultiChangedEventHandler(DoFastforward));
            delegates.Add(new MultiChangedEventHandler(DoRewind));
            delegates.Add(new MultiChangedEventHandler(DoNext));
            delegates.Add(new MultiChangedEventHandler(DoPrevious));
            delegates.Add(new MultiChangedEventHandler(DoGotoDVDTransportPanel));
            delegates.Add(new MultiChangedEventHandler(DoGotoMainPanel));

            // Scroll and shuffle come after the two panel-switch handlers.
            delegates.Add(new MultiChangedEventHandler(DoScroll));
            delegates.Add(new MultiChangedEventHandler(DoShuffle));

            //delegates for the new scroller
            delegates.Add(new ScrollerValueChangedDelegate(DoScrollerChanged));
            // The close delegate comes last. It receives the scroller value unchanged, unlike the
            // change handler.
            delegates.Add(new ScrollerValueChangedCloseDelegate(DoScrollerClosed));

            return delegates;
        }

        /// <summary>
        /// Placeholder that only shows a message box. It is the first entry in the handler list.
        /// </summary>
        private void DummyDelegate0(object sender, MultiChangedEventArgs e)
        {
            MessageBox.Show("Not Implemented Yet");
        }

        private void DoPlay(object sender, MultiChangedEventArgs e)
        {   // starts or pauses play on the DVD/video
            // The flag is flipped before the pane toggles play and pause, so two presses leave it
            // as it was.
            _playing = !_playing;
            _pane.RunPlayPause();
        }

        private void DoStop(object sender, MultiChangedEventArgs e)
        {
            if (_playing)
            {
                _playing = false;   //although will be set false within RunStopCommand, this is necessary as bug in videoplayer
            }

            // The pane gets the stop request whether or not the flag was set.
            _pane.RunStopCommand();
        }

        private void DoRepeat(object sender, MultiChangedEventArgs e)
        {
            // Only the exact string "On" turns repeat on. Any other DomainData, including "Off",
            // gives false. The same string, passed through LT.Get, becomes the button's additional
            // text.
            bool repeatOn = e.EventTemplate.DomainData == "On";

            _pane.RunRepeat(repeatOn);
            ((MultiButton)sender).AdditionalButtonText = LT.Get(e.EventTemplate.DomainData);
        }

        private void DoDVDMenu(object sender, MultiChangedEventArgs e)
        {
            _pane.RunMenu();
        }

        private void DoFullScreen(object sender, MultiChangedEventArgs e)
        {
            // Always asks for full screen (true). No handler in this class passes false.
            _pane.RunFullScreen(true);
        }

        private void DoFastforward(object sender, MultiChangedEventArgs e)
        {
            _pane.RunFForward();
        }

        private void DoRewind(object sender, MultiChangedEventArgs e)
        {
            _pane.RunRWind();
        }

        private void DoNext(object sender, MultiChangedEventArgs e)
        {
            _pane.RunNext();
        }

        private void DoPrevious(object sender, MultiChangedEventArgs e)
        {
            _pane.RunPrevious();
        }

        private void DoGotoDVDTransportPanel(object sender, MultiChangedEventArgs e)
        {
            // Shows the DVD transport panel. DoGotoMainPanel goes back to the main panel.
            _pane.ApplicationMenu.SetCurrentPanel("DVDTransportPanel");
        }

        private void DoGotoMainPanel(object sender, MultiChangedEventArgs e)
        {
            _pane.ApplicationMenu.SetCurrentPanel("MainPanel");
        }

        private void DoScroll(object sender, MultiChangedEventArgs e)
        {
            _pane.RunScroll();
        }

        private void DoScrollerChanged(object sender, NavScrollerEventArgs e)
        {
            // The scroller value is lowered by one before it is passed on. For example, value 1
            // reaches the pane as 0.
            _pane.RunScrollChanged(e.Value - 1);
        }

        private void DoScrollerClosed(object sender, NavScrollerEventArgs e)
        {
            // The raw scroller value is passed here, with no shift.
            _pane.RunScrollerClosed(e.Value);
        }

        private void DoShuffle(object sender, MultiChangedEventArgs e)
        {
            // Works like DoRepeat: only "On" enables shuffle, and the DomainData string, passed
            // through LT.Get, becomes the button label.
            bool shuffleOn = e.EventTemplate.DomainData == "On";
            _pane.RunShuffle(shuffleOn);

            ((MultiButton)sender).AdditionalButtonText = LT.Get(e.EventTemplate.DomainData);
        }
        #endregion

    }
}
