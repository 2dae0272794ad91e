/*
 * Maps ColorType values to Unity colors, plus a random muted UI color built on that mapping.
 */
using UnityEngine;
using VelriTo;
public static class ColorTypeUtility
{
    public static Color NiceUIRandomColor()
    {
        // Random.Range with ints excludes the upper bound, so the index runs 0 to count-1, and the
        // cast assumes ColorType values run 0..count-1 with no gaps. Blending halfway to gray
        // mutes the color, e.g. Red (1,0,0) becomes (0.75,0.25,0.25).
        return Color.Lerp(ColorType2Color((ColorType)UnityEngine.Random.Range(0, System.Enum.GetValues(typeof(ColorType)).Length)), Color.gray, 0.5f);
    }
    public static Color ColorType2Color(ColorType colorType)
    {
        // Half red, half green gives (0.5,0.5,0); it serves as Brown and as the result for any
        // value without a case.
        Color col = Color.Lerp(Color.red, Color.green, 0.5f);
        Color current = col;

        switch (colorType)
        {
            case ColorType.Black:
                current = Color.black;
                break;
            case ColorType.Red:
                current = Color.red;
                break;
            case ColorType.Blue:
                current = Color.blue;
                break;
            case ColorType.Green:
                current = Color.green;
                break;
            case ColorType.Yellow:
                current = Color.yellow;
                break;
            case ColorType.White:
                current = Color.white;
                break;
            case ColorType.Grey:
                current = Color.grey;
                break;
            case ColorType.Brown:
                current = col;
                break;
            case ColorType.DarkBrown:
                // Halfway to black: (0.25,0.25,0).
                current = Color.Lerp(col, Color.black, 0.5f);
                break;
            case ColorType.Pink:
                current = Color.Lerp(Color.white, Color.red, 0.5f);
                break;
        }
        return current;
    }
}
