/*
 * Carries the mode a pane asks to switch to; ModeController.ChangeMode reads NewMode from it and
 * passes it to the requesting pane's handler.
 */
using Commands = Torrimex.Obdatra.Applications.Entertainment.Command;
using Modes = Torrimex.Obdatra.Applications.Entertainment.Common.Modes;

namespace Torrimex.Obdatra.Applications.Entertainment.Command
{
	/// <summary>
	/// Summary description for SetMode.
	/// </summary>
	public class SetMode : EntertainmentCommand
	{
		private Modes _newMode;

		public SetMode( Modes iniNewMode) {
			NewMode = iniNewMode;
		}
			
		public Modes NewMode 
		{
			get{return _newMode;}
			set{_newMode = value;}		
		}
	}
}
