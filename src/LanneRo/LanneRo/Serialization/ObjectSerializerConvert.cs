/*
 * Converts between int and text with the invariant culture, so saved values read back the same
 * under any locale; text that is not a valid int makes Parse throw.
 */
using System.Globalization;

namespace LanneRo.Serialization
{
    public static class ObjectSerializerConvert
    {
        public static int ToInt(string value)
        {
            return int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static string ToString(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
