/*
 * Vuforia tracker configuration whose Clone returns a shallow copy of itself.
 */
namespace Lorsavo.LorveVio.Core.Tracker
{
    public class VuforiaConfiguration : TrackerConfiguration
    {
        public VuforiaConfiguration()
        {
        }

		public VuforiaConfiguration Clone()
		{
			return MemberwiseClone() as VuforiaConfiguration;
		}
    }
}
