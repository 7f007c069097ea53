/*
 * Event data carrying a disc state through one property, DiscState, which stores and returns the
 * value unchanged.
 */
namespace Torrimex.Obdatra.Applications.Entertainment
{
    public class CDMediaChangedEventArgs
    {
        // Private members for properties
        private CDState _CDState;

        #region Properties

        public CDState DiscState
        {
            get { return _CDState; }
            set { _CDState = value; }
        }
        #endregion
    }
}
