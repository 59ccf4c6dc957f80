using System.Collections.Generic;
using System.Text;

namespace Pulse.Text
{
	/// <summary>
	/// Fills lines word by word up to the bounds' width; a word wider than the bounds gets a line
	/// of its own, spaces at a wrap are dropped, and "\n" always breaks. With verticalBoundsClip the
	/// lines that would pass the bounds' height are left out.
	/// </summary>
	public class WrapTextFormater : ITextFormater
	{
		public TextBlockRenderParameters FormatLines(IList<string> tokens, GlyphMapRenderContext context, Size bounds, bool verticalBoundsClip)
		{
			var lines = new List<TextLineRenderParameters>();
			var line = new StringBuilder();
			var width = 0;
			var height = 0;
			for (var i = 0; i <= tokens.Count; i++)
			{
				var token = i < tokens.Count ? tokens[i] : null;
				if (token != null && token != "\n")
				{
					var candidate = line.ToString() + token;
					if (line.Length == 0 || context.GetRenderParameters(candidate).Bounds.Width <= bounds.Width)
					{
						if (line.Length > 0 || token[0] != ' ')
							line.Append(token);
						continue;
					}
				}
				var parameters = context.GetRenderParameters(line.ToString().TrimEnd(' '));
				if (verticalBoundsClip && height + parameters.Bounds.Height > bounds.Height)
					break;
				lines.Add(parameters);
				width = System.Math.Max(width, parameters.Bounds.Width);
				height += parameters.LineAdvance;
				line.Length = 0;
				if (token != null && token != "\n" && token[0] != ' ')
					line.Append(token);
				if (token == null)
					break;
			}
			return new TextBlockRenderParameters { Lines = lines.ToArray(), Bounds = new Size(width, height) };
		}
	}
}
