using System;
using System.Windows.Forms;

/// <summary>
/// Wraps getter and setter delegates so callers can read and write a value without knowing where it
/// lives.
/// </summary>
static class DelegateAccessors
{

    #region Types

    public struct Accessor<T>
    {

        #region Constructors

        internal Accessor( Func<T> getter, Action<T> setter )
        {
            _func = getter;
            _action = setter;
        }

        #endregion

        #region Instance members

        private readonly Func<T> _func;

        private readonly Action<T> _action;

        public Func<T> GetGetter() => _func;

        /// <summary>
        /// True only when a getter exists and no setter; an accessor with neither delegate is not
        /// get-only.
        /// </summary>
        public bool IsGetOnly() => ( GetGetter() != null && GetSetter() == null );

        public Action<T> GetSetter() => _action;

        /// <summary>
        /// Throws NullReferenceException when no getter was supplied; the default struct value has
        /// neither delegate.
        /// </summary>
        public T Read() => GetGetter()( );

        public void Write( T value ) => GetSetter()( value );

        #endregion

    }

    public struct PairAccessor<T1, T2>
    {

        #region Constructors

        internal PairAccessor( Func<T1, T2> getter, Action<T1, T2> setter )
        {
            _func = getter;
            _action = setter;
        }

        #endregion

        #region Instance members

        private readonly Func<T1, T2> _func;

        private readonly Action<T1, T2> _action;

        public Func<T1, T2> GetGetter() => _func;

        public bool IsGetOnly() => ( GetGetter() != null && GetSetter() == null );

        public Action<T1, T2> GetSetter() => _action;

        /// <summary>
        /// The first argument acts as a key passed to the getter; the setter receives that key and
        /// the new value.
        /// </summary>
        public T2 Read( T1 value ) => GetGetter()( value );

        public void Write( T1 value1, T2 value2 ) => GetSetter()( value1, value2 );

        #endregion

    }

    #endregion

}
