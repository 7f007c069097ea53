/*
 * Repeat command carrying an on/off flag that is off by default and set through a constructor or
 * On.
 */
using Torrimex.Toolkit.ExceptionManagement;

namespace Torrimex.Obdatra.Applications.Entertainment.Command
{
	public class Repeat : EntertainmentCommand
	{
		bool _on = false;

		public Repeat() : base()
		{
		}

		public Repeat(bool repeatOn) : base()
		{
			_on = repeatOn;
		}

		public bool On
		{
			get { return _on; }
			set { _on = value; }
		}
	}
}
