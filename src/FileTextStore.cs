/*
 * Performs a locked read-modify-write of one text file: Transform opens it without sharing, reads
 * its text, passes that text to the generator, overwrites the file with the result and closes it
 * in a finally block. The stream field carries the handle from Open through the read and write
 * helpers to Close.
 */
using System;
using System.IO;
using System.Text;

/// <summary>
/// File-backed text store. Each <see cref="Transform"/> opens the file exclusively,
/// reads its current text, passes it to the generator and writes the result back.
/// </summary>
internal sealed class FileTextStore : TextSourceBase
{
  private readonly string location;
  private FileStream stream;
  private readonly string content;

  public string GetContent()
  {
    return this.content;
  }

  #region Implementation

  protected override void Transform(Func<string, string> generator) 
  {
    string oldText = null;
    // Creates the file and its folder when absent, so the read sees an empty file.
    Open(true);
    try
    {
      try 
      {
        oldText = ReadFromDiskInternal();
      }
      catch (Exception ex) when (ExceptionExtensions.FailFastOnOutOfMemory(ex))
      {
        // A text that could not be read must not be replaced by the generator's output.
        throw;
      }
      WriteToDiskInternal(generator.Invoke(oldText));
    }
    finally
    {
      // Runs even if the generator throws, releasing the exclusive handle.
      Close();
    }
  }

  const int UPPER_LIMIT_BYTES = 50 * 1024 * 1024;

  string ReadFromDiskInternal()
  {
    if (this.stream == null)
    {
      return null;
    }
    StringBuilder sb = new StringBuilder();
    // Leaves the stream open so the same handle can be rewritten.
    using (TextReader tr = new StreamReader(this.stream, Encoding.UTF8, true, 4096, true))
    {
      char[] buffer = new char[4096];
      long totalCharsRead = 0;
      int charsRead;
      while ((charsRead = tr.Read(buffer, 0, buffer.Length)) > 0)
      {
        totalCharsRead += charsRead;
        // Throws once more than 52,428,800 decoded characters have been read.
        if (totalCharsRead > UPPER_LIMIT_BYTES)
        {
          throw new InvalidDataException(Strings.UnexpectedCredentials);
        }
        sb.Append(buffer, 0, charsRead);
      }
    }
    // An empty file reaches the generator as null.
    if (sb.Length == 0)
    {
      return null;
    }
    return sb.ToString();
  }

  void WriteToDiskInternal(string text)
  {
    if (this.stream == null)
    {
      throw new InvalidOperationException();
    }
    // Truncating first keeps a shorter text from leaving old bytes behind.
    this.stream.Seek(0, SeekOrigin.Begin);  
    this.stream.SetLength(0);
    byte[] bytes = Encoding.UTF8.GetBytes(text);
    this.stream.Write(bytes, 0, bytes.Length);
  }

  void Open(bool forWriting)
  {
    this.stream = null;
    string loc = this.location;
    bool exists = File.Exists(loc);
    // A read-only open of a missing file leaves stream null, which the read helper returns as no
    // text.
    if (forWriting || exists)
    {
      if (forWriting)
      {
        new FileInfo(loc).Directory.Create();
      }
      int maxTries = 25;
      int attempt = 0;
      do
      {
        try
        {
          this.stream = File.Open(
            loc,
            !forWriting ? FileMode.Open : FileMode.OpenOrCreate,
            !forWriting ? FileAccess.Read : FileAccess.ReadWrite,
            !forWriting ? FileShare.Read | FileShare.Delete : FileShare.None
            );
          return;
        }
        catch (IOException ex) when (!(ex is FileNotFoundException))
        {
          // Up to 26 tries with 20 ms pauses before rethrowing; a missing file is not retried.
          if (attempt >= maxTries)
          {
            throw;
          }
          System.Threading.Thread.Sleep(20);
        }
        attempt++;
      } while (true);
    }
  }

  void Close()
  {
    this.stream?.Dispose();
    this.stream = null;
  }

  #endregion Implementation

  public FileTextStore(string location) 
  {
    this.location = location;
  }
}
