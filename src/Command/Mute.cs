namespace Torrimex.Obdatra.Applications.Entertainment.Command
{
	/// <summary>
	/// Command to switch muting on or off.
	/// </summary>
	public class Mute : EntertainmentCommand
	{
		private bool _on;

		public Mute( bool muteOn) {
			_on = muteOn;
		}

		/// <summary>
		/// Leaves On false, the default for a bool.
		/// </summary>
		public Mute() {
		}
			
		public bool On 
		{
			get{return _on;}
			set{_on = value;}		
		}
	}
}
