using System;

/// <summary>
/// A stored text that is changed as a whole: Transform hands the current text to the generator
/// and stores what it returns.
/// </summary>
internal abstract class TextSourceBase
{
    protected abstract void Transform(Func<string, string> generator);
}
