namespace Common.Utility
{
	using System.Collections.Generic;
	using System.Globalization;
	using System.Text.RegularExpressions;

	public static partial class SvgHelper
	{
		/// <summary>
		/// "M10,20 30-40" gives opcode 'M' with 10, 20, 30, -40: numbers may be split by commas,
		/// spaces or a sign.
		/// </summary>
		private static SvgCommand ToSvgCommand(this string element)
		{
			var arguments = new List<float>();
			foreach (Match number in Regex.Matches(element.Substring(1), @"[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?"))
			{
				arguments.Add(float.Parse(number.Value, CultureInfo.InvariantCulture));
			}
			return new SvgCommand(element[0], arguments);
		}
	}
}
