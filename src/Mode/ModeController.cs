/*
 * Tracks two mode objects for each of the camera, music and video panes: the mode in use and a
 * remembered playing mode. ChangeMode routes a SetMode command by the pane that requested it. That
 * pane's handler reuses the remembered instance when it already has the requested mode; otherwise
 * it creates a new one and remembers it if it is one of that pane's playing modes.
 * ReturnCurrentMode hands back the pane's current object, so a pane that leaves for the menu and
 * comes back gets the same playing instance, not a fresh one.
 */
using Commands = Torrimex.Obdatra.Applications.Entertainment.Command;
using Modes = Torrimex.Obdatra.Applications.Entertainment.Common.Modes;
using Panes = Torrimex.Obdatra.Applications.Entertainment.Common.RequestedPaneSetting;

namespace Torrimex.Obdatra.Applications.Entertainment.Mode
{
	/// <summary>
	/// Summary description for ModeController.
	/// </summary>
	internal class ModeController
	{
        /// <summary>
        /// At most one remembered playing mode per pane: LiveVideo for camera, CD or hard disc
        /// music for music, DVD or hard disc video for video.
        /// </summary>
        private ModeBase _videoModeNowPlayingStored = null;
        private ModeBase _musicModeNowPlayingStored = null;
        private ModeBase _cameraModeNowPlayingStored = null;

        /// <summary>
        /// The mode each pane is in now; null until its first change, or after a mode that creates
        /// no object.
        /// </summary>
        private ModeBase _videoModeCurrent = null;
        private ModeBase _musicModeCurrent = null;
        private ModeBase _cameraModeCurrent = null;

        public void ChangeMode( Command.SetMode commandSetNewMode)
        {
            // A pane value with no case here leaves every mode unchanged.
            switch(commandSetNewMode.PaneRequestingChange)
            {
                case Panes.Camera:
                    ChangeModeForCameraPane(commandSetNewMode.NewMode);
                    break;
                case Panes.Music:
                    ChangeModeForMusicPane(commandSetNewMode.NewMode);
                    break;
                case Panes.Video:
                    ChangeModeForVideoPane(commandSetNewMode.NewMode);
                    break;
                
            }

        }

        /// <summary>
        /// Returns null for a mode with no case here (Idle), so the current mode for that pane
        /// becomes null.
        /// </summary>
        private ModeBase CreateNewMode(Modes newModeToCreate)
        {
            ModeBase newMode = null;
            switch (newModeToCreate)
            {
                case Modes.MenuDisplay:
                    newMode = new MenuDisplay();
                    break;
                case Modes.HardDiscMusic:
                    newMode = new HardDiscMusic();
                    break;
                case Modes.PlayListMusic:
                    newMode = new PlayListMusic();
                    break;
                case Modes.DVDVideo:
                    newMode = new DVDVideo();
                    break;
                case Modes.HardDiscVideo:
                    newMode = new HardDiscVideo();
                    break;
                case Modes.CDMusic:
                    newMode = new CDMusic();
                    break;
                case Modes.LiveVideo:
                    newMode = new LiveVideo();
                    break;
            
            }
            
            return newMode;
        }

        /// <summary>
        /// Only LiveVideo is remembered for the camera pane. Any other mode is created fresh each
        /// time, and the stored LiveVideo stays for a later return.
        /// </summary>
        private void ChangeModeForCameraPane(Modes newMode)
        {
            if( _cameraModeNowPlayingStored != null && 
                _cameraModeNowPlayingStored.Mode == newMode)
            {
                _cameraModeCurrent = _cameraModeNowPlayingStored;
            }
            else
            {
                _cameraModeCurrent = CreateNewMode(newMode);
                
                if( IsStoredCameraMode(newMode))
                    _cameraModeNowPlayingStored = _cameraModeCurrent;
            
            }
        }

        /// <summary>
        /// Example: CDMusic creates and stores a CD mode. MenuDisplay then creates an unstored menu
        /// mode while the CD mode stays stored, and asking for CDMusic again reuses that same CD
        /// instance. Asking for HardDiscMusic instead creates a new instance that replaces it.
        /// </summary>
        private void ChangeModeForMusicPane(Modes newMode)
        {
            if( _musicModeNowPlayingStored != null && 
                _musicModeNowPlayingStored.Mode == newMode)
            {
                _musicModeCurrent = _musicModeNowPlayingStored;
            }
            else
            {
                _musicModeCurrent = CreateNewMode(newMode);
                
                if( IsStoredMusicMode(newMode))
                    _musicModeNowPlayingStored = _musicModeCurrent;
            
            }
        }

        /// <summary>
        /// DVD and hard disc video are kept. A newly created stored mode replaces the previous one,
        /// so at most one is remembered per pane.
        /// </summary>
        private void ChangeModeForVideoPane(Modes newMode)
        {
            if( _videoModeNowPlayingStored != null && 
                _videoModeNowPlayingStored.Mode == newMode)
            {
                _videoModeCurrent = _videoModeNowPlayingStored;
            }
            else
            {
                _videoModeCurrent = CreateNewMode(newMode);
                
                if( IsStoredVideoMode(newMode))
                    _videoModeNowPlayingStored = _videoModeCurrent;
            
            }
        }

        private bool IsStoredMusicMode( Modes modeTest)
        {
            bool result = false;
            
            switch (modeTest)
            {
                case Modes.CDMusic:
                case Modes.HardDiscMusic:
                    result = true;
                    break;
                default:
                    break;
            }
            
            return result;
        }

        private bool IsStoredVideoMode( Modes modeTest)
        {
            bool result = false;
            
            switch (modeTest)
            {
                case Modes.DVDVideo:
                case Modes.HardDiscVideo:
                    result = true;
                    break;
                default:
                    break;
            }
            
            return result;
        }

        private bool IsStoredCameraMode( Modes modeTest)
        {
            bool result = false;
            
            switch (modeTest)
            {
                case Modes.LiveVideo:
                    result = true;
                    break;
                default:
                    break;
            }
            
            return result;
        }

        /// <summary>
        /// Returns null for a pane with no case here, or for one whose mode has not been set yet.
        /// </summary>
        public ModeBase ReturnCurrentMode( Panes paneRequestingMode)
        {
            ModeBase result = null;

            switch(paneRequestingMode)
            {
                case Panes.Camera:
                    result = _cameraModeCurrent;
                    break;
                case Panes.Music:
                    result = _musicModeCurrent;
                    break;
                case Panes.Video:
                    result = _videoModeCurrent;
                    break;
                
            }	
        
            return result;
        }
	}
}
