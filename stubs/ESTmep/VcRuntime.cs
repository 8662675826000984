// Stand-in for the Visual C++ runtime and Win32 that ESTmep.exe's managed module calls on Windows:
// the C++/CLI module lock, the process and app-domain exit lists and the module start-up, kept plain.
using System;
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
    internal static long __lock_handle;
    internal static int __lock_count;
    internal static void* __onexitbegin_m;
    internal static void* __onexitend_m;
    internal static ulong __exit_list_size;
    internal static void* __onexitbegin_app_domain;
    internal static void* __onexitend_app_domain;
    internal static ulong __exit_list_size_app_domain;
    internal static uint __scrt_native_dllmain_reason = uint.MaxValue;
    internal static __scrt_native_startup_state __scrt_current_native_startup_state;
    internal static bool __exit_flag, __default_domain_initialised, __native_started, __is_default_domain, ahj;
    internal static int __module_load_count, __app_domain_initialised, __unload_started;
    internal static CrtImplementationDetails.Progress aha, agy, ahi, ahk;

    internal static void SetLockObject(object value)
    {
        if (GetStoredValue() == null)
        {
            __lock_handle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToInt64();
        }
        else
        {
            GCHandle gCHandle = GCHandle.FromIntPtr(new IntPtr(__lock_handle));
            gCHandle.Target = value;
        }
    }
    internal static object GetLockObject()
    {
        ValueType stored = GetStoredValue();
        return (stored != null) ? ((GCHandle)stored).Target : null;
    }
    internal static void FreeLockHandle()
    {
        GCHandle.FromIntPtr(new IntPtr(__lock_handle)).Free();
        __lock_handle = 0;
    }
    /// <summary>
    /// This stub returns the pointer unchanged, whereas Win32 EncodePointer returns an encoded
    /// value that only DecodePointer turns back.
    /// </summary>
    internal static void* EncodePointer(void* pointer)
    {
        return pointer;
    }
    internal static uint GetTickCount()
    {
        return (uint)Environment.TickCount;
    }
    internal static void InitialiseModule(CrtImplementationDetails.LanguageSupport* support)
    {
        __is_default_domain = AppDomain.CurrentDomain.IsDefaultAppDomain();
        if (__is_default_domain)
        {
            ReportDefaultAppDomainFailure(support);
        }
        _initatexit_app_domain();
        __app_domain_initialised = 1;
        ReportUnloadRegistrationFailure(support);
    }
    internal static void InitialiseDefaultDomain()
    {
        __default_domain_initialised = (_initatexit_m() == 1);
    }
    internal static void _exit_callback()
    {
        FreeExitList(ref __onexitbegin_m, ref __onexitend_m, ref __exit_list_size);
    }
    internal static void _app_exit_callback()
    {
        FreeExitList(ref __onexitbegin_app_domain, ref __onexitend_app_domain, ref __exit_list_size_app_domain);
    }
    private static void FreeExitList(ref void* begin, ref void* end, ref ulong size)
    {
        if (begin != null)
        {
            Marshal.FreeHGlobal(new IntPtr(begin));
            begin = null;
            end = null;
            size = 0;
            ReleaseInitialised();
        }
    }
    /// <summary>
    /// This stub only flushes standard output, whereas the CRT's _cexit also runs the registered
    /// atexit and _onexit functions and flushes every stream, without ending the process.
    /// </summary>
    internal static void _cexit()
    {
        Console.Out.Flush();
    }
    internal static void RunProcessExitCallbacks()
    {
        RunExitCallbacks(null);
    }
    internal static bool HasProcessExitList()
    {
        return __onexitbegin_m != null;
    }
    internal static bool apo()
    {
        return false;
    }
}

enum __scrt_native_startup_state { uninitialized, initializing, initialized }

[StructLayout(LayoutKind.Sequential, Size = 8)]
struct PointerWrapper {
    private long _storage;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
struct HandleWrapper {
    private long _storage;
}

namespace CrtImplementationDetails
{
    enum Progress { NotStarted, Started, Finished }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    struct LanguageSupport {
        private long _storage;
    }

    class ThisModule { }
}

namespace CrtImplementationDetails
{
    struct __clr_placement_new_t { }
}
