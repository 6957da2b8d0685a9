/*
 * Extension methods that rewrite or search strings: ToCamelCase builds a new string in one pass,
 * while OccurencesOf and NthIndexOf call IndexOf repeatedly, each search starting just past the
 * previous hit.
 */
using System;
using System.Text;

namespace Common.Utility
{
    public static class StringHelper
    {
        /// <summary>
        /// Transforms underscore and dash separated strings to their camel-cased
        /// equivalent.
        /// </summary>
        /// <param name="a">transform string</param>
        /// <returns>camel converted string</returns>
        public static string ToCamelCase( this string a )
        {
            var sb = new StringBuilder( a.Length );

            // Starts true so the first kept character is uppercased too, and separators are
            // dropped: "foo_bar-baz" becomes "FooBarBaz".
            var toUpper = true;

            foreach ( var c in a )
            {
                switch ( c )
                {
                    case ' ':
                    case '_':
                    case '-':
                    case '\t':
                    case '\v':
                        toUpper = true;
                        break;
                    default:
                        if ( toUpper )
                        {
                            sb.Append( char.ToUpper( c ) );
                        }
                        else
                        {
                            sb.Append( c );
                        }

                        toUpper = false;
                        break;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        ///     Counts the name of the occurences in the given string value.
        /// </summary>
        /// <param name="a">original string</param>
        /// <param name="needle">search string</param>
        /// <returns>matchning count</returns>
        public static int OccurencesOf( this string a, string needle )
        {
            var count    = 0;
            var position = 0;

            // Skipping past the whole match counts only non-overlapping hits, so "aaaa" with
            // needle "aa" gives 2.
            while ( ( position = a.IndexOf( needle, position, StringComparison.Ordinal ) ) != -1 )
            {
                position += needle.Length;
                count++;
            }

            return count;
        }

        public static int NthIndexOf( this string a, char c, int count )
        {
            var lastInd = -1;

            // A count of zero or less skips the loop and returns -1. For "a,b,c" with ',' and
            // count 2, the second hit is at index 3.
            for ( var i = 0; i < count; i++ )
            {
                var pos = a.IndexOf( c, lastInd + 1 );

                if ( 0 > pos )
                {
                    return -1;
                }

                lastInd = pos;
            }

            return lastInd;
        }
    }
}
