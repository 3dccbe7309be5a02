/*
 * Holds a fixed table of catch animations grouped by catcher speed and picks one for a given ball
 * height. Each lookup first snaps the speed to the nearest group through GetSpeedIndex, then
 * either indexes into that group's catch list or, in ChooseCatch, takes the catch whose root
 * offset height is closest to the requested height. OnDestroy nulls out the whole table, after
 * which every lookup throws.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    public class CatchAnimationDatabase
    {
        /// <summary>
        /// One speed band: Speed is the catcher speed its offsets belong to, and CatchInfoList
        /// holds one entry per catch animation.
        /// </summary>
        public class CatchInfoSpeedGroup
        {
            public float Speed;
            public CatchInfo[] CatchInfoList;

            /// <summary>
            /// Clears each entry and then the array itself; the group cannot serve lookups
            /// afterwards.
            /// </summary>
            public void OnDestroy()
            {
                for (int i = 0; i < CatchInfoList.Length; i++)
                {
                    CatchInfoList[i] = null;
                }

                CatchInfoList = null;
            }
        };

        /// <summary>
        /// Stored in ascending Speed order, though GetSpeedIndex scans every group and does not
        /// depend on that order.
        /// </summary>
        private CatchInfoSpeedGroup[] catchInfoSpeeds;

        public CatchAnimationDatabase()
        {
            // Five groups at speeds 0, 2, 4 ,6 and 8, each with the same four animations in rising
            // height order; ChoiceIndex equals the entry's position in its list. Heights are
            // mostly lower at higher speeds, so the same ball height can pick a different
            // animation depending on speed.
            catchInfoSpeeds = new CatchInfoSpeedGroup[]
            {
                //////////////////////////////////////////////////////////////////////////
                // Offsets from game when Height offset is Zero.                        //
                // Height Offset = OffsetFromRoot.y - jumpHeight (measure after trimming)
                // catchLowRun       
                // catchMidRun       
                // catchFrontRun    
                // CatchHighRun                 
                //////////////////////////////////////////////////////////////////////////
                new CatchInfoSpeedGroup
                {  
                    CatchInfoList = new CatchInfo[]
                    {
                        new CatchInfo
                        {
                            // ChoiceIndex is not set for this entry, so it keeps the int default
                            // of 0, matching its position.
                            Name = "CatchLowRun",
                            OffsetFromRoot = new Vector3(0.165f, 0.899f, 0.336f),
                            Time = 0.1905f,
                        },
                        new CatchInfo
                        {
                            Name = "CatchMidRun",
                            OffsetFromRoot = new Vector3(0.208f, 1.253f, 0.46f),
                            Time = 0.2333f,
                            ChoiceIndex = 1,
                        },
                        new CatchInfo
                        {
                            Name = "CatchFrontRun",
                            OffsetFromRoot = new Vector3(0.083f, 1.445f, 0.534f),
                            Time = 0.2f,
                            ChoiceIndex = 2,
                        },
                        new CatchInfo
                        {
                            Name = "CatchHighRun",
                            OffsetFromRoot = new Vector3(0.053f, 2.02f, 0.323f),
                            Time = 0.4f,
                            ChoiceIndex = 3,
                        },
                    },
                    Speed = 0.0f,
                },
                //////////////////////////////////////////////////////////////////////////
                // Offset from game when speed 2.0
                //////////////////////////////////////////////////////////////////////////
                new CatchInfoSpeedGroup
                {  
                    CatchInfoList = new CatchInfo[]
                    {
                        new CatchInfo
                        {
                            Name = "CatchLowRun",
                            OffsetFromRoot = new Vector3(0.161f, 0.837f, 0.288f),
                            Time = 0.1905f,
                        },
                        new CatchInfo
                        {
                            Name = "CatchMidRun",
                            OffsetFromRoot = new Vector3(0.143f, 1.131f, 0.44f),
                            Time = 0.2333f,
                            ChoiceIndex = 1,
                        },
                        new CatchInfo
                        {
                            Name = "CatchFrontRun",
                            OffsetFromRoot = new Vector3(0.023f, 1.323f, 0.528f),
                            Time = 0.2f,
                            ChoiceIndex = 2,
                        },
                        new CatchInfo
                        {
                            Name = "CatchHighRun",
                            OffsetFromRoot = new Vector3(0.053f, 1.934f, 0.385f),
                            Time = 0.4f,
                            ChoiceIndex = 3,
                        },
                    },
                    Speed = 2.0f,
                },
                //////////////////////////////////////////////////////////////////////////
                // Offset from game when speed 4.0
                //////////////////////////////////////////////////////////////////////////
                new CatchInfoSpeedGroup
                {  
                    CatchInfoList = new CatchInfo[]
                    {
                        new CatchInfo
                        {
                            Name = "CatchLowRun",
                            OffsetFromRoot = new Vector3(0.2f, 0.819f, 0.31f),
                            Time = 0.1905f,
                        },
                        new CatchInfo
                        {
                            Name = "CatchMidRun",
                            OffsetFromRoot = new Vector3(0.198f, 1.116f, 0.465f),
                            Time = 0.2333f,
                            ChoiceIndex = 1,
                        },
                        new CatchInfo
                        {
                            Name = "CatchFrontRun",
                            OffsetFromRoot = new Vector3(0.085f, 1.303f, 0.558f),
                            Time = 0.2f,
                            ChoiceIndex = 2,
                        },
                        new CatchInfo
                        {
                            Name = "CatchHighRun",
                            OffsetFromRoot = new Vector3(0.094f, 1.911f, 0.408f),
                            Time = 0.4f,
                            ChoiceIndex = 3,
                        },
                    },
                    Speed = 4.0f,
                },
                //////////////////////////////////////////////////////////////////////////
                // Offset from game when speed 6.0
                //////////////////////////////////////////////////////////////////////////
                new CatchInfoSpeedGroup
                {  
                    CatchInfoList = new CatchInfo[]
                    {
                        new CatchInfo
                        {
                            Name = "CatchLowRun",
                            OffsetFromRoot = new Vector3(0.18f, 0.777f, 0.309f),
                            Time = 0.1905f,
                        },
                        new CatchInfo
                        {
                            Name = "CatchMidRun",
                            OffsetFromRoot = new Vector3(0.183f, 1.072f, 0.465f),
                            Time = 0.2333f,
                            ChoiceIndex = 1,
                        },
                        new CatchInfo
                        {
                            Name = "CatchFrontRun",
                            OffsetFromRoot = new Vector3(0.064f, 1.261f, 0.564f),
                            Time = 0.2f,
                            ChoiceIndex = 2,
                        },
                        new CatchInfo
                        {
                            Name = "CatchHighRun",
                            OffsetFromRoot = new Vector3(0.087f, 1.872f, 0.389f),
                            Time = 0.4f,
                            ChoiceIndex = 3,
                        },
                    },
                    Speed = 6.0f,
                },
                //////////////////////////////////////////////////////////////////////////
                // Offset from game when speed 8.0
                //////////////////////////////////////////////////////////////////////////
                new CatchInfoSpeedGroup
                {  
                    CatchInfoList = new CatchInfo[]
                    {
                        new CatchInfo
                        {
                            Name = "CatchLowRun",
                            OffsetFromRoot = new Vector3(0.172f, 0.777f, 0.303f),
                            Time = 0.1905f,
                        },
                        new CatchInfo
                        {
                            Name = "CatchMidRun",
                            OffsetFromRoot = new Vector3(0.173f, 1.067f, 0.44f),
                            Time = 0.2333f,
                            ChoiceIndex = 1,
                        },
                        new CatchInfo
                        {
                            Name = "CatchFrontRun",
                            OffsetFromRoot = new Vector3(0.075f, 1.265f, 0.528f),
                            Time = 0.2f,
                            ChoiceIndex = 2,
                        },
                        new CatchInfo
                        {
                            Name = "CatchHighRun",
                            OffsetFromRoot = new Vector3(0.066f, 1.87f, 0.355f),
                            Time = 0.4f,
                            ChoiceIndex = 3,
                        },
                    },
                    Speed = 8.0f,
                }
            };
        }

        /// <summary>
        /// Counts the catches in the nearest speed group; every group in the table holds four.
        /// </summary>
        public int GetNumCatches(float speed)
        {
            return GetSpeedGroup(speed).CatchInfoList.Length;
        }

        /// <summary>
        /// Returns the index of the group whose Speed is nearest; ties keep the lower index because
        /// the test is strictly less-than. For speed 3.0 the deltas are 3, 1, 1, 3, 5, so index 1
        /// (speed 2.0) wins; any speed of 8 or more gives index 4 and any negative speed index 0.
        /// </summary>
        public int GetSpeedIndex(float speed)
        {
            int minIndex = 0;
            // The search is seeded with the first group, so an empty table would throw here.
            float minSpeedDelta = Mathf.Abs(catchInfoSpeeds[0].Speed - speed);

            if (catchInfoSpeeds.Length > 1)
            {
                for (int i = 1; i < catchInfoSpeeds.Length; i++)
                {
                    float currentDelta = Mathf.Abs(catchInfoSpeeds[i].Speed - speed);

                    if (currentDelta < minSpeedDelta)
                    {
                        minIndex = i;
                        minSpeedDelta = currentDelta;
                    }
                }
            }

            return minIndex;
        }

        /// <summary>
        /// Snaps a raw speed to its group; for example 5.1 has deltas 5.1, 3.1, 1.1, 0.9, 2.9 and
        /// lands on the 6.0 group.
        /// </summary>
        public CatchInfoSpeedGroup GetSpeedGroup(float speed)
        {
            int speedIndex = GetSpeedIndex(speed);

            return catchInfoSpeeds[speedIndex];
        }

        /// <summary>
        /// Releases the table group by group; any lookup, or a second OnDestroy, afterwards throws
        /// because catchInfoSpeeds is null.
        /// </summary>
        public void OnDestroy()
        {
            for(int i = 0; i < catchInfoSpeeds.Length; i++)
            {
                catchInfoSpeeds[i].OnDestroy();
                catchInfoSpeeds[i] = null;
            }

            catchInfoSpeeds = null;
        }

        /// <summary>
        /// Picks the catch in the catcher's speed group whose OffsetFromRoot.y is closest to
        /// height. At speed 4.0 with height 1.3 the deltas are 0.481, 0.184, 0.003 and 0.611, so
        /// CatchFrontRun is returned.
        /// </summary>
        public CatchInfo ChooseCatch(float height, float catcherSpeed)
        {
            CatchInfoSpeedGroup speedGroup = GetSpeedGroup(catcherSpeed);
            // With a starting delta of 1000, a height more than 1000 units from every entry, or a
            // NaN height, leaves chosenIndex at -1 and the final indexing throws.
            float minHeightDelta = 1000.0f;
            int chosenIndex = -1;

            for(int i = 0; i < speedGroup.CatchInfoList.Length; i++)
            {
                float currentHeightIndex = Mathf.Abs(speedGroup.CatchInfoList[i].OffsetFromRoot.y - height);

                // Strict less-than keeps the earlier, lower entry when two heights are equally
                // close.
                if(currentHeightIndex < minHeightDelta)
                {
                    chosenIndex = i;
                    minHeightDelta = currentHeightIndex;
                }
            }

            return speedGroup.CatchInfoList[chosenIndex];
        }

        /// <summary>
        /// Indexes the table directly with no snapping or bounds check; speedIndex takes the same
        /// values GetSpeedIndex returns.
        /// </summary>
        public CatchInfo GetCatch(int speedIndex, int catchIndex)
        {
            return catchInfoSpeeds[speedIndex].CatchInfoList[catchIndex];
        }

        /// <summary>
        /// Same as GetCatch after snapping the speed to the nearest group.
        /// </summary>
        public CatchInfo GetCatchWithSpeed(float speed, int catchIndex)
        {
            CatchInfoSpeedGroup group = GetSpeedGroup(speed);

            return group.CatchInfoList[catchIndex];
        }
    }

    /// <summary>
    /// One catch animation: Name identifies it, OffsetFromRoot.y is the height ChooseCatch compares
    /// against, and ChoiceIndex matches its position within a speed group.
    /// </summary>
    public class CatchInfo
    {
        public string Name;
        public Vector3 OffsetFromRoot;
        public float Time;
        public int ChoiceIndex;
    }
}
