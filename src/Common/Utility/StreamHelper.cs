#region

using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

#endregion

namespace Common.Utility
{
    /// <summary>
    ///     Stream helper class.
    ///     Contains methods for extracting or converting a stream to a string.
    /// </summary>
    public static class StreamHelper
    {
        /// <summary>
        ///     Write the data of <paramref name="stream" /> to a string.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <returns>
        ///     Converted string from a stream.
        /// </returns>
        public static string ToString( Stream stream )
        {
            // Disposing the reader also closes the passed-in stream.
            using ( var reader = new StreamReader( stream ) )
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        ///     Write the <paramref name="stringData" /> string to a stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="stringData">The string data.</param>
        public static void WriteUTF8( Stream stream, string stringData )
        {
            // Leaves the stream open, so entries can be written one after another.
            var bytes = System.Text.Encoding.UTF8.GetBytes( stringData );
            stream.Write( bytes, 0, bytes.Length );
        }

        public static void WriteString( Stream stream, string stringData )
        {
            // Disposing the writer closes the caller's stream after writing.
            using ( var writer = new StreamWriter( stream ) )
            {
                writer.Write( stringData );
                writer.Flush();
            }
        }

        /// <summary>
        ///     Convert a stream to base 64 string.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="encoded">The encoded data.</param>
        [Obsolete( "Unity/mono is throwing an argument exception at base64Transform.TransformBlock" )]
        public static void ToBase64( Stream stream, ref Stream encoded )
        {
            var base64Transform = new ToBase64Transform();
            var outBlockBytes   = new byte[base64Transform.OutputBlockSize];

            stream.Seek( 0, SeekOrigin.Begin );
            // The whole stream is read into memory after rewinding, so this requires a seekable
            // stream whose length fits in an int.
            var buffer = new byte[stream.Length];
            stream.Read( buffer, 0, buffer.Length );

            if ( !base64Transform.CanTransformMultipleBlocks )
            {
                var inputOffset     = 0;
                var inputBlockSize  = base64Transform.InputBlockSize;
                
                while ( buffer.Length - inputOffset > inputBlockSize )
                {
                    base64Transform.TransformBlock( buffer, inputOffset, inputBlockSize, outBlockBytes, 0 );
                    inputOffset += inputBlockSize;
                    encoded.Write( outBlockBytes, 0, base64Transform.OutputBlockSize );
                }

                outBlockBytes = base64Transform.TransformFinalBlock( buffer, inputOffset, buffer.Length - inputOffset );
                encoded.Write( outBlockBytes, 0, outBlockBytes.Length );
            }
            else
            {
                outBlockBytes = Encoding.ASCII.GetBytes( Convert.ToBase64String( buffer ) );
                encoded.Write( outBlockBytes, 0, outBlockBytes.Length );
            }

            if ( base64Transform.CanReuseTransform == false )
            {
                base64Transform.Clear();
            }
        }

        /// <summary>
        ///     Copies the remaining data of the stream into the target stream.
        /// </summary>
        /// <param name="dataStream">The dataStream.</param>
        /// <param name="encoded">The target stream.</param>
        /// <param name="resetPosition">if set to <c>true</c> [reset position on target stream].</param>
        public static void Copy( this Stream dataStream, Stream encoded, bool resetPosition )
        {
            // For seekable streams the buffer is limited to the remaining length; at the end of a
            // stream this makes a zero-length buffer, and the loop then ends after one empty read.
            var buffer = new byte[dataStream.CanSeek ? (int) System.Math.Min(dataStream.Length - dataStream.Position, 8192) : 8192];

            if ( resetPosition && encoded.CanSeek )
            {
                // The target length is set to the full source length, not to the remaining part.
                encoded.SetLength( dataStream.Length );
                encoded.Position = 0;
            }

            int len;
            do
            {
                len = dataStream.Read( buffer, 0, buffer.Length );
                // The last read returns 0, so one final empty write always happens before the loop
                // ends.
                encoded.Write( buffer, 0, len );
            } while ( len != 0 );
        }

        /// <summary>
        ///     Copies the remaining data of the memory stream into the target stream.
        /// </summary>
        /// <param name="dataStream">The dataStream.</param>
        /// <param name="encoded">The target stream.</param>
        /// <param name="resetPosition">if set to <c>true</c> [reset position on target stream].</param>
        public static void Copy( this MemoryStream dataStream, Stream encoded, bool resetPosition )
        {
            if ( resetPosition && encoded.CanSeek )
            {
                encoded.SetLength( dataStream.Length );
                encoded.Position = 0;
            }

            // GetBuffer returns the underlying array, which can be longer than Length, so the
            // slice is bounded by Position and Length; Position is not advanced.
            encoded.Write( dataStream.GetBuffer(), (int) dataStream.Position, (int) ( dataStream.Length - dataStream.Position ) );
        }

        /// <summary>
        ///     Copy to a target Memory stream from an inout stream.
        /// </summary>
        /// <param name="dataStream">The input stream.</param>
        /// <param name="encoded">The target stream.</param>
        /// <param name="resetPosition">if set to <c>true</c> [reset position on input stream].</param>
        public static void Copy( this Stream dataStream, MemoryStream encoded, bool resetPosition )
        {
            if ( dataStream.CanSeek )
            {
                var endPos = (int) encoded.Position;
                // The target grows by exactly the remaining bytes of the source, appended at the
                // target's current position.
                var newLen = (int) ( dataStream.Length - dataStream.Position ) + endPos;
                encoded.SetLength( newLen );

                // Reads straight into the target's internal buffer until it is filled; if the
                // source ends early, Read returns 0 and this loop never exits.
                for ( ; endPos < newLen; endPos += dataStream.Read( encoded.GetBuffer(), endPos, newLen - endPos ) )
                {
                }
            }
            else
            {
                dataStream.Copy( (Stream) encoded, resetPosition );
            }
        }

        public static byte[] ToByteArray( this Stream stream )
        {
            var memoryStream = stream as MemoryStream;

            if ( memoryStream != null )
            {
                return memoryStream.ToArray();
            }

            // Non-memory streams are read in fixed-size chunks until Read returns 0.
            var buffer = new byte[0x4000];

            using ( memoryStream = new MemoryStream() )
            {
                int bytesRead;

                while ( ( bytesRead = stream.Read( buffer, 0, buffer.Length ) ) > 0 )
                {
                    memoryStream.Write( buffer, 0, bytesRead );
                }

                return memoryStream.ToArray();
            }
        }
    }
}
