/*
 * Names two ways a color can be given: by name or as ARGB.
 */
namespace Alrodor.Common
{
    public enum ColorFormat
    {
        NamedColor,
        ARGBColor
    }
}
