/*
 * Turns the characters of an INI text into an ordered list of IniEntry items: sections, comments,
 * blank lines and key/value pairs. Decode calls ParseEntry in a loop, and ParseEntry peeks at the
 * next token and hands off to a parse method. All methods share one cursor (index), a one-token
 * look-ahead cache and a reused StringBuilder. NextToken fills the cache through LookAhead, which
 * moves index past spaces, tabs and CR but leaves it on the token's first char. SkipNewLine then
 * consumes that char, while SkipSpaceAndNewLine only drops the cache. An instance reads its array
 * once, since index is never reset.
 */
namespace Common.Serialization.Ini
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Text;
	using Common.Collection;
	using Common.Exceptions;

	/// <summary>
	/// This class encapsulates the methods and data required for parsing INI files
	/// </summary>
	internal sealed class IniParser
	{
		#region Token enum

		/// <summary>
		/// None marks an empty look-ahead cache. The other values classify the first non-blank char
		/// ahead; Number, True, False and Null are produced only under the rules in LookAhead.
		/// </summary>
		private enum Token
		{
			None = -1,
			NewLine,
			Comment,
			SectionOpen,
			SectionClose,
			Assign,
			StringQuote,
			Number,
			True,
			False,
			Null,
			Other,
			EOF
		}

		#endregion

		private readonly char[] chars;

		/// <summary>
		/// Most recently added entry. A quoted string at the start of a line replaces its value
		/// when it is a key/value pair, and Decode uses it to keep that same entry from being added
		/// twice.
		/// </summary>
		private IniEntry lastEntry;
		private int index;

		/// <summary>
		/// Extra chars allowed after the first letter of a section name, on top of letters, digits
		/// and spaces.
		/// </summary>
		public ICollection<char> AllowedSectionSpecialChars
			= new EnhancedHashSet<char> { '_', '-', '/', ':' };

		/// <summary>
		/// Extra chars allowed after the first letter of a key, on top of letters, digits and
		/// spaces.
		/// </summary>
		public ICollection<char> AllowedKeySpecialChars
			= new EnhancedHashSet<char> { '_', '-', '.' };

		/// <summary>
		/// Reused by both ParseString overloads; each call clears it first.
		/// </summary>
		private readonly StringBuilder stringBuilder = new StringBuilder();
		/// <summary>
		/// While this is not None, NextToken returns it without looking again, whatever
		/// nextIsEndDelimiter the later call passes.
		/// </summary>
		private Token lookAheadToken = Token.None;

		public IniParser(char[] f)
		{
			chars = f;
		}

		public ICollection<IniEntry> Decode()
		{
			var iniEntries = new List<IniEntry>();

			// Trailing blanks end the loop: LookAhead moves index to the end and ParseEntry
			// returns null for EOF.
			while (index < chars.Length)
			{
				var tmp = ParseEntry();

				// A continuation line returns lastEntry itself after updating its value, so the
				// reference check keeps it from being listed twice.
				if (tmp != null && !ReferenceEquals(lastEntry, tmp))
				{
					lastEntry = tmp;
					iniEntries.Add(tmp);
				}
			}

			return iniEntries;
		}

		#region Parse methods

		private IniEntry ParseEntry()
		{
			// Peeks without keyword detection, so a key spelled like true or null is still read as
			// a key.
			var nextToken = NextToken(false);

			switch (nextToken)
			{
				case Token.Comment:
					return ParseComment();

				case Token.SectionOpen:
					return ParseSection();

				case Token.NewLine:
					return ParseNewLine();

				case Token.EOF:
					return null;

				case Token.StringQuote:
					// A quoted string at line start replaces the value of the preceding key/value
					// pair. For example, a line key = followed by a line holding "text" sets key
					// to text. With no such pair before it, this is a parse error.
					if (lastEntry != null && lastEntry.Type == IniEntry.IniEntryType.KeyValue)
					{
						lastEntry.Value = ParseValue();
						return lastEntry;
					}
					else
						throw new ParseException(string.Format(CultureInfo.InvariantCulture, DmgTranslation.bhw.cX(), this.index));

				default:
					return ParseKeyValue();
			}

		}

		private IniEntry ParseNewLine()
		{
			// Consumes the '\n' found by LookAhead; each blank line gives its own WhiteLine entry.
			SkipNewLine();
			return new IniEntry(IniEntry.IniEntryType.WhiteLine);
		}

		private IniEntry ParseComment()
		{
			// Consumes the ';'. The comment text runs to the line end, keeps any leading space and
			// goes through the same escape handling as values.
			SkipNewLine();
			return new IniEntry(IniEntry.IniEntryType.Comment, ParseString('\n'));
		}

		private IniEntry ParseSection()
		{
			SkipNewLine();

			// The name must start with a letter and end at ']'. For example, [my-sec] gives
			// my-sec; tabs inside the name are rejected.
			string tmp = ParseString(']', AllowedSectionSpecialChars);

			// Only spaces, tabs or CR may follow the ']' on its line.
			switch (NextToken(false))
			{
				case Token.NewLine:
				case Token.EOF:
					SkipNewLine();

					return new IniEntry(IniEntry.IniEntryType.Section, tmp ?? string.Empty);

				default:
					throw new ParseException(string.Format(DmgTranslation.bhw.cx(), tmp));
			}
		}

		private IniEntry ParseKeyValue()
		{
			// LookAhead has already moved index to the key's first char, so only the cache is
			// dropped.
			SkipSpaceAndNewLine();

			// The key runs up to '=', keeps inner spaces and is trimmed at the end: " my key = 1"
			// gives "my key". A line without '=' fails at its line break, because '\n' is not an
			// allowed key char.
			string tmp = ParseString('=', AllowedKeySpecialChars);
			object value = ParseValue();

			return new IniEntry(IniEntry.IniEntryType.KeyValue, value, tmp);
		}

		private object ParseValue()
		{
			object value;

			// Peeks with keyword detection on, so true, yes, false, no and null become typed
			// values. Each branch either consumes the token char or keeps it, depending on whether
			// its reader needs it.
			switch (NextToken())
			{
				case Token.StringQuote:
					// Consumes the opening quote; ParseString stops at the closing quote and
					// decodes escapes.
					SkipNewLine();
					value = ParseString('\"');
					SkipTrailingComment();
					break;

				case Token.True:
					// LookAhead left index on the keyword's last letter; this steps past it.
					SkipNewLine();
					value = true;
					SkipTrailingComment();
					break;

				case Token.False:
					SkipNewLine();
					value = false;
					SkipTrailingComment();
					break;

				case Token.Null:
					SkipNewLine();
					value = null;
					SkipTrailingComment();
					break;

				case Token.Number:
					// Keeps index on the first digit or sign, where ParseNumber starts reading.
					SkipSpaceAndNewLine();
					value = ParseNumber();
					SkipTrailingComment();
					break;

				case Token.NewLine:
					// A key followed directly by a line break gets an empty string, not null.
					SkipNewLine();
					value = string.Empty;
					break;

				default:
					// Unquoted text runs to the line end and is trimmed on both sides. A ';' here
					// is part of the value: a = b ; c gives "b ; c", and a = 5 ; c gives the
					// string "5 ; c".
					SkipSpaceAndNewLine();
					value = ParseString('\n').Trim();
					break;
			}

			return value;
		}

		#endregion

		#region Skip methods

		/// <summary>
		/// After a quoted, keyword or number value, only spaces, tabs or CR may remain before the
		/// line break or the end of the text. The break is consumed, and anything else, a ';'
		/// included, throws.
		/// </summary>
		private void SkipTrailingComment()
		{
			SkipSpaceAndNewLine();
			Token token = NextToken(false);
			if (token == Token.NewLine ||
			    token == Token.EOF)
				SkipNewLine();
			else
			{
				throw new ParseException(string.Format(CultureInfo.InvariantCulture, DmgTranslation.bhw.cY(), this.index));
			}
		}

		/// <summary>
		/// Returns the cached token if there is one; otherwise it looks ahead from index and moves
		/// index past leading blanks.
		/// </summary>
		private Token NextToken(bool nextIsEndDelimiter = true)
		{
			if (lookAheadToken == Token.None)
				lookAheadToken = LookAhead(ref index, chars, nextIsEndDelimiter);
			return lookAheadToken;
		}

		/// <summary>
		/// Peeks from position i without moving index, since i is a copy.
		/// </summary>
		private Token LookAheadToken(bool nextIsEndDelimiter, int i)
		{
			return LookAhead(ref i, chars, nextIsEndDelimiter);
		}

		/// <summary>
		/// Index already sits past the blanks LookAhead skipped, so only the cache needs clearing.
		/// </summary>
		private void SkipSpaceAndNewLine()
		{
			lookAheadToken = Token.None;
		}

		/// <summary>
		/// Drops the cache and consumes the single token char at index: a '\n', '[', ';', quote or
		/// the last letter of a keyword.
		/// </summary>
		private void SkipNewLine()
		{
			lookAheadToken = Token.None;
			index++;
		}

		/// <summary>
		/// Skips spaces, tabs and CR, stopping on '\n' and on every other char. It leaves i on the
		/// first remaining char and classifies it, and returns EOF when only blanks remain.
		/// </summary>
		private static Token LookAhead(ref int i, char[] json, bool nextIsEndDelimiter)
		{
			if (i == json.Length)
			{
				return Token.EOF;
			}

			char c;

			do
			{
				c = json[i];

				if (c > ' ') break;
				if (c != ' ' &&
					c != '\t' &&
				    c != '\r') break;
			} while (++i < json.Length);

			if (i == json.Length)
			{
				return Token.EOF;
			}

			c = json[i];

			switch (c)
			{
				case ';':
					return Token.Comment;

				case '[':
					return Token.SectionOpen;

				case ']':
					return Token.SectionClose;

				case '=':
					return Token.Assign;

				case '\n':
					return Token.NewLine;

				case '"':
					return Token.StringQuote;

				// A sign, dot or digit gives Number only if the rest of the line forms a number:
				// digits, one '.', an 'e' after a decimal point with a digit between them, a sign
				// right after the 'e', and trailing blanks. For example, 1.5e-3 and -42 qualify.
				// 1e5, 1.e5, "4 2" and "5 ;x" do not, and fall through to Other.
				case '+':
				case '-':
				case '.':
				case '0':
				case '1':
				case '2':
				case '3':
				case '4':
				case '5':
				case '6':
				case '7':
				case '8':
				case '9':
				{
					bool expectingNumber = true;
					int decimalPointIndex = 0,
						exponentIndex = 0;
					bool hadSpaceBetweenNumChars = false;

					char lastNumberChar = c;

					// Have to check max indexes so we don't run past the end of the array.
					for (int j = i + 1; j <= json.Length; j++)
					{
						expectingNumber = false;
						// Past the end of the array a '\n' is substituted, so text that ends
						// without a line break is still checked.
						char cCurrent = j < json.Length ? json[j] : '\n';

						if (cCurrent == '\n')    // End of line ends number.
						{
							// If we're at the end of the file, then set expectingNumber so the method will return true if
							// lastCharNum is  a valid character for the end of a number.
							expectingNumber = char.IsDigit(lastNumberChar) || lastNumberChar == '.';
							break;
						}

						if (!char.IsDigit(cCurrent))
						{
							if (cCurrent == '.' &&
							    decimalPointIndex == 0)
							{
								lastNumberChar = cCurrent;
								decimalPointIndex = j;
							}
							else if (char.ToLower(cCurrent) == 'e' &&
							         exponentIndex == 0 &&
							         decimalPointIndex > 0 &&
							         decimalPointIndex + 2 <= j)
							{
								lastNumberChar = cCurrent;
								exponentIndex = j;
							}
							else if ((cCurrent == '-' ||
							          cCurrent == '+'))
							{
								// Negative/positive sign must come immediately after E.
								if (exponentIndex == j - 1)
								{
									lastNumberChar = cCurrent;
									continue;
								}

								break;
							}
							else if (char.IsWhiteSpace(cCurrent))
							{
								// Trailing blanks, CR included, are allowed; a digit after one of
								// them ends the check with no number.
								hadSpaceBetweenNumChars = true;
								continue;
							}
							else
								// Expected a digit.
								break;
						}
						else
						{
							// Just a normal digit.
							lastNumberChar = cCurrent;
							if (hadSpaceBetweenNumChars)
							{
								// A digit came after a space, but it wasn't the end of a number.
								break;
							}
						}
					}

					if (expectingNumber)
						return Token.Number;
					break;
				}
			}

			// Keywords are checked only when asked (ParseValue asks) and only at a lowercase first
			// letter. true and yes give True, false and no give False, and null gives Null; each
			// needs whitespace or the end of the text right after it.
			if (nextIsEndDelimiter)
			{
				switch (c)
				{
					case 'f':
						if (EndOfWord(json, ref i, 'a',
							'l',
							's',
							'e'))
							return Token.False;
						break;
					case 't':
						if (EndOfWord(json, ref i, 'r',
							'u',
							'e'))
							return Token.True;
						break;
					case 'y':
						if (EndOfWord(json, ref i, 'e',
							's'))
							return Token.True;
						break;
					case 'n':
						if (EndOfWord(json, ref i, 'u',
							'l',
							'l'))
							return Token.Null;
						// null is tried first. On a mismatch i is left unchanged, so "no" can be
						// tested from the same 'n'.
						if (EndOfWord(json, ref i, 'o'))
							return Token.False;
						break;
				}
			}

			// Matching is lowercase only: True or YES become Other and stay plain strings.
			return Token.Other;
		}

		/// <summary>
		/// Compares the chars after json[i] with sequence and requires whitespace or the end of the
		/// text after them. On success i moves to the word's last char; for example, i on the 't'
		/// of "true" moves by 3 to the 'e'.
		/// </summary>
		private static bool EndOfWord(char[] json, ref int i, params char[] sequence)
		{
			int extraIndex = i;

			if (json.Length <= extraIndex + sequence.Length)
				return false;

			for (int index = 1; index <= sequence.Length; index++)
			{
				if (json[++extraIndex] != sequence[index - 1])
					return false;
			}

			if (json.Length == extraIndex + 1 ||
			    char.IsWhiteSpace(json[extraIndex + 1]))
			{
				i += sequence.Length;
				return true;
			}

			return false;
		}

		#endregion

		#region Parse methods

		/// <summary>
		/// Reads the run of digits, '.', signs and e/E starting at index. Any '.' or 'e' makes it a
		/// double parsed with the invariant culture, so 1.5e-3 gives 0.0015; otherwise ParseLong
		/// builds a long. The run stops at the first other char.
		/// </summary>
		private object ParseNumber()
		{
			int startIndex = index;
			bool isDouble = false;

			while (index != chars.Length)
			{
				char c = chars[index];

				if ((c >= '0' && c <= '9') ||
				    c == '.' ||
				    c == '-' ||
				    c == '+' ||
				    c == 'e' ||
				    c == 'E')
				{
					switch (c)
					{
						case '.':
						case 'e':
						case 'E':
							isDouble = true;
							break;
					}

					if (++index == chars.Length)
					{
						break;
					}
					else
						continue;
				}

				break;
			}

			string number = new string(chars, startIndex, index - startIndex);

			if (isDouble)
				return double.Parse(number, NumberFormatInfo.InvariantInfo);
			else
				return ParseLong(number);
		}

		/// <summary>
		/// Accumulates digits in base 10 and applies the last sign seen: "-42" goes 4, then 42,
		/// then becomes -42.
		/// </summary>
		private long ParseLong(string value)
		{
			long number = 0;
			var negative = false;
			char c;
			foreach (var t in value)
			{
				c = t;
				if (c == '-')
				{
					negative = true;
				}
				else if (c == '+')
				{
					negative = false;
				}
				else
				{
					number *= 10;
					number += c - '0';
				}
			}
			return !negative ? number : -number;
		}

		/// <summary>
		/// Reads a key or section name up to endDelimiter and consumes the delimiter. Leading
		/// whitespace is skipped and the first char must be a letter. Later chars must be letters,
		/// digits, spaces or members of additionalAllowedSpecial, and trailing spaces are trimmed.
		/// Reaching the end of the text without the delimiter throws.
		/// </summary>
		private string ParseString(char endDelimiter, ICollection<char> additionalAllowedSpecial)
		{
			stringBuilder.Length = 0;

			while (index < chars.Length)
			{
				char c = chars[index++];

				if (c == endDelimiter)
					return stringBuilder.ToString().TrimEnd();

				if (stringBuilder.Length == 0 &&
				    char.IsWhiteSpace(c))
					continue;

				if (stringBuilder.Length == 0 &&
				    !char.IsLetter(c))
					throw new ParseException(DmgTranslation.bhw.cy());

				if (c != ' ' &&
				    stringBuilder.Length > 0 &&
				    !char.IsLetterOrDigit(c) &&
				    !additionalAllowedSpecial.Contains(c))
					throw new ParseException(DmgTranslation.bhw.cZ());

				stringBuilder.Append(c);
			}

			throw new ParseException(DmgTranslation.bhw.cz());
		}

		/// <summary>
		/// Reads a value up to endDelimiter or the end of the text, consumes the delimiter and
		/// decodes backslash escapes. Unescaped runs are copied in one piece from runIndex.
		/// endTrimLength -1 drops the delimiter, or the backslash when a run is flushed before an
		/// escape. endTrimLength 0 keeps the last char when the text ends without a delimiter. For
		/// example, "ab\n" gives new string(chars, 0, 3 - 0 - 1) = "ab".
		/// </summary>
		private string ParseString(char endDelimiter)
		{
			stringBuilder.Length = 0;
			int runIndex = -1;
			int endTrimLength = -1;

			while (index < chars.Length)
			{
				char c = chars[index++];
				bool atEnd = index == chars.Length;

				if (c == endDelimiter ||
				    atEnd)
				{
					if (c == endDelimiter)
						endTrimLength = -1;
					else if (atEnd)
					{
						endTrimLength = 0;
						if (runIndex == -1)
							runIndex = index - 1;
					}

					if (runIndex != -1)
					{
						// No escape seen yet, so the run is returned directly without the builder.
						if (stringBuilder.Length == 0)
							return new string(chars, runIndex, index - runIndex + endTrimLength);

						stringBuilder.Append(chars, runIndex, index - runIndex + endTrimLength);
					}

					break;
				}

				if (c != '\\')
				{
					if (runIndex == -1)
						runIndex = index - 1;
					continue;
				}

				if (runIndex != -1)
				{
					stringBuilder.Append(chars, runIndex, index - runIndex + endTrimLength);
					runIndex = -1;
				}

				// Consumes the char after the backslash.
				switch (chars[index++])
				{
					case '"':
						stringBuilder.Append('"');
						break;
					case '\\':
						stringBuilder.Append('\\');
						break;
					case '/':
						stringBuilder.Append('/');
						break;
					case 'b':
						stringBuilder.Append('\b');
						break;
					case 'f':
						stringBuilder.Append('\f');
						break;
					case 'n':
						stringBuilder.Append('\n');
						break;
					case 'r':
						stringBuilder.Append('\r');
						break;
					case 't':
						stringBuilder.Append('\t');
						break;
					case 'u':
						int remainingLength = chars.Length - index;
						if (remainingLength < 4)
							break;

						uint codePoint = ParseUnicode(chars[index],
							chars[index + 1],
							chars[index + 2],
							chars[index + 3]);

						stringBuilder.Append((char) codePoint);

						index += 4;

						break;
					default:
						// An unknown escape, such as a backslash followed by q, is kept with its
						// backslash.
						stringBuilder.Append('\\').Append(chars[index - 1]);
						break;
				}
			}

			return stringBuilder.ToString();
		}

		/// <summary>
		/// Weights the four hex digits by 0x1000, 0x100, 16 and 1: "00e9" gives 14*16 + 9 = 233.
		/// </summary>
		private uint ParseUnicode(char c1, char c2, char c3, char c4)
		{
			uint codePoint = ParseHexChar(c1, 0x1000);
			codePoint += ParseHexChar(c2, 0x100);
			codePoint += ParseHexChar(c3, 16);
			codePoint += ParseHexChar(c4, 1);

			return codePoint;
		}

		/// <summary>
		/// A char that is not a hex digit counts as 0.
		/// </summary>
		private uint ParseHexChar(char c, uint multipliyer)
		{
			uint p = 0;
			if (c >= '0' && c <= '9')
				p = (uint) (c - '0') * multipliyer;
			else if (c >= 'A' && c <= 'F')
				p = (uint) (c - 'A' + 10) * multipliyer;
			else if (c >= 'a' && c <= 'f')
				p = (uint) (c - 'a' + 10) * multipliyer;

			return p;
		}

		#endregion
	}
}
