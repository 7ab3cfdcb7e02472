// Stand-in helper for the engine math types' text form (Unity engine): invariant culture, no "-0.0".
using System.Globalization;

namespace UnityEngine
{
    internal static class MathFormat
    {
        internal static string F(float value, string format)
        {
            string s = value.ToString(format, CultureInfo.InvariantCulture);
            if (s.Length > 1 && s[0] == '-' && s.Trim('-', '0', '.') == "") s = s.Substring(1);
            return s;
        }
    }
}
