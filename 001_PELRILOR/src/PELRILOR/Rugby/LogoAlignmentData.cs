/*
 * Holds a logo name and its offsets, which LogoAlignment reads as fractions of widget size.
 */
namespace PELRILOR.Rugby
{
    public class LogoAlignmentData
    {
        public string logoName;
        public float xOffSet;
        public float yOffSet;
    }
}
