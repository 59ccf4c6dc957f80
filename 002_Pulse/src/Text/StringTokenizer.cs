using System.Collections.Generic;
using System.Text;

namespace Pulse.Text
{
	/// <summary>
	/// Cuts a text into words, runs of spaces and single line breaks, e.g. "a  b\nc" gives
	/// "a", "  ", "b", "\n", "c".
	/// </summary>
	public class StringTokenizer
	{
		public IList<string> Tokenize(string text)
		{
			var tokens = new List<string>();
			if (string.IsNullOrEmpty(text))
				return tokens;
			var token = new StringBuilder();
			for (var i = 0; i < text.Length; i++)
			{
				var c = text[i];
				if (c == '\n')
				{
					Flush(token, tokens);
					tokens.Add("\n");
					continue;
				}
				if (token.Length > 0 && (token[0] == ' ') != (c == ' '))
					Flush(token, tokens);
				token.Append(c);
			}
			Flush(token, tokens);
			return tokens;
		}

		private static void Flush(StringBuilder token, List<string> tokens)
		{
			if (token.Length == 0)
				return;
			tokens.Add(token.ToString());
			token.Length = 0;
		}
	}
}
