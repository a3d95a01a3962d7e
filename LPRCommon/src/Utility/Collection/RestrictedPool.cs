/*
 * Hands out reusable instances of T up to a limit, creating new ones with the parameterless
 * constructor only when none are free. Get moves an item from the available list to the in-use
 * list and Release moves it back, both under a lock on the available list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LPRCommon.Utility.Collection
{
    public class RestrictedPoolException : Exception
    {
        public RestrictedPoolException(string msg) : base(msg) { }
    }

    public class RestrictedPool<T> where T : new()
    {
        /// <summary>
        /// Caps the items in use plus the items available. The default of uint.MaxValue leaves the
        /// pool effectively unbounded.
        /// </summary>
        public uint MaxItems { get; set; }

        List<T> _available = new List<T>();
        List<T> _inUse = new List<T>();

        public RestrictedPool()
        {
            MaxItems = uint.MaxValue;
        }

        public T Get()
        {
            lock (_available)
            {
                if (_available.Count != 0)
                {
                    T item = _available[0];
                    _inUse.Add(item);
                    _available.RemoveAt(0);
                    return item;
                }
                else
                {
                    // With MaxItems set to 3 and three items in use, 3 + 0 is not below 3, so Get
                    // throws instead of creating a fourth.
                    if (_inUse.Count + _available.Count < MaxItems)
                    {
                        T item = new T();
                        _inUse.Add(item);
                        return item;
                    }
                    else
                    {
                        throw new RestrictedPoolException("Maximun number of items allocated.");
                    }
                }
            }
        }

        public void ReleaseAll()
        {
            // Release removes the item from _inUse, so taking index 0 on each pass drains the
            // list.
            while (_inUse.Count > 0)
            {
                T item = _inUse[0];
                Release(item);
            }
        }

        public void Release(T obj)
        {
            CleanUp(obj);
            lock (_available)
            {
                _available.Add(obj);
                _inUse.Remove(obj);
            }
        }
        private void CleanUp(T obj)
        {

        }
    }
}
