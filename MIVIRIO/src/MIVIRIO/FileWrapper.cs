/*
 * Defines a contract for file-system items and a raw attribute record. It also defines two
 * enumerators over a path, search pattern and filter, which differ only in whether Current yields
 * path strings or IFileSystemInfo objects. Both pass their arguments straight to
 * FileSystemEnumeratorBase and read the _current field it exposes. Their Dispose clears that field
 * before handing off to the base cleanup.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace MIVIRIO
{
  public interface IFileSystemInfo
  {
    /// <summary>
    /// The getter's result is marshaled as a one-byte Boolean.
    /// </summary>
    bool Exists { [return:MarshalAs(UnmanagedType.U1)]get; }
    void Delete();
    string FullName { get; }
    string Name { get; }
    System.DateTime CreationTime { get; set; }
    System.DateTime CreationTimeUtc { get; set; }
    System.DateTime LastAccessTime { get; set; }
    System.DateTime LastAccessTimeUtc { get; set; }
    System.DateTime LastWriteTime { get; set; }
    System.DateTime LastWriteTimeUtc { get; set; }
  }

  public struct FileAttributes
  {
    public System.IO.FileAttributes Attributes;
    /// <summary>
    /// Times and size are stored as raw unsigned 64-bit values, not as DateTime.
    /// </summary>
    public UInt64 CreationTime;
    public UInt64 LastAccessTime;
    public UInt64 LastWriteTime;
    public UInt64 Size;
  }

  public class FileSystemEnumerator : FileSystemEnumeratorBase<string>
  {
    public FileSystemEnumerator(string path,
			       string searchPattern,
			       FilterType filter) : base(path, searchPattern, filter)
    {
    }

    public override string Current
    {
      get
      {
        return _current;
      }
    }

    private void Reset()
    {
      _current= null;
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
	// The finally block makes base cleanup run even if clearing the current item throws. A
	// finalizer call skips the clearing and goes straight to the base.
	try
	{
	  _current = null;
	}
	finally
	{
	  base.Dispose(true);
	}
      }
      else
      {
	base.Dispose(false);
      }
    }
  }

  public class FileSystemInfoEnumerator: FileSystemEnumeratorBase<IFileSystemInfo>
  {
    public FileSystemInfoEnumerator(string path,
                               string searchPattern,
                               FilterType filter) : base(path, searchPattern, filter)
    {
    }

    public override IFileSystemInfo Current
    {
      get
      {
        return _current;
      }
    }

    private void Reset()
    {
      _current= null;
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
	try
	{
	  _current = null;
	}
	finally
	{
	  base.Dispose(true);
	}
      }
      else
      {
	base.Dispose(false);
      }
    }
  }
}
