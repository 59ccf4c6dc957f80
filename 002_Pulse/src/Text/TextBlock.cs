namespace Pulse.Text
{
	/// <summary>
	/// A text laid out in lines inside Bounds. With VerticalJustify the lines are spread so the
	/// block fills the bounds' height: VerticalJustify of the result is the extra room between two
	/// lines.
	/// </summary>
	public class TextBlock
	{
		private readonly ITextFormater _formater;
		private readonly StringTokenizer _tokenizer;
		private readonly GlyphMapRenderContext _context;

		internal string _text;
		internal bool _verticalClip;
		internal bool _verticalJustify;

		public TextBlock(ITextFormater formater, StringTokenizer tokenizer, GlyphMapRenderContext context)
		{
			_formater = formater;
			_tokenizer = tokenizer;
			_context = context;
		}

		public string Text
		{
			get { return _text; }
			set { _text = value; }
		}

		public bool VerticalClip
		{
			get { return _verticalClip; }
			set { _verticalClip = value; }
		}

		public bool VerticalJustify
		{
			get { return _verticalJustify; }
			set { _verticalJustify = value; }
		}

		public Size Bounds { get; set; }

		public TextBlockRenderParameters GetRenderParameters()
		{
			var result = _formater.FormatLines(_tokenizer.Tokenize(_text), _context, Bounds, _verticalClip);
			if (_verticalJustify && result.Lines.Length > 1 && result.Bounds.Height < Bounds.Height)
				result.VerticalJustify = (float)(Bounds.Height - result.Bounds.Height) / (result.Lines.Length - 1);
			return result;
		}
	}
}
