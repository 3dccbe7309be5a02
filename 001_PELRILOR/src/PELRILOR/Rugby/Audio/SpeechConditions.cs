/*
 * Defines a two-flag value type, plus a holder for condition delegates and a cache of values used
 * when evaluating speech conditions against a SpeechContext.
 */
using System.Collections.Generic;

namespace PELRILOR.Rugby.Audio
{
    public struct ConditionPair
    {
        bool one;
        bool two;

        /// <summary>
        /// The second flag defaults to true when only the first is given.
        /// </summary>
        public ConditionPair(bool index0, bool index1 = true)
        {
            this.one = index0;
            this.two = index1;
        }

        /// <summary>
        /// Index 0 selects the first flag; any other index, not only 1, reads or writes the second.
        /// </summary>
        public bool this[int i]
        {
            get
            {
                return (i == 0) ? one : two; 
            }
            set
            {
                if (i == 0)
                    one = value;
                else
                    two = value;
            }
        }

        public bool Index0 { get { return one; } set { one = value; } }
        public bool Index1 { get { return two; } set { two = value; } }
    }

    public class SpeechConditions
    {
        /// <summary>
        /// A Condition maps a context to a pair of flags, and a ParamGetter extracts any value from
        /// a context.
        /// </summary>
        public delegate ConditionPair Condition(SpeechContext context);
        public delegate object ParamGetter(SpeechContext context);

        private Dictionary<string, object> cache;

        public SpeechConditions()
        {
            int stringsToCachePerFrame = 32;
            // Initial capacity of 64 entries; the dictionary still grows past it.
            cache = new Dictionary<string, object>(stringsToCachePerFrame * 2);
        }

        /// <summary>
        /// This property and GetCache return the same dictionary, so entries added through either
        /// are emptied by LateUpdate.
        /// </summary>
        public Dictionary<string, object> ConditionsCache { get { return cache; } }

        public Dictionary<string, object> GetCache() 
        {
            return cache;
        }

        public void LateUpdate()
        {
            cache.Clear();
        }
    }
}
