/*
 * Looks up a per-language string for a culture. The static constructor fills a dictionary whose
 * keys and two-element values all come from za.bhw accessors. A returns element 1 of the entry
 * matching the culture's two-letter ISO language name, or za.bhw.Abd() when none matches.
 * I18nResourceSetBase passes that result to PluralFormsCalculator.A, so element 1 is what the
 * calculator receives for each culture.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Common.I18n.GettextUtility
{
    /// <summary>
    /// 国际化资源语言复数入口
    /// </summary>
	public static class PluralStrings
	{
        private const string DEFAULT_PLURAL = "nplurals=2; plural=(n != 1)";
        /// <summary>
        /// Only read after the static constructor. Lookups use the default string comparer, so keys
        /// must match exactly, including case.
        /// </summary>
        private static readonly Dictionary<string, string[]> PluralMapping;

        static PluralStrings()
        {
            // Filled through a local and assigned to PluralMapping at the end, so the field is
            // never seen half built. Dictionary.Add throws on a repeated key; that would fail the
            // type initializer and make every later use of PluralStrings throw
            // TypeInitializationException.
            var mapping = new Dictionary<string, string[]>();
            //根据不同语言定义不同的语言复数公式
            mapping.Add(za.bhw.q(), new string[2] { za.bhw.R(), za.bhw.r() });
            mapping.Add(za.bhw.S(), new string[2] { za.bhw.s(), za.bhw.r() });
            mapping.Add(za.bhw.T(), new string[2] { za.bhw.t(), za.bhw.U() });
            // Several entries reuse the same accessor for element 1 (r, v, X and others recur), so
            // those languages receive the same string. Element 0 is never read in this file.
            mapping.Add(za.bhw.u(), new string[2] { za.bhw.V(), za.bhw.v() });
            mapping.Add(za.bhw.W(), new string[2] { za.bhw.w(), za.bhw.X() });
            mapping.Add(za.bhw.x(), new string[2] { za.bhw.Y(), za.bhw.v() });
            mapping.Add(za.bhw.y(), new string[2] { za.bhw.Z(), za.bhw.r() });
            mapping.Add(za.bhw.z(), new string[2] { za.bhw.AAAAaA(), za.bhw.X() });
            mapping.Add(za.bhw.Aaa(), new string[2] { za.bhw.AaB(), za.bhw.Aab() });
            mapping.Add(za.bhw.AaC(), new string[2] { za.bhw.Aac(), za.bhw.AaD() });
            mapping.Add(za.bhw.Aad(), new string[2] { za.bhw.AaE(), za.bhw.v() });
            mapping.Add(za.bhw.Aae(), new string[2] { za.bhw.AaF(), za.bhw.v() });
            mapping.Add(za.bhw.Aaf(), new string[2] { za.bhw.AaG(), za.bhw.r() });
            mapping.Add(za.bhw.Aag(), new string[2] { za.bhw.AaH(), za.bhw.Aah() });
            mapping.Add(za.bhw.AaI(), new string[2] { za.bhw.Aai(), za.bhw.AaJ() });
            mapping.Add(za.bhw.Aaj(), new string[2] { za.bhw.AaK(), za.bhw.X() });
            mapping.Add(za.bhw.Aak(), new string[2] { za.bhw.AaL(), za.bhw.v() });
            mapping.Add(za.bhw.Aal(), new string[2] { za.bhw.AaM(), za.bhw.Aam() });
            mapping.Add(za.bhw.AaN(), new string[2] { za.bhw.Aan(), za.bhw.v() });
            mapping.Add(za.bhw.AaO(), new string[2] { za.bhw.Aao(), za.bhw.AaP() });
            mapping.Add(za.bhw.Aap(), new string[2] { za.bhw.AaQ(), za.bhw.v() });
            mapping.Add(za.bhw.Aaq(), new string[2] { za.bhw.AaR(), za.bhw.v() });
            mapping.Add(za.bhw.Aar(), new string[2] { za.bhw.AaS(), za.bhw.v() });
            mapping.Add(za.bhw.Aas(), new string[2] { za.bhw.AaT(), za.bhw.v() });
            mapping.Add(za.bhw.Aat(), new string[2] { za.bhw.AaU(), za.bhw.Aau() });
            mapping.Add(za.bhw.AaV(), new string[2] { za.bhw.Aav(), za.bhw.v() });
            mapping.Add(za.bhw.AaW(), new string[2] { za.bhw.Aaw(), za.bhw.AaX() });
            mapping.Add(za.bhw.Aax(), new string[2] { za.bhw.AaY(), za.bhw.v() });
            mapping.Add(za.bhw.Aay(), new string[2] { za.bhw.AaZ(), za.bhw.Aaz() });
            mapping.Add(za.bhw.ABA(), new string[2] { za.bhw.ABa(), za.bhw.ABB() });
            mapping.Add(za.bhw.ABb(), new string[2] { za.bhw.ABC(), za.bhw.r() });
            mapping.Add(za.bhw.ABc(), new string[2] { za.bhw.ABD(), za.bhw.r() });
            mapping.Add(za.bhw.ABd(), new string[2] { za.bhw.ABE(), za.bhw.ABe() });
            mapping.Add(za.bhw.ABF(), new string[2] { za.bhw.ABf(), za.bhw.v() });
            mapping.Add(za.bhw.ABG(), new string[2] { za.bhw.ABg(), za.bhw.ABH() });
            mapping.Add(za.bhw.ABh(), new string[2] { za.bhw.ABI(), za.bhw.r() });
            mapping.Add(za.bhw.ABi(), new string[2] { za.bhw.ABJ(), za.bhw.ABj() });
            mapping.Add(za.bhw.ABK(), new string[2] { za.bhw.ABk(), za.bhw.ABL() });
            mapping.Add(za.bhw.ABl(), new string[2] { za.bhw.ABM(), za.bhw.X() });
            mapping.Add(za.bhw.ABm(), new string[2] { za.bhw.ABN(), za.bhw.Aab() });
            mapping.Add(za.bhw.ABn(), new string[2] { za.bhw.ABO(), za.bhw.ABo() });
            mapping.Add(za.bhw.ABP(), new string[2] { za.bhw.ABp(), za.bhw.X() });
            mapping.Add(za.bhw.ABQ(), new string[2] { za.bhw.ABq(), za.bhw.v() });
            mapping.Add(za.bhw.ABR(), new string[2] { za.bhw.ABr(), za.bhw.r() });
            mapping.Add(za.bhw.ABS(), new string[2] { za.bhw.ABs(), za.bhw.ABT() });
            mapping.Add(za.bhw.ABt(), new string[2] { za.bhw.ABU(), za.bhw.v() });
            mapping.Add(za.bhw.ABu(), new string[2] { za.bhw.ABV(), za.bhw.ABv() });
            mapping.Add(za.bhw.ABW(), new string[2] { za.bhw.ABw(), za.bhw.v() });
            mapping.Add(za.bhw.ABX(), new string[2] { za.bhw.ABx(), za.bhw.ABY() });
            mapping.Add(za.bhw.ABy(), new string[2] { za.bhw.ABZ(), za.bhw.X() });
            mapping.Add(za.bhw.ABz(), new string[2] { za.bhw.AbA(), za.bhw.r() });
            mapping.Add(za.bhw.Aba(), new string[2] { za.bhw.AbB(), za.bhw.v() });
            mapping.Add(za.bhw.Abb(), new string[2] { za.bhw.AbC(), za.bhw.r() });
            mapping.Add(za.bhw.Abc(), new string[2] { za.bhw.AbD(), za.bhw.v() });
            PluralMapping = mapping;
        }

        /// <summary>
        /// Only the language part of the culture is used, so cultures that share a two-letter
        /// language name but differ in region get the same entry. A null culture throws
        /// NullReferenceException.
        /// </summary>
        public static string A(CultureInfo culture)
        {
            string text = culture.TwoLetterISOLanguageName;
            return A(text);
        }

        public static string A(string str)
        {
            // A null key makes ContainsKey throw ArgumentNullException. A key with no entry gets
            // the fallback instead of an exception.
            if (PluralMapping.ContainsKey(str))
            { return PluralMapping[str][1]; }
            else
            { return za.bhw.Abd(); }
        }
	}
}
