// Stand-in for the Visual C++ runtime and Win32 that ESTmep.exe's managed module calls on Windows:
// the C++/CLI module lock, the process and app-domain exit lists and the module start-up, kept plain.
using System;
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
    internal static long agt;
    internal static int agu;
    internal static void* agr;
    internal static void* agv;
    internal static ulong ags;
    internal static void* __onexitbegin_app_domain;
    internal static void* __onexitend_app_domain;
    internal static ulong __exit_list_size_app_domain;
    internal static uint __scrt_native_dllmain_reason = uint.MaxValue;
    internal static __scrt_native_startup_state __scrt_current_native_startup_state;
    internal static bool ahb, ahd, ahg, ahh, ahj;
    internal static int ahe, ahf, agw;
    internal static b.Progress aha, agy, ahi, ahk;

    internal static void aot(object value)
    {
        if (GetStoredValue() == null)
        {
            agt = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToInt64();
        }
        else
        {
            GCHandle gCHandle = GCHandle.FromIntPtr(new IntPtr(agt));
            gCHandle.Target = value;
        }
    }
    internal static object aou()
    {
        ValueType stored = GetStoredValue();
        return (stored != null) ? ((GCHandle)stored).Target : null;
    }
    internal static void aov()
    {
        GCHandle.FromIntPtr(new IntPtr(agt)).Free();
        agt = 0;
    }
    internal static void* EncodePointer(void* pointer)
    {
        return pointer;
    }
    internal static uint GetTickCount()
    {
        return (uint)Environment.TickCount;
    }
    internal static void aqf(b.LanguageSupport* support)
    {
        ahh = AppDomain.CurrentDomain.IsDefaultAppDomain();
        if (ahh)
        {
            ReportDefaultAppDomainFailure(support);
        }
        _initatexit_app_domain();
        ahf = 1;
        ReportUnloadRegistrationFailure(support);
    }
    internal static void apr()
    {
        ahd = (_initatexit_m() == 1);
    }
    internal static void _exit_callback()
    {
        FreeExitList(ref agr, ref agv, ref ags);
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
    internal static void _cexit()
    {
        Console.Out.Flush();
    }
    internal static void aqi()
    {
        RunExitCallbacks(null);
    }
    internal static bool apn()
    {
        return agr != null;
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

namespace b
{
    enum Progress { NotStarted, Started, Finished }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    struct LanguageSupport {
        private long _storage;
    }

    class ThisModule { }
}

namespace c
{
    struct __clr_placement_new_t { }
}
