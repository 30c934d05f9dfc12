/*
 * Parses JSON text into a JSONNode tree with a recursive-descent parser that moves one position
 * forward through the string. parseDocument skips an optional byte order mark and surrounding
 * whitespace, parses exactly one value and rejects anything after it. parseValue dispatches on the
 * first character to the object, array, string, literal or number readers, and these call back
 * into parseValue for nested values. Every failure is a FormatException that carries the line and
 * column of the current position and a short snippet of the text found there.
 */
using System;
using System.Globalization;
using System.Text;

namespace ni.utils.json
{
	public static class JSON
	{
		public static JSONNode Parse(string text)
		{
			if (text == null)
			{
				throw new ArgumentNullException("text");
			}
			return new Parser(text).parseDocument();
		}

		private class Parser
		{
			private readonly string myText;
			/// <summary>
			/// Index of the next character to read; each reader leaves it just after what it
			/// consumed.
			/// </summary>
			private int myPosition;

			public Parser(string text)
			{
				myText = text;
			}

			public JSONNode parseDocument()
			{
				// A leading U+FEFF byte order mark is skipped.
				if (myPosition < myText.Length && myText[myPosition] == '\uFEFF')
				{
					myPosition++;
				}
				skipWhitespace();
				if (myPosition >= myText.Length)
				{
					throw error("the text holds no JSON value");
				}
				JSONNode node = parseValue();
				skipWhitespace();
				// Trailing text, such as a second value, makes the whole parse fail.
				if (myPosition < myText.Length)
				{
					throw error("unexpected " + describeCurrent() + " after the end of the JSON value");
				}
				return node;
			}

			private JSONNode parseValue()
			{
				skipWhitespace();
				if (myPosition >= myText.Length)
				{
					throw error("expected a value but the text ended");
				}
				char c = myText[myPosition];
				switch (c)
				{
					case '{':
						return parseObject();
					case '[':
						return parseArray();
					case '"':
						return new JSONString(parseString());
					case 't':
						expectWord("true");
						return new JSONBool(true);
					case 'f':
						expectWord("false");
						return new JSONBool(false);
					case 'n':
						expectWord("null");
						// JSON null is represented as a JSONString built from null, not as a
						// separate node type.
						return new JSONString(null);
				}
				// Only '-' or a digit can start a number, so a leading '+' or '.' is rejected
				// here.
				if (c == '-' || (c >= '0' && c <= '9'))
				{
					return parseNumber();
				}
				throw error("expected a value but found " + describeCurrent());
			}

			private JSONObject parseObject()
			{
				JSONObject jsonObject = new JSONObject();
				// Steps over the '{' that parseValue saw.
				myPosition++;
				skipWhitespace();
				// An empty object is accepted, but a trailing comma as in {"a":1,} fails at the
				// quoted-key check.
				if (tryRead('}'))
				{
					return jsonObject;
				}
				while (true)
				{
					skipWhitespace();
					if (myPosition >= myText.Length || myText[myPosition] != '"')
					{
						throw error("expected a quoted key but found " + describeCurrent());
					}
					string key = parseString();
					skipWhitespace();
					if (!tryRead(':'))
					{
						throw error("expected ':' after key \"" + key + "\" but found " + describeCurrent());
					}
					// A repeated key replaces the earlier value and keeps its first position,
					// through JSONObject.Add.
					jsonObject.Add(key, parseValue());
					skipWhitespace();
					if (tryRead('}'))
					{
						return jsonObject;
					}
					if (!tryRead(','))
					{
						throw error("expected ',' or '}' in object but found " + describeCurrent());
					}
				}
			}

			private JSONArray parseArray()
			{
				JSONArray jsonArray = new JSONArray();
				myPosition++;
				skipWhitespace();
				if (tryRead(']'))
				{
					return jsonArray;
				}
				while (true)
				{
					// A trailing comma such as [1,] fails in parseValue, which finds ']' where a
					// value must start.
					jsonArray.Add(parseValue());
					skipWhitespace();
					if (tryRead(']'))
					{
						return jsonArray;
					}
					if (!tryRead(','))
					{
						throw error("expected ',' or ']' in array but found " + describeCurrent());
					}
				}
			}

			private string parseString()
			{
				// start stays on the opening quote, so an unclosed string is reported where it
				// began.
				int start = myPosition;
				myPosition++;
				StringBuilder builder = new StringBuilder();
				while (true)
				{
					if (myPosition >= myText.Length)
					{
						myPosition = start;
						throw error("string is not closed");
					}
					char c = myText[myPosition++];
					if (c == '"')
					{
						return builder.ToString();
					}
					// Every character other than a backslash is copied as it is, including raw
					// control characters and line breaks.
					if (c != '\\')
					{
						builder.Append(c);
						continue;
					}
					if (myPosition >= myText.Length)
					{
						myPosition = start;
						throw error("string is not closed");
					}
					char escaped = myText[myPosition++];
					switch (escaped)
					{
						case '"': builder.Append('"'); break;
						case '\\': builder.Append('\\'); break;
						case '/': builder.Append('/'); break;
						case 'b': builder.Append('\b'); break;
						case 'f': builder.Append('\f'); break;
						case 'n': builder.Append('\n'); break;
						case 'r': builder.Append('\r'); break;
						case 't': builder.Append('\t'); break;
						case 'u':
							int code;
							if (myPosition + 4 > myText.Length
								|| !int.TryParse(myText.Substring(myPosition, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
							{
								// Moves back to the backslash, so the error points at the escape
								// itself.
								myPosition -= 2;
								throw error("\\u must be followed by four hex digits");
							}
							builder.Append((char)code);
							myPosition += 4;
							break;
						default:
							myPosition -= 2;
							throw error("unknown escape '\\" + escaped + "' in string");
					}
				}
			}

			private JSONNode parseNumber()
			{
				int start = myPosition;
				// A number counts as integral only when it has neither a fraction nor an exponent.
				bool integral = true;
				// Leading zeros such as 007 are accepted, since readDigits takes any run of
				// digits.
				tryRead('-');
				if (readDigits() == 0)
				{
					throw error("expected a digit but found " + describeCurrent());
				}
				if (tryRead('.'))
				{
					integral = false;
					if (readDigits() == 0)
					{
						throw error("expected a digit after '.' but found " + describeCurrent());
					}
				}
				if (tryRead('e') || tryRead('E'))
				{
					integral = false;
					// The exponent sign is optional; '+' is tried first and '-' only if there was
					// no '+'.
					if (!tryRead('+'))
					{
						tryRead('-');
					}
					if (readDigits() == 0)
					{
						throw error("expected a digit in the exponent but found " + describeCurrent());
					}
				}
				string text = myText.Substring(start, myPosition - start);
				long longValue;
				// "12" becomes a JSONLong, while "12.0" becomes a JSONNumber. Integral text too
				// large for long, such as 99999999999999999999, fails TryParse and falls back to a
				// double.
				if (integral && long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out longValue))
				{
					return new JSONLong(longValue);
				}
				return new JSONNumber(double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture));
			}

			private int readDigits()
			{
				int start = myPosition;
				while (myPosition < myText.Length && myText[myPosition] >= '0' && myText[myPosition] <= '9')
				{
					myPosition++;
				}
				return myPosition - start;
			}

			private void expectWord(string word)
			{
				// Only the word itself is matched; in "truex" the x is left for the caller to
				// report.
				if (string.CompareOrdinal(myText, myPosition, word, 0, word.Length) != 0)
				{
					throw error("expected a value but found " + describeCurrent());
				}
				myPosition += word.Length;
			}

			private bool tryRead(char c)
			{
				if (myPosition < myText.Length && myText[myPosition] == c)
				{
					myPosition++;
					return true;
				}
				return false;
			}

			private void skipWhitespace()
			{
				while (myPosition < myText.Length)
				{
					char c = myText[myPosition];
					// Only the four JSON whitespace characters are skipped; the byte order mark is
					// handled only at the very start.
					if (c != ' ' && c != '\t' && c != '\n' && c != '\r')
					{
						return;
					}
					myPosition++;
				}
			}

			private string describeCurrent()
			{
				if (myPosition >= myText.Length)
				{
					return "the end of the text";
				}
				if (myText[myPosition] == '\n' || myText[myPosition] == '\r')
				{
					return "a line break";
				}
				int end = myPosition;
				// Shows up to 20 characters, stopping at a line break; "..." marks that more text
				// follows.
				while (end < myText.Length && end - myPosition < 20 && myText[end] != '\n' && myText[end] != '\r')
				{
					end++;
				}
				string snippet = myText.Substring(myPosition, end - myPosition);
				return "'" + snippet + (myPosition + snippet.Length < myText.Length ? "...'" : "'");
			}

			private FormatException error(string message)
			{
				int line = 1;
				int column = 1;
				for (int i = 0; i < myPosition && i < myText.Length; i++)
				{
					if (myText[i] == '\n')
					{
						line++;
						column = 1;
					}
					else
					{
						column++;
					}
				}
				return new FormatException("JSON parse error at line " + line + ", column " + column + ": " + message);
			}
		}
	}
}
