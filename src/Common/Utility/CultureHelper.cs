/*
 * Culture and region lookups built on System.Globalization: currency formatting per two-letter
 * territory, ISO currency codes, existence checks for culture and region names, and choosing a
 * specific culture from a language plus a territory. Only GetCurrencyFormatString keeps state, a
 * static cache from the territory string to the culture it resolved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace Common.Utility
{
    public static class CultureHelper
    {
        /// <summary>
        /// Keyed by the territory exactly as passed, so "de" and "DE" are cached separately,
        /// although both resolve through the upper-cased suffix.
        /// </summary>
        private static Dictionary<string, CultureInfo> countryCultureCache = new Dictionary<string, System.Globalization.CultureInfo>();

		public static string GetCurrencyFormatString(string territory, float value)
		{
			if (!countryCultureCache.ContainsKey(territory))
			{
				// Picks the first culture, in GetCultures order, whose name ends in "-" plus the
				// upper-cased territory. Several languages can share one territory, so that order
				// decides whose currency pattern is used.
				var culture = CultureInfo.GetCultures(CultureTypes.AllCultures).FirstOrDefault(c => c.Name.EndsWith("-" + territory.ToUpper()));

				if (culture == null)
				{
                    throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "GetCurrencyFormatString() - Missing culture for territory '{0}'!", territory));
				}

				countryCultureCache.Add(territory, culture);
			}

			CultureInfo ci = countryCultureCache[territory];
			string result = value.ToString("C", ci);

            // Euro
            if ("DE" == territory && result.StartsWith("€", StringComparison.Ordinal))
            {
                // A leading euro sign is moved behind the amount after a space, so "€12.50"
                // becomes "12.50 €".
                result = result.Substring(1) + " €";
            }

			return result;
		}

        /// <param name="territory">str in ISO-3166-1 alpha-2 format.</param>
        /// <returns>str is in ISO 4217 format.</returns>
        public static string GetTerritoryCurrencyCode(string territory)
        {
            try
            {
                // RegionInfo throws ArgumentException for names it does not know, and that is the
                // only way into the catch.
                return new RegionInfo(territory).ISOCurrencySymbol;
            }
            catch
            {
                if ("CH" == territory)
                    //SCH - New Taiwan Dollar
                    return "TWD";
            }

            // Any other territory that fails yields an empty string, not null.
            return string.Empty;
        }

        public static bool IsCultureSupported(string locale)
        {
            // Exact, case-sensitive match of the full culture name against every culture the
            // runtime lists.
            return System.Globalization.CultureInfo.GetCultures(CultureTypes.AllCultures).Any(c => c.Name.Equals(locale));
        }

        /// <param name="territory">str in ISO-3166-1 alpha-2 format.</param>
        public static bool IsRegionSupported(string territory)
        {
            if (string.IsNullOrEmpty(territory))
                return false;

            try
            {
                // Constructing RegionInfo is the test itself, since it throws for unknown names.
                var ri = new RegionInfo(territory);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static RegionInfo GetRegion(string territory)
        {
            if (string.IsNullOrEmpty(territory))
                return null;

            try
            {
                RegionInfo ri = new RegionInfo(territory);
                return ri;
            }
            catch
            {
                return null;
            }
        }

        public static CultureInfo GetCulture(string language, string territory)
        {
            // For example, "fr" and "CA" give "fr-CA", which is returned directly when that name
            // is listed.
            string localeName = string.Format("{0}-{1}", language, territory);
            if (IsCultureSupported(localeName))
            {
                return System.Globalization.CultureInfo.GetCultureInfo(localeName);
            }

            // Fallback: the first specific culture whose parent is the neutral culture for
            // language, or null when there is none. GetCultureInfo throws CultureNotFoundException
            // if language itself is unknown.
            var parent = System.Globalization.CultureInfo.GetCultureInfo(language);
            return System.Globalization.CultureInfo.GetCultures(CultureTypes.SpecificCultures).FirstOrDefault(c => (c.Parent).Equals(parent));
        }		
	}
}
