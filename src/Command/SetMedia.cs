namespace Torrimex.Obdatra.Applications.Entertainment.Command
{
    /// <summary>
    /// Command to signal that there's a new Set Media button press/mode action
    /// </summary>
    public class SetMedia : EntertainmentCommand
    {
        private string[] _selectedItems;
        private bool _playFromPlaylist;
        /// <summary>
        /// Defaults to 1 so an unset selection points at the first track.
        /// </summary>
        private int _selectedTrack = 1;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public SetMedia() : base()
        {
           
        }

        /// <summary>
        /// Overloaded constructor to set the _selected Items
        /// </summary>
        /// <param name="selectedItems">A string array of selected items</param>
        public SetMedia(string[] selectedItems)
            : this()
        {
            _selectedItems = selectedItems;
        }

        public string[] SelectedItems
        {
            set
            {
                _selectedItems = value;
            }
            get
            {
                return _selectedItems;
            }
        }

        public int SelectedTrack
        {
            set
            {
                _selectedTrack = value;
            }
            get
            {
                return _selectedTrack;
            }
        }

        public bool PlayFromPlaylist
        {
            set
            {
                _playFromPlaylist = value;
            }
            get
            {
                return _playFromPlaylist;
            }
        }
    }
}
