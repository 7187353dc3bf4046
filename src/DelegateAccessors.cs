/*
 * Wraps a getter and setter delegate in small immutable structs. Accessor reads and writes a
 * single value, and PairAccessor reads and writes a value under a key. Instances with delegates
 * are built through the internal constructors, while a default instance holds two null delegates.
 */
using System;
using System.Windows.Forms;

static class DelegateAccessors
{

    #region Types

    public struct Accessor<T>
    {

        #region Constructors

        internal Accessor( Func<T> getter, Action<T> setter )
        {
            _getter = getter;
            _setter = setter;
        }

        #endregion

        #region Instance members

        private readonly Func<T> _getter;

        private readonly Action<T> _setter;

        public Func<T> GetGetter() => _getter;

        /// <summary>
        /// True when a getter exists but no setter, so a default instance, with both null, is not
        /// get-only.
        /// </summary>
        public bool IsGetOnly() => ( GetGetter() != null && GetSetter() == null );

        public Action<T> GetSetter() => _setter;

        /// <summary>
        /// Calls the stored delegate directly, so on an instance without a getter this throws
        /// NullReferenceException.
        /// </summary>
        public T Read() => GetGetter()( );

        /// <summary>
        /// Likewise throws when no setter was supplied, which includes every get-only accessor.
        /// </summary>
        public void Write( T value ) => GetSetter()( value );

        #endregion

    }

    public struct PairAccessor<T1, T2>
    {

        #region Constructors

        internal PairAccessor( Func<T1, T2> getter, Action<T1, T2> setter )
        {
            _getter = getter;
            _setter = setter;
        }

        #endregion

        #region Instance members

        private readonly Func<T1, T2> _getter;

        private readonly Action<T1, T2> _setter;

        public Func<T1, T2> GetGetter() => _getter;

        public bool IsGetOnly() => ( GetGetter() != null && GetSetter() == null );

        public Action<T1, T2> GetSetter() => _setter;

        /// <summary>
        /// The key is passed straight to the getter, so what a missing key does is decided by that
        /// delegate.
        /// </summary>
        public T2 Read( T1 key ) => GetGetter()( key );

        public void Write( T1 key, T2 value ) => GetSetter()( key, value );

        #endregion

    }

    #endregion

}
