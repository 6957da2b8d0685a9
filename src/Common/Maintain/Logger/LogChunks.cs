/*
 * Splits a message into consecutive pieces of at most maxLength characters, yielding the whole
 * message unchanged when it already fits. The splitting is done lazily, anew on each enumeration.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Common.Maintain.Logger
{
    public sealed class LogChunks : IEnumerable<string>
    {
        private readonly string message;

        private readonly int maxLength;

        public LogChunks(string message, int maxLength = 4096)
        {
            this.message = message;
            this.maxLength = maxLength;
        }

        public IEnumerator<string> GetEnumerator()
        {
            int msgLength = message.Length;

            if (msgLength <= maxLength)
            {
                yield return message;
                yield break;
            }

            // For example, 10000 characters with maxLength 4096 gives 3 chunks: 4096, 4096 and the
            // remaining 1808, the last one taken with Substring to the end.
            var chunkCount = System.Math.Ceiling((double)msgLength / maxLength);

            for (int i = 0; i < chunkCount; ++i)
            {
                if (i == chunkCount - 1)
                {
                    yield return message.Substring(i * maxLength);
                    yield break;
                }

                yield return message.Substring(i * maxLength, maxLength);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
