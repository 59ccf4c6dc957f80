using System;

namespace BelviRen.Common.Social.Analytics
{
    /// <summary>
    /// Names the table of a model class; the constructor sets Name once.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    class TableAttribute : Attribute
    {
        public TableAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
