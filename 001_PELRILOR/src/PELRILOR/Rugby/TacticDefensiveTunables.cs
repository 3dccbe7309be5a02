/*
 * Holds sixteen seven-slot TunablePosition arrays, one for each pairing of play phase (open play,
 * ruck, scrum, maul) with open or blind side, plus a Guard-prefixed copy of each. The initializers
 * only fix each array's length; in plain C# the slots start null, and their values come from the
 * component's serialized data.
 */
using UnityEngine;

namespace PELRILOR.Rugby
{
    public class TacticDefensiveTunables : MonoBehaviour
    {
        public TunablePosition[] OpenPlayOpenSide = new TunablePosition[7];
        public TunablePosition[] OpenPlayBlindSide = new TunablePosition[7];

        public TunablePosition[] RuckOpenSide = new TunablePosition[7];
        public TunablePosition[] RuckBlindSide = new TunablePosition[7];

        public TunablePosition[] ScrumOpenSide = new TunablePosition[7];
        public TunablePosition[] ScrumBlindSide = new TunablePosition[7];

        public TunablePosition[] MaulOpenSide = new TunablePosition[7];
        public TunablePosition[] MaulBlindSide = new TunablePosition[7];

        public TunablePosition[] GuardOpenPlayOpenSide = new TunablePosition[7];
        public TunablePosition[] GuardOpenPlayBlindSide = new TunablePosition[7];

        public TunablePosition[] GuardRuckOpenSide = new TunablePosition[7];
        public TunablePosition[] GuardRuckBlindSide = new TunablePosition[7];

        public TunablePosition[] GuardScrumOpenSide = new TunablePosition[7];
        public TunablePosition[] GuardScrumBlindSide = new TunablePosition[7];

        public TunablePosition[] GuardMaulOpenSide = new TunablePosition[7];
        public TunablePosition[] GuardMaulBlindSide = new TunablePosition[7];
    }
}
