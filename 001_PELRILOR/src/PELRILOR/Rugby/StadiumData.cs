using System;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// A row of the stadiums table with its goalposts row (height and three colours, channels 0
    /// to 255). GoalPostPadId picks the branding (FriendlyMatchViewController.BrandingIDs) and
    /// PitchMowId the pitch material.
    /// </summary>
    [Serializable]
    public class StadiumData
    {
        public int GoalPostPadId;
        public int GoalPostPatternId;
        public int PitchMowId;
        public int PitchMowColorId;

        public int Height;
        public int Color1Red;
        public int Color1Green;
        public int Color1Blue;
        public int Color1Alpha;
        public int Color2Red;
        public int Color2Green;
        public int Color2Blue;
        public int Color2Alpha;
        public int Color3Red;
        public int Color3Green;
        public int Color3Blue;
        public int Color3Alpha;
    }
}
