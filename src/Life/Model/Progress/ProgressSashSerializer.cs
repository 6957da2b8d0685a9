/*
 * Writes the members an and aO of each entity in a list, in list order, into a new in-memory
 * stream through a BinaryWriter and returns that stream. Dispose does nothing.
 */
using System;
using System.Collections;
using System.IO;
using Life.Model.Data;

namespace Life.Model.Progress
{
  public sealed class ProgressSashSerializer : IProgressSerializer, IDisposable
  {
    public ProgressSashSerializer()
    {
    }

    /// <summary>
    /// Every item must be an EntityItemBase: any other object becomes null through as, and the
    /// member access then throws. An empty list gives an empty stream. The returned stream is left
    /// at its end, so a reader must seek back first.
    /// </summary>
    public Stream A(IList items)
    {
      MemoryStream stream;
      BinaryWriter writer;
      stream = new MemoryStream();
      writer = new BinaryWriter((Stream)stream);
      foreach (object item in (IEnumerable)items)
      {
        Life.Model.Data.EntityItemBase entity;
        entity = item as Life.Model.Data.EntityItemBase;
        writer.Write(entity.an);
        writer.Write(entity.aO);
      }
      return (Stream)stream;
    }

    public void Dispose()
    {
      return;
    }
  }
}
