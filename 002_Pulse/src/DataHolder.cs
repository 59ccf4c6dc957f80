/*
 * Wraps one typed value so it can be read through the non-generic IDataHolder members as an object
 * and its runtime type, or read and replaced through the typed Data property.
 */
using System;

namespace Pulse
{
    public class DataHolder<T> : IDataHolder
    {
        private T _data;

        public DataHolder(T data)
        {
            _data = data;
        }

        public Type DataType
        {
            get
            {
                // Reports the runtime type of the stored value, which can be more derived than T;
                // a null value makes this throw.
                return _data.GetType();
            }
        }

        public object DataObject
        {
            get
            {
                return _data;
            }
        }

        public T Data
        {
            get
            {
                return _data;
            }

            set
            {
                _data = value;
            }
        }
    }
}
