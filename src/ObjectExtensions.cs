/*
 * Returns its argument unchanged, with a hint to the JIT to inline the call.
 */
using System.Runtime.CompilerServices;

internal static class ObjectExtensions
{
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public static T Identity<T> (
    this T value
  )
  {
    return value;
  }
}
