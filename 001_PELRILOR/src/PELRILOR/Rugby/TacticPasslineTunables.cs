/*
 * Holds pass line and support layouts as TunablePosition data on a component edited in the
 * Inspector. The ten five-slot arrays cover open play, ruck, scrum, maul and lineout, each for the
 * open and the blind side.
 */
using UnityEngine;

namespace PELRILOR.Rugby
{
    public class TacticPasslineTunables : MonoBehaviour
    {
        public TunablePosition[] OpenPlayOpenSide = new TunablePosition[5];
        public TunablePosition[] OpenPlayBlindSide = new TunablePosition[5];

        public TunablePosition[] RuckOpenSide = new TunablePosition[5];
        public TunablePosition[] RuckBlindSide = new TunablePosition[5];

        public TunablePosition[] ScrumOpenSide = new TunablePosition[5];
        public TunablePosition[] ScrumBlindSide = new TunablePosition[5];

        public TunablePosition[] MaulOpenSide = new TunablePosition[5];
        public TunablePosition[] MaulBlindSide = new TunablePosition[5];

        public TunablePosition[] LineoutOpenSide = new TunablePosition[5];
        public TunablePosition[] LineoutBlindSide = new TunablePosition[5];

		/// <summary>
		/// With no initializer, both camera offsets start at zero until set in serialized data.
		/// </summary>
		public float SideOnCameraOffset;
		public float EndOnCameraOffset;

		/// <summary>
		/// Each support set has two-slot arrays for the head and the first open and blind
		/// positions, plus one generic position per side; the same shape repeats for ruck and maul,
		/// and the single generic fields are created as zeroed instances rather than left null.
		/// </summary>
		public TunablePosition[] SupportHead = new TunablePosition[2];
		public TunablePosition[] SupportFirstOpen = new TunablePosition[2];
		public TunablePosition[] SupportFirstBlind = new TunablePosition[2];
		public TunablePosition SupportGenericOpen = new TunablePosition();
		public TunablePosition SupportGenericBlind = new TunablePosition();

		public TunablePosition[] RuckSupportHead = new TunablePosition[2];
		public TunablePosition[] RuckSupportFirstOpen = new TunablePosition[2];
		public TunablePosition[] RuckSupportFirstBlind = new TunablePosition[2];
		public TunablePosition RuckSupportGenericOpen = new TunablePosition();
		public TunablePosition RuckSupportGenericBlind = new TunablePosition();

		public TunablePosition[] MaulSupportHead = new TunablePosition[2];
		public TunablePosition[] MaulSupportFirstOpen = new TunablePosition[2];
		public TunablePosition[] MaulSupportFirstBlind = new TunablePosition[2];
		public TunablePosition MaulSupportGenericOpen = new TunablePosition();
		public TunablePosition MaulSupportGenericBlind = new TunablePosition();
    }
}
