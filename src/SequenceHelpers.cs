/*
 * Return the first element of a list or array, or default(T) when it is empty, for example 0 for
 * an empty int[].
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
internal static class SequenceHelpers
{
  static internal T FirstOrDefault<T>(List<T> collection)
  {
    if (collection == null)
    {
      // A null collection throws rather than yielding default.
      throw new ArgumentNullException();
    }
    if(collection.Count > 0) 
    {
      return collection[0];
    }
    return default;
  }

  static internal T FirstOrDefault<T>(T[] collection)
  {
    if (collection == null)
    {
      throw new ArgumentNullException();
    }
    if (collection.Length > 0)
    {
      return collection[0];
    }
    return default;
  }
}
