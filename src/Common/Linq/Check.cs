/*
 * Argument guards that test their arguments in parameter order and throw ArgumentNullException for
 * the first null one; they return normally when none is null. Every overload passes a name from a
 * za.bhw accessor as the exception's paramName. Overloads of the same arity differ only in which
 * accessors they use, so the overload chosen decides which names are reported.
 */
using System;

namespace Common.Linq
{
	internal static class Check
	{
		/// <summary>
		/// One argument, named by AbE(), the accessor that most overloads also use for their first
		/// argument.
		/// </summary>
		public static void A(object option)
		{
			if (option == null) { throw new ArgumentNullException(za.bhw.AbE()); }
		}

        /// <summary>
        /// Unlike its siblings, this overload names the first argument with Abe() and the second
        /// with AbF().
        /// </summary>
        public static void A(object option, object dependsOn)
        {
            if (option == null) { throw new ArgumentNullException(za.bhw.Abe()); }
            if (dependsOn == null) { throw new ArgumentNullException(za.bhw.AbF()); }
        }

        /// <summary>
        /// When both option and key are null, only option is reported, since the tests stop at the
        /// first throw.
        /// </summary>
        public static void A(object option, object dependsOn, object key)
        {
            if (option == null) { throw new ArgumentNullException(za.bhw.AbE()); }
            if (dependsOn == null) { throw new ArgumentNullException(za.bhw.Abf()); }
            if (key == null) { throw new ArgumentNullException(za.bhw.AbG()); }
        }

        public static void a(object option, object dependsOn)
        {
            if (option == null) { throw new ArgumentNullException(za.bhw.AbE()); }
            if (dependsOn == null) { throw new ArgumentNullException(za.bhw.Abf()); }
        }

        public static void B(object option, object dependsOn)
        {
            if (option == null) { throw new ArgumentNullException(za.bhw.AbE()); }
            if (dependsOn == null) { throw new ArgumentNullException(za.bhw.AbG()); }
        }

        public static void b(object option, object dependsOn)
        {
            if (option == null) { throw new ArgumentNullException(za.bhw.AbE()); }
            if (dependsOn == null) { throw new ArgumentNullException(za.bhw.Abg()); }
        }

        /// <summary>
        /// Uses AbH() and Abh(), so neither argument shares a name with the other two-argument
        /// overloads.
        /// </summary>
        public static void C(object option, object dependsOn)
        {
            if (option == null) { throw new ArgumentNullException(za.bhw.AbH()); }
            if (dependsOn == null) { throw new ArgumentNullException(za.bhw.Abh()); }
        }

        public static void c(object option, object dependsOn)
        {
            if (option == null) { throw new ArgumentNullException(za.bhw.AbE()); }
            if (dependsOn == null) { throw new ArgumentNullException(za.bhw.AbI()); }
        }

        /// <summary>
        /// Shares AbE() and AbI() with c and adds Abi() for key.
        /// </summary>
        public static void a(object option, object dependsOn, object key)
        {
            if (option == null) { throw new ArgumentNullException(za.bhw.AbE()); }
            if (dependsOn == null) { throw new ArgumentNullException(za.bhw.AbI()); }
            if (key == null) { throw new ArgumentNullException(za.bhw.Abi()); }
        }

        public static void B(object option, object dependsOn, object key)
        {
            if (option == null) { throw new ArgumentNullException(za.bhw.AbE()); }
            if (dependsOn == null) { throw new ArgumentNullException(za.bhw.AbI()); }
            if (key == null) { throw new ArgumentNullException(za.bhw.AbJ()); }
        }

        public static void b(object option, object dependsOn, object key)
        {
            if (option == null) { throw new ArgumentNullException(za.bhw.AbE()); }
            if (dependsOn == null) { throw new ArgumentNullException(za.bhw.Abj()); }
            if (key == null) { throw new ArgumentNullException(za.bhw.AbJ()); }
        }

        public static void C(object option, object dependsOn, object key)
        {
            if (option == null) { throw new ArgumentNullException(za.bhw.AbE()); }
            if (dependsOn == null) { throw new ArgumentNullException(za.bhw.Abj()); }
            if (key == null) { throw new ArgumentNullException(za.bhw.AbG()); }
        }

        /// <summary>
        /// Five-argument form with its own accessor for each of the first four positions.
        /// selectParam shares AbJ() with several three- and four-argument overloads.
        /// </summary>
        public static void A(object option, object dependsOn, object key, object moduleId, object selectParam)
        {
            if (option == null) { throw new ArgumentNullException(za.bhw.AbK()); }
            if (dependsOn == null) { throw new ArgumentNullException(za.bhw.Abk()); }
            if (key == null) { throw new ArgumentNullException(za.bhw.AbL()); }
            if (moduleId == null) { throw new ArgumentNullException(za.bhw.Abl()); }
            if (selectParam == null) { throw new ArgumentNullException(za.bhw.AbJ()); }
        }

        /// <summary>
        /// Uses the same names as a(object, object, object) for the first three arguments, and
        /// AbJ() for moduleId.
        /// </summary>
        public static void A(object option, object dependsOn, object key, object moduleId)
        {
            if (option == null) { throw new ArgumentNullException(za.bhw.AbE()); }
            if (dependsOn == null) { throw new ArgumentNullException(za.bhw.AbI()); }
            if (key == null) { throw new ArgumentNullException(za.bhw.Abi()); }
            if (moduleId == null) { throw new ArgumentNullException(za.bhw.AbJ()); }
        }
    }
}
