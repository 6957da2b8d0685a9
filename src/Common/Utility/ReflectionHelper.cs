namespace Common.Utility
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;

    #endregion

    /// <summary>
    ///     Reflection Helper
    /// </summary>
    public static class ReflectionHelper
    {
        #region Fields

        /// <summary>
        ///     The constructor cache
        /// </summary>
        private static readonly Dictionary<Type, Func<object[], object>> constructorCache =
            new Dictionary<Type, Func<object[], object>>();

        #endregion

        #region Delegates

        /// <summary>
        ///     Delegate Object Activator
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns>Cloned Object</returns>
        public delegate object ObjectActivator( params object[] args );

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Determines whether the specified type is compatible with or extended/assignable to the supplied type.
        /// </summary>
        /// <param name="t1">The type.</param>
        /// <param name="t2">The extender type.</param>
        /// <returns>Compatibility</returns>
        public static bool IsAssignableFrom( this Type t1, Type t2 )
        {
            var tmpType = t2;

            // For an open generic definition, a class such as List<> is compared with the type and
            // its base classes, and an interface with the implemented interfaces.
            if ( tmpType.IsGenericTypeDefinition && tmpType.IsGenericType )
            {
                for ( var baseType = t1; tmpType.IsClass && baseType != null; baseType = baseType.BaseType )
                {
                    if ( baseType.IsGenericType && baseType.GetGenericTypeDefinition() == tmpType )
                    {
                        return true;
                    }
                }

                return t1.GetInterfaces().Any( c => c.IsGenericType && c.GetGenericTypeDefinition() == tmpType );
            }

            return tmpType.IsAssignableFrom( t1 );
        }

        /// <summary>
        ///     Invoke a method.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="obj">The object.</param>
        /// <param name="args">The arguments.</param>
        /// <returns>
        ///     An System.Object containing the return value of the invoked method.
        /// </returns>
        public static object InvokeMethod( string name, object obj, params object[] args )
        {
            // Only non-public instance methods are found; a public method or a missing name gives
            // null, and Invoke then throws.
            var m = obj.GetType().GetMethod( name, BindingFlags.Instance | BindingFlags.NonPublic );
            return m.Invoke( obj, args );
        }

        /// <summary>
        ///     Gets the inherited types.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>
        ///     The inherited types.
        /// </returns>
        public static ReadOnlyCollection<Type> InheritedTypes( Type type )
        {
            var inherits = new List<Type>();
            var current  = type;

            // Collects every ancestor below object, nearest first; calling this with object itself
            // or an interface throws, because BaseType is null there.
            while ( current.BaseType != typeof( object ) )
            {
                current = current.BaseType;

                if ( current != type )
                {
                    inherits.Add( current );
                }
            }

            return inherits.AsReadOnly();
        }

        public static IEnumerable<Type> GetTypesInNamespace( Assembly assembly, string nameSpace )
        {
            return assembly.GetTypes().Where( t => String.Equals( t.Namespace, nameSpace, StringComparison.Ordinal ) );
        }

        public static Type GetType( string name )
        {
            if ( string.IsNullOrEmpty( name ) )
            {
                return null;
            }

            // The name is normalized before lookup so it matches the form the loaded assemblies
            // use.
            name = AssemblyHelper.FixAssemblyName( name );

            // Check if it is defined in Core (most commonly used stuff should be in Core, so looking here will reduce the loop-ups in the Assemblies
            var type = Type.GetType( name );

            if ( type != null )
            {
                return type;
            }

            // The query assigns the outer type variable as a side effect while scanning each
            // script assembly, then returns the first match.
            var q = from a in AssemblyHelper.ScriptAssemblies
                    where ( type = a.GetType( name ) ) != null
                    select type;

            var st = q.FirstOrDefault();
            if ( st != null )
            {
                return st;
            }

            // An unknown name throws, whereas a null or empty name returns null.
            throw new TypeLoadException( string.Format( "Type not found: {0}. Check your spelling and namespaces.", name ) );
        }

        /// <summary>
        ///     Gets the custom attribute.
        /// </summary>
        /// <typeparam name="A">Attribute type.</typeparam>
        /// <param name="provider">The attribute provider.</param>
        /// <returns>
        ///     The custom Attribute.
        /// </returns>
        public static A GetAttribute<A>( MemberInfo provider ) where A : Attribute
        {
            return provider.GetCustomAttributes( typeof( A ), false ).FirstOrDefault() as A;
        }

        /// <summary>
        ///     Gets the custom attribute.
        /// </summary>
        /// <typeparam name="A">Attribute type.</typeparam>
        /// <param name="element">The element.</param>
        /// <returns>
        ///     Attribute
        /// </returns>
        public static A GetCustomAttribute<A>( Type element ) where A : Attribute
        {
            return element.GetCustomAttributes( typeof( A ), false ).FirstOrDefault() as A;
        }

        /// <summary>
        ///     Gets the custom attribute.
        /// </summary>
        /// <typeparam name="A">Attribute type.</typeparam>
        /// <param name="element">The element.</param>
        /// <returns>
        ///     Attribute
        /// </returns>
        public static A GetCustomAttribute<A>( Enum element ) where A : Attribute
        {
            var type      = element.GetType();
            // The enum value is mapped to its declared field by name; a combined flags value or an
            // undefined number has no such field, and null is then returned.
            var fi        = type.GetField( element.ToString() );
            var attribute = fi == null ? null : fi.GetCustomAttributes( typeof( A ), false ).FirstOrDefault() as A;

            return attribute;
        }

        /// <summary>
        ///     Gets the custom attributes.
        /// </summary>
        /// <typeparam name="A">Attribute type.</typeparam>
        /// <param name="element">The element.</param>
        /// <returns>
        ///     Attribute
        /// </returns>
        public static A[] GetCustomAttributes<A>( Type element ) where A : Attribute
        {
            // Returns null rather than an empty array if the runtime result cannot be cast to A[].
            var attribute = element.GetCustomAttributes( typeof( A ), false ) as A[];

            return attribute;
        }

        /// <summary>
        ///     Make a new instance of the supplied type.
        /// </summary>
        /// <param name="self">target type</param>
        /// <param name="types">generic arguments</param>
        /// <param name="constructorParameters">constructor arguments</param>
        /// <returns>
        ///     new instance
        /// </returns>
        public static object CreateInstance( Type self, Type[] types = null, params object[] constructorParameters )
        {
            try
            {
                var makeme = self;

                if ( types != null )
                {
                    var genericArguments = types;
                    makeme = self.MakeGenericType( genericArguments );
                }

                Func<object[], object> compiledCtor;

                // The cache is keyed on the closed type only, so calls with different argument
                // lists share one delegate; access to it is locked.
                bool found;
                lock ( constructorCache )
                {
                    found = constructorCache.TryGetValue( makeme, out compiledCtor );
                }

                if ( found )
                {
                    return compiledCtor( constructorParameters );
                }

                // With no arguments the non-public parameterless constructor is allowed as well;
                // with arguments only public constructors are matched.
                compiledCtor = args =>
                    {
                        return args.Length == 0
                                   ? Activator.CreateInstance( makeme, true )
                                   : Activator.CreateInstance( makeme, args );
                    };

                lock ( constructorCache )
                {
                    constructorCache[ makeme ] = compiledCtor;
                }

                return compiledCtor( constructorParameters );
            }
            catch ( Exception ex )
            {
                // Any failure, including a constraint violation in MakeGenericType, is wrapped
                // with the open type's name.
                throw new Exception( string.Format( CultureInfo.InvariantCulture, "Constructing' {0}' failed. Assembly {1}", self.FullName, self.AssemblyQualifiedName ), ex );
            }
        }

        /// <summary>
        ///     Makes a new instance of the type with the supplied constructor.
        /// </summary>
        /// <param name="ctor">The constructor.</param>
        /// <returns>
        ///     new instance
        /// </returns>
        public static ObjectActivator CreateObjectActivator( ConstructorInfo ctor )
        {
            var paramsInfo = ctor.GetParameters();

            // create a single param of type object[]
            var param = Expression.Parameter( typeof( object[] ), "args" );

            var argsExp = new Expression[paramsInfo.Length];

            // pick each arg from the params array 
            // and create a typed expression of them
            for ( var i = 0; i < paramsInfo.Length; i++ )
            {
                var index = Expression.Constant( i );

                var paramType = paramsInfo[ i ].ParameterType;

                var paramAccessorExp = Expression.ArrayIndex( param, index );

                // Each slot of args is unboxed or cast to the exact parameter type, so a wrongly
                // typed argument throws InvalidCastException when invoked.
                var paramCastExp = Expression.Convert( paramAccessorExp, paramType );

                argsExp[ i ] = paramCastExp;
            }

            // make a NewExpression that calls the
            // ctor with the args we just created
            var newExp = Expression.New( ctor, argsExp );

            // create a lambda with the New
            // Expression as body and our param object[] as arg
            var lambda = Expression.Lambda( typeof( ObjectActivator ), newExp, param );

            // compile it
            var compiled = (ObjectActivator) lambda.Compile();
            return compiled;
        }

        /// <summary>
        ///     Convert an object to a Dictionary.
        /// </summary>
        /// <param name="instance">Source object</param>
        /// <returns>
        ///     Dictionary of the source object.
        /// </returns>
        /// <exception cref="ArgumentNullException">throwed if source object to convert is null</exception>
        public static IDictionary<string, object> ObjectToDictionary( object instance )
        {
            if ( instance == null )
            {
                throw new ArgumentNullException( "instance" );
            }

            // NOTE: Changed to only return public instance properties.
            var properties = instance.GetType().GetProperties( BindingFlags.Instance | BindingFlags.Public );
            // Capacity is sized to the property count as an upper bound, since some properties are
            // skipped.
            var dictionary = new Collection.SafeDictionary<string, object>( properties.Length );

            foreach ( var propertyInfo in properties )
            {
                if ( !propertyInfo.CanRead )
                {
                    continue;
                }

                var getter = propertyInfo.GetGetMethod( false );

                if ( getter == null )
                {
                    continue;
                }

                try
                {
                    // Properties whose getter throws are silently left out of the dictionary.
                    dictionary.Add( propertyInfo.Name, propertyInfo.GetValue( instance, null ) );
                }
                catch
                {
                }
            }

            return dictionary;
        }

        /// <summary>
        ///     Get all fields.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>
        ///     Collection of <see cref="FieldInfo" /> objects.
        /// </returns>
        public static IEnumerable<FieldInfo> GetAllFields( this Type type )
        {
            return type.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic );
        }

        /// <summary>
        ///     Get all properties.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>
        ///     Collection of <see cref="PropertyInfo" /> objects.
        /// </returns>
        public static IEnumerable<PropertyInfo> GetAllProperties( this Type type )
        {
            return type.GetProperties( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic );
        }

        #endregion
    }

}
