using System.Collections.Generic;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// One loading screen tip: title and description keys, the picture's Resources path and the
    /// buttons it is about.
    /// </summary>
    public class LoadIngScreenTipData
    {
        public string Title;
        public string Description;
        public string ImagePath;
        public List<Menu.InputType> Inputs;
    }
}
