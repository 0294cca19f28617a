/*
 * Keeps a stack of cleanup callbacks that run when the current application domain unloads or the
 * process exits. The static constructor creates the lock and the shared instance, and that
 * instance subscribes SingletonDomainUnload to both events. AddHandler and the unload handler take
 * the same lock, so no callback can be pushed while the stack is being run.
 */
using System.Collections;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Security;
using System.Threading;

namespace CrtImplementationDetails
{
  class ModuleUninitializer: Stack
  {
    static object @lock;
    internal static ModuleUninitializer _ModuleUninitializer;

    [SecuritySafeCritical]
    private ModuleUninitializer()
    {
      System.EventHandler handler = new System.EventHandler (SingletonDomainUnload);
      System.AppDomain.CurrentDomain.DomainUnload += handler;
      System.AppDomain.CurrentDomain.ProcessExit += handler;
    }

    [SecurityCritical]
    static ModuleUninitializer()
    {
      @lock = new object ();
      _ModuleUninitializer = new ModuleUninitializer ();
    }

    [SecuritySafeCritical]
    internal void AddHandler(System.EventHandler handler)
    {
      bool lockTaken = false;
      RuntimeHelpers.PrepareConstrainedRegions();
      try
      {
	RuntimeHelpers.PrepareConstrainedRegions();
	// The overload with ref lockTaken sets the flag only once the lock is held, so the finally
	// block releases the lock only if it was acquired.
	Monitor.Enter(@lock, ref lockTaken);
	// Prepares the delegate ahead of time so it can run inside a constrained region during unload.
	RuntimeHelpers.PrepareDelegate(handler);
	this.Push(handler);
      }
      finally
      {
	if (lockTaken)
        {
	  Monitor.Exit(@lock);
        }
      }
    }

    [PrePrepareMethod]
    [SecurityCritical]
    private void SingletonDomainUnload(object source, System.EventArgs arguments)
    {
      bool lockTaken = false;
      RuntimeHelpers.PrepareConstrainedRegions();
      try
      {
	RuntimeHelpers.PrepareConstrainedRegions();
	Monitor.Enter(@lock, ref lockTaken);
        // Enumerating a Stack yields the newest item first, so callbacks run in reverse order of
        // registration.
        foreach(System.EventHandler handler in this)
        {
	  handler(source, arguments);
        }
      }
      finally
      {
	if (lockTaken)
        {
	  Monitor.Exit(@lock);
        }
      }
    }
  }
}
