/*
 * Base for the application modes: each subclass reports its mode through DoMode. On first access,
 * ModeBase builds a mode data set holding one row with that mode as an integer.
 */
using Torrimex.Obdatra.Applications.Entertainment.Common;
using Torrimex.Obdatra.Data.LocalData;

namespace Torrimex.Obdatra.Applications.Entertainment.Mode
{
	/// <summary>
	/// This class represents the application mode for the Enterntainment Library
	/// </summary>
	abstract internal class ModeBase
	{
        private EntertainmentApplicationData _modeApplicatonData;
        
        #region public properties
        public Modes  Mode
        {
            get
            {
                return DoMode();
            }
        }

        #region protected methods

        /// <summary>
        /// Returns DVDVideo unless a subclass overrides it.
        /// </summary>
        protected internal virtual Modes DoMode()
        {
            return Modes.DVDVideo;
        }
	
		#endregion //protected methods
		
        public EntertainmentApplicationData ModeApplicationData
        {
            get
            {
                if( _modeApplicatonData == null)
                {
                    // The field is assigned before UpdateModeData runs because that method reads
                    // back through this property. If the field were still null, the getter would
                    // recurse without end.
                    _modeApplicatonData                     = new EntertainmentApplicationData();
                    UpdateModeData();
                }

                return _modeApplicatonData;
            }

            set
            {
                _modeApplicatonData = value;
            }
        }
		#endregion //public properties

		/// <summary>
		/// Clearing first leaves exactly one mode row, holding the current Mode cast to int.
		/// </summary>
		private void UpdateModeData()
		{
			//Clear the current data
            ModeApplicationData.Mode.Clear();
            EntertainmentApplicationData.ModeRow modeRow = ModeApplicationData.Mode.NewModeRow();
            modeRow.CurrentUIMode = (int)Mode;
            ModeApplicationData.Mode.Rows.Add( modeRow);
		}

	}
}
