using System;
using System.Collections.Generic;
using System.IO;
using Life.Model.Data;

namespace Life.Model.Progress
{
    /// <summary>
    ///     Provides methods to deserialize progress data.
    ///     The data format of the game save is protobuf.
    /// </summary>
    public sealed class ProgressProtobufDeserializer : IProgressDeserializer, IDisposable
    {
        public ProgressProtobufDeserializer()
        {
        }

        /// <summary>
        ///     Returns no item.
        /// </summary>
        /// <returns>
        ///     Always <c>null</c>.
        /// </returns>
        public EntityItemBase A()
        {
            return null;
        }

        /// <summary>
        ///     Called when releasing the resources.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Deserializes each named stream with a type model built from the item manager and that
        /// stream's key, reading it as a list of entity items.
        /// </summary>
        public bool A(ItemManager itemManager, IEnumerable<KeyValuePair<string, Stream>> data)
        {
            foreach (var pair in data)
            {
                var serializer = new ProgressProtobufTypeModel(itemManager, pair.Key);
                // The deserialized result is discarded, so loading acts only through the type
                // model built with the item manager.
                serializer.Deserialize(pair.Value, null, typeof(IList<EntityItemBase>));
            }

            // Returns true whenever every stream is read without throwing, including when the
            // sequence is empty.
            return true;
        }
    }
}
