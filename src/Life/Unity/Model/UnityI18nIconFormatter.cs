/*
 * Wraps any value between two fixed strings, and a third fixed string goes to the base
 * constructor.
 */
namespace Life.Unity.Model
{
	using Life.Model;
	
	public sealed class UnityI18nIconFormatter : I18nFormatterBase
	{
		public UnityI18nIconFormatter() : base(za.bhw.tN())
		{
		}
		
		public override string Format(object value)
		{
			return za.bhw.cR() + value + za.bhw.cr();
		}
	}
}
