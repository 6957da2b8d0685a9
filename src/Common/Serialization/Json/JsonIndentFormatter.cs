/*
 * Pretty-prints JSON text in one pass. Outside string literals it puts a line break and indent
 * after each '{', '[' and ',' and before each '}' and ']', drops whitespace, and replaces ':' with
 * a separator string. Inside literals every char is copied unchanged. A literal opened by a double
 * or single quote closes only at the same quote char, and only when an odd number of backslashes
 * does not escape it.
 */
namespace Common.Serialization.Json
{
	using System;
	using Common.Serialization;
	using System.Text;

	internal static class JsonIndentFormatter
	{
		public static string Indent = DmgTranslation.bhw.Df();

		public static void AppendIndent(StringBuilder builder, int count)
		{
			while (--count >= 0)
			{
				builder.Append(Indent);
			}
		}

		/// <summary>
		/// Counts the backslashes just before builder[index]. One backslash before a quote gives
		/// true (escaped), and two give false.
		/// </summary>
		public static bool IsValueIsInString(StringBuilder builder, int index)
		{
			// Check if it's in the Value string (between ").
			// We do not need to check properties because they ALWAYS formatted as json string.
			bool isValueIsInString = false;
			while (index > 0 && builder[--index] == '\\') isValueIsInString = !isValueIsInString;
			return isValueIsInString;
		}

		public static string Format(string jsonString)
		{
			var builder = new StringBuilder(jsonString.Length * 2);
			// Holds the quote char of the open literal, or null outside one.
			char? isInsideString = null;

			int indentCount = 0;

			for (var i = 0; i < jsonString.Length; i++)
			{
				char c = jsonString[i];
				switch (c)
				{
					case '[':
					case '{':
						builder.Append(c);
						if (isInsideString == null)
						{
							builder.AppendLine();
							AppendIndent(builder, ++indentCount);
						}
						break;

					case ']':
					case '}':
						if (isInsideString != null)
						{
							builder.Append(c);
						}
						else
						{
							builder.AppendLine();
							// An unbalanced closer can push indentCount below zero; AppendIndent
							// then adds nothing.
							AppendIndent(builder, --indentCount);
							builder.Append(c);
						}
						break;

					case '"':
					case '\'':
						builder.Append(c);
						if (isInsideString != null)
						{
							if (isInsideString == c && !IsValueIsInString(builder, builder.Length - 1))
								isInsideString = null;
						}
						else
							isInsideString = c;
						break;

					case ',':
						builder.Append(c);
						if (isInsideString == null)
						{
							builder.AppendLine();
							AppendIndent(builder, indentCount);
						}

						break;

					case ':':
						if (isInsideString != null)
							builder.Append(c);
						else
							builder.Append(DmgTranslation.bhw.DF());
						break;

					default:
						if (isInsideString != null || !char.IsWhiteSpace(c))
							builder.Append(c);
						break;
				}
			}

			return builder.ToString();
		}
	}
}
