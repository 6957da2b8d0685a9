/*
 * Base for resource sets whose subclasses return a list of message forms for each key. The
 * singular lookup uses form 0. The plural lookup picks a form by index from a
 * PluralFormsCalculator, built on first use from the PluralStrings entry for the set's culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Common.I18n.GettextUtility;

namespace Common.I18n
{
    /// <summary>
    ///  国际化资源集实现
    /// </summary>
	public abstract class I18nResourceSetBase : II18nResourceSet
    {
        protected CultureInfo culture;
        protected PluralFormsCalculator pfc;

        /// <summary>
        /// 获取国际化资源的各个形式
        /// </summary>
        protected abstract IList<string> OnGetStrings(string name, bool skipParents);
        /// <summary>
        /// 获取国际化资源
        /// </summary>
        protected abstract string OnGetString(string name, bool skipParents);
        /// <summary>
        /// 国际化资源集
        /// </summary>
		protected I18nResourceSetBase(CultureInfo culture)
		{
            this.culture = culture;
		}

        /// <summary>
        /// 获取国际化资源语言区域
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public CultureInfo A()
		{
            return culture;
		}

        /// <summary>
        /// 获取国际化资源
        /// </summary>
        public virtual string A(string name, bool skipParents)
        {
            IList<string> forms = this.OnGetStrings(name, skipParents);
            // A null or empty result gives null, which lets I18nResourceManager move on to its
            // next set.
            if (forms != null && 0 < forms.Count) { return forms[0]; }
            return null;
        }

        /// <summary>
        /// 获取国际化资源带N
        /// </summary>
        public virtual string A(string name, bool skipParents, long n)
        {
            IList<string> forms = OnGetStrings(name, skipParents);
            if(forms != null)
            {
                int formIndex = A(n);
                // An index outside the list falls back to form 0; for example, index 2 with two
                // forms reads forms[0]. The list needs at least one form here.
                int safeIndex = formIndex < 0 || formIndex >= forms.Count ? 0 : formIndex;
                return forms[safeIndex];
            }
            return null;
        }

        protected virtual int A(long n)
        {
            // The culture is fixed at construction, so the calculator is built once per instance
            // and then reused.
            if (pfc == null) { pfc = PluralFormsCalculator.A(PluralStrings.A(culture)); }
            return pfc.A(n);
        }
    }
}
