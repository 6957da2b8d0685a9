/*
 * A front end that turns an object into bytes or a Base64 string through BinarySerializer, and
 * back again through BinaryDeserializer. Each call uses its own in-memory stream.
 */
using System;
using System.IO;

namespace Common.Serialization.Binary {

  public class BinaryHandler {
    public BinaryHandler() : base() { }

    public string Serialize(object target) {
      return Convert.ToBase64String(Save(target));
    }

    public byte[] Save(object target) {
      using (MemoryStream stream = new MemoryStream()) {
        BinarySerializer formatter = new BinarySerializer(stream);
        formatter.Serialize(target);
        // ToArray copies the written bytes out before the stream is disposed.
        return stream.ToArray();
      }
    }

    public object Deserialize(byte[] buffer, Type objectType) {
      using (MemoryStream stream = new MemoryStream(buffer)) {
        BinaryDeserializer formatter = new BinaryDeserializer(stream);
        object resultValue = formatter.Deserialize(objectType);
        // Convert.ChangeType returns the value as the requested type; a result that is not
        // IConvertible passes only if it already has exactly that type.
        return Convert.ChangeType(resultValue, objectType);
      }
    }

    public object Deserialize(string buffer, Type objectType) {
      return Deserialize(Convert.FromBase64String(buffer), objectType);
    }

    public object Restore<T>(byte[] data) {
      return Deserialize(data, typeof(T));
    }

    public object Deserialize<T>(string contents) {
      return Deserialize(contents, typeof(T));
    }
  } // class BinaryHandler
} // namespace Common.Serialization.Binary
