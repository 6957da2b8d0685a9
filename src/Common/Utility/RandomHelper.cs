#region

using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Common.Linq;

#endregion

namespace Common.Utility
{
    /// <summary>
    ///     Random helper class.
    /// </summary>
    public static class RandomHelper
    {
        /// <summary>
        /// The instance is created lazily once per thread, because
        /// System.Random is not thread-safe.
        /// </summary>
        [ThreadStatic]
        private static Random randomInstance;

        /// <summary>
        ///     Randomized object.
        /// </summary>
        /// <value>The randomizer.</value>
        private static Random randomizer
        {
            get { return randomInstance ?? ( randomInstance = new Random() ); }
        }

        /// <summary>
        ///     Gets the secure random bytes.
        /// </summary>
        /// <param name="length">The length.</param>
        /// <returns>Array of random numbers</returns>
        public static byte[] GetSecureRandomBytes( int length )
        {
            var bytes    = new byte[ length ];
            // Uses a cryptographic generator, unlike the per-thread System.Random used by the other
            // methods.
            var rngCrypt = RandomNumberGenerator.Create();
            rngCrypt.GetBytes( bytes );

            return bytes;
        }

        /// <summary>
        ///     Gets a random double value between 0 and 1.0.
        /// </summary>
        /// <returns>
        ///     Random Double
        /// </returns>
        public static double Between()
        {
            return randomizer.NextDouble();
        }

        /// <summary>
        ///     Gets a random double value between a given <paramref name="minimum" /> and <paramref name="maximum" /> value.
        /// </summary>
        /// <param name="minimum">The minimum value.</param>
        /// <param name="maximum">The maximum value.</param>
        /// <returns>
        ///     Random Double
        /// </returns>
        public static double Between( double minimum, double maximum )
        {
            // Nearly equal bounds return the minimum directly rather than scaling by a near-zero
            // width.
            if ( ValueHelper.AreEqual( minimum, maximum ) )
            {
                return minimum;
            }

            // When the bounds are given in reverse order, the result spans the same interval,
            // counted from minimum downward.
            if ( minimum > maximum )
            {
                return ( randomizer.NextDouble() * ( maximum - minimum ) ) + minimum;
            }

            return ( randomizer.NextDouble() * ( minimum - maximum ) ) + maximum;
        }

        /// <summary>
        ///     Gets a random integer value. The value can range from 0 to Integer.MaximumValue.
        /// </summary>
        /// <returns>
        ///     Random Integer
        /// </returns>
        public static int NextInteger()
        {
            return randomizer.Next();
        }

        /// <summary>
        ///     Gets a value between the specified <paramref name="minimum" /> and <paramref name="maximum" />.
        /// </summary>
        /// <param name="minimum">The minimum.</param>
        /// <param name="maximum">The maximum.</param>
        /// <returns>
        ///     Random Integer
        /// </returns>
        public static int Between( int minimum, int maximum )
        {
            // The maximum is exclusive, so Between(0, n) yields 0 through n - 1; minimum > maximum
            // throws.
            return randomizer.Next( minimum, maximum );
        }

        /// <summary>
        ///     Gets a random float value between 0 and 1.0.
        /// </summary>
        /// <returns>
        ///     Random Float
        /// </returns>
        public static float NextFloat()
        {
            return (float) randomizer.NextDouble();
        }

        /// <summary>
        ///     Gets a random float value between a given <paramref name="minimum" /> and <paramref name="maximum" /> value.
        /// </summary>
        /// <param name="minimum">The minimum value.</param>
        /// <param name="maximum">The maximum value.</param>
        /// <returns>
        ///     Random Float
        /// </returns>
        public static float Between( float minimum, float maximum )
        {
            if ( ValueHelper.AreEqual( minimum, maximum ) )
            {
                return minimum;
            }

            if ( minimum > maximum )
            {
                return (float) randomizer.NextDouble() * ( maximum - minimum ) + minimum;
            }

            return (float) randomizer.NextDouble() * ( minimum - maximum ) + maximum;
        }

        /// <summary>
        ///     Returns a random item from a list of weighted values.
        /// </summary>
        /// <typeparam name="T">Type of result</typeparam>
        /// <param name="itemsWithWeightedProbability">The source of weighted items.</param>
        /// <param name="randomizer">The random instance to use.</param>
        /// <returns>
        ///     Random Element
        /// </returns>
        public static T Between<T>( Dictionary<T, int> itemsWithWeightedProbability, Random randomizer )
        {
            if ( itemsWithWeightedProbability == null )
            {
                throw new ArgumentNullException( "itemsWithWeightedProbability" );
            }

            var random        = randomizer ?? RandomHelper.randomizer;
            // The total weight is the sum of all values, and the picked point lies in the range 0
            // up to that total.
            var totalWeight   = itemsWithWeightedProbability.Values.Sum( weight => weight );
            var nextWeight    = random.NextDouble() * totalWeight;
            var currentWeight = 0;

            foreach ( var pair in itemsWithWeightedProbability )
            {
                // Items are walked in dictionary order, each covering a slice as wide as its
                // weight; weights 1 and 3 with a point of 2.5 skip the first slice (0 to 1) and
                // return the second key.
                if ( pair.Value + currentWeight >= nextWeight )
                {
                    return pair.Key;
                }

                currentWeight += pair.Value;
            }

            // Reached only when nothing matched, such as for an empty dictionary; the default of T
            // is returned instead of throwing.
            return default( T );
        }

        /// <summary>
        ///     Returns a random item from a list of weighted values.
        /// </summary>
        /// <typeparam name="T">Type of result</typeparam>
        /// <param name="itemsWithWeightedProbability">The source of weighted items.</param>
        /// <param name="randomizer">The random instance to use.</param>
        /// <returns>
       ///     Random Element
        /// </returns>
        public static T Between<T>( IDictionary<T, double> itemsWithWeightedProbability, Random randomizer )
        {
            if ( itemsWithWeightedProbability == null )
            {
                throw new ArgumentNullException( "itemsWithWeightedProbability" );
            }

            var random        = randomizer ?? RandomHelper.randomizer;
            var totalWeight   = itemsWithWeightedProbability.Values.Sum();
            var nextWeight    = random.NextDouble() * totalWeight;
            var currentWeight = 0.0;

            foreach ( var pair in itemsWithWeightedProbability )
            {
                // A zero weight can still be chosen when the random point equals the running total
                // exactly.
                if ( pair.Value + currentWeight >= nextWeight )
                {
                    return pair.Key;
                }

                currentWeight += pair.Value;
            }

            return default( T );
        }

        /// <summary>
        ///     Returns a random item on a specified array.
        /// </summary>
        /// <typeparam name="T">Type of result</typeparam>
        /// <param name="array">The source array where to pick value.</param>
        /// <returns>
       ///     Random Element
        /// </returns>
        public static T Between<T>( this T[] array )
        {
            if ( array == null )
            {
                throw new ArgumentNullException( "array" );
            }

            if ( array.Length == 0 )
            {
                throw new ArgumentException( "The supplied array can't be empty." );
            }

            // The upper bound is exclusive, so every index from 0 to Length - 1 can be picked.
            var randomIndex = Between( 0, array.Length );

            return array[ randomIndex ];
        }

        /// <summary>
        ///     Returns a random item on a specified list.
        /// </summary>
        /// <typeparam name="T">Type of result</typeparam>
        /// <param name="enumerable">The source list where to pick value.</param>
        /// <returns>
       ///     Random Element
        /// </returns>
        public static T Between<T>( this IEnumerable<T> enumerable )
        {
            if ( enumerable == null )
            {
                throw new ArgumentNullException( "enumerable" );
            }

            // Lists are indexed in place; any other sequence is copied into a list once.
            var list = enumerable as IList<T> ?? enumerable.ToList();

            if ( list.Count == 0 )
            {
                throw new InvalidOperationException( "The supplied enumerable cannot be empty." );
            }

            var randomIndex = Between( 0, list.Count );

            return list[ randomIndex ];
        }
    }
}
