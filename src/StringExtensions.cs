/*
 * Ordinal string-splitting helpers used to take apart account names at a separator such as a
 * backslash or an at sign.
 */
namespace CYLEDEX
{
    using System;
    using System.Globalization;

    static class StringExtensions
    {
        public static string SubstringAfter(this string source, string value)
        {
            if (string.IsNullOrEmpty(value))
                return source;

            CompareInfo ci = CultureInfo.InvariantCulture.CompareInfo;

            int posA = ci.IndexOf(source, value, CompareOptions.Ordinal);
            if (posA < 0)
                return string.Empty;

            return source.Substring(posA + value.Length);
        }

        public static string SubstringBefore(this string source, string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            CompareInfo ci = CultureInfo.InvariantCulture.CompareInfo;

            int posA = ci.IndexOf(source, value, CompareOptions.Ordinal);
            if (posA < 0)
                return string.Empty;

            return source.Substring(0, posA);
        }
    }
}
