#region

using System;
using System.Text;

#endregion

namespace Common.Utility
{
    /// <summary>
    ///     Helper class for integers.
    /// </summary>
    public static class IntegerHelper
    {
        /// <summary>
        ///     Check if a flag is set.
        /// </summary>
        /// <param name="b">number</param>
        /// <param name="c">flag</param>
        /// <returns>is set?</returns>
        public static bool IsSet( this int b, int c )
        {
            return ( b & c ) == c;
        }

        /// <summary>
        ///     Sets the specified flag.
        /// </summary>
        /// <param name="b">number</param>
        /// <param name="c">flag</param>
        /// <returns>number</returns>
        public static int Set( ref int b, int c )
        {
            b = b | c;
            return b;
        }

        /// <summary>
        ///     Unsets the specified flag.
        /// </summary>
        /// <param name="b">number</param>
        /// <param name="c">flag</param>
        /// <returns>number</returns>
        public static int Unset( ref int b, int c )
        {
            b = b & ~c;
            return b;
        }

        /// <summary>
        ///     Converts to int.
        /// </summary>
        /// <param name="b">The b.</param>
        /// <param name="c">The c.</param>
        /// <returns>Int</returns>
        public static int ToInt( string b, int c = 3 )
        {
            // A string that parses directly is returned as is; otherwise each dot-separated part
            // is zero-padded to c digits and the parts are joined, so "1.2.3" with c = 3 gives
            // "001002003" and then 1002003.
            int d;

            try
            {
                if ( !int.TryParse( b, out d ) )
                {
                    // Builds a format string such as "{0:000}", which pads each part to at least c
                    // digits but never truncates a longer part.
                    var e = new StringBuilder( "{0:" );

                    for ( var f = 0; f < c; f++ )
                    {
                        e.Append( '0' );
                    }

                    var g = e.Append( '}' ).ToString();

                    var h     = new StringBuilder();
                    var words = b.Split( '.' );

                    for ( var i = 0; i < words.Length; i++ )
                    {
                        h.AppendFormat( g, int.Parse( words[ i ] ) );
                    }

                    // Parsing the joined digits can overflow for many or long parts, and that case
                    // is mapped to int.MaxValue below.
                    d = int.Parse( h.ToString() );
                }
            }
            catch ( OverflowException )
            {
                // Overflow from int.Parse lands here before the general handler, so too-large
                // input yields int.MaxValue rather than -1.
                d = int.MaxValue;
            }
            catch ( Exception )
            {
                // Any other failure, such as a null string or a part that is not a number, yields
                // -1.
                d = -1;
            }

            return d;
        }

        /// <summary>
        ///     Converts to string with the supplied base.
        /// </summary>
        /// <param name="b">The number.</param>
        /// <param name="c">The base.</param>
        /// <returns>System.String.</returns>
        public static string ConvertToString( this long b, int c )
        {
            return ToString( b, c );
        }

        /// <summary>
        ///     Converts to string with the supplied base.
        /// </summary>
        /// <param name="b">The number.</param>
        /// <param name="c">The base.</param>
        /// <returns>System.String.</returns>
        public static string ConvertToString( this int b, int c )
        {
            return ToString( b, c );
        }

        /// <summary>
        ///     Converts to string with the supplied base.
        /// </summary>
        /// <param name="b">The number.</param>
        /// <param name="c">The base.</param>
        /// <returns>System.String.</returns>
        public static string ToString( long b, int c )
        {
            var baseChars = "0123456789abcdefghijklmnopqrstuvwxyz";

            // The base is limited to 2 through 36 because each digit is one character of
            // baseChars.
            if ( c < 2 || c > baseChars.Length )
            {
                throw new ArgumentException( "Base must be between 2 and " + baseChars.Length );
            }

            if ( b == 0 )
            {
                return "0";
            }

            // Digits are written right to left into a 64-slot buffer, which is enough for base 2
            // because Math.Abs bounds the value below 2^63.
            var i     = 63;
            // Math.Abs throws OverflowException for long.MinValue, so that value cannot be
            // converted.
            var n     = System.Math.Abs( b );
            var chars = new char[ 64 ];

            for ( ; n != 0; n /= c )
            {
                var d = (int) ( n % c );
                chars[ i-- ] = baseChars[ d ];
            }

            // Only the filled tail is kept; for 255 in base 16 the loop writes 'f' then 'f' and
            // the result is "ff".
            var t = new string( chars, i + 1, 64 - i - 1 );

            if ( b < 0 )
            {
                t = '-' + t;
            }

            return t;
        }
    }
}
