using System;

/// <summary>
/// Provides helper methods for working with <see cref="Exception" />
/// </summary>
static class ExceptionExtensions
{
    /// <summary>
    /// Filter to handle certain exception types separately.
    /// </summary>
    /// <param name="e">The <see cref="Exception" /> that occured.</param>
    /// <returns>The return value is alwasy true.</returns>
    public static bool FailFastOnOutOfMemory(this Exception e)
    {
        // Test for exceptions we definitely can't recover from.
        if (e is OutOfMemoryException)
            Environment.FailFast(e.Message, e);
        // Returning true means a catch clause using this as its when filter handles every
        // exception that is not out-of-memory.
        return true;  // the filter always returns true
    }
}
