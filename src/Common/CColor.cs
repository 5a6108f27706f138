/*
 * Holds a palette of shared UIWidgets colors as static fields, each built from alpha, red, green
 * and blue bytes (0–255) when the class is first used. Callers read them by name; since the fields
 * are not readonly, an assignment anywhere in the assembly changes the color every later reader
 * sees.
 */
using Unity.UIWidgets.ui;
using Unity.UIWidgets.painting;

namespace Common
{
    public class CColor
    {
        internal static Color a1 = Color.fromARGB(a: 255, r: 255, g: 164, b: 66);
        internal static Color a2 = Color.fromARGB(a: 255, r: 255, g: 92, b: 43);
        internal static Color a3 = Color.fromARGB(a: 255, r: 51, g: 51, b: 51);
        /// <summary>
        /// Same 51,51,51 gray as a3 but with alpha 128, about 50% opaque; a6, a7 and a10 use alpha
        /// 153, 204 and 26, about 60%, 80% and 10%.
        /// </summary>
        internal static Color a4 = Color.fromARGB(a: 128, r: 51, g: 51, b: 51);
        internal static Color a5 = Color.fromARGB(a: 255, r: 255, g: 107, b: 52);
        internal static Color a6 = Color.fromARGB(a: 153, r: 51, g: 51, b: 51);
        internal static Color a7 = Color.fromARGB(a: 204, r: 51, g: 51, b: 51);
        internal static Color a8 = Color.fromARGB(a: 255, r: 238, g: 238, b: 238);
        internal static Color a9 = Color.fromARGB(a: 255, r: 255, g: 255, b: 255);
        internal static Color a10 = Color.fromARGB(a: 26, r: 51, g: 51, b: 51);
        /// <summary>
        /// a5's orange at alpha 128 (half opaque); a15 uses it at alpha 32, about 12.5%, and a13 is
        /// a2 at alpha 26.
        /// </summary>
        internal static Color a11 = Color.fromARGB(a: 128, r: 255, g: 107, b: 52);
        internal static Color a12 = Color.fromARGB(a: 255, r: 127, g: 127, b: 127);
        internal static Color a13 = Color.fromARGB(a: 26, r: 255, g: 92, b: 43);
        internal static Color a14 = Color.fromARGB(a: 255, r: 240, g: 241, b: 241);
        internal static Color a15 = Color.fromARGB(a: 32, r: 255, g: 107, b: 52);
        internal static Color a16 = Color.fromARGB(a: 255, r: 247, g: 245, b: 236);
        internal static Color a17 = Color.fromARGB(a: 128, r: 255, g: 185, b: 0);
        internal static Color a18 = Color.fromARGB(a: 255, r: 255, g: 185, b: 0);
    }
}
