#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

#endregion

namespace Common.Utility
{
    /// <summary>
    ///     Helper class for objects.
    /// </summary>
    public static class ObjectHelper
    {
        /// <summary>
        ///     The cached il
        /// </summary>
        private static readonly Dictionary<Type, Delegate> cachedIL = new Dictionary<Type, Delegate>();

        /// <summary>
        ///     Exacts this instance of type A.
        /// </summary>
        /// <typeparam name="A">Generic type</typeparam>
        /// <param name="c">instance</param>
        /// <returns>state</returns>
        public static bool IsExactlyOf<A>( this object c )
        {
            return c.GetType() == typeof( A );
        }

        /// <summary>
        ///     Is the supplied instance assignable from type a?
        /// </summary>
        /// <typeparam name="A">Generic type</typeparam>
        /// <param name="c">instance</param>
        /// <returns>state</returns>
        public static bool IsAssignableFrom<A>( this object c )
        {
            // This tests whether the instance's runtime type can accept a value of type A, which
            // is the reverse of an "is A" check.
            return c.GetType().IsAssignableFrom( typeof( A ) );
        }

        /// <summary>
        ///     Is the supplied instance extended or exactly of the supplies generic type A?
        /// </summary>
        /// <typeparam name="A">Generic type</typeparam>
        /// <param name="c">instance</param>
        /// <returns>state</returns>
        public static bool IsOf<A>( this object c )
        {
            // Interfaces are not matched, because IsSubclassOf only walks the base class chain.
            return c.GetType() == typeof( A ) || c.GetType().IsSubclassOf( typeof( A ) );
        }

        /// <summary>
        ///     Deep clone.
        /// </summary>
        /// <typeparam name="A">Generic type</typeparam>
        /// <param name="c">The instance.</param>
        /// <returns>Deeply copied instance</returns>
        /// <exception cref="ArgumentException">throwed if cases reference type/serializable failed</exception>
        public static A DeepClone<A>( A c )
        {
            // The check uses the static type A, not the runtime type of c, so a serializable A
            // holding a non-serializable subclass still fails inside Serialize.
            if ( !typeof( A ).IsSerializable )
            {
                throw new ArgumentException( "Type must be serializable.", "c" );
            }

            // A null instance is returned as the default value instead of being serialized.
            if ( ReferenceEquals( c, null ) )
            {
                return default( A );
            }

            IFormatter formatter = new BinaryFormatter();
            var        stream    = new MemoryStream();
            using ( stream )
            {
                formatter.Serialize( stream, c );
                // The stream must be rewound to the start before Deserialize reads the bytes just
                // written.
                stream.Seek( 0, SeekOrigin.Begin );
                return (A) formatter.Deserialize( stream );
            }
        }

        /// <summary>
        ///     FAST REFLECTION.
        /// </summary>
        /// <typeparam name="A">Generic type</typeparam>
        /// <param name="c">instance</param>
        /// <returns>Shallow copy</returns>
        /// <exception cref="ArgumentException">throwed if cases reference type/serializable failed</exception>
        public static A ShallowClone<A>( A c ) where A : ICloneable
        {
            Delegate DynamicCtorInvoker;

            // One generated copier is cached per runtime type of the instance, and is rebuilt when
            // the cached one was created for a different static type A.
            if ( !cachedIL.TryGetValue( c.GetType(), out DynamicCtorInvoker ) || !( DynamicCtorInvoker is Func<A, A> ) )
            {
                var iLGenerator    = new DynamicMethod( "CreateInstance", typeof( A ), new Type[] { typeof( A ) }, true );
                // A public or non-public parameterless constructor is looked up; a type without
                // one gives null here, and Emit then fails.
                var constructorA   = c.GetType().GetConstructor( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null );
                var constructorIL  = iLGenerator.GetILGenerator();

                constructorIL.DeclareLocal( typeof( A ) );
                constructorIL.Emit( OpCodes.Newobj, constructorA );
                constructorIL.Emit( OpCodes.Stloc_0 );

                // Every instance field of the exact runtime type is copied by value, so reference
                // fields end up shared between the original and the copy.
                foreach ( var field in c.GetType().GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic ) )
                {
                    constructorIL.Emit( OpCodes.Ldloc_0 );
                    constructorIL.Emit( OpCodes.Ldarg_0 );
                    constructorIL.Emit( OpCodes.Ldfld, field );
                    constructorIL.Emit( OpCodes.Stfld, field );
                }

                constructorIL.Emit( OpCodes.Ldloc_0 );
                constructorIL.Emit( OpCodes.Ret );

                DynamicCtorInvoker = iLGenerator.CreateDelegate( typeof( Func<A, A> ) );
                // The dictionary is not locked, so concurrent first calls can both build a copier
                // and write the dictionary at the same time.
                cachedIL[ c.GetType() ] = DynamicCtorInvoker;
            }

            return ( (Func<A, A>) DynamicCtorInvoker ).Invoke( c );
        }

        /// <summary>
        ///     Determines whether the specified object is numeric.
        /// </summary>
        /// <param name="c">The object.</param>
        /// <returns><c>true</c> if the specified object is numeric; otherwise, <c>false</c>.</returns>
        public static bool IsNumeric( this object c )
        {
            if ( c == null )
            {
                return false;
            }

            double d;

            // The object is formatted with the invariant culture and then parsed back, so numeric
            // strings such as "1e3" also count as numeric.
            return double.TryParse( Convert.ToString( c, CultureInfo.InvariantCulture ), NumberStyles.Any,
                                    NumberFormatInfo.InvariantInfo, out d );
        }

        /// <summary>
        ///     Helper method to combine multiple hash values.
        /// </summary>
        /// <param name="objects">objects</param>
        /// <returns>The hashCode</returns>
        public static int CombineHashCodes( params object[] objects )
        {
            var result = 0;

            foreach ( var o in objects )
            {
                // XOR is order-independent and cancels equal pairs, so (a, a) hashes to 0 and (a,
                // b) equals (b, a); a null element throws.
                result ^= o.GetHashCode();
            }

            return result;
        }

        /// <summary>
        ///     Helper method to combine multiple hash values.
        /// </summary>
        /// <param name="objects">objects</param>
        /// <returns>The hashCode</returns>
        public static int CombineHashCodes2( params object[] objects )
        {
            var h = 17;

            foreach ( var o in objects )
            {
                // The multiply-by-31 step makes the result order-dependent; overflow wraps
                // silently in unchecked context, and a null element throws.
                h = h * 31 + o.GetHashCode();
            }

            return h;
        }
    }
}
