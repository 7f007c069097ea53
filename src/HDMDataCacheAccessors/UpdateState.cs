using System;
using System.Data;
using Torrimex.Obdatra.DataCaching;
using Torrimex.Obdatra.Data.LocalData;

namespace Torrimex.Obdatra.Applications.Entertainment.HDMDataCacheAccessors
{
	/// <summary>
	/// Summary description for UpdateState.
	/// </summary>
    [Serializable]
    public class UpdateState : BaseCacheAccessor
	{
        private string _stateName;
        private string _stateValue;

		public UpdateState(string stateName, string stateValue)
		{
            _stateName = stateName;
            _stateValue = stateValue;

            _RequiredDataSetName =	"Torrimex.Obdatra.Data.LocalData.EntertainmentState";
		}

        //Set a state value in the cache if it exists...otherwise create a new one
        public override object AccessCache(DataSet dataSet)
        {
            //Get current cache of state
            EntertainmentState state = dataSet as EntertainmentState;

            //See if this state name row exist...if so return it with the value
            EntertainmentState.StateRow stateRow = 
                state.State.FindByStateName( _stateName);

            //If it does not exist...create one...else update the existing one
            if( stateRow == null)
            {
                // New rows need the name set before adding, since it is the key FindByStateName
                // searches on.
                stateRow = state.State.NewStateRow();
                stateRow.StateName = _stateName;
                stateRow.StateValue = _stateValue;
                state.State.AddStateRow( stateRow);
            }
            else
            {
                // Existing row: only the value changes; the name stays as found.
                stateRow.StateValue = _stateValue;
            }

            return null;
        }
	}
}
