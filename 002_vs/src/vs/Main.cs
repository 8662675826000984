/*
 * Starts and stops the program in a fixed order. The module is loaded with a language-support
 * block that is freed even if loading throws. Add-ins are then loaded, with each failure printed
 * and each loaded one listed. The main frame runs while a FabRibbon is held in a ribbon handle.
 * Afterwards the handle and frame are released, and each add-in is terminated before all are
 * unloaded.
 */
using System;
using System.Collections.Generic;
using FabricationAddin;

internal unsafe partial class Module1
{
    internal static int Main()
    {
        CrtImplementationDetails.LanguageSupport support;
        AllocLoadError(&support);
        try
        {
            LoadModuleSafely(&support);
        }
        finally
        {
            FreeLoadError(&support);
        }
        InitialiseAll();
        Dictionary<AddIn, Exception> loadExceptions = null;
        AddInManager.Load(ref loadExceptions);
        if (loadExceptions != null)
        {
            foreach (KeyValuePair<AddIn, Exception> failed in loadExceptions)
            {
                Console.WriteLine("add-in {0} not loaded: {1}", failed.Key.Name, failed.Value.Message);
            }
        }
        List<string> names = AddInManager.Enumerate();
        List<string> assemblyFiles = AddInManager.EnumerateAssembly();
        // Both lists are read with the same i, so each must hold at least AddinCount entries, in
        // matching order.
        for (int i = 0; i < AddInManager.AddinCount(); i++)
        {
            Console.WriteLine("add-in {0}: {1} ({2})", i, names[i], assemblyFiles[i]);
        }
        EstDuctFrame* frame = CreateMainFrame();
        HandleWrapper ribbon;
        AllocRibbonHandle(&ribbon);
        SetRibbonHandle(&ribbon, new FabricationUI.FabRibbon());
        RunMainFrame(frame);
        FreeRibbonHandle(&ribbon);
        delete(frame);
        for (int i = 0; i < AddInManager.AddinCount(); i++)
        {
            AddInManager.Terminate(i);
        }
        AddInManager.UnloadAllAddins();
        return 0;
    }
}
