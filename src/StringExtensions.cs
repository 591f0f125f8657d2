/*
 * Turns escaped text back into plain text: asterisks become newlines and five XML entities are
 * replaced. Null or empty input is returned unchanged.
 */
using UnityEngine;


public static class StringExtensions
{
    public static string UnescapeXML(this string s)
    {
        if (string.IsNullOrEmpty(s))
            return s;

        string returnString = s;
        returnString = returnString.Replace("*", "\n");
        returnString = returnString.Replace("&apos;", "'");
        returnString = returnString.Replace("&quot;", "\"");
        returnString = returnString.Replace("&gt;", ">");
        returnString = returnString.Replace("&lt;", "<");
        // This runs last, so "&amp;lt;" yields "&lt;", not "<".
        returnString = returnString.Replace("&amp;", "&");

        return returnString;
    }

}
