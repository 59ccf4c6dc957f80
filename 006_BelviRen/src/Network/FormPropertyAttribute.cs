using System;

namespace BelviRen.Network
{
    /// <summary>
    /// Sends the property as one form part named Name, of the HttpContent type ContentType made
    /// from its value; with a FileName the part is sent as a file.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class FormPropertyAttribute : Attribute
    {
        public FormPropertyAttribute(Type contentType, string name)
        {
            ContentType = contentType;
            Name = name;
        }

        public Type ContentType { get; private set; }
        public string Name { get; private set; }
        public string FileName { get; set; }
    }
}
