/*
 * A plain list of named colours; their numeric values follow declaration order, starting at zero.
 */
namespace VelriTo
{
    public enum ColorType { Black, Red, Blue, Green, Yellow, White, Grey, Brown, DarkBrown, Pink }
}
