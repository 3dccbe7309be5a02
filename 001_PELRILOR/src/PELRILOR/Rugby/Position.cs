namespace PELRILOR.Rugby
{
    /// <summary>
    /// A row of the positions table: ids 1 to 15 are the starting places, 16 to 23 the
    /// replacements (S1 to S8) and 24 the reserves (R). The colour channels are 0 to 255.
    /// </summary>
    public class Position
    {
        public int id;
        public string name;
        public string shortname;
        public int red;
        public int green;
        public int blue;
        public int alpha;

        public override string ToString()
        {
            return name;
        }
    }
}
