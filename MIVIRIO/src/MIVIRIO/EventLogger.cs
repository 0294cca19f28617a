/*
 * Writes leveled log messages through a shared instance that is created on first use and holds a
 * native file handle. Each public method checks its Boolean switches and, if they allow it, passes
 * a level tag, source and message to Log. The handle is closed when the path changes, and disposal
 * runs DestructionTime.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security;

namespace MIVIRIO
{
  public partial class EventLogger : IDisposable
  {
    protected static int Mb = 1024 * 1024;
    protected static EventLogger _instance = null;

    public static EventLogger Singleton
    {
      get
      {
        // The instance is built on first access and reused after that.
        if (null == _instance)
        {
          _instance = new EventLogger();
        }
        return _instance;
      }
    }

    public int MaxSize
    {
      set
      {
        // Clamps to the range 1 to 256: setting 0 stores 1, and setting 1000 stores 256.
        _maxSize = Math.Min(Math.Max(1, value), 256);
      }
    }

    public string LogFilePath
    {
      set
      {
        // Closing before the new path is stored releases any handle that was open on the old file.
        Close();
        _file = value;
      }
    }

    protected string _file;
    protected int _maxSize;
    protected object _lock;
    unsafe protected void* _logFile;

    unsafe protected void Close()
    {
      // Minus one marks that no handle is open; resetting to it after CloseHandle makes a second
      // Close do nothing.
      if ((void*)-1 != _logFile)
      {
        NativeMethods.UnsafeNativeMethods.CloseHandle(_logFile);
        _logFile = (void*)-1;
      }
    }

    public void LogDebug(BooleanSwitch appSwitch, string source, string message)
    {
      // Both the caller's category switch and the global debug switch must be on.
      if (appSwitch.Enabled && DebugTraceSwitches.appSwitchLogDebug.Enabled)
      {
        Log("DEBUG ", source, message);
      }
    }

    public void LogDebug(string source, string message)
    {
      if (DebugTraceSwitches.appSwitchLogDebug.Enabled)
      {
        Log("DEBUG ", source, message);
      }
    }

    public void LogPerf(BooleanSwitch appSwitch, string source, string message)
    {
      if (appSwitch.Enabled && DebugTraceSwitches.appSwitchLogPerf.Enabled)
      {
        Log("PERF ", source, message);
      }
    }

    public void LogPerf(string source, string message)
    {
      if (DebugTraceSwitches.appSwitchLogPerf.Enabled)
      {
        Log("PERF ", source, message);
      }
    }

    public void LogInformation(BooleanSwitch appSwitch, string source, string message)
    {
      if (appSwitch.Enabled)
      {
        Log("INFO ", source, message);
      }
    }
    /// <summary>
    /// The overloads without a switch log information and errors unconditionally.
    /// </summary>
    public void LogInformation(string source, string message)
    {
      Log("INFO ", source, message);
    }

    public void LogError(BooleanSwitch appSwitch, string source, string message)
    {
      if (appSwitch.Enabled)
      {
        Log("ERROR", source, message);
      }
    }

    public void LogError(string source, string message)
    {
      Log("ERROR", source, message);
    }

    private void Destroy()
    {
      DestructionTime();
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        DestructionTime();
      }
      else
      {
        DestructionTime();
      }
    }

    public void Dispose()
    {
      Dispose(true);
      // Finalization is suppressed because Dispose(true) has already run DestructionTime.
      GC.SuppressFinalize(this);
    }
  }
}
