/*
 * Keeps one static value per type. Singleton<T> stores it in a field per closed generic type and
 * also records it in a shared registry keyed by Type. The list and dictionary variants create an
 * empty collection in their static constructors. Instance stays default(T) until something assigns
 * it.
 */
using System;
using System.Collections.Generic;

namespace Esnek.Engine
{
    public class Singleton
    {
        private static readonly IDictionary<Type, object> mAllSingletons;

        static Singleton()
        {
            mAllSingletons = new Dictionary<Type, object>();
        }

        public static IDictionary<Type, object> AllSingletons
        {
            get { return mAllSingletons; }
        }
    }

    public class Singleton<T> : Singleton
    {
        private static T _Instance;

        public static T Instance
        {
            get
            {
                return _Instance;
            }

            set
            {
                _Instance = value;
                // Every assignment, including null, overwrites the registry entry for typeof(T).
                AllSingletons[typeof(T)] = value;
            }
        }
    }

    public class SingletonList<T> : Singleton<IList<T>>
    {
        /// <summary>
        /// Runs before first use of SingletonList&lt;T&gt;, but reading
        /// Singleton&lt;IList&lt;T&gt;&gt;.Instance directly does not trigger it.
        /// </summary>
        static SingletonList()
        {
            Singleton<IList<T>>.Instance = new List<T>();
        }

        public static new IList<T> Instance
        {
            get { return Singleton<IList<T>>.Instance; }
        }
    }

    public class SingletonDictionary<TKey, TValue> : Singleton<IDictionary<TKey, TValue>>
    {
        static SingletonDictionary()
        {
            // The dictionary goes into the Singleton<Dictionary<TKey, TValue>> slot and registry
            // entry, not the IDictionary slot of the base class.
            Singleton<Dictionary<TKey, TValue>>.Instance = new Dictionary<TKey, TValue>();
        }

        public static new IDictionary<TKey, TValue> Instance
        {
            get { return Singleton<Dictionary<TKey, TValue>>.Instance; }
        }
    }
}
