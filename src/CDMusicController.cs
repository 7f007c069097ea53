/*
 * Drives the CD music pane from the application menu. The constructor hooks the pane's disc and
 * ripping events, reads the media server name from the library path, and starts a UI timer that
 * advances the playback clock. SetUpApplicationMenu builds the menu from the handler list and
 * restores shuffle and repeat from the cached state table; the shuffle and repeat handlers write
 * those values back. Handlers share two fields: _currentScreen picks which grid the scroller
 * drives, and _recording tracks the record button's toggle. Each track that finishes ripping is
 * added to the library, tagged, and handed to the media player.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using WMPLib;
using Torrimex.Obdatra.DataCaching;
using Torrimex.Obdatra.Applications.Entertainment.Common.CDInformation;
using Torrimex.Obdatra.Applications.Entertainment.Command;
using Torrimex.Obdatra.Applications.Entertainment.CDRipper;
using Torrimex.Obdatra.Applications.Entertainment.HDMDataCacheAccessors;
using Torrimex.Obdatra.Applications.Common;
using Torrimex.Obdatra.Data.LocalData;
using Torrimex.Obdatra.EventMediator;
using Torrimex.Obdatra.SetupProperties;
using Torrimex.Toolkit.LanguageTranslation;
using Torrimex.Obdatra.UI;
using Torrimex.Obdatra.Common.Messages;
using Torrimex.Obdatra.Common.UI;
using Torrimex.Toolkit.DateTimeProvider;
using ButtonState = Torrimex.Obdatra.Common.UI.ButtonState;

namespace Torrimex.Obdatra.Applications.Entertainment
{
    /// <summary>
    /// Summary description for CDMusicController.
    /// </summary>
    public sealed class CDMusicController : ControllerBase
    {
        private CDMusicPaneForm _pane;
        private EntertainmentApplication _app; 
        
        /// <summary>
        /// Switched by DoGoToRecordCD and DoReturn. It decides whether the scroller handlers target
        /// the play grid or the record grid, and the timer updates progress only while it is
        /// PlayCD.
        /// </summary>
        private DisplayScreen _currentScreen = DisplayScreen.PlayCD;
        private System.Windows.Forms.Timer cdUpdateTimer;

        private string _MediaServer = string.Empty;
        /// <summary>
        /// True while a rip is requested or running. DoRecord flips it on each press, and the paths
        /// shown that refuse or end a recording set it back to false, so the next press starts
        /// again.
        /// </summary>
        private bool _recording;
        private EditLibraryController _LibraryController;

        public CDMusicController(CDMusicPaneForm pane, EntertainmentApplication app)
        {
            _pane = pane;
            
            _LibraryController = new EditLibraryController(_pane);

            _pane.Controller = this;
            _pane.CDMediaChanged+=new CDMediaChangedDelegate(_pane_CDMediaChanged);
            _pane.CDRecordingFinished+=new CDRecordingFinishedDelegate(_pane_CDRecordingFinished);
            _pane.CDRecordStarted+=new CDRecordStartedDelegate(_pane_CDRecordStarted);
            _pane.CDRecordTrackFinished+=new CDRecordTrackFinishedDelegate(_pane_CDRecordTrackFinished);
            _app = app;

            // Register with the evt manager
            EventMediatorFacade.Subscribe(this, true);

            
            // Work out the Media server       
            if (GlobalProperties.Instance.EntertainmentMusicLibraryLocation != null && GlobalProperties.Instance.EntertainmentMusicLibraryLocation != string.Empty)
            {
                // For a UNC path such as \\host\share\music, splitting on backslashes gives "",
                // "", "host", "share", "music", so element 2 is the server name. A path that
                // splits into fewer than three parts leaves _MediaServer empty.
                string[] ServLoc = GlobalProperties.Instance.EntertainmentMusicLibraryLocation.Split('\\');
                if (ServLoc != null && ServLoc.Length > 2)
                    _MediaServer = ServLoc[2];
            }

            
            // StartTimer reads _app.UpdateTimerInterval, so it must run after _app is assigned
            // above.
            StartTimer();
        }

        public override void SetUpApplicationMenu(MenuController menuController)
        {
            _pane.ApplicationMenu = menuController.GetMenu(ApplicationMenu.Entertainment_CDPlayer, GetApplicationMenuDelegates());
            // Child index 0 of the shuffle and repeat buttons is the On choice and 1 is Off. The
            // index starts at Off and moves to 0 only when the stored value is exactly "On".
            int startIndex = 1;

            // Initial setting of Shuffle
            string stateValue = GetStateSetting("CDShuffle");

            // A missing state row comes back as an empty string, which is treated as Off so the
            // button text is never blank.
            if (stateValue == string.Empty)
                stateValue = "Off";
            if (stateValue == "On")
            {
                startIndex = 0; // On setting
                _pane.DoShuffle(true);
            }
            _pane.ApplicationMenu.GetButton("MainPanel", "btnShuffle").AdditionalButtonText = stateValue;
            _pane.ApplicationMenu.GetButton("MainPanel", "btnShuffle").CurrentSelectedChildIndex = startIndex;

            // startIndex may still be 0 from the shuffle step, so the repeat branch sets it
            // explicitly in both cases.
            stateValue = GetStateSetting("CDRepeat");
            if (stateValue == string.Empty)
                stateValue = "Off";
            if(stateValue == "On")
            {
                startIndex = 0; // On setting
                _pane.IssueCommand(new Repeat(true));
            }
            else
                startIndex = 1;
            
            _pane.ApplicationMenu.GetButton("MainPanel", "btnRepeat").AdditionalButtonText = stateValue;
            _pane.ApplicationMenu.GetButton("MainPanel", "btnRepeat").CurrentSelectedChildIndex = startIndex;

            // Set the current panel & Off/On
            _pane.ApplicationMenu.SetCurrentPanel("MainPanel");


            // Set for scroll bar initial state
            if (_pane._CDGrid.RowCount * _pane._CDGrid.RowHeight > _pane._CDGrid.Height)
                EnableDisableCDButtons(_pane.IsCDPresent(), false, true);
            else
                EnableDisableCDButtons(_pane.IsCDPresent(), false, false);

            // When the pane reports itself unavailable, the whole menu is hidden too.
            if (!_pane.Available)
                _pane.ApplicationMenu.Available = false;
        }

        /// <summary>
        /// This is a Windows Forms timer, so ticks run on the UI thread and can touch the pane
        /// directly. An exception during setup is caught and ignored, which leaves no timer
        /// running.
        /// </summary>
        private void StartTimer()
        {
            try
            {
                // Set up the timer to check that the CD drive has not be taken off the system
                cdUpdateTimer = new System.Windows.Forms.Timer();
                cdUpdateTimer.Interval = _app.UpdateTimerInterval;
                cdUpdateTimer.Tick +=new EventHandler(cdUpdateTimer_Tick);
                cdUpdateTimer.Enabled = true;
            }
            catch{}
        }

        private void cdUpdateTimer_Tick(object sender, EventArgs e)
        {
            // Progress advances only on the play screen while the player is in Play, so the clock
            // stays still while paused, stopped or on the record screen.
            if (_currentScreen == DisplayScreen.PlayCD && _pane.PlayerState == Common.PlayerMode.Play)
            {
                _pane.UpdateProgressionTimer();
            }
        }

        private ArrayList GetApplicationMenuDelegates()
        {		
            // This list is handed to menuController.GetMenu in SetUpApplicationMenu. Besides the
            // CD buttons it carries the DVD handlers (menu, full screen, seek, chapter and panel
            // switches) and the scroller's change and close callbacks.
            ArrayList RetVal = new ArrayList();
			RetVal.Add(new MultiChangedEventHandler(DoStop));
            RetVal.Add(new MultiChangedEventHandler(DoPlay));
            RetVal.Add(new MultiChangedEventHandler(DoScroll));
            RetVal.Add(new MultiChangedEventHandler(DoNext));
            RetVal.Add(new MultiChangedEventHandler(DoPrevious));
            RetVal.Add(new MultiChangedEventHandler(DoShuffle));
            RetVal.Add(new MultiChangedEventHandler(DoRepeat));
            RetVal.Add(new MultiChangedEventHandler(DoGoToRecordCD));
            RetVal.Add(new MultiChangedEventHandler(DoRecord));
            RetVal.Add(new ScrollerValueChangedDelegate(DoScrollerChanged));
            RetVal.Add(new ScrollerValueChangedCloseDelegate(DoScrollerClosed));
            RetVal.Add(new MultiChangedEventHandler(DoReturn));
            RetVal.Add(new MultiChangedEventHandler(DoDVDMenu));
			RetVal.Add(new MultiChangedEventHandler(DoFullScreen));
			RetVal.Add(new MultiChangedEventHandler(DoFastforward));
			RetVal.Add(new MultiChangedEventHandler(DoRewind));
			RetVal.Add(new MultiChangedEventHandler(DoNextDVDChapter));
		    RetVal.Add(new MultiChangedEventHandler(DoPreviousDVDChapter));
			RetVal.Add(new MultiChangedEventHandler(DoGotoDVDTransportPanel));
			RetVal.Add(new MultiChangedEventHandler(DoGotoMainDVDPanel));

		    return RetVal;
        }

        /// <summary>
        /// Sets the CD buttons on both MainPanel and RecordCDPanel; each lookup is null-checked, so
        /// a button a panel lacks is skipped. With a disc present, the main scroll button follows
        /// scrollerNeeded while the record panel's scroll button is always on. With no disc, all of
        /// them are off.
        /// </summary>
        private void EnableDisableCDButtons(bool CDPresent, bool CDPlaying, bool scrollerNeeded)
        {
            MultiButton playButton = _pane.ApplicationMenu.GetButton("MainPanel", "btnPlay");
            MultiButton nextButton = _pane.ApplicationMenu.GetButton("MainPanel", "btnNext");
            MultiButton previousButton = _pane.ApplicationMenu.GetButton("MainPanel", "btnPrevious");
            MultiButton scrollButton = _pane.ApplicationMenu.GetButton("MainPanel", "btnScroll");
            MultiButton recordButton = _pane.ApplicationMenu.GetButton("MainPanel", "btnRecordCD");
            
            MultiButton regScrollBtn = _pane.ApplicationMenu.GetButton("RecordCDPanel", "btnScroll");
            MultiButton regRecordBtn = _pane.ApplicationMenu.GetButton("RecordCDPanel", "btnRecord");

            if (CDPresent == true)
            {
                if (playButton != null)
                    playButton.State = ButtonState.On;
                if (nextButton != null)
                    nextButton.State = ButtonState.On;
                if (previousButton != null)
                    previousButton.State = ButtonState.On;
                if (scrollButton != null)
                {
                    if (scrollerNeeded == true)
                        scrollButton.State = ButtonState.On;
                    else
                        scrollButton.State = ButtonState.Off;
                }
                if (recordButton != null)
                    recordButton.State = ButtonState.On;
                if (regScrollBtn != null)
                    regScrollBtn.State = ButtonState.On;
                if (regRecordBtn != null)
                    regRecordBtn.State = ButtonState.On;
            }
            else
            {
                if (playButton != null)
                    playButton.State = ButtonState.Off;
                if (nextButton != null)
                    nextButton.State = ButtonState.Off;
                if (previousButton != null)
                    previousButton.State = ButtonState.Off;
                if (scrollButton != null)
                    scrollButton.State = ButtonState.Off;
                if (recordButton != null)
                    recordButton.State = ButtonState.Off;
                if (regScrollBtn != null)
                    regScrollBtn.State = ButtonState.Off;
                if (regRecordBtn != null)
                    regRecordBtn.State = ButtonState.Off;
            }
        }

        /// <summary>
        /// Checks album, then artist, then genre, and stops at the first failure. On failure it
        /// shows a message, clears _recording so DoRecord's toggle resets, and returns false. A
        /// value fails if it is empty or starts with "Unknown"; the length test keeps Substring
        /// from throwing on short text. So "Unknown Album" fails while "Unk" passes.
        /// </summary>
        private bool CheckRequiredInformation()
        {
            // Check that we have all the information
            if (_pane.CDRecordControl.Album == string.Empty || (_pane.CDRecordControl.Album.Length >= 7 && _pane.CDRecordControl.Album.Substring(0, 7) == "Unknown"))
            {
                _recording = false;
                _pane.ShowMessageReturn("You must enter an album name", "Required Information");
                return false;
            }
            else if (_pane.CDRecordControl.Artist == string.Empty || (_pane.CDRecordControl.Artist.Length >= 7 && _pane.CDRecordControl.Artist.Substring(0, 7) == "Unknown"))
            {
                _recording = false;
                _pane.ShowMessageReturn("You must enter an artist name", "Required Information");
                return false;
            }
            else if (_pane.CDRecordControl.Genre == string.Empty || (_pane.CDRecordControl.Genre.Length >= 7 && _pane.CDRecordControl.Genre.Substring(0, 7) == "Unknown"))
            {
                _recording = false;
                _pane.ShowMessageReturn("You must enter genre", "Required Information");
                return false;
            }

            return true;
        }
    
        private void SetControlsForRecording(bool recording)
        {
            // These lookups take no panel name and are used without null checks. The record
            // panel's instruction label is hidden while ripping.
            MultiButton scrollButton = _pane.ApplicationMenu.GetButton("btnScroll");
            MultiButton returnButton = _pane.ApplicationMenu.GetButton("btnReturn");
           
            MultiButton recordButton = _pane.ApplicationMenu.GetButton("btnRecord");
            Label recordInstructions = (Label)_pane.ApplicationMenu.GetControl("RecordCDPanel", "lblRecordInstructions");
          
            if(recording == true)
            {
                scrollButton.State = ButtonState.Off;
                returnButton.State = ButtonState.Off;
                // While ripping, the record button's caption changes to Stop so the same button
                // can end the rip. DoRecord reads _recording to tell which action a press means.
                recordButton.Text = LT.Get("Stop");
                recordInstructions.Visible = false;
            }
            else
            {
                scrollButton.State = ButtonState.On;
                returnButton.State = ButtonState.On;
                recordButton.Text = LT.Get("Record|Selected|Tracks");
                recordInstructions.Visible = true;
                // Resetting the marker to 0 clears the progress shown from the last rip.
                _pane.SetRecordProgressMarker(0);
            }            
          
            // Processes pending window messages so the new button states and caption are painted
            // before the caller goes on to start or stop the rip.
            Application.DoEvents();
        }
        
        /// <summary>
        /// Lower-cases artist and album before asking the library controller whether this CD is
        /// already there. DoRecord uses the answer to decide whether to ask the user before
        /// ripping.
        /// </summary>
        private bool CDInLibrary()
        {
            string artist = _pane.CDRecordControl.Artist.ToLower();
            string album = _pane.CDRecordControl.Album.ToLower();
           
            return _LibraryController.CDInLibrary(artist, album);			
        }

        /// <summary>
        /// Gets the specified state value
        /// </summary>
        /// <param name="stateName"></param>
        /// <returns></returns>
        private string GetStateSetting(string stateName)
        {
            // Get a lock on the data table
            EntertainmentState state = DataCache.Instance.GetDataSet(typeof(EntertainmentState)) as EntertainmentState;

            // The cached data set is shared, so the row lookup runs under a lock on that object. A
            // missing row falls through to string.Empty, which callers read as Off.
            lock (state)
            {
                EntertainmentState.StateRow stRecord;

                stRecord = state.State.FindByStateName(stateName);

                if (stRecord != null)
                    return stRecord.StateValue;
            }

            return string.Empty;
        }


        #region Delegates
        private void DummyDelegate0(object sender, MultiChangedEventArgs e)
        {
            MessageBox.Show("Not Implemented Yet");
        }

        private void DoPlay(object sender, MultiChangedEventArgs e)
        {
            _pane.PlayButtonClick();
        }

		private void DoStop(object sender, MultiChangedEventArgs e)
		{
			_pane.RunStopCommand();
		}
	
        private void DoNext(object sender, MultiChangedEventArgs e)
        {
            _pane.RunForwardButtonClick();
        }

        private void DoPrevious(object sender, MultiChangedEventArgs e)
        {
            _pane.RunBackButtonClick();
        }

        private void DoShuffle(object sender, MultiChangedEventArgs e)
	    {
	        // DomainData carries the chosen child value; only exactly "On" enables shuffle, and
	        // any other value turns it off. The value is saved under CDShuffle, where
	        // SetUpApplicationMenu reads it on the next start, and is shown as the button's extra
	        // text.
	        bool turnOn = (e.EventTemplate.DomainData == "On");
	        _pane.DoShuffle(turnOn);
	        
	        DataCache.Instance.AccessDataCache(new UpdateState("CDShuffle", e.EventTemplate.DomainData));
	        ((MultiButton)sender).AdditionalButtonText = LT.Get(e.EventTemplate.DomainData);
	    }
	    
        private void DoRepeat(object sender, MultiChangedEventArgs e)
        {
            // Same pattern as shuffle, saved under CDRepeat.
            bool turnOn = (e.EventTemplate.DomainData == "On");
                    
            _pane.IssueCommand(new Repeat(turnOn));
            
            DataCache.Instance.AccessDataCache(new UpdateState("CDRepeat", e.EventTemplate.DomainData));
            ((MultiButton)sender).AdditionalButtonText = LT.Get(e.EventTemplate.DomainData);
        }

        /// <summary>
        /// Callback from the "already recorded" prompt. Yes starts ripping just as DoRecord would;
        /// No clears _recording so the next press counts as a fresh start.
        /// </summary>
        void OnTracksAlreadyRecorded(object sender, NavMessageResponseEventArgs e)
        {
            if(e.Confirmed == true)
            {
                SetControlsForRecording(true);
                _pane.RecordSelectedTracks();
            }
            else
                _recording = false;
        }

        private void DoRecord(object sender, MultiChangedEventArgs e)
        {
            // Example: the first press sets _recording true and, if the required fields pass and
            // the CD is not in the library, starts ripping. The second press sets it false and
            // stops. If the check fails or the prompt is declined, _recording is reset to false so
            // the next press starts again.
            _recording = !_recording;

            if(_recording == true)
            {
                if(CheckRequiredInformation() == true)
                {
                    if(CDInLibrary() == true)
                    {
		    			// Ripping waits for the user's answer, which OnTracksAlreadyRecorded
		    			// handles.
		    			_pane.ShowMessage("One or more tracks from this CD have already been recorded. Record anyway?", "Library Already Contains CD", LT.Get("Yes"), LT.Get("No"), new NavMessageResponseDelegate(OnTracksAlreadyRecorded));
                    }
                    else
                    {
                        // Controls are switched first; SetControlsForRecording pumps messages so
                        // they repaint before ripping starts.
                        SetControlsForRecording(true);
				        _pane.RecordSelectedTracks();
                    }
                }
            }
            else
            {
                SetControlsForRecording(false);
                _pane.StopRecording();
            }
        }
        
        private void DoGoToRecordCD(object sender, MultiChangedEventArgs e)
        {
            // RecordMode and _currentScreen must change together, because the scroller handlers
            // and the timer read _currentScreen, not the pane.
            _pane.RecordMode = true;
            _currentScreen = DisplayScreen.RecordCD;

            _pane.ApplicationMenu.SetCurrentPanel("RecordCDPanel");
            _pane.DoRecordCD();
        }

        private void DoReturn(object sender, MultiChangedEventArgs e)
        {
            _pane.RecordMode = false;
            _currentScreen = DisplayScreen.PlayCD;

            _pane.ApplicationMenu.SetCurrentPanel("MainPanel");
            _pane.DoReturnToPlayCD();
        }
        
        /// <summary>
        /// The scroller value is one-based, since DoScroll sets it to the top row index plus one,
        /// so 1 is subtracted. For example, value 5 puts row index 4 at the top.
        /// </summary>
        private void DoScrollerChanged(object sender, NavScrollerEventArgs e)
        {
            if(_currentScreen == DisplayScreen.PlayCD)
                _pane._CDGrid.ScrollToRowIndex(e.Value - 1);
            else
                _pane.CDRecordControl._recordGrid.ScrollToRowIndex(e.Value - 1);
        }
        
        /// <summary>
        /// Closing the scroller returns to the panel of whichever screen was active when it opened.
        /// </summary>
        private void DoScrollerClosed(object sender, NavScrollerEventArgs e)
        {
            if(_currentScreen == DisplayScreen.PlayCD)
                _pane.ApplicationMenu.SetCurrentPanel("MainPanel");	
            else
                _pane.ApplicationMenu.SetCurrentPanel("RecordCDPanel");
        }

        private void DoScroll(object sender, MultiChangedEventArgs e)
        {
            _pane.ApplicationMenu.SetCurrentPanel("NavScrollBar");
            NavScroller scroller = (NavScroller)_pane.ApplicationMenu.GetControl("NavScroller");
            
            if(_currentScreen == DisplayScreen.PlayCD)
            {
                // LargeChange is the number of whole rows that fit, by integer division; for
                // example, a 300-pixel grid with 30-pixel rows pages by 10. Maximum is the row
                // count.
                scroller.LargeChange = _pane._CDGrid.Height / _pane._CDGrid.RowHeight;
                scroller.Maximum = _pane._CDGrid.RowCount;
                scroller.Value = _pane._CDGrid.CurrentTopRowIndex + 1;
            }
            else
            {
                scroller.LargeChange = _pane.CDRecordControl._recordGrid.Height / _pane.CDRecordControl._recordGrid.RowHeight;
                scroller.Maximum = _pane.CDRecordControl._recordGrid.RowCount;
                scroller.Value = _pane.CDRecordControl._recordGrid.CurrentTopRowIndex + 1;
            }
        }

        private void DoDVDMenu(object sender, MultiChangedEventArgs e)
        {
           _pane.RunDVDMenuClick();
        }
        
        private void DoFullScreen(object sender, MultiChangedEventArgs e)
        {
           _pane.RunFullScreenClick();
        }
        private void DoFastforward(object sender, MultiChangedEventArgs e)
        {
            _pane.RunFastForwardClick();         
        }
        private void DoRewind(object sender, MultiChangedEventArgs e)
        {
            _pane.RunRewindClick();         
        }
        /// <summary>
        /// Chapter stepping uses the same pane calls as the CD Next and Previous buttons.
        /// </summary>
        private void DoNextDVDChapter(object sender, MultiChangedEventArgs e)
        {
            _pane.RunForwardButtonClick();         
        }
        private void DoPreviousDVDChapter(object sender, MultiChangedEventArgs e)
        {
            _pane.RunBackButtonClick();         
        }
        private void DoGotoDVDTransportPanel(object sender, MultiChangedEventArgs e)
        {
            _pane.ApplicationMenu.SetCurrentPanel("DVDTransportPanel");
        }
        private void DoGotoMainDVDPanel(object sender, MultiChangedEventArgs e)
        {
            _pane.ApplicationMenu.SetCurrentPanel("DVDPanel");
        }

        private void _pane_CDMediaChanged(object sender, CDMediaChangedEventArgs e)
        {			
            bool scrollerNeeded = false;
            
            // The scroller is needed only when all rows together are taller than the grid. For
            // example, 12 rows of 30 pixels (360) in a 300-pixel grid need it, while 10 rows do
            // not.
            if (_pane._CDGrid.RowCount * _pane._CDGrid.RowHeight > _pane._CDGrid.Height)
                scrollerNeeded = true;
 
            // Inserted and Present both enable the buttons and Removed disables them; any other
            // state leaves them unchanged.
            switch (e.DiscState)
            {
                case CDState.Inserted:
                    EnableDisableCDButtons(true, true, scrollerNeeded);
                    break;
                case CDState.Removed:
                    EnableDisableCDButtons(false, false, scrollerNeeded);
                    break;
                case CDState.Present:
                    EnableDisableCDButtons(true, false, scrollerNeeded);
                    break;
            }

        }

        private void _pane_CDRecordingFinished(object sender, EventArgs e)
        {
            _recording = false;
    	    SetControlsForRecording(false);
        }

        /// <summary>
        /// Starting a rip stops playback first.
        /// </summary>
        private void _pane_CDRecordStarted(object sender, EventArgs e)
        {
            _pane.RunStopCommand();
        }

        private void _pane_CDRecordTrackFinished(object sender, RipperProgressChangedEventArgs e)
        {
            // Each ripped track goes into the library with its collection name built as
            // Album(Artist), for example "Blue(Band)". Its tags are then written into the output
            // file, and the file is added to the media player.
            _LibraryController.AddTrackToMusicLibrary(e.Track.Album, e.Track.Artist, e.Track.Genre, e.Track.Publisher, e.Track.Year,
                    e.Track.RelativeFilePath, e.Track.Album + "(" + e.Track.Artist + ")", e.Track.ImageFilePathSmall, e.Track.ImageFilePathLarge,
                    e.Track.Title, e.Track.Artist, e.Track.Genre, e.Track.RelativeFilePath, e.Track.TrackDuration, string.Empty, string.Empty, e.Track.TrackNumber,
                    e.Track.TrackSeconds, false, true);
            
            // Write header info to file
            _LibraryController.WriteHeaderInfo(e.Track.Destination, "Title", e.Track.Title);
            _LibraryController.WriteHeaderInfo(e.Track.Destination, "WM/AlbumTitle", e.Track.Album);
            _LibraryController.WriteHeaderInfo(e.Track.Destination, "WM/AlbumArtist", e.Track.Artist);
            _LibraryController.WriteHeaderInfo(e.Track.Destination, "WM/Genre", e.Track.Genre);
            _LibraryController.WriteHeaderInfo(e.Track.Destination, "WM/Publisher", e.Track.Publisher);
            _LibraryController.WriteHeaderInfo(e.Track.Destination, "WM/Year", e.Track.Year);
            
            // Add the track to the Media player library
            _pane.AddToMediaPlayer(e.Track.Destination, e.Track.Artist);            
        }

        #endregion
    }
}
