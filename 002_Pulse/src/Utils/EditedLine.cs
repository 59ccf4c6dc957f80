/*
 * Holds an editable line of text and a formatted copy, built by passing the text to the format
 * string. TextChanged and then FormatedTextChanged are raised whenever a value actually changes.
 * Number, Append and Delete all go through the Text setter, so trimming and change detection apply
 * to every edit.
 */
using System;

namespace Pulse.Utils
{
    public class EditedLine
    {
        private string _format;
        private string _text;
        private string _formatedText;
        private int _number;
        /// <summary>
        /// Zero or a negative value means no length limit.
        /// </summary>
        public int MaxLength;
        public event Action<string> FormatedTextChanged;
        public event Action<string> TextChanged;

        public EditedLine()
        {
            _format = "{0}";
            _text = string.Empty;
            _formatedText = string.Empty;
        }

        public string FormatedText
        {
            get { return _formatedText; }
        }

        public int Number
        {
            get{ return _number;}
            set
            {
                _number = value;
                // Trimming can cut digits: with MaxLength 2, setting 123 leaves Text "12" while
                // Number stays 123.
                Text = _number.ToString();
            }
        }

        public string Text
        {
            get{ return _text;}
            set
            {
                // A null value is ignored.
                if (value != null)
                {
                    if (MaxLength > 0 && value.Length > MaxLength)
                        value = value.Substring(0, MaxLength);

                    // When trimming leaves the text unchanged, no event fires. For example,
                    // appending to a line already at MaxLength raises nothing.
                    if (!string.Equals(_text, value))
                    {
                        _text = value;
                        if (TextChanged != null)
                            TextChanged(_text);

                        // The text is the only format argument, so a placeholder other than {0}
                        // makes string.Format throw.
                        _formatedText = string.Format(_format, _text);
                        if (FormatedTextChanged != null)
                            FormatedTextChanged(_formatedText);
                    }
                }
            }
        }

        public string Format
        {
            get{ return _format; }
            set
            {
                if (value != null && !string.Equals(_format, value))
                {
                    _format = value;
                    _formatedText = string.Format(_format, _text);
                    if (FormatedTextChanged != null)
                        FormatedTextChanged(_formatedText);
                }
            }
        }

        public void Append(char symbol)
        {
            // A null character is ignored.
            if (symbol != 0)
                Text = _text + symbol;
        }

        public void Append(string text)
        {
            if (!string.IsNullOrEmpty(text))
                Text = _text + text;
        }

        public bool Delete()
        {
            // Returns false and changes nothing when the line is empty.
            bool deleted = _text.Length > 0;
            if (deleted)
                Text = _text.Remove(_text.Length - 1, 1);
            return deleted;
        }
    }
}
