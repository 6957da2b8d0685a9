/*
 * Turns the decoded tree of DecodedDictionary, DecodedList and scalar values into typed objects by
 * reflection. Deserialize chooses a path from the shape of the value and the target type.
 * Dictionaries either fill objects through GetDictionary or become generic dictionaries. Lists
 * become dictionaries, lists or object arrays, and scalars go through the base Convert.
 * GetDictionary takes the type's member descriptions from a static cache that GetProperties
 * builds. It then picks one conversion per member from the flags in PropertyInfoStruct, and it
 * recurses through the Create helpers for nested objects, collections and dictionaries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Common.Collection;
using Common.Utility;

namespace Common.Serialization.Core
{
	/// <summary>
	/// An instance holds only the options and custom deserializers from its base. Member metadata
	/// lives in the static cache.
	/// </summary>
	internal sealed class ObjectDeserializer : DeserializerBase
	{
		public ObjectDeserializer(DeserializerBase.Options options, SafeDictionary<Type, Deserialize> customDeserializer = null) : base(options, customDeserializer)
		{
		}

		/// <summary>
		/// A precomputed description of one member, so each read chooses its conversion from flags
		/// instead of reflecting again. Filled is true in every stored entry, so a default value
		/// reads as absent.
		/// </summary>
		private struct PropertyInfoStruct
		{
			public bool Filled;
			public Type PropertyType;
			/// <summary>
			/// Element type for arrays, first generic argument for generic types, and string for
			/// string-keyed object dictionaries; for List&lt;int&gt; it is int.
			/// </summary>
			public Type BaseType;
			/// <summary>
			/// The declared type with Nullable unwrapped, used to convert value-type members;
			/// decimal? gives decimal.
			/// </summary>
			public Type ChangeType;
			public bool IsDictionary;
			public bool IsValueType;
			public bool IsGenericType;
			public bool IsArray;
			public bool IsByteArray;
			public bool IsGuid;
			public SerializationReflectionHelper.GenericSetter Setter;
			public bool IsEnum;
			public bool IsDateTime;
			/// <summary>
			/// Key and value types for dictionary members. It is empty for a non-generic type whose
			/// name contains Dictionary.
			/// </summary>
			public Type[] GenericTypes;
			public bool IsInt;
			public bool IsLong;
			public bool IsString;
			public bool IsBool;
			public bool IsClass;
			public SerializationReflectionHelper.GenericGetter Getter;
			public bool IsStringDictionary;
			public string Name;
			public bool IsCustomType;
			public bool CanWrite;
			public Required Required;
			public bool IsList;
		}

		/// <summary>
		/// Shared by every deserializer and keyed by the type's full name and whether case is
		/// ignored, with member names lowered in the latter. The member set is built
		/// once under the options of whichever instance first sees a type, and stays until
		/// ClearReflectionCache rebuilds it.
		/// </summary>
		private static readonly SafeDictionary<string, SafeDictionary<string, PropertyInfoStruct>> propertyCache = new SafeDictionary<string, SafeDictionary<string, PropertyInfoStruct>>();

		/// <summary>
		/// The cache key records only the type and IgnoreCase. Clearing it is therefore the way to
		/// make a type's member set follow a changed IgnorePropertiesWithoutAttribute setting or a
		/// changed custom deserializer list.
		/// </summary>
		public static void ClearReflectionCache()
		{
			propertyCache.Clear();
		}

		/// <summary>
		/// Checks run in this order: null, any dictionary, DecodedList, then scalars. A null type
		/// works on the list and scalar paths, but a dictionary value with no type reaches
		/// GetDictionary, which throws.
		/// </summary>
		public override object Deserialize(object value, Type type)
		{
			if (value == null)
			{
				return null;
			}
			if (value is DecodedDictionary || value is IDictionary)
			{
				// Dictionary-shaped targets, such as Dictionary<int, string>, have their entries
				// converted one by one. Any other target is filled as an object.
				if (type != null && ReflectionHelper.IsAssignableFrom(type, typeof(IDictionary<,>)))
				{
					return GenericDictionary(value, type);
				}
				// A plain dictionary is copied into a DecodedDictionary, so it fills the object as a
				// decoded one does.
				DecodedDictionary decoded = value as DecodedDictionary;
				if (decoded == null)
				{
					decoded = new DecodedDictionary();
					foreach (DictionaryEntry entry in (IDictionary)value)
					{
						// Every key must be a string, or this cast throws InvalidCastException.
						decoded.Add((string)entry.Key, entry.Value);
					}
				}
				return GetDictionary(decoded, null, type, null);
			}
			DecodedList decodedList = value as DecodedList;
			if (decodedList != null)
			{
				// A list can still target a dictionary type; each element must then be a k/v
				// entry, as CreateDictionary reads it.
				if (type != null && ReflectionHelper.IsAssignableFrom(type, typeof(IDictionary<,>)))
				{
					return GenericDictionary(value, type);
				}
				if (type != null && ReflectionHelper.IsAssignableFrom(type, typeof(IList<>)))
				{
					return GeneraticList(value as IList, type);
				}
				// With no list or dictionary target, the list becomes an object array and its
				// elements stay as decoded.
				return decodedList.ToArray();
			}
			// Scalars that already have the target type, or that have no target type, come back
			// unchanged.
			if (type != null && value.GetType() != type)
			{
				return Convert(value, type);
			}
			return value;
		}

		/// <summary>
		/// Fills an existing object instead of creating one. value must not be null, because its
		/// runtime type selects the members.
		/// </summary>
		public override object Deserialize(object value, DecodedDictionary decoded)
		{
			object res = GetDictionary(decoded, null, value.GetType(), value);
			return res;
		}

		/// <summary>
		/// Properties are added before fields. Members marked Ignore are skipped, and an
		/// attribute's PropertyName replaces the member name. With
		/// IgnorePropertiesWithoutAttribute, members without the attribute are left out. Under
		/// IgnoreCase the key is lowered, so a member renamed to "PORT" is stored as "port".
		/// </summary>
		private SafeDictionary<string, PropertyInfoStruct> GetProperties(Type type, string cacheKey)
		{
			SafeDictionary<string, PropertyInfoStruct> propertyNameDic;
			if (propertyCache.TryGetValue(cacheKey, out propertyNameDic))
			{
				return propertyNameDic;
			}
			propertyNameDic = new SafeDictionary<string, PropertyInfoStruct>();
			// Non-public instance members are included, so private properties and fields can be
			// filled too.
			PropertyInfo[] props = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			foreach (PropertyInfo pi in props)
			{
				string propertyName = pi.Name;
				Required required = Required.Default;
				PropertyAttribute attribute = SerializationReflectionHelper.GetPropertyAttribute(pi);
				if (attribute != null)
				{
					if (attribute.Ignore)
					{
						continue;
					}
					if (!string.IsNullOrEmpty(attribute.PropertyName))
					{
						propertyName = attribute.PropertyName;
					}
					required = attribute.Required;
				}
				else if (DeserializeOptions.IgnorePropertiesWithoutAttribute)
				{
					continue;
				}
				PropertyInfoStruct newInfo = GetPropertyInfoStruct(pi.PropertyType, propertyName);
				newInfo.Required = required;
				// A property without a setter stays in the map, but GetDictionary skips it.
				newInfo.CanWrite = pi.CanWrite;
				newInfo.Setter = SerializationReflectionHelper.CreateSetter(type, pi);
				newInfo.Getter = SerializationReflectionHelper.CreateGetter(type, pi);
				string propertyKey = DeserializeOptions.IgnoreCase ? propertyName.ToLower() : propertyName;
				propertyNameDic.Add(propertyKey, newInfo);
			}
			FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			foreach (FieldInfo fi in fields)
			{
				string propertyName2 = fi.Name;
				Required required2 = Required.Default;
				PropertyAttribute attribute2 = SerializationReflectionHelper.GetPropertyAttribute(fi);
				if (attribute2 != null)
				{
					if (attribute2.Ignore)
					{
						continue;
					}
					if (!string.IsNullOrEmpty(attribute2.PropertyName))
					{
						propertyName2 = attribute2.PropertyName;
					}
					required2 = attribute2.Required;
				}
				else if (DeserializeOptions.IgnorePropertiesWithoutAttribute)
				{
					continue;
				}
				PropertyInfoStruct pis = GetPropertyInfoStruct(fi.FieldType, propertyName2);
				pis.Required = required2;
				pis.Setter = SerializationReflectionHelper.CreateSetter(type, fi);
				pis.Getter = SerializationReflectionHelper.CreateGetter(type, fi);
				string propertyKey2 = DeserializeOptions.IgnoreCase ? propertyName2.ToLower() : propertyName2;
				propertyNameDic.Add(propertyKey2, pis);
			}
			// The map is stored only after both loops finish, so a type whose reflection throws is
			// never cached half-built.
			propertyCache.Add(cacheKey, propertyNameDic);
			return propertyNameDic;
		}

		/// <summary>
		/// Computes the flags that GetDictionary tests for a member of type t. CanWrite starts as
		/// true, and GetProperties corrects it for properties only.
		/// </summary>
		private PropertyInfoStruct GetPropertyInfoStruct(Type t, string name)
		{
			PropertyInfoStruct propertyInfo = new PropertyInfoStruct
			{
				Filled = true,
				CanWrite = true,
				PropertyType = t,
				Name = name,
				IsValueType = t.IsValueType,
				IsGenericType = t.IsGenericType,
				IsArray = t.IsArray
			};
			if (propertyInfo.IsArray)
			{
				propertyInfo.BaseType = t.GetElementType();
			}
			if (propertyInfo.IsGenericType)
			{
				// Generic types take their first type argument: Dictionary<int, string> gets int.
				propertyInfo.BaseType = t.GetGenericArguments()[0];
			}
			propertyInfo.IsByteArray = (t == typeof(byte[]));
			propertyInfo.IsGuid = (t == typeof(Guid) || t == typeof(Guid?));
			propertyInfo.ChangeType = this.GetChangeType(t);
			propertyInfo.IsEnum = t.IsEnum;
			propertyInfo.IsDateTime = (t == typeof(DateTime) || t == typeof(DateTime?));
			propertyInfo.IsInt = (t == typeof(int) || t == typeof(int?));
			propertyInfo.IsLong = (t == typeof(long) || t == typeof(long?));
			propertyInfo.IsString = (t == typeof(string));
			propertyInfo.IsBool = (t == typeof(bool) || t == typeof(bool?));
			propertyInfo.IsClass = t.IsClass;
			// Object-valued string dictionaries get fixed string/object argument types and count
			// as both generic and string-keyed.
			if (ReflectionHelper.IsAssignableFrom(t, typeof(IDictionary<string, object>)))
			{
				propertyInfo.IsDictionary = true;
				propertyInfo.IsGenericType = true;
				propertyInfo.IsStringDictionary = true;
				propertyInfo.BaseType = typeof(string);
				propertyInfo.GenericTypes = new Type[]
				{
					typeof(string),
					typeof(object)
				};
			}
			else
			{
				// Other dictionaries are recognised by type name alone. Dictionary<string, int>
				// gets IsDictionary, arguments [string, int] and IsStringDictionary, while
				// Dictionary<int, string> gets IsDictionary only.
				propertyInfo.IsDictionary = t.Name.Contains("Dictionary");
				propertyInfo.IsList = ReflectionHelper.IsAssignableFrom(t, typeof(IList));
				if (propertyInfo.IsDictionary)
				{
					propertyInfo.GenericTypes = t.GetGenericArguments();
				}
				if (propertyInfo.IsDictionary && propertyInfo.GenericTypes.Length > 0 && propertyInfo.GenericTypes[0] == typeof(string))
				{
					propertyInfo.IsStringDictionary = true;
				}
			}
			// GetDictionary tests IsInt before IsCustomType, so an int member never reaches a
			// registered custom deserializer.
			if (this.CustomDeserializer != null && this.CustomDeserializer.ContainsKey(t))
			{
				propertyInfo.IsCustomType = true;
			}
			return propertyInfo;
		}

		/// <summary>
		/// Creates the list type through its parameterless constructor. DecodedDictionary elements
		/// become objects of the first type argument, and all other elements go through Convert. A
		/// non-generic target uses object as its element type.
		/// </summary>
		private object GeneraticList(IList list, Type type)
		{
			Type[] types = type.GetGenericArguments();
			Type elementType = types.Length > 0 ? types[0] : typeof(object);
			IList instance = (IList)ReflectionHelper.CreateInstance(type, null, new object[0]);
			foreach (object v in list)
			{
				object currentValue;
				if (v is DecodedDictionary)
				{
					currentValue = this.GetDictionary(v as DecodedDictionary, null, elementType, null);
				}
				else
				{
					currentValue = base.Convert(v, elementType);
				}
				instance.Add(currentValue);
			}
			return instance;
		}

		/// <summary>
		/// From a DecodedDictionary, each string key is converted to the first type argument, so
		/// "7" becomes 7 for int keys. Each value becomes an object, an object array or a converted
		/// scalar. A DecodedList is read as k/v entries, and any other value gives null.
		/// </summary>
		private object GenericDictionary(object value, Type type)
		{
			Type[] args = type.GetGenericArguments();
			DecodedDictionary decodedDictionary = value as DecodedDictionary;
			object result;
			if (decodedDictionary != null)
			{
				IDictionary iDictionary = (IDictionary)ReflectionHelper.CreateInstance(type, null, new object[0]);
				foreach (KeyValuePair<string, object> current in decodedDictionary)
				{
					object currentVal = base.Convert(current.Key, args[0]);
					object value2;
					DecodedDictionary decodedDictionary2 = current.Value as DecodedDictionary;
					if (decodedDictionary2 != null)
					{
						value2 = this.GetDictionary(decodedDictionary2, null, args[1], null);
					}
					else
					{
						DecodedList decodedList = current.Value as DecodedList;
						if (decodedList != null)
						{
							// Nested lists become object arrays whatever value type is declared.
							value2 = this.CreateArray(decodedList, typeof(object), typeof(object), null);
						}
						else
						{
							value2 = base.Convert(current.Value, args[1]);
						}
					}
					iDictionary.Add(currentVal, value2);
				}
				result = iDictionary;
			}
			else
			{
				DecodedList decodedList2 = value as DecodedList;
				if (decodedList2 != null)
				{
					result = this.CreateDictionary(decodedList2, type, args, null);
				}
				else
				{
					result = null;
				}
			}
			return result;
		}

		/// <summary>
		/// When instance is null, it is created with the parameterless constructor, then filled
		/// from reader and returned. Keys with no matching member, members that cannot be written,
		/// and null values are passed over, so those members keep what the constructor or the
		/// caller gave them.
		/// </summary>
		private object GetDictionary(DecodedDictionary reader, IDictionary<string, object> parentProperties, Type type, object instance)
		{
			if (type == null)
			{
				throw new Exception("Type is not set");
			}
			// The suffix under IgnoreCase keeps lowered maps and exact-case maps for the same type
			// apart.
			string cacheKey = DeserializeOptions.IgnoreCase ? type.FullName + "|ignorecase" : type.FullName;
			if (instance == null)
			{
				instance = ReflectionHelper.CreateInstance(type, null, new object[0]);
			}
			SafeDictionary<string, PropertyInfoStruct> readerProperties = this.GetProperties(type, cacheKey);
			foreach (string k in reader.Keys)
			{
				string key = k;
				if (DeserializeOptions.IgnoreCase)
				{
					// Members are then looked up by the lowered key, while the reader is still
					// read with the original key.
					key = key.ToLower();
				}
				if (key == "$types")
				{
					// The $types entry maps member names to type names and acts on values already
					// stored; see FillCustomProperties.
					this.FillCustomProperties(instance, readerProperties, (IDictionary<string, object>)reader[k]);
				}
				else
				{
					PropertyInfoStruct property;
					if (readerProperties.TryGetValue(key, out property) && property.Filled && property.CanWrite)
					{
						// The flag tests below run in a fixed order and the first match wins, so
						// reordering them changes which conversion a member gets.
						object value = reader[k];
						if (value != null)
						{
							object newValue = null;
							if (property.IsInt)
							{
								// The double cast first unboxes to long, so the value must be
								// boxed as a long or the cast throws InvalidCastException.
								newValue = (int)(long)value;
							}
							else
							{
								if (property.IsCustomType)
								{
									// The custom routine receives the value's string form and the
									// declared member type.
									newValue = base.CustomDeserialize(this.ToStringOrNull(value), property.PropertyType);
								}
								else
								{
									if (property.IsLong)
									{
										newValue = (long)value;
									}
									else
									{
										if (property.IsString)
										{
											newValue = this.ToStringOrNull(value);
										}
										else
										{
											if (property.IsBool)
											{
												newValue = (bool)value;
											}
											else
											{
												// Generic reference types that are not dictionaries
												// become lists if they implement IList, and
												// otherwise collections filled through Add. In both
												// cases the value must be a DecodedList.
												if (property.IsGenericType && !property.IsValueType && !property.IsDictionary)
												{
													if (property.IsList)
													{
														newValue = CreateList((DecodedList)value, property.PropertyType, property.BaseType, parentProperties);
													}
													else
													{
														newValue = this.CreateCollection((DecodedList)value, property.PropertyType, property.BaseType, parentProperties);
													}
												}
												else
												{
													if (property.IsByteArray)
													{
														newValue = System.Convert.FromBase64String(this.ToStringOrNull(value));
													}
													else
													{
														// Arrays take BaseType as their element type, so an
														// int[] member gets an int array built from a
														// DecodedList.
														if (property.IsArray && !property.IsValueType)
														{
															newValue = this.CreateArray((DecodedList)value, property.PropertyType, property.BaseType, parentProperties);
														}
														else
														{
															if (property.IsGuid)
															{
																newValue = base.CreateGuid(this.ToStringOrNull(value));
															}
															else
															{
																// String-keyed dictionaries need a
																// DecodedDictionary. Other dictionaries accept
																// either an object form or a list of k/v entries.
																if (property.IsStringDictionary)
																{
																	newValue = this.CreateStringDictionary((DecodedDictionary)value, property.PropertyType, property.GenericTypes, parentProperties);
																}
																else
																{
																	if (property.IsDictionary && value is DecodedDictionary)
																	{
																		newValue = CreateDictionary((DecodedDictionary)value, property.PropertyType, property.GenericTypes, parentProperties);
																	}
																	else
																	{
																		if (property.IsDictionary)
																		{
																			newValue = this.CreateDictionary((DecodedList)value, property.PropertyType, property.GenericTypes, parentProperties);
																		}
																		else
																		{
																			if (property.IsEnum)
																			{
																				newValue = base.CreateEnum(property.PropertyType, value);
																			}
																			else
																			{
																				if (property.IsDateTime)
																				{
																					DateTime dt = this.CreateDateTime(this.ToStringOrNull(value));
																					newValue = dt;
																				}
																				else
																				{
																					if (property.IsClass && value is DecodedDictionary)
																					{
																						// The nested object is filled into the member's
																						// current value when the getter returns one. Objects
																						// the constructor created are therefore updated in
																						// place, not replaced.
																						newValue = this.GetDictionary((DecodedDictionary)value, parentProperties, property.PropertyType, property.Getter(instance));
																					}
																					else
																					{
																						if (property.IsValueType)
																						{
																							// Value types convert to ChangeType, so a decimal?
																							// member receives a plain decimal.
																							newValue = base.Convert(value, property.ChangeType);
																						}
																						else
																						{
																							// Remaining reference members take a list as an
																							// object array, and any other value unchanged.
																							DecodedList decodedList = value as DecodedList;
																							if (decodedList != null)
																							{
																								newValue = this.CreateArray(decodedList, property.PropertyType, typeof(object), parentProperties);
																							}
																							else
																							{
																								newValue = value;
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
							// The setter returns the instance, and reassigning it keeps that
							// object for the members that follow.
							instance = property.Setter(instance, newValue);
						}
					}
				}
			}
			return instance;
		}

		/// <summary>
		/// For each entry whose type name resolves to Guid, the member's current value is read as a
		/// string and written back as a Guid. Names that Type.GetType cannot resolve give null, and
		/// those entries, like all non-Guid types, have no effect. Because the method reads what is
		/// already set, only members whose keys came before $types are converted.
		/// </summary>
		private void FillCustomProperties(object instance, SafeDictionary<string, PropertyInfoStruct> readerProperties, IDictionary<string, object> props)
		{
			foreach (KeyValuePair<string, object> current in props)
			{
				PropertyInfoStruct property = readerProperties[DeserializeOptions.IgnoreCase ? current.Key.ToLower() : current.Key];
				object obj = property.Getter(instance);
				Type type = Type.GetType((string)current.Value);
				if (type == typeof(Guid))
				{
					property.Setter(instance, base.CreateGuid((string)obj));
				}
			}
		}

		/// <summary>
		/// Reads fixed positions: characters 0-3 year, 5-6 month, 8-9 day, 11-12 hour, 14-15 minute
		/// and 17-18 second. Separators are not checked, and anything after the seconds is ignored
		/// except a final Z. Shorter text makes Substring throw.
		/// </summary>
		private DateTime CreateDateTime(string value)
		{
			bool utcDate = false;
			int year = (int)base.ParseInt(value.Substring(0, 4));
			int month = (int)base.ParseInt(value.Substring(5, 2));
			int day = (int)base.ParseInt(value.Substring(8, 2));
			int hour = (int)base.ParseInt(value.Substring(11, 2));
			int min = (int)base.ParseInt(value.Substring(14, 2));
			int sec = (int)base.ParseInt(value.Substring(17, 2));
			if (value.EndsWith("Z"))
			{
				utcDate = true;
			}
			// Without a final Z or UseUTCDateTime, the parts form a DateTime of unspecified kind.
			// Otherwise they are taken as UTC and converted to local time.
			if (!DeserializeOptions.UseUTCDateTime && !utcDate)
			{
				return new DateTime(year, month, day, hour, min, sec);
			}
			DateTime t = new DateTime(year, month, day, hour, min, sec, DateTimeKind.Utc);
			return t.ToLocalTime();
		}

		/// <summary>
		/// The array gets one slot per item. DecodedDictionary items become objects of elementType,
		/// and all other items, nested lists included, go through Convert.
		/// </summary>
		private object CreateArray(DecodedList reader, Type arrayType, Type elementType, IDictionary<string, object> parentProperties)
		{
			Array array = Array.CreateInstance(elementType, reader.Count);
			for (int i = 0; i < reader.Count; i++)
			{
				object value = reader[i];
				DecodedDictionary decodedDictionary = value as DecodedDictionary;
				if (decodedDictionary != null)
				{
					array.SetValue(this.GetDictionary(decodedDictionary, parentProperties, elementType, null), i);
				}
				else
				{
					array.SetValue(base.Convert(value, elementType), i);
				}
			}
			return array;
		}

		/// <summary>
		/// For collections without IList, the public Add method is called by reflection for each
		/// item, reusing a one-slot argument array. GetMethod("Add") throws AmbiguousMatchException
		/// when the type has more than one public Add.
		/// </summary>
		private object CreateCollection(DecodedList reader, Type arrayType, Type elementType, IDictionary<string, object> parentProperties)
		{
			object instance = ReflectionHelper.CreateInstance(arrayType, null, new object[0]);
			object[] array = new object[1];
			MethodInfo mi = instance.GetType().GetMethod("Add");
			foreach (object value in reader)
			{
				DecodedDictionary decodedDictionary = value as DecodedDictionary;
				object result;
				if (decodedDictionary != null)
				{
					result = this.GetDictionary(decodedDictionary, parentProperties, elementType, null);
				}
				else
				{
					DecodedList decodedList = value as DecodedList;
					if (decodedList != null)
					{
						result = decodedList.ToArray();
					}
					else
					{
						result = base.Convert(value, elementType);
					}
				}
				array[0] = result;
				mi.Invoke(instance, array);
			}
			return instance;
		}

		/// <summary>
		/// Works like CreateCollection, but adds through IList, and nested lists go in as object
		/// arrays.
		/// </summary>
		private object CreateList(DecodedList reader, Type arrayType, Type elementType, IDictionary<string, object> parentProperties)
		{
			IList list = (IList)ReflectionHelper.CreateInstance(arrayType, null, new object[0]);
			foreach (object value in reader)
			{
				DecodedDictionary decodedDictionary = value as DecodedDictionary;
				if (decodedDictionary != null)
				{
					list.Add(this.GetDictionary(decodedDictionary, parentProperties, elementType, null));
				}
				else
				{
					DecodedList decodedList = value as DecodedList;
					if (decodedList != null)
					{
						list.Add(decodedList.ToArray());
					}
					else
					{
						list.Add(base.Convert(value, elementType));
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Under IgnoreCase, the target type needs a constructor that takes a comparer, and keys
		/// that differ only in case collide on Add. Keys stay strings, and values take the second
		/// type argument.
		/// </summary>
		private object CreateStringDictionary(DecodedDictionary reader, Type arrayType, Type[] args, IDictionary<string, object> parentProperties)
		{
			IDictionary dictionary;
			if (DeserializeOptions.IgnoreCase)
			{
				dictionary = (IDictionary)ReflectionHelper.CreateInstance(arrayType, null, new object[]
				{
					StringComparer.OrdinalIgnoreCase
				});
			}
			else
			{
				dictionary = (IDictionary)ReflectionHelper.CreateInstance(arrayType, null, new object[0]);
			}
			Type valueType = null;
			if (args != null)
			{
				valueType = args[1];
			}
			foreach (KeyValuePair<string, object> current in reader)
			{
				string key = current.Key;
				object value = null;
				DecodedDictionary decodedDictionary = current.Value as DecodedDictionary;
				if (decodedDictionary != null)
				{
					value = this.GetDictionary(decodedDictionary, parentProperties, valueType, null);
				}
				else
				{
					value = base.Convert(current.Value, valueType);
				}
				dictionary.Add(key, value);
			}
			return dictionary;
		}

		/// <summary>
		/// Each element holds "k" and "v". For example, [{"k": 1, "v": "a"}] gives key 1 with value
		/// "a" after conversion. In this form keys can be objects as well as scalars.
		/// </summary>
		private object CreateDictionary(DecodedList reader, Type arrayType, Type[] args, IDictionary<string, object> parentProperties)
		{
			IDictionary arrayList = (IDictionary)ReflectionHelper.CreateInstance(arrayType, null, new object[0]);
			Type keyType = null;
			Type valueType = null;
			if (args != null)
			{
				keyType = args[0];
				valueType = args[1];
			}
			foreach (IDictionary<string, object> current in reader)
			{
				object key = current["k"];
				object value = current["v"];
				DecodedDictionary decodedDictionary = key as DecodedDictionary;
				if (decodedDictionary != null)
				{
					key = this.GetDictionary(decodedDictionary, parentProperties, keyType, null);
				}
				else
				{
					key = base.Convert(key, keyType);
				}
				DecodedDictionary decodedDictionary2 = value as DecodedDictionary;
				if (decodedDictionary2 != null)
				{
					value = this.GetDictionary(decodedDictionary2, parentProperties, valueType, null);
				}
				else
				{
					value = base.Convert(value, valueType);
				}
				arrayList.Add(key, value);
			}
			return arrayList;
		}

		/// <summary>
		/// Member names are the keys and are converted to the key type, so "42" becomes 42 for int
		/// keys. Values become objects or converted scalars.
		/// </summary>
		private object CreateDictionary(DecodedDictionary reader, Type arrayType, Type[] args, IDictionary<string, object> parentProperties)
		{
			IDictionary dictionary = (IDictionary)ReflectionHelper.CreateInstance(arrayType, null, new object[0]);
			Type keyType = null;
			Type valueType = null;
			if (args != null)
			{
				keyType = args[0];
				valueType = args[1];
			}
			foreach (KeyValuePair<string, object> current in reader)
			{
				object key = current.Key;
				object value = current.Value;
				key = base.Convert(key, keyType);
				DecodedDictionary decodedDictionary = value as DecodedDictionary;
				if (decodedDictionary != null)
				{
					value = this.GetDictionary(decodedDictionary, parentProperties, valueType, null);
				}
				else
				{
					value = base.Convert(value, valueType);
				}
				dictionary.Add(key, value);
			}
			return dictionary;
		}

		private Type GetChangeType(Type conversionType)
		{
			if (conversionType.IsGenericType && conversionType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
			{
				return conversionType.GetGenericArguments()[0];
			}
			return conversionType;
		}

		/// <summary>
		/// Strings come back as they are and null stays null; anything else gives its ToString(),
		/// so a boxed long 5 gives "5".
		/// </summary>
		private string ToStringOrNull(object value)
		{
			string result = null;
			if (value != null)
			{
				result = (value as string);
				if (result == null)
				{
					result = value.ToString();
				}
			}
			return result;
		}
	}
}
