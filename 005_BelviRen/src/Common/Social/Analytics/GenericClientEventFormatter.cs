/*
 * Formats analytics events as JSON arrays. One formatter flattens the event model into its
 * property values in the order given by a column attribute. The attribute records each column's
 * name, order and type string, and an extension turns the type enum into that string.
 */
using System;
using System.Linq;
using System.Reflection;
using BelviRen.Network;
using BelviRen.Social.Analytics.Events;

namespace BelviRen.Common.Social.Analytics
{
    internal class GenericClientEventFormatter : IClientEventFormatter
    {
        private readonly IJsonSerializer _serializer;

        public GenericClientEventFormatter(IJsonSerializer serializer)
        {
            _serializer = serializer;
        }

        public string Format(IClientEvent clientEvent)
        {
            var model = clientEvent.GetModel();
            // Property names are dropped, and the result is a camel-case JSON array of values
            // sorted by ColumnAttribute.Order. For example, properties with Order 2 and 1
            // serialize as [valueOfOrder1, valueOfOrder2].
            return _serializer.SerializeWithCamelCase(
                from p in model.GetType().GetRuntimeProperties()
                select new
                {
                    // Each property returned by GetRuntimeProperties needs a ColumnAttribute,
                    // since its Order is read directly from the attribute.
                    Key = p.GetCustomAttribute<ColumnAttribute>().Order,
                    Value = p.GetValue(model)
                }
                into p
                orderby p.Key
                select p.Value);
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    internal class ColumnAttribute : Attribute
    {
        /// <summary>
        /// Columns declared without a type default to BigQueryType.String.
        /// </summary>
        public ColumnAttribute(string name, uint order) : this(name, order, BigQueryType.String)
        {
        }

        public ColumnAttribute(string name, uint order, BigQueryType type)
        {
            Name = name;
            ColumnType = type.GetBigQueryTypeString();
            Order = order;
        }

        public string Name { get; private set; }
        public string ColumnType { get; private set; }

        public uint Order { get; private set; }
    }

    public static class BigQueryTypeExtensions
    {
        public static string GetBigQueryTypeString(this BigQueryType type)
        {
            // The type string is the enum member name in lower case, so BigQueryType.String gives
            // "string".
            return type.ToString().ToLowerInvariant();
        }
    }
}
