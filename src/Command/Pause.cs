namespace Torrimex.Obdatra.Applications.Entertainment.Command
{
	/// <summary>
	/// Command to pause playback.
	/// </summary>
	public class Pause : EntertainmentCommand
	{
		/// <summary>
		/// Carries no data; the type alone is the command.
		/// </summary>
		public Pause() {
		}
	}
}
