using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Life.Model.Data;

namespace Life.Model.Progress
{
    /// <summary>
    ///     Provides methods to serialize progress data.
    ///     The data format of the game save is protobuf.
    /// </summary>
    public sealed class ProgressProtobufSerializer : IProgressSerializer, IDisposable
    {
        private readonly ProgressProtobufTypeModel serializer;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ProgressProtobufSerializer" /> class.
        /// </summary>
        public ProgressProtobufSerializer()
        {
            // One type model is created with no item manager and no key, and every save call
            // reuses it.
            this.serializer = new ProgressProtobufTypeModel(null, null);
        }

        /// <summary>
        ///     Serialize a list of <see cref="EntityItemBase" />.
        /// </summary>
        /// <param name="value">
        ///     The list of <see cref="EntityItemBase" /> object.
        /// </param>
        /// <returns>
        ///     The stream object.
        /// </returns>
        public Stream A(IList value)
        {
            // The caller owns the returned stream and must dispose it.
            var stream = new MemoryStream();
            this.serializer.Serialize(stream, value);
            // The position is left at the end of the written data, so the caller must rewind
            // before reading.
            return stream;
        }

        /// <summary>
        ///     Called when releasing the resources.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
