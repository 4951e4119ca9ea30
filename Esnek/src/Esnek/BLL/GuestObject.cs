/*
 * Wraps one instance of T together with an integer ID and an optional owner ID. When treated as a
 * property value, the wrapper reports the ID and not the wrapped object: GetValue, GetTypeCode and
 * ToString all describe an Int32. The object itself is reached through Get (typed) or Object
 * (untyped), and Set replaces it.
 */
using System;
using System.Runtime.CompilerServices;

namespace Esnek.BLL
{
    public class GuestObject<T> : AbstractPropertyType, IGuestObjectWrapper where T : class, new()
    {
        public GuestObject() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GuestObject(T item) 
        {
            // A null argument is replaced by a new T, so this constructor never leaves the wrapped
            // object null; the parameterless one does.
            if (item != null)
                _guestObject = item;
            else
                _guestObject = new T();
        }

        private T _guestObject;
        private int _id;
        private int? _ownerId;

        public T Get { [MethodImpl(MethodImplOptions.NoInlining)] get { return _guestObject; } }

        public object Object { get { return _guestObject; } }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set<U>(U item) where U : T 
        {
			// Any subtype of T is accepted, and unlike the constructor there is no null
			// substitution here.
			_guestObject = item;
        }

        public int ID { [MethodImpl(MethodImplOptions.NoInlining)]get { return _id; } [MethodImpl(MethodImplOptions.NoInlining)]set { _id = value; } }

        public int? OwnerID { [MethodImpl(MethodImplOptions.NoInlining)]get { return _ownerId; } [MethodImpl(MethodImplOptions.NoInlining)]set { _ownerId = value; } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override object GetValue()
        {
            // The stored value is the numeric ID, so persisting this property writes the ID and
            // not the wrapped object.
            return ID; 
        }

        public override TypeCode GetTypeCode()
        {
            return TypeCode.Int32;
        }

        public override string ToString()
        {
            return ID.ToString();
        }
    }
}
