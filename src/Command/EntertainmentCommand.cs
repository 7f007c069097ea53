/*
 * Defines the command objects used by the entertainment application. The base command carries the
 * pane requesting a change and answers whether it can run in a given Windows Media Player play
 * state. A menu selection command and a list selection command derive from it. Callers ask for
 * availability through IsCommandAvailable, which defers to an overridable hook that allows every
 * state in the base class. Select never keeps fast forward and rewind both set, and either one
 * turns the selection into an incremental move.
 */
using WMPLib;
using Torrimex.Obdatra.Applications.Entertainment.Common;

namespace Torrimex.Obdatra.Applications.Entertainment.Command
{
	/// <summary>
	/// Base class for Enterntainment Commands
	/// </summary>
	public class EntertainmentCommand
	{
        private RequestedPaneSetting    _paneRequestingChange;

        #region public properties
        public RequestedPaneSetting PaneRequestingChange
        {
            set
            {
                _paneRequestingChange = value;
            }
            get
            {
                return _paneRequestingChange;
            }
        }
        #endregion public properties

        public EntertainmentCommand()
		{			
		}
       
        #region public methods
        /// <summary>
        /// This is the fixed entry point. Its answer comes from DoIsCommandAvailable, so subclasses
        /// change availability by overriding that hook rather than this method.
        /// </summary>
        public bool IsCommandAvailable(
            WMPPlayState    currentPlayState)
        {
            return DoIsCommandAvailable( currentPlayState);
        }
        #endregion public methods

        #region protected methods
        /// <summary>
        /// The default allows the command in every play state. SetMenu and Select do not override
        /// it.
        /// </summary>
        protected virtual bool DoIsCommandAvailable(
            WMPPlayState   currentPlayState)
        {
            return true;
        }
		#endregion protected methods
	}

    public class SetMenu : EntertainmentCommand
    {
        /// <summary>
        /// Starts empty, so a command built with the parameterless constructor has no menu
        /// selected.
        /// </summary>
        private string  _menuSelected = string.Empty;

        public SetMenu()
		{			
		}

		public SetMenu( string menuSelectedNew)
		{			
            _menuSelected = menuSelectedNew;
		}

		public string MenuSelected
		{
			set
			{
				_menuSelected = value;
			}
			get
			{
				return _menuSelected;
			}
		}
    }

    public class Select : EntertainmentCommand
    {
        private bool _isIncrement;
        private int _incrementNumber;
        private int _newPosition;
        private bool _fastForward;
        private bool _rewind;

        public bool IsIncrement
        {
            set
            {
                _isIncrement = value;
            }
            get
            {
                return _isIncrement;
            }
        }

        public int IncrementNumber
        {
            set
            {
                _incrementNumber = value;
            }
            get
            {
                return _incrementNumber;
            }
        }

        public int NewPosition
        {
            set
            {
                _newPosition = value;
            }
            get
            {
                return _newPosition;
            }
        }

        /// <summary>
        /// Assigning false clears only fast forward, leaves rewind as it was, and still forces
        /// IsIncrement to true. For example, FastForward = true then Rewind = true ends with rewind
        /// true, fast forward false and IsIncrement true.
        /// </summary>
        public bool FastForward
        {
            set
            {
                //You can't rewind and fast forward..so if one is set, the other is cleared
                _fastForward = value;
                if (value)
                {
                    _rewind = false;
                }

                //Also, you can't select so this is now incremental move (into list box)
                SetIncremental();
            }
            get
            {
                return _fastForward;
            }
        }
        public bool Rewind
        {
            set
            {
                //You can't rewind and fast forward..so if one is set, the other is cleared
                _rewind = value;
                if (value)
                {
                    _fastForward = false;
                }

                //Also, you can't select so this is now incremental move (into list box)
                SetIncremental();
            }
            get
            {
                return _rewind;
            }
        }

        /// <summary>
        /// Only raises the flag. Nothing in this class lowers IsIncrement except its own setter.
        /// </summary>
        private void SetIncremental()
        {
            _isIncrement = true;
        }
    }
}
