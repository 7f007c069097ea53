/*
 * An entertainment command carrying a volume level. The parameterless constructor leaves the level
 * at 0, and the other constructor passes its argument through the clamping setter.
 */
using Torrimex.Obdatra.Applications.Entertainment.Common;

namespace Torrimex.Obdatra.Applications.Entertainment.Command
{
    public class Volume : EntertainmentCommand
	{
        private int _volumeSetting;

        public Volume()
            : base()
        {}
		
		public Volume(int newVolumePercent) : 
			base()
		{
			VolumeSetting = newVolumePercent;
		}
		
		public int VolumeSetting
		{
			get { return _volumeSetting; }
			// Out-of-range values are clamped rather than rejected: 150 stores 100 and -5 stores
			// 0.
			set { 
				if (value > 100)
				{
					value = 100;
				}
				if (value < 0)
				{
					value = 0;
				}
				_volumeSetting = value;
			}
        }
    }
}
