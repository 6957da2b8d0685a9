/*
 * Character item that is never persisted. It registers with its item group and a manager
 * collection once its invoking character definition, if it has one, has been found.
 */
using ProtoBuf;
using System.Diagnostics;

namespace Life.Model
{
  [ProtoContract]
  public sealed class CharacterItem : RootItem
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private CharacterState currentLocation;
    private CharacterDefinition castedDefinition;

    internal CharacterItem()
    {
    }

    public CharacterState CurrentLocation
    {
      get { return currentLocation; }
      set { currentLocation = value; }
    }

    public CharacterDefinition Definition
    {
      get
      {
        // The cast is cached on the first read, so definition must already hold a
        // CharacterDefinition by then.
        if (null == castedDefinition)
        {
          castedDefinition = (CharacterDefinition) definition;
        }

        return castedDefinition;
      }
    }

    public CharacterItemGroup ItemGroup
    {
      get { return Manager == null ? null : Manager.K(); }
    }

    internal override System.Type[] A()
    {
      return types;
    }

    internal override ItemManager.PersistenceType a()
    {
      return ItemManager.PersistenceType.NotPersistent;
    }

    internal override void A(ItemManager itemManager)
    {
      if (itemManager != null)
      {
        CharacterDefinition invoker = null;

        // A positive aO must resolve in Characters. If it does not, the method returns before
        // base.a, and the item is not registered anywhere.
        if (0 < aO)
        {
          invoker = itemManager.Definitions.Characters.Get(aO);

          if (null == invoker)
          {
            return;
          }
        }

        base.a(itemManager);

        if (0 < aO && itemManager != null)
        {
          A(invoker);
        }

        ItemGroup.a(this);
        itemManager.b().a(this);
      }
    }

    /// <summary>
    /// Shared type list that A() returns.
    /// </summary>
    private static System.Type[] types = new[] {typeof (RootItem), typeof (CharacterItem)};
  }
}
