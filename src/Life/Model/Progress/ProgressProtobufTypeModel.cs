/*
 * Reads and writes EntityItemBase objects as protobuf through a protobuf-net TypeModel that
 * reflects over members marked with ProtoMember. Serialize writes the item's DefinitionId under
 * tag 181 first, then each non-null, non-default member through a per-type write delegate.
 * Deserialize needs that tag first and uses it to pick and construct the concrete type, from the
 * item manager's root definitions or, for id 0, from the item group named at construction; it then
 * applies the matching tags through setters. Getter tables, setter tables and the table of
 * ProtoContract types are static and shared by all instances; the first constructed instance
 * builds the type table that GetKeyImpl reads. Only a fixed set of member types is supported, and
 * a marked member of any other type makes table building throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Common.Collection;
using Common.Linq;
using Common.Serialization.Core;
using Common.Utility;
using Life.Model.Data;
using ProtoBuf;
using ProtoBuf.Meta;


#nullable disable
namespace Life.Model.Progress;

internal sealed class ProgressProtobufTypeModel : TypeModel
{
  private readonly Options options = new Options();
  /// <summary>
  /// Static, so there is one table per type across all model instances. It is keyed by the runtime
  /// type of the object handed to Serialize.
  /// </summary>
  private static readonly SafeDictionary<Type, List<ProgressProtobufTypeModel.GetterStruct>> gettersCache = new SafeDictionary<Type, List<ProgressProtobufTypeModel.GetterStruct>>();
  /// <summary>
  /// Keyed by the concrete type that Deserialize constructs. The inner map goes from tag to setter,
  /// so each incoming field costs one lookup.
  /// </summary>
  private static readonly SafeDictionary<Type, Dictionary<int, ProgressProtobufTypeModel.SetterStruct>> settersCache = new SafeDictionary<Type, Dictionary<int, ProgressProtobufTypeModel.SetterStruct>>();
  /// <summary>
  /// Tag that carries DefinitionId. Serialize writes it before any member and Deserialize requires
  /// it as the first field.
  /// </summary>
  private const int DefinitionIdFieldNumber = 181;
  private const int ItemIdFieldNumber = 182;
  /// <summary>
  /// Maps each ProtoContract type found in the loaded assemblies to its position: 0, 1, 2 and so
  /// on. It is built once, by the first constructor call, and kept for the life of the process.
  /// </summary>
  private static Dictionary<Type, int> knownTypes;
  private readonly ItemManager itemManager;
  private readonly string groupId;

  /// <summary>
  /// Only the first call scans assemblies. Later calls find knownTypes already set and just store
  /// the manager and group id, so assemblies loaded after that first scan never get a key.
  /// </summary>
  public ProgressProtobufTypeModel(ItemManager i, string j)
  {
    this.itemManager = i;
    this.groupId = j;
    if (ProgressProtobufTypeModel.knownTypes != null)
      return;
    // Each loaded assembly's types are paired with their assembly, filtered to those marked
    // ProtoContract, and reduced back to the bare type.
    List<Type> list = ((IEnumerable<Assembly>) AppDomain.CurrentDomain.GetAssemblies()).SelectMany<Assembly, Type, Pair<Assembly, Type>>(new Func<Assembly, IEnumerable<Type>>(ProgressProtobufTypeModel.GetAssemblyTypes), new Func<Assembly, Type, Pair<Assembly, Type>>(ProgressProtobufTypeModel.CreatePair)).Where<Pair<Assembly, Type>>(new Func<Pair<Assembly, Type>, bool>(ProgressProtobufTypeModel.IsProtoContract)).Select<Pair<Assembly, Type>, Type>(new Func<Pair<Assembly, Type>, Type>(ProgressProtobufTypeModel.GetPairType)).ToList<Type>();
    ProgressProtobufTypeModel.knownTypes = new Dictionary<Type, int>(list.Count);
    foreach (Type key in list)
    {
      // Reading Count before Add yields the next free key: the first type gets 0, the second 1,
      // the third 2.
      int count = ProgressProtobufTypeModel.knownTypes.Count;
      ProgressProtobufTypeModel.knownTypes.Add(key, count);
    }
  }

  protected override int GetKeyImpl(Type type)
  {
    int typeKey;
    // A type not found in the table yields -1.
    return !ProgressProtobufTypeModel.knownTypes.TryGetValue(type, out typeKey) ? -1 : typeKey;
  }

  protected override void Serialize(int i, object j, ProtoWriter k)
  {
    // The table is chosen by the runtime type of j, not by the key i, which this method does not
    // read.
    List<ProgressProtobufTypeModel.GetterStruct> getters = this.CreateGettersFromCacheOrCreate(j.GetType());
    // DefinitionId always goes first, as a varint under tag 181, because Deserialize reads it
    // before anything else to decide which type to build. j must be an EntityItemBase for this
    // cast to work.
    ProtoWriter.WriteFieldHeader(181, WireType.Variant, k);
    ProtoWriter.WriteUInt32((j as EntityItemBase).DefinitionId, k);
    foreach (ProgressProtobufTypeModel.GetterStruct getterStruct in getters)
    {
      // Skipping tag 181 here keeps DefinitionId from being written a second time by a member that
      // carries the same tag.
      if (getterStruct.FieldNumber != 181)
      {
        object memberValue = getterStruct.Function(j);
        // Options are all false, so members equal to their default are left out, as are null
        // members, which have no payload. On load such members keep whatever the constructed
        // instance holds.
        if (memberValue != null && (this.options.SerializeDefaultValues || !ValueHelper.AreEqual(memberValue, getterStruct.DefaultValue)))
        {
          WireType wireType = getterStruct.WireType;
          // Long values from 0 to 2^48 - 1 are sent as varints instead of 8 fixed bytes. For
          // example, 1000 >> 48 is 0, so it goes as Variant, while -1 >> 48 is -1 and 2^48 >> 48
          // is 1, so both stay Fixed64. Double also maps to Fixed64 but fails the long test.
          if (wireType == WireType.Fixed64 && memberValue is long && (long) memberValue >> 48 == 0L)
            wireType = WireType.Variant;
          // The header is written first, then the payload, through the writer chosen for the
          // member type in CreateWriteFunction.
          ProtoWriter.WriteFieldHeader(getterStruct.FieldNumber, wireType, k);
          getterStruct.WriteFunction(memberValue, k);
        }
      }
    }
  }

  /// <summary>
  /// The concrete type comes from the stream, so j is replaced by a new instance whenever a type is
  /// found. A null return means the id or the group could not be resolved.
  /// </summary>
  protected override object Deserialize(int i, object j, ProtoReader k)
  {
    // If the first field is not tag 181, nothing is built and j is returned exactly as passed in.
    if (k.ReadFieldHeader() != 181)
      return j;
    Type itemType;
    uint definitionId = k.ReadUInt32();
    // A non-zero id is looked up among the root definitions, and an unknown id returns null. Id 0
    // falls back to the item type of the group named by groupId, and returns null if that group is
    // missing.
    if (0U < definitionId)
    {
      RootDefinition definition = this.itemManager.Definitions.Roots.Get(definitionId);
      if ((EntityDefinitionBase) null != (EntityDefinitionBase) definition)
      {
        // With nonPublic true, a non-public parameterless constructor may be used.
        j = Activator.CreateInstance(definition.A(), true);
        itemType = definition.A();
      }
      else
        return (object) null;
    }
    else
    {
      IItemGroupCollection itemGroupCollection = ((ManagerBase<IItemGroupCollection>) this.itemManager).Get(this.groupId);
      if (itemGroupCollection != null)
      {
        j = Activator.CreateInstance(itemGroupCollection.ItemType, true);
        itemType = itemGroupCollection.ItemType;
      }
      else
        return (object) null;
    }
    // Setters come from the type just constructed, which need not match the type of the j passed
    // in.
    Dictionary<int, ProgressProtobufTypeModel.SetterStruct> setters = this.CreateSettersFromCacheOrCreate(itemType);
    EntityItemBase entityItemBase = j as EntityItemBase;
    // Tag 181 was consumed above and no setter sees it, so the id read from the header is stored
    // on the new item here.
    entityItemBase.DefinitionId = definitionId;
    int fieldNumber;
    // Fields are read until the sub-message ends, when the header is 0. Only tags with a setter on
    // this type are applied; the payload of any other tag is skipped.
    while ((fieldNumber = k.ReadFieldHeader()) > 0)
    {
      ProgressProtobufTypeModel.SetterStruct setterStruct;
      if (setters.TryGetValue(fieldNumber, out setterStruct))
      {
        object fieldValue = setterStruct.ReadFunction(k);
        setterStruct.Function(j, fieldValue);
      }
      else
        k.SkipField();
    }
    // Called only once every field has been applied, with the same item manager that resolved the
    // type.
    entityItemBase.A(this.itemManager);
    return (object) entityItemBase;
  }

  /// <summary>
  /// Builds, once per type, the ordered list of members to write: marked properties first, then
  /// marked fields, each in reflection order. Members for which no getter can be created are left
  /// out. A marked member whose type CreateWriteFunction rejects throws before anything is cached,
  /// so the next call tries again.
  /// </summary>
  private List<ProgressProtobufTypeModel.GetterStruct> CreateGettersFromCacheOrCreate(Type type)
  {
    List<ProgressProtobufTypeModel.GetterStruct> cached;
    if (ProgressProtobufTypeModel.gettersCache.TryGetValue(type, out cached))
      return cached;
    PropertyInfo[] properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    List<ProgressProtobufTypeModel.GetterStruct> getters = new List<ProgressProtobufTypeModel.GetterStruct>();
    foreach (PropertyInfo propertyInfo in properties)
    {
      // SkipReadOnlyProperties is false, so this test passes for every property, read-only ones
      // included.
      if (propertyInfo.CanWrite || !this.options.SkipReadOnlyProperties)
      {
        ProtoMemberAttribute attribute = ReflectionHelper.GetAttribute<ProtoMemberAttribute>((MemberInfo) propertyInfo);
        if (attribute != null)
        {
          SerializationReflectionHelper.GenericGetter getter = SerializationReflectionHelper.CreateGetter(type, propertyInfo);
          if (getter != null)
            getters.Add(new ProgressProtobufTypeModel.GetterStruct()
            {
              FieldNumber = attribute.Tag,
              Function = getter,
              WriteFunction = ProgressProtobufTypeModel.CreateWriteFunction(propertyInfo.PropertyType),
              WireType = ProgressProtobufTypeModel.CreateWireType(propertyInfo.PropertyType),
              DefaultValue = SerializationReflectionHelper.GetDefaultValue(propertyInfo)
            });
        }
      }
    }
    // Fields are scanned after properties, so field tags are written after all property tags.
    FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    foreach (FieldInfo fieldInfo in fields)
    {
      ProtoMemberAttribute attribute = ReflectionHelper.GetAttribute<ProtoMemberAttribute>((MemberInfo) fieldInfo);
      if (attribute != null)
      {
        SerializationReflectionHelper.GenericGetter getter = SerializationReflectionHelper.CreateGetter(type, fieldInfo);
        if (getter != null)
          getters.Add(new ProgressProtobufTypeModel.GetterStruct()
          {
            FieldNumber = attribute.Tag,
            Function = getter,
            WriteFunction = ProgressProtobufTypeModel.CreateWriteFunction(fieldInfo.FieldType),
            WireType = ProgressProtobufTypeModel.CreateWireType(fieldInfo.FieldType),
            DefaultValue = SerializationReflectionHelper.GetDefaultValue(fieldInfo)
          });
      }
    }
    // The list is cached only once it is complete, so an exception above leaves the type uncached.
    ProgressProtobufTypeModel.gettersCache.Add(type, getters);
    return getters;
  }

  /// <summary>
  /// Walks members the same way as the getter table but keys them by tag for reading.
  /// Dictionary.Add throws ArgumentException if two marked members share a tag, and in that case
  /// nothing is cached.
  /// </summary>
  private Dictionary<int, ProgressProtobufTypeModel.SetterStruct> CreateSettersFromCacheOrCreate(Type type)
  {
    Dictionary<int, ProgressProtobufTypeModel.SetterStruct> cached;
    if (ProgressProtobufTypeModel.settersCache.TryGetValue(type, out cached))
      return cached;
    PropertyInfo[] properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    Dictionary<int, ProgressProtobufTypeModel.SetterStruct> setters = new Dictionary<int, ProgressProtobufTypeModel.SetterStruct>();
    foreach (PropertyInfo propertyInfo in properties)
    {
      if (propertyInfo.CanWrite || !this.options.SkipReadOnlyProperties)
      {
        ProtoMemberAttribute attribute = ReflectionHelper.GetAttribute<ProtoMemberAttribute>((MemberInfo) propertyInfo);
        if (attribute != null)
        {
          SerializationReflectionHelper.GenericSetter setter = SerializationReflectionHelper.CreateSetter(type, propertyInfo);
          if (setter != null)
            setters.Add(attribute.Tag, new ProgressProtobufTypeModel.SetterStruct()
            {
              FieldNumber = attribute.Tag,
              Function = setter,
              ReadFunction = ProgressProtobufTypeModel.CreateReadFunction(propertyInfo.PropertyType),
              DefaultValue = SerializationReflectionHelper.GetDefaultValue(propertyInfo)
            });
        }
      }
    }
    FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    foreach (FieldInfo fieldInfo in fields)
    {
      ProtoMemberAttribute attribute = ReflectionHelper.GetAttribute<ProtoMemberAttribute>((MemberInfo) fieldInfo);
      if (attribute != null)
      {
        SerializationReflectionHelper.GenericSetter setter = SerializationReflectionHelper.CreateSetter(type, fieldInfo);
        if (setter != null)
          setters.Add(attribute.Tag, new ProgressProtobufTypeModel.SetterStruct()
          {
            FieldNumber = attribute.Tag,
            Function = setter,
            ReadFunction = ProgressProtobufTypeModel.CreateReadFunction(fieldInfo.FieldType),
            DefaultValue = SerializationReflectionHelper.GetDefaultValue(fieldInfo)
          });
      }
    }
    ProgressProtobufTypeModel.settersCache.Add(type, setters);
    return setters;
  }

  /// <summary>
  /// Picks the wire type for each field header. Small integral types, bool, char and float get
  /// Fixed32. uint arrays and lists, string and the listed struct types are length-delimited. Long
  /// and double get Fixed64, and anything else, such as ulong, bool? or Type, falls to Variant.
  /// </summary>
  private static WireType CreateWireType(Type type)
  {
    if (type == typeof (int) || type == typeof (short) || type == typeof (uint) || type == typeof (ushort) || type == typeof (bool) || type == typeof (sbyte) || type == typeof (byte) || type == typeof (char) || type == typeof (float))
      return WireType.Fixed32;
    if (type == typeof (uint[]) || type == typeof (List<uint>) || type == typeof (string) || type == typeof (decimal) || type == typeof (byte[]) || type == typeof (DateTime) || type == typeof (TimeSpan) || type == typeof (Guid) || type == typeof (Uri))
      return WireType.String;
    return type == typeof (long) || type == typeof (double) ? WireType.Fixed64 : WireType.Variant;
  }

  /// <summary>
  /// Maps a member type to its writer. Only the listed types are accepted; any other, such as
  /// decimal or DateTime even though CreateWireType names them, throws.
  /// </summary>
  private static ProgressProtobufTypeModel.WriteFunction CreateWriteFunction(Type type)
  {
    if (type == typeof (int))
      return new ProgressProtobufTypeModel.WriteFunction(ProgressProtobufTypeModel.Write_Int32);
    if (type == typeof (string))
      return new ProgressProtobufTypeModel.WriteFunction(ProgressProtobufTypeModel.Write_String);
    if (type == typeof (float))
      return new ProgressProtobufTypeModel.WriteFunction(ProgressProtobufTypeModel.Write_Single);
    if (type == typeof (long))
      return new ProgressProtobufTypeModel.WriteFunction(ProgressProtobufTypeModel.Write_Int64);
    if (type == typeof (double))
      return new ProgressProtobufTypeModel.WriteFunction(ProgressProtobufTypeModel.Write_Double);
    if (type == typeof (bool))
      return new ProgressProtobufTypeModel.WriteFunction(ProgressProtobufTypeModel.Write_Boolean);
    if (type == typeof (short))
      return new ProgressProtobufTypeModel.WriteFunction(ProgressProtobufTypeModel.Write_Int16);
    if (type == typeof (ushort))
      return new ProgressProtobufTypeModel.WriteFunction(ProgressProtobufTypeModel.Write_UInt16);
    if (type == typeof (uint))
      return new ProgressProtobufTypeModel.WriteFunction(ProgressProtobufTypeModel.Write_UInt32);
    if (type == typeof (ulong))
      return new ProgressProtobufTypeModel.WriteFunction(ProgressProtobufTypeModel.Write_UInt64);
    if (type == typeof (byte))
      return new ProgressProtobufTypeModel.WriteFunction(ProgressProtobufTypeModel.Write_Byte);
    if (type == typeof (sbyte))
      return new ProgressProtobufTypeModel.WriteFunction(ProgressProtobufTypeModel.Write_SByte);
    if (type == typeof (byte[]))
      return new ProgressProtobufTypeModel.WriteFunction(ProgressProtobufTypeModel.Write_Byte_Array);
    if (type == typeof (Type))
      return new ProgressProtobufTypeModel.WriteFunction(ProgressProtobufTypeModel.Write_Type);
    if (type == typeof (bool?))
      return new ProgressProtobufTypeModel.WriteFunction(ProgressProtobufTypeModel.Write_Boolean_Nullable);
    if (type == typeof (uint[]))
      return new ProgressProtobufTypeModel.WriteFunction(ProgressProtobufTypeModel.Write_UInt32_Array);
    if (type == typeof (List<uint>))
      return new ProgressProtobufTypeModel.WriteFunction(ProgressProtobufTypeModel.Write_UInt32_List);
    // The message is the id's digits followed by the type name, for example "18303Decimal".
    throw new ArgumentException(18303.Get() + type.Name);
  }

  /// <summary>
  /// Each Write_ helper unboxes to its exact type, so the boxed value must match the member type.
  /// The payload is encoded in whatever wire type the preceding header set.
  /// </summary>
  public static void Write_Boolean(object value, ProtoWriter writer)
  {
    ProtoWriter.WriteBoolean((bool) value, writer);
  }

  public static void Write_Byte(object value, ProtoWriter writer)
  {
    ProtoWriter.WriteByte((byte) value, writer);
  }

  public static void Write_Byte_Array(object value, ProtoWriter writer)
  {
    ProtoWriter.WriteBytes((byte[]) value, writer);
  }

  public static void Write_Double(object value, ProtoWriter writer)
  {
    ProtoWriter.WriteDouble((double) value, writer);
  }

  public static void Write_Int16(object value, ProtoWriter writer)
  {
    ProtoWriter.WriteInt16((short) value, writer);
  }

  public static void Write_Int32(object value, ProtoWriter writer)
  {
    ProtoWriter.WriteInt32((int) value, writer);
  }

  public static void Write_Int64(object value, ProtoWriter writer)
  {
    ProtoWriter.WriteInt64((long) value, writer);
  }

  public static void Write_SByte(object value, ProtoWriter writer)
  {
    ProtoWriter.WriteSByte((sbyte) value, writer);
  }

  public static void Write_Single(object value, ProtoWriter writer)
  {
    ProtoWriter.WriteSingle((float) value, writer);
  }

  public static void Write_String(object value, ProtoWriter writer)
  {
    ProtoWriter.WriteString((string) value, writer);
  }

  public static void Write_Type(object value, ProtoWriter writer)
  {
    ProtoWriter.WriteType((Type) value, writer);
  }

  public static void Write_UInt16(object value, ProtoWriter writer)
  {
    ProtoWriter.WriteUInt16((ushort) value, writer);
  }

  public static void Write_UInt32(object value, ProtoWriter writer)
  {
    ProtoWriter.WriteUInt32((uint) value, writer);
  }

  public static void Write_UInt64(object value, ProtoWriter writer)
  {
    ProtoWriter.WriteUInt64((ulong) value, writer);
  }

  public static void Write_Object(object value, ProtoWriter writer, int fieldNumber = -1)
  {
    // The value is unboxed to ulong, so only a boxed ulong passes the cast. It is then re-boxed
    // and handed to WriteObject with fieldNumber, -1 by default, as the key argument.
    ProtoWriter.WriteObject((object) (ulong) value, fieldNumber, writer);
  }

  /// <summary>
  /// A null value writes no payload of its own; Serialize leaves null members out.
  /// </summary>
  public static void Write_Boolean_Nullable(object value, ProtoWriter writer)
  {
    bool? nullable = (bool?) value;
    if (!nullable.HasValue)
      return;
    ProtoWriter.WriteBoolean(((bool?) value).Value, writer);
  }

  /// <summary>
  /// Writes a nested message with the element count under field 1 and each element under field 2.
  /// For {5, 7} that is 1=2, 2=5, 2=7.
  /// </summary>
  public static void Write_UInt32_Array(object value, ProtoWriter writer)
  {
    Array src = value as Array;
    // The header before this call uses the String wire type from CreateWireType, so the nested
    // message is length-prefixed.
    SubItemToken subItemToken = ProtoWriter.StartSubItem(value, writer);
    ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
    // The count goes first; the reader stops at the end of the sub-message, not after this many
    // elements.
    ProgressProtobufTypeModel.Write_Int32(src.Length, writer);
    IEnumerator enumerator = src.GetEnumerator();
    try
    {
      while (enumerator.MoveNext())
      {
        object current = enumerator.Current;
        ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
        ProgressProtobufTypeModel.Write_UInt32(current, writer);
      }
    }
    finally
    {
      if (enumerator is IDisposable disposable)
        disposable.Dispose();
    }
    ProtoWriter.EndSubItem(subItemToken, writer);
  }

  /// <summary>
  /// Uses the same layout as Write_UInt32_Array, so a uint[] and a List&lt;uint&gt; produce
  /// identical bytes. Each reads back as the member's own type because the reader is chosen per
  /// member type.
  /// </summary>
  public static void Write_UInt32_List(object value, ProtoWriter writer)
  {
    IList source = value as IList;
    SubItemToken subItemToken = ProtoWriter.StartSubItem(value, writer);
    ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
    ProgressProtobufTypeModel.Write_Int32(source.Count, writer);
    IEnumerator enumerator = source.GetEnumerator();
    try
    {
      while (enumerator.MoveNext())
      {
        object current = enumerator.Current;
        ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
        ProgressProtobufTypeModel.Write_UInt32(current, writer);
      }
    }
    finally
    {
      if (enumerator is IDisposable disposable)
        disposable.Dispose();
    }
    ProtoWriter.EndSubItem(subItemToken, writer);
  }

  /// <summary>
  /// Mirror of CreateWriteFunction with the same accepted types and the same ArgumentException for
  /// any other type.
  /// </summary>
  private static ProgressProtobufTypeModel.ReadFunction CreateReadFunction(Type i)
  {
    if (i == typeof (int))
      return new ProgressProtobufTypeModel.ReadFunction(ProgressProtobufTypeModel.Read_Int32);
    if (i == typeof (string))
      return new ProgressProtobufTypeModel.ReadFunction(ProgressProtobufTypeModel.Read_String);
    if (i == typeof (float))
      return new ProgressProtobufTypeModel.ReadFunction(ProgressProtobufTypeModel.Read_Single);
    if (i == typeof (long))
      return new ProgressProtobufTypeModel.ReadFunction(ProgressProtobufTypeModel.Read_Int64);
    if (i == typeof (double))
      return new ProgressProtobufTypeModel.ReadFunction(ProgressProtobufTypeModel.Read_Double);
    if (i == typeof (bool))
      return new ProgressProtobufTypeModel.ReadFunction(ProgressProtobufTypeModel.Read_Boolean);
    if (i == typeof (short))
      return new ProgressProtobufTypeModel.ReadFunction(ProgressProtobufTypeModel.Read_Int16);
    if (i == typeof (ushort))
      return new ProgressProtobufTypeModel.ReadFunction(ProgressProtobufTypeModel.Read_UInt16);
    if (i == typeof (uint))
      return new ProgressProtobufTypeModel.ReadFunction(ProgressProtobufTypeModel.Read_UInt32);
    if (i == typeof (ulong))
      return new ProgressProtobufTypeModel.ReadFunction(ProgressProtobufTypeModel.Read_UInt64);
    if (i == typeof (byte))
      return new ProgressProtobufTypeModel.ReadFunction(ProgressProtobufTypeModel.Read_Byte);
    if (i == typeof (sbyte))
      return new ProgressProtobufTypeModel.ReadFunction(ProgressProtobufTypeModel.Read_SByte);
    if (i == typeof (Type))
      return new ProgressProtobufTypeModel.ReadFunction(ProgressProtobufTypeModel.Read_Type);
    if (i == typeof (bool?))
      return new ProgressProtobufTypeModel.ReadFunction(ProgressProtobufTypeModel.Read_Boolean_Nullable);
    if (i == typeof (uint[]))
      return new ProgressProtobufTypeModel.ReadFunction(ProgressProtobufTypeModel.Read_UInt32_Array);
    if (i == typeof (List<uint>))
      return new ProgressProtobufTypeModel.ReadFunction(ProgressProtobufTypeModel.Read_UInt32_List);
    throw new ArgumentException(18303.Get() + i.Name);
  }

  /// <summary>
  /// Each Read_ helper decodes according to the wire type of the header just read and returns the
  /// value boxed, ready for the setter.
  /// </summary>
  public static object Read_Boolean(ProtoReader i) => (object) i.ReadBoolean();

  public static object Read_Byte(ProtoReader i) => (object) i.ReadByte();

  public static object Read_Double(ProtoReader i) => (object) i.ReadDouble();

  public static object Read_Int16(ProtoReader i) => (object) i.ReadInt16();

  public static object Read_Int32(ProtoReader i) => (object) i.ReadInt32();

  public static object Read_Int64(ProtoReader i) => (object) i.ReadInt64();

  public static object Read_SByte(ProtoReader i) => (object) i.ReadSByte();

  public static object Read_Single(ProtoReader i) => (object) i.ReadSingle();

  public static object Read_String(ProtoReader i) => (object) i.ReadString();

  public static object Read_Type(ProtoReader i) => (object) i.ReadType();

  public static object Read_UInt16(ProtoReader i) => (object) i.ReadUInt16();

  public static object Read_UInt32(ProtoReader i) => (object) i.ReadUInt32();

  public static object Read_UInt64(ProtoReader i) => (object) i.ReadUInt64();

  public static object Read_Boolean_Nullable(ProtoReader i)
  {
    // Always yields a bool? that holds a value, since there is no encoding for null to read back.
    return (object) new bool?(i.ReadBoolean());
  }

  /// <summary>
  /// Reads the layout written by Write_UInt32_Array. It consumes the first header and the count,
  /// then takes every further field as a uint, whatever its tag, until the sub-message ends.
  /// </summary>
  public static object Read_UInt32_Array(ProtoReader i)
  {
    SubItemToken subItemToken = ProtoReader.StartSubItem(i);
    // This header is assumed to be field 1 and is not checked.
    i.ReadFieldHeader();
    int declaredCount = i.ReadInt32();
    List<uint> items = new List<uint>();
    int fieldNumber;
    while ((fieldNumber = i.ReadFieldHeader()) > 0)
    {
      object o = ProgressProtobufTypeModel.Read_UInt32(i);
      items.Add((uint) o);
    }
    ProtoReader.EndSubItem(subItemToken, i);
    // The result is sized by how many elements were actually read, so 1=2, 2=5, 2=7 gives the
    // array {5, 7}.
    return items.ToArray();
  }

  /// <summary>
  /// Reads the same layout as Read_UInt32_Array but returns the List&lt;uint&gt; itself instead of
  /// an array.
  /// </summary>
  public static object Read_UInt32_List(ProtoReader i)
  {
    SubItemToken subItemToken = ProtoReader.StartSubItem(i);
    i.ReadFieldHeader();
    int declaredCount = i.ReadInt32();
    List<uint> inner = new List<uint>();
    int fieldNumber;
    while ((fieldNumber = i.ReadFieldHeader()) > 0)
    {
      object o = ProgressProtobufTypeModel.Read_UInt32(i);
      inner.Add((uint) o);
    }
    ProtoReader.EndSubItem(subItemToken, i);
    return (object) inner;
  }

  /// <summary>
  /// GetTypes throws ReflectionTypeLoadException if an assembly has types that cannot be loaded;
  /// the types that did load are taken, so the table is still built.
  /// </summary>
  private static IEnumerable<Type> GetAssemblyTypes(Assembly assembly)
  {
    try
    {
      return (IEnumerable<Type>) assembly.GetTypes();
    }
    catch (ReflectionTypeLoadException ex)
    {
      return ((IEnumerable<Type>) ex.Types).Where<Type>(type => type != null);
    }
  }

  /// <summary>
  /// Pairs each type with its assembly for the SelectMany in the constructor; only the type is used
  /// afterwards.
  /// </summary>
  private static Pair<Assembly, Type> CreatePair(Assembly assembly, Type type)
  {
    return new Pair<Assembly, Type>(assembly, type);
  }

  private static bool IsProtoContract(Pair<Assembly, Type> pair)
  {
    // With inherit set to true, base types are also consulted, as far as the attribute's usage
    // allows inheritance.
    return ((MemberInfo) pair.GetSecond()).IsDefined(typeof (ProtoContractAttribute), true);
  }

  private static Type GetPairType(Pair<Assembly, Type> pair) => pair.GetSecond();

  /// <summary>
  /// Both flags keep their default of false, and nothing in this class sets them.
  /// </summary>
  private sealed class Options
  {
    public bool SerializeDefaultValues;
    public bool SkipReadOnlyProperties;

    public Options()
    {
    }
  }

  /// <summary>
  /// One write entry per marked member: its tag, value getter, payload writer, header wire type,
  /// and the default that Serialize compares against.
  /// </summary>
  private struct GetterStruct
  {
    public int FieldNumber;
    public SerializationReflectionHelper.GenericGetter Function;
    public ProgressProtobufTypeModel.WriteFunction WriteFunction;
    public WireType WireType;
    public object DefaultValue;
  }

  /// <summary>
  /// Writes a boxed value's payload only; the caller writes the field header first.
  /// </summary>
  private delegate void WriteFunction(object i, ProtoWriter j);

  /// <summary>
  /// Reads one payload after its header has been read and returns it boxed.
  /// </summary>
  private delegate object ReadFunction(ProtoReader i);

  /// <summary>
  /// One read entry per marked member, stored in the setter table under its tag.
  /// </summary>
  private struct SetterStruct
  {
    public int FieldNumber;
    public SerializationReflectionHelper.GenericSetter Function;
    public ProgressProtobufTypeModel.ReadFunction ReadFunction;
    public object DefaultValue;
  }
}

internal static class ProgressStrings
{
  /// <summary>
  /// Turns a message id into its decimal digits, so 18303.Get() returns "18303".
  /// </summary>
  public static string Get(this int id) => id.ToString();
}
