using System;

namespace BelviRen.Common.Social.Analytics
{
    /// <summary>
    /// Applies only to properties; the constructor sets Name once.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    class TableAttribute : Attribute
    {
        public TableAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
