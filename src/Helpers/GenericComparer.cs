/*
 * Adapts two delegates into an IEqualityComparer<T> for use with LINQ or dictionaries; the
 * delegates must agree, so that items equal by the first give the same hash.
 */
using System;
using System.Collections.Generic;

namespace Renrador.Mobile.Core.Helpers
{
    public class GenericComparer<T> : IEqualityComparer<T>
    {
        private Func<T, T, bool> _equals;
        private Func<T, int> _getHashCode;

        public GenericComparer(Func<T, T, bool> equals, Func<T, int> getHashCode)
        {
            _equals = equals;
            _getHashCode = getHashCode;
        }

        public bool Equals(T x, T y)
        {
            return _equals.Invoke(x, y);
        }

        public int GetHashCode(T obj)
        {
            return _getHashCode.Invoke(obj);
        }
    }
}
