// Stand-in for ESTmep's native core (the CAD program: frames, windows, job, database) that calls into
// and is called by the managed module on Windows: it keeps what it is given, prints what it is asked to
// do, and runs the main frame's window as commands typed on standard input.
using System;
using System.Runtime.InteropServices;
using FabricationAddin;

internal unsafe partial class Module1
{
    internal static void* gApp;

    internal static EstDuctFrame* CreateMainFrame()
    {
        gApp = Marshal.AllocHGlobal(IntPtr.Size).ToPointer();
        EstDuctFrame* frame = (EstDuctFrame*)Marshal.AllocHGlobal(sizeof(EstDuctFrame)).ToPointer();
        *frame = default(EstDuctFrame);
        frame->Window.Handle = 1;
        return frame;
    }
    internal static void* MemoryTracker()
    {
        return gApp;
    }
    internal static void* Database()
    {
        return gApp;
    }
    internal static void* GetAppVar()
    {
        return gApp;
    }
    internal static void FreeFromTracker(void* tracker, void* what)
    {
        Marshal.FreeHGlobal(new IntPtr(what));
    }
    internal static uint GetCommandId(CommandEvt* evt)
    {
        return evt->Id;
    }
    internal static void SetState(EstDuctFrame* frame, long state, int index)
    {
        SetFrameState(frame, (uint)state, index);
    }
    internal static void SetFrameState(EstDuctFrame* frame, uint state, int index)
    {
        frame->State = state;
        frame->Index = index;
        Console.WriteLine("frame state {0}, index {1}", state, index);
    }
    internal static int SetFrameToggle(EstDuctFrame* frame, int mask, int toggle, int flags, long data)
    {
        frame->Toggle = toggle;
        Console.WriteLine("frame toggle {0}", toggle);
        return 0;
    }
    internal static void ResetFrame(EstDuctFrame* frame)
    {
        frame->State = 0;
        frame->Index = 0;
        frame->Toggle = 0;
        Console.WriteLine("frame reset");
    }
    internal static void ShowFrame(EstDuctFrame* frame)
    {
        Console.WriteLine("frame shown, state {0}, index {1}, toggle {2}", frame->State, frame->Index, frame->Toggle);
    }
    internal static void RunAppCommand(AppFrame* frame)
    {
        Console.WriteLine("application command");
    }
    internal static long GetWindowHandle(Window* window)
    {
        return window->Handle;
    }
    internal static void RefreshDatabaseWindow(void* db, long window)
    {
        Console.WriteLine("database refreshed for window {0}", window);
    }
    internal static void UpdateJob(void* app, RowMarker* rows)
    {
        Console.WriteLine("job updated from the API, rows {0}", rows->Value);
    }
    internal static void UpdateService(void* app)
    {
        Console.WriteLine("service updated from the API");
    }
    internal static void RegisterJoblibClasses(int flags)
    {
        Console.WriteLine("job library classes registered");
    }
    internal static void RegisterPatlibClasses(int flags)
    {
        Console.WriteLine("pattern library classes registered");
    }
    internal static void RegisterReportClasses()
    {
        Console.WriteLine("report classes registered");
    }
    internal static void RegisterBarCodes()
    {
        Console.WriteLine("bar codes registered");
    }
    internal static void RegisterScriptingClasses()
    {
        Console.WriteLine("scripting classes registered");
    }
    internal static void RegisterWinClasses()
    {
        Console.WriteLine("window classes registered");
    }
    internal static void RegisterTakeoffClasses(int flags)
    {
        Console.WriteLine("takeoff classes registered");
    }
    internal static void InitialiseAppVars(void* vars)
    {
        Console.WriteLine("application variables initialised");
    }
    internal static void StartLog(void* vars)
    {
        Console.WriteLine("log started");
    }
    internal static void WriteLog(void* vars, MapText* log)
    {
        Console.WriteLine("log written");
    }
    internal static void ClearMapText(MapText* mapText)
    {
        *mapText = default(MapText);
    }
    internal static void SetFieldToken(FieldToken* value, int to)
    {
        value->Value = to;
    }
    internal static void SetFieldHandle(FieldHandle* value, int to)
    {
        value->Value = to;
    }
    internal static void SetRowSpan(RowSpan* value, int to)
    {
        value->Value = to;
    }
    internal static void SetRowMarker(RowMarker* value, int to)
    {
        value->Value = to;
    }
    internal static void SetTextCursor(TextCursor* value, int to)
    {
        value->Value = to;
    }
    internal static void ClearCellDescriptor(CellDescriptor* value)
    {
        value->Value = 0;
    }
    internal static void ClearCellIndex(CellIndex* value)
    {
        value->Value = 0;
    }
    internal static void ClearCellCursor(CellCursor* value)
    {
        value->Value = 0;
    }
    internal static void RunMainFrame(EstDuctFrame* frame)
    {
        string line;
        while ((line = Console.In.ReadLine()) != null && line.Trim() != "quit")
        {
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            int n = 0;
            if (words.Length > 1)
            {
                int.TryParse(words[1], out n);
            }
            CommandEvt evt = new CommandEvt { Id = (uint)n };
            switch (words[0])
            {
            case "state":
                HandleStateCommand(frame, &evt);
                break;
            case "toggle":
                HandleToggleCommand(frame, &evt);
                break;
            case "set":
                HandleSetState(frame, &evt);
                break;
            case "reset":
                HandleReset(frame, &evt);
                break;
            case "app":
                HandleAppCommand(frame, &evt);
                break;
            case "frame":
                HandleFrame(frame);
                break;
            case "refresh":
                RefreshDatabase(frame);
                break;
            case "job":
                RowMarker rows = new RowMarker { Value = n };
                UpdateJobFromAPI(&rows);
                ResetRowMarker(&rows);
                break;
            case "service":
                UpdateServiceFromAPI();
                break;
            case "log":
                MapText log = new MapText();
                Console.WriteLine("ticks {0}", LogAndGetTicks(frame, &log));
                MapText.ResetMapText(&log);
                break;
            case "addin":
                Exception exception = null;
                if (!AddInManager.Execute(n, ref exception))
                {
                    Console.WriteLine("add-in {0} did not run: {1}", n, (exception != null) ? exception.Message : "no such add-in");
                }
                break;
            case "remove":
                AddInManager.RemoveAddin(n);
                break;
            default:
                Console.WriteLine("unknown command {0}", line.Trim());
                break;
            }
        }
    }
}

struct Window {
    public long Handle;
}
struct EstDuctFrame {
    public Window Window;
    public uint State;
    public int Index;
    public int Toggle;
}
struct CommandEvt {
    public uint Id;
}
struct RowMarker {
    public int Value;
}
struct FieldToken {
    public int Value;
}
struct FieldHandle {
    public int Value;
}
struct RowSpan {
    public int Value;
}
struct TextCursor {
    public int Value;
}
struct CellDescriptor {
    public int Value;
}
struct CellIndex {
    public int Value;
}
struct CellCursor {
    public int Value;
}
