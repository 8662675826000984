/*
 * Connects managed code to a native C++ module. Thin wrappers on Module1 pass UI commands, frame
 * updates and class registration to native helpers; the rest of the file runs module start-up and
 * tear-down. A GCHandle kept in the first eight bytes of a native wrapper lets native memory reach
 * a managed object, either a ribbon or a load-error string; each such slot must be allocated, then
 * set or written, then read, then freed. Start-up counts loads in __module_load_count and, if
 * loading fails, runs the exit callbacks before throwing ModuleLoadException. Unload handlers go
 * onto the ModuleUninitializer stack, which runs them when the AppDomain unloads or the process
 * exits.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading;

internal unsafe partial class Module1
{
    /// <summary>
    /// Placement form of delete: the body is empty, so nothing is released and the memory at place
    /// stays with whoever supplied it.
    /// </summary>
    internal static void delete(void* what, void* place, CrtImplementationDetails.__clr_placement_new_t tag)
    {
    }
    /// <summary>
    /// Frees the pointer through the memory tracker, so what must have come from that same tracker.
    /// </summary>
    internal static void delete(void* what)
    {
        FreeFromTracker(MemoryTracker(), what);
    }
    /// <summary>
    /// Does exactly the same as the single-argument delete; either entry point frees through the
    /// tracker.
    /// </summary>
    internal static void FreeTracked(void* what)
    {
        FreeFromTracker(MemoryTracker(), what);
    }
    /// <summary>
    /// Does nothing when gApp is null, so an API call that arrives before the application object
    /// exists, or after it is gone, is dropped silently.
    /// </summary>
    internal static void UpdateJobFromAPI(RowMarker* items)
    {
        if (gApp != null)
            UpdateJob(gApp, items);
    }
    /// <summary>
    /// Guarded the same way as UpdateJobFromAPI: a null gApp makes the call a no-op.
    /// </summary>
    internal static void UpdateServiceFromAPI()
    {
        if (gApp != null)
            UpdateService(gApp);
    }
    internal static void HandleFrame(EstDuctFrame* frame)
    {
        ShowFrame(frame);
    }
    /// <summary>
    /// Ignores the event and always calls SetState with 0 and 1; every result is 0.
    /// </summary>
    internal static int HandleSetState(EstDuctFrame* frame, CommandEvt* evt)
    {
        SetState(frame, 0L, 1);
        return 0;
    }
    /// <summary>
    /// The event argument is unused; any event resets the frame.
    /// </summary>
    internal static int HandleReset(EstDuctFrame* frame, CommandEvt* evt)
    {
        ResetFrame(frame);
        return 0;
    }
    /// <summary>
    /// Maps a command id to a frame state and an optional index, then applies both; ids not listed
    /// return 0 without touching the frame.
    /// </summary>
    internal static int HandleStateCommand(EstDuctFrame* frame, CommandEvt* evt)
    {
        uint state;
        int index = -1;
        uint commandId = GetCommandId(evt);
        // The unsigned subtraction wraps for ids below 31000, so only 31000 to 31004 pass. For
        // example, 31003 gives 3 (state 1, index 3), while 802 wraps to 4294937098 and falls
        // through to the switch.
        if (commandId - 31000u <= 4u)
        {
            state = 1u;
            index = (int)commandId - 31000;
        }
        else
        {
            // For these ids, index stays -1, so SetFrameState receives a state with no index.
            switch (commandId)
            {
            case 802:
                state = 5u;
                break;
            case 803:
                state = 6u;
                break;
            case 804:
                state = 8u;
                break;
            case 805:
                state = 3u;
                break;
            case 806:
                state = 4u;
                break;
            case 822:
                state = 2u;
                break;
            case 827:
                state = 7u;
                break;
            default:
                return 0;
            }
        }
        SetFrameState(frame, state, index);
        return 0;
    }
    internal static int HandleAppCommand(EstDuctFrame* frame, CommandEvt* evt)
    {
        // Casts the frame pointer to AppFrame*, which assumes the native object behind frame is
        // laid out as an AppFrame.
        RunAppCommand((AppFrame*)frame);
        return 0;
    }
    internal static int HandleToggleCommand(EstDuctFrame* frame, CommandEvt* evt)
    {
        // Id 809 turns the toggle on; every other id that reaches this handler turns it off.
        int toggle = ((GetCommandId(evt) == 809) ? 1 : 0);
        return SetFrameToggle(frame, 255, toggle, 0, 0L);
    }
    internal static void RefreshDatabase(EstDuctFrame* frame)
    {
        // A null frame sends window handle 0, so the refresh still runs with no owning window.
        long windowHandle = (frame != null) ? GetWindowHandle((Window*)frame) : 0L;
        RefreshDatabaseWindow(Database(), windowHandle);
    }
    /// <summary>
    /// Registers every class library and then initialises the application variables; the return
    /// value is always 1.
    /// </summary>
    internal static int InitialiseAll()
    {
        RegisterJoblibClasses(1);
        RegisterPatlibClasses(1);
        RegisterReportClasses();
        RegisterBarCodes();
        RegisterScriptingClasses();
        RegisterWinClasses();
        RegisterTakeoffClasses(1);
        InitialiseAppVars(GetAppVar());
        return 1;
    }
    /// <summary>
    /// The log is started and written only when log is non-null; the tick count is returned either
    /// way, so callers can time work from this point.
    /// </summary>
    internal static uint LogAndGetTicks(EstDuctFrame* frame, MapText* log)
    {
        if (log != null)
        {
            StartLog(GetAppVar());
            WriteLog(GetAppVar(), log);
        }
        return GetTickCount();
    }
    [System.Security.SecuritySafeCritical]
    internal static FabricationUI.FabRibbon ReadRibbonHandle(HandleWrapper* wrapper)
    {
        // The wrapper's first eight bytes hold a GCHandle as an integer; AllocRibbonHandle must
        // have filled them before this read.
        IntPtr intPtr = new IntPtr(*(long*)wrapper);
        GCHandle gCHandle = GCHandle.FromIntPtr(intPtr);
        return (FabricationUI.FabRibbon)gCHandle.Target;
    }
    /// <summary>
    /// Has the same body as ReadRibbonHandle and returns the same object reference, not a copy of
    /// the ribbon.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static FabricationUI.FabRibbon ReadRibbonHandleCopy(HandleWrapper* wrapper)
    {
        IntPtr intPtr = new IntPtr(*(long*)wrapper);
        GCHandle gCHandle = GCHandle.FromIntPtr(intPtr);
        return (FabricationUI.FabRibbon)gCHandle.Target;
    }
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static HandleWrapper* SetRibbonHandle(HandleWrapper* wrapper, FabricationUI.FabRibbon ribbon)
    {
        IntPtr intPtr = new IntPtr(*(long*)wrapper);
        GCHandle gCHandle = GCHandle.FromIntPtr(intPtr);
        gCHandle.Target = ribbon;
        return wrapper;
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void FreeRibbonHandle(HandleWrapper* wrapper)
    {
        IntPtr intPtr = new IntPtr(*(long*)wrapper);
        GCHandle gCHandle = GCHandle.FromIntPtr(intPtr);
        gCHandle.Free();
        *(long*)wrapper = 0;
    }
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static HandleWrapper* AllocRibbonHandle(HandleWrapper* wrapper)
    {
        IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        *(long*)wrapper = intPtr.ToInt64();
        return wrapper;
    }
    /// <summary>
    /// The following Reset helpers clear a native value through its own native setter or clear
    /// routine, so the value's layout never needs to be known here.
    /// </summary>
    internal static void ResetFieldToken(FieldToken* value)
    {
        SetFieldToken(value, 0);
    }
    internal static void ResetFieldHandle(FieldHandle* value)
    {
        SetFieldHandle(value, 0);
    }
    internal static void ResetRowSpan(RowSpan* value)
    {
        SetRowSpan(value, 0);
    }
    internal static void ResetRowMarker(RowMarker* value)
    {
        SetRowMarker(value, 0);
    }
    internal static void ResetCellDescriptor(CellDescriptor* value)
    {
        ClearCellDescriptor(value);
    }
    internal static void ResetTextCursor(TextCursor* value)
    {
        SetTextCursor(value, 0);
    }
    internal static void ResetCellIndex(CellIndex* value)
    {
        ClearCellIndex(value);
    }
    internal static void ResetCellCursor(CellCursor* value)
    {
        ClearCellCursor(value);
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static ValueType GetStoredValue()
    {
        if (__lock_handle != 0)
        {
            IntPtr intPtr = new IntPtr(__lock_handle);
            return GCHandle.FromIntPtr(intPtr);
        }
        return null;
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void SetStoredValue(object value)
    {
        // The raw handle is cleared before the new lock object is stored, so GetStoredValue no
        // longer reports the old handle.
        __lock_handle = 0;
        SetLockObject(value);
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasStoredValue()
    {
        return GetLockObject() != null;
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void AcquireLockCount()
    {
        if (!HasStoredValue())
        {
            SetStoredValue(new object());
            __lock_count = 0;
        }
        __lock_count++;
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void ReleaseLockCount()
    {
        __lock_count--;
        if (__lock_count == 0)
        {
            FreeLockHandle();
        }
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void EnterMonitor()
    {
        // Enter and Exit must be paired on the same thread, and the lock object must exist;
        // TryEnterMonitor and TryExitMonitor check for it first.
        Monitor.Enter(GetLockObject());
    }
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void ExitMonitor()
    {
        Monitor.Exit(GetLockObject());
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryEnterMonitor()
    {
        bool result = false;
        if (HasStoredValue())
        {
            EnterMonitor();
            result = true;
        }
        return result;
    }
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryExitMonitor()
    {
        bool result = false;
        if (HasStoredValue())
        {
            ExitMonitor();
            result = true;
        }
        return result;
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsInitialised()
    {
        AcquireLockCount();
        return HasStoredValue();
    }
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void ReleaseInitialised()
    {
        ReleaseLockCount();
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static int _initatexit_m()
    {
        int result = 0;
        if (IsInitialised())
        {
            IntPtr intPtr = Marshal.AllocHGlobal(256);
            __onexitbegin_m = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
            __onexitend_m = __onexitbegin_m;
            __exit_list_size = 32ul;
            result = 1;
        }
        return result;
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static int _initatexit_app_domain()
    {
        if (IsInitialised())
        {
            IntPtr intPtr = Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32ul;
        }
        return 1;
    }
    /// <summary>
    /// Raises an exception that carries both the original load failure and the one raised while
    /// handling it, so neither is lost.
    /// </summary>
    internal static void ThrowNestedException(Exception innerException, Exception nestedException)
    {
        throw new CrtImplementationDetails.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }
    internal static void ThrowModuleLoadException(string errorMessage)
    {
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage);
    }
    internal static void ThrowModuleLoadExceptionWithInner(string errorMessage, Exception innerException)
    {
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage, innerException);
    }
    /// <summary>
    /// Handlers are pushed onto the shared ModuleUninitializer stack, which runs them in reverse
    /// order of registration.
    /// </summary>
    internal static void RegisterUnloadHandler(EventHandler handler)
    {
        CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code()
    {
        // Reasons 0 and 1 report false, and every other value reports true.
        uint reason = __scrt_native_dllmain_reason;
        switch (reason)
        {
        case 0:
        case 1:
            return false;
        }
        return true;
    }
    [System.Security.SecuritySafeCritical]
    internal static int KeepCookieAlive(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }
    [System.Security.SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ShouldRunExitCallbacks()
    {
        // Exit callbacks run in either of two cases: a process exit list exists while the default
        // domain is not initialised, or apo() is true, ahj is false and native start-up is
        // uninitialized.
        return (HasProcessExitList() && !__default_domain_initialised) || (apo() && !ahj && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetExitFlag()
    {
        return __exit_flag;
    }
    internal static void ResetAppDomainInitialised()
    {
        __app_domain_initialised = 0;
    }
    internal static void ResetUnloadStarted()
    {
        __unload_started = 0;
    }
    internal static void ResetIsDefaultDomain()
    {
        __is_default_domain = false;
    }
    internal static void ResetProgressAhi()
    {
        ahi = CrtImplementationDetails.Progress.NotStarted;
    }
    internal static void ResetProgressAgy()
    {
        agy = CrtImplementationDetails.Progress.NotStarted;
    }
    internal static void ResetProgressAhk()
    {
        ahk = CrtImplementationDetails.Progress.NotStarted;
    }
    internal static void ResetProgressAha()
    {
        aha = CrtImplementationDetails.Progress.NotStarted;
    }
    [System.Security.SecuritySafeCritical]
    internal static void ReportDefaultAppDomainFailure(CrtImplementationDetails.LanguageSupport* support)
    {
        // The message is written before initialisation, so if InitialiseDefaultDomain throws, the
        // error slot already describes this step.
        WriteLoadError((PointerWrapper*)support, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        InitialiseDefaultDomain();
    }
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void ReportUnloadRegistrationFailure(CrtImplementationDetails.LanguageSupport* support)
    {
        // As with the default domain, the message is set before registering so that a failure here
        // is reported with this text.
        WriteLoadError((PointerWrapper*)support, "The C++ module failed to load during registration for the unload events.\n");
        RegisterUnloadHandler(new EventHandler(OnModuleUnload));
    }
    [System.Security.SecurityCritical]
    internal static void RunAppExitCallback()
    {
        _app_exit_callback();
    }
    [System.Security.SecurityCritical]
    internal static int RunExitCallbacks(void* cookie)
    {
        _exit_callback();
        __default_domain_initialised = false;
        if (__native_started)
        {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
            __native_started = false;
        }
        ahj = false;
        return 0;
    }
    [PrePrepareMethod]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [System.Security.SecurityCritical]
    internal static void OnModuleUnload(object _, EventArgs __)
    {
        if (__app_domain_initialised != 0)
        {
            if (Interlocked.Exchange(ref __unload_started, 1) == 0)
            {
                // The decrement happens before the app callback. Worked case: with two loads the
                // count goes from 2 to 1, so only the app callback runs; the last unload takes it
                // to 0 and also runs the process callbacks.
                bool flag = Interlocked.Decrement(ref __module_load_count) == 0;
                RunAppExitCallback();
                if (flag)
                {
                    RunProcessExitCallbacks();
                }
            }
        }
    }
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void HandleUnloadFailure(CrtImplementationDetails.LanguageSupport* support, Exception innerException)
    {
        try
        {
            bool flag = Interlocked.Decrement(ref __module_load_count) == 0;
            RunAppExitCallback();
            if (flag)
            {
                RunProcessExitCallbacks();
            }
        }
        catch (Exception nestedException)
        {
            ThrowNestedException(innerException, nestedException);
        }
        catch
        {
            ThrowNestedException(innerException, null);
        }
    }
    [System.Security.SecurityCritical]
    internal static CrtImplementationDetails.LanguageSupport* AllocLoadError(CrtImplementationDetails.LanguageSupport* support)
    {
        AllocLoadErrorHandle((PointerWrapper*)support);
        return support;
    }
    [System.Security.SecurityCritical]
    internal static void FreeLoadError(CrtImplementationDetails.LanguageSupport* support)
    {
        FreeLoadErrorHandle((PointerWrapper*)support);
    }
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void LoadModuleSafely(CrtImplementationDetails.LanguageSupport* support)
    {
        bool flag = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            // A generic message is written first so that a failure with no more specific text
            // still reports something; later steps may overwrite it.
            WriteLoadError((PointerWrapper*)support, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            // The increment sits in the finally of an empty constrained try, so the count and flag
            // are always updated together. The catch rolls back only when flag shows the count was
            // raised.
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref __module_load_count);
                flag = true;
            }
            InitialiseModule(support);
        }
        catch (Exception innerException)
        {
            if (flag)
            {
                HandleUnloadFailure(support, innerException);
            }
            // The message comes from the error slot, so it reflects the last step that wrote one
            // before the failure.
            ThrowModuleLoadExceptionWithInner(ReadLoadError((PointerWrapper*)support), innerException);
        }
        catch
        {
            if (flag)
            {
                HandleUnloadFailure(support, null);
            }
            ThrowModuleLoadExceptionWithInner(ReadLoadError((PointerWrapper*)support), null);
        }
    }
    /// <summary>
    /// Reads the string target of the handle in the wrapper; AllocLoadErrorHandle must have run
    /// first.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static string ReadLoadError(PointerWrapper* wrapper)
    {
        IntPtr intPtr = new IntPtr(*(long*)wrapper);
        GCHandle gCHandle = GCHandle.FromIntPtr(intPtr);
        return (string)gCHandle.Target;
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static PointerWrapper* WriteLoadError(PointerWrapper* wrapper, string message)
    {
        // Reuses the existing handle and only swaps its target, so the native slot keeps the same
        // value.
        IntPtr intPtr = new IntPtr(*(long*)wrapper);
        GCHandle gCHandle = GCHandle.FromIntPtr(intPtr);
        gCHandle.Target = message;
        return wrapper;
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void FreeLoadErrorHandle(PointerWrapper* wrapper)
    {
        IntPtr intPtr = new IntPtr(*(long*)wrapper);
        GCHandle gCHandle = GCHandle.FromIntPtr(intPtr);
        gCHandle.Free();
        *(long*)wrapper = 0;
    }
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static PointerWrapper* AllocLoadErrorHandle(PointerWrapper* wrapper)
    {
        IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        *(long*)wrapper = intPtr.ToInt64();
        return wrapper;
    }
    [System.Diagnostics.DebuggerStepThrough]
    internal static System.ModuleHandle GetThisModuleHandle()
    {
        return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
    }
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
    {
        IntPtr intPtr;
        {
            RuntimeMethodHandle runtimeMethodHandle;
            {
                ModuleHandle moduleHandle = GetThisModuleHandle();
                runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int)(nint)methodToken);
            }
            intPtr = runtimeMethodHandle.GetFunctionPointer();
        }
        return (delegate*<void*>)intPtr.ToPointer();
    }
}

/// <summary>
/// Reserves the 24-byte size of a native object; the one field only gives the struct a managed
/// member, and the bytes belong to native code.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=24)]
[System.Runtime.CompilerServices.NativeCppClass]
struct MapText {
    private long _storage;
    [System.Runtime.CompilerServices.SpecialName]
    public static unsafe void ResetMapText(MapText* mapText) => Module1.ClearMapText(mapText);
}

namespace CrtImplementationDetails
{
    /// <summary>
    /// Thrown when the module fails to load; the serialization constructor lets it cross AppDomain
    /// boundaries.
    /// </summary>
    [System.Serializable]
    class ModuleLoadException : Exception {
        /// <summary>
        /// Same text that ThrowNestedException passes as the message.
        /// </summary>
        public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";
        protected ModuleLoadException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public ModuleLoadException(string message, Exception innerException) : base(message, innerException) { }
        public ModuleLoadException(string message) : base(message) { }
    }

    [System.Serializable]
    class ModuleLoadExceptionHandlerException : ModuleLoadException {
        /// <summary>
        /// Placeholders: 0 is the exception type, 1 the message, 2 the primary (inner) exception
        /// text and 3 the nested exception text.
        /// </summary>
        private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";
        private Exception _nestedException;
        /// <summary>
        /// Reads NestedException under the same key that GetObjectData writes, so the two names
        /// must stay equal.
        /// </summary>
        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context) : base(info, context) {
            NestedException = (Exception)info.GetValue("NestedException", typeof(Exception));
            GC.KeepAlive(this);
        }
        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException) {
            NestedException = nestedException;
        }
        public Exception NestedException {
            get {
                return _nestedException;
            }
            set {
                _nestedException = value;
            }
        }
        /// <summary>
        /// Any null part becomes an empty string, so the format always gets four arguments even
        /// when no nested exception exists.
        /// </summary>
        public override string ToString() {
            object[] array = new object[4];
            string text = ((InnerException == null) ? String.Empty : InnerException.ToString());
            string text2 = ((NestedException == null) ? String.Empty : NestedException.ToString());
            array[0] = GetType();
            array[1] = ((Message != null) ? Message : String.Empty);
            array[2] = ((text != null) ? text : String.Empty);
            array[3] = ((text2 != null) ? text2 : String.Empty);
            string result = String.Format(formatString, array);
            GC.KeepAlive(this);
            return result;
        }
        [System.Security.SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
            Exception nestedException = NestedException;
            info.AddValue("NestedException", nestedException, typeof(Exception));
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// A stack of unload handlers shared by the module; a single instance, created on first access,
    /// subscribes to both unload events.
    /// </summary>
    class ModuleUninitializer : Stack {
        /// <summary>
        /// Declared before _ModuleUninitializer, so static initialisation creates the lock before
        /// the instance that uses it.
        /// </summary>
        private static object @lock = new object();
        internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();
        [System.Security.SecuritySafeCritical]
        internal void AddHandler(EventHandler handler) {
            bool lockTaken = false;
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try {
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref lockTaken);
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareDelegate(handler);
                Push(handler);
            } finally {
                if (lockTaken) {
                    Monitor.Exit(@lock);
                }
            }
        }
        /// <summary>
        /// An explicit static constructor, even an empty one, means the static fields are set up on
        /// first access to the type.
        /// </summary>
        [System.Security.SecurityCritical]
        static ModuleUninitializer() { }
        [System.Security.SecuritySafeCritical]
        private ModuleUninitializer() {
            // One delegate serves both events, so whichever happens first runs every registered
            // handler.
            EventHandler handlerEventHandler = new EventHandler(SingletonDomainUnload);
            AppDomain.CurrentDomain.DomainUnload += handlerEventHandler;
            AppDomain.CurrentDomain.ProcessExit += handlerEventHandler;
        }
        [System.Runtime.ConstrainedExecution.PrePrepareMethod]
        [System.Security.SecurityCritical]
        private void SingletonDomainUnload(object source, EventArgs arguments) {
            bool lockTaken = false;
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try {
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref lockTaken);
                IEnumerator enumerator = GetEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        ((EventHandler)enumerator.Current).Invoke(source, arguments);
                    }
                } finally {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null) {
                        disposable.Dispose();
                    }
                }
            } finally {
                if (lockTaken) {
                    Monitor.Exit(@lock);
                }
            }
        }
    }
}

/// <summary>
/// From here on, each struct only reserves the native byte size given in Size. UnsafeValueType
/// marks blocks that hold a native buffer.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 27)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock27 {
    private long _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 28)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock28 {
    private long _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 29)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock29 {
    private long _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 30)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock30 {
    private long _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 31)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock31 {
    private long _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 32)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock32 {
    private long _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 33)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock33 {
    private long _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 34)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock34 {
    private long _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 35)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock35 {
    private long _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 36)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock36 {
    private long _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 37)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock37 {
    private long _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 38)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock38 {
    private long _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 39)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock39 {
    private long _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 40)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock40 {
    private long _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 41)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock41 {
    private long _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 44)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock44 {
    private long _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 45)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock45 {
    private long _storage;
}
/// <summary>
/// The int-based blocks reserve sizes the same way; the field type affects only the managed
/// alignment.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 20)]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock20 {
    private int _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 28)]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock28b {
    private int _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 36)]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock36b {
    private int _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 44)]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock44b {
    private int _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 52)]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock52 {
    private int _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 60)]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock60 {
    private int _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 12)]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock12 {
    private int _storage;
}
/// <summary>
/// Named native types below are also opaque: only their total size is fixed here, and native code
/// reads their contents.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 32)]
[System.Runtime.CompilerServices.NativeCppClass]
struct ActivateEvt {
    private long _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 120)]
[System.Runtime.CompilerServices.NativeCppClass]
struct AddressBookDatabase {
    private long _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 360)]
[System.Runtime.CompilerServices.NativeCppClass]
struct ADPWrapper {
    private long _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
[System.Runtime.CompilerServices.NativeCppClass]
struct IDSDKWrapper {
    private long _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 848)]
[System.Runtime.CompilerServices.NativeCppClass]
struct AppAboutDlg {
    private long _storage;
}
/// <summary>
/// A 2216-byte native object marked as holding an unmanaged buffer; its layout is known only to
/// native code.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 2216)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
struct AppEntry {
    private long _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 456)]
[System.Runtime.CompilerServices.NativeCppClass]
struct AppFrame {
    private long _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 944)]
[System.Runtime.CompilerServices.NativeCppClass]
struct AppWelcomeForm {
    private long _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 24)]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock24 {
    private long _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 40)]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock40b {
    private long _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 24)]
[System.Runtime.CompilerServices.NativeCppClass]
struct OpaqueBlock24b {
    private long _storage;
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
[System.Runtime.CompilerServices.NativeCppClass]
struct BatchCombineOptions {
    private int _storage;
}
/// <summary>
/// The largest block here at 11400 bytes. Copying it by value moves the whole block, so pass it by
/// pointer.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 11400)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
struct BatchConfig {
    private long _storage;
}
