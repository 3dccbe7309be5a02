namespace PELRILOR.Rugby
{
    /// <summary>
    /// A physical pad as the input system numbers it (0 is the first pad). A negative index means
    /// no pad; Any stands for whichever pad gives the input.
    /// </summary>
    public struct SystemControllerIndex
    {
        public static readonly SystemControllerIndex Any = new SystemControllerIndex(-2);

        private readonly int sysIndex;

        public SystemControllerIndex(int index)
        {
            sysIndex = index;
        }

        public int SysIndex
        {
            get { return sysIndex; }
        }

        public bool IsValid()
        {
            return sysIndex >= 0;
        }

        public static bool operator ==(SystemControllerIndex a, SystemControllerIndex b)
        {
            return a.sysIndex == b.sysIndex;
        }

        public static bool operator !=(SystemControllerIndex a, SystemControllerIndex b)
        {
            return a.sysIndex != b.sysIndex;
        }

        public override bool Equals(object obj)
        {
            return obj is SystemControllerIndex && ((SystemControllerIndex)obj).sysIndex == sysIndex;
        }

        public override int GetHashCode()
        {
            return sysIndex;
        }

        public override string ToString()
        {
            return sysIndex.ToString();
        }
    }
}
