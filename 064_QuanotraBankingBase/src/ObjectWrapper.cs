/*
 * Holds a constructor delegate and builds the value on the first read of Value, then caches it. A
 * null result is rebuilt on the next read.
 */
using System;

namespace Quanotra.Banking.Base
{
    public class ObjectWrapper<T>
    {
        public ObjectWrapper(Func<T> constructor)
        {
            Constructor = constructor;
        }

        public T Value
        {
            get
            {
                if (value is null)
                {
                    value = Constructor();
                }
                return value;
            }
        }

        Func<T> Constructor;

        T value;
    }
}
