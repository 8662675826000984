/*
 * Tests Module1 from its entry point down to its helpers. Main is run end to end on typed input
 * with the console redirected. Frame command ids are checked against the State, Index or Toggle
 * they set, and the ribbon handle is followed from allocation to free. Module load and unload are
 * checked through the exit lists, lock count and stored value. A nested load failure is checked
 * through its two exceptions and a BinaryFormatter round trip.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

namespace Fabrication.Tests
{
    public unsafe class ESTmepTests
    {
        [Fact]
        public void StartLoadsAddinsAndRunsTypedCommands()
        {
            string folder = AddinFolder.Create();
            AddinFolder.Write(folder, "Good", typeof(GoodAddin), AddinFolder.GoodId);
            TextReader input = Console.In;
            TextWriter output = Console.Out;
            StringWriter printed = new StringWriter();
            // The input sets State 1 and Index 2 with state 31002, skips the blank line, runs Good
            // with addin 0 and rejects bogus as unknown; quit ends the loop, so state 802 is never
            // read.
            Console.SetIn(new StringReader("state 31002\n\naddin 0\nbogus\nquit\nstate 802\n"));
            Console.SetOut(printed);
            // Restoring both streams in finally keeps a failing Main from leaving later tests
            // writing to the StringWriter.
            try
            {
                Assert.Equal(0, Module1.Main());
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(output);
            }
            Assert.Contains($"add-in 0: Good ({typeof(GoodAddin).Assembly.Location})\n", printed.ToString());
            // Nothing is printed between these two lines, so a blank line and a successful addin
            // command print nothing.
            Assert.Contains("frame state 1, index 2\nunknown command bogus\n", printed.ToString());
            // Command 802 would set state 5, as the next test's table shows; its absence proves
            // quit stopped the reading.
            Assert.DoesNotContain("frame state 5", printed.ToString());
            // Execute comes from the typed addin command and Terminate from Main's shutdown loop.
            Assert.Equal(new[] { AddinFolder.GoodId + " Execute", AddinFolder.GoodId + " Terminate" }, File.ReadAllLines(GoodAddin.LogFile));
        }

        [Fact]
        public void FrameCommandsSetStateAndToggle()
        {
            // Each row holds an event id, the expected State and the expected Index. Ids 31000 to
            // 31004 give State 1 with Index equal to the id minus 31000 (31004 gives 4), and each
            // 8xx id gives its own State with Index -1.
            int[][] states =
            {
                new[] { 31000, 1, 0 }, new[] { 31004, 1, 4 }, new[] { 802, 5, -1 }, new[] { 803, 6, -1 }, new[] { 804, 8, -1 },
                new[] { 805, 3, -1 }, new[] { 806, 4, -1 }, new[] { 822, 2, -1 }, new[] { 827, 7, -1 },
            };
            EstDuctFrame frame = default(EstDuctFrame);
            CommandEvt evt;
            foreach (int[] state in states)
            {
                evt.Id = (uint)state[0];
                Assert.Equal(0, Module1.HandleStateCommand(&frame, &evt));
                Assert.Equal(((uint)state[1], state[2]), (frame.State, frame.Index));
            }
            // Ids outside the table, just below or above the 31000 range and 999, leave the frame
            // as the last row set it: State 7 and Index -1.
            foreach (uint unknown in new uint[] { 30999, 31005, 999 })
            {
                evt.Id = unknown;
                Module1.HandleStateCommand(&frame, &evt);
                Assert.Equal((7u, -1), (frame.State, frame.Index));
            }
            // Id 809 turns the toggle on and 810 turns it off.
            evt.Id = 809;
            Module1.HandleToggleCommand(&frame, &evt);
            Assert.Equal(1, frame.Toggle);
            evt.Id = 810;
            Module1.HandleToggleCommand(&frame, &evt);
            Assert.Equal(0, frame.Toggle);
        }

        [Fact]
        public void RibbonHandleHoldsTheRibbonUntilFreed()
        {
            FabricationUI.FabRibbon ribbon = new FabricationUI.FabRibbon();
            HandleWrapper wrapper;
            // The pointer AllocRibbonHandle returns is passed straight on, and the ribbon is then
            // read back through the same wrapper.
            Module1.SetRibbonHandle(Module1.AllocRibbonHandle(&wrapper), ribbon);
            Assert.Same(ribbon, Module1.ReadRibbonHandle(&wrapper));
            Module1.FreeRibbonHandle(&wrapper);
            // Freeing leaves all eight bytes of the wrapper zero.
            Assert.Equal(0L, *(long*)&wrapper);
        }

        [Fact]
        public void ModuleLoadSetsUpAndUnloadFreesTheExitLists()
        {
            // End what an earlier start left, then start clean.
            Module1.OnModuleUnload(null, EventArgs.Empty);
            // An earlier Main may have left the module loaded, so OnModuleUnload and
            // ResetUnloadStarted run first to give the counts below a known starting point.
            Module1.ResetUnloadStarted();
            int unloadHandlers = CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.Count;
            CrtImplementationDetails.LanguageSupport support;
            Module1.AllocLoadError(&support);
            Module1.LoadModuleSafely(&support);
            Module1.FreeLoadError(&support);
            // Loading adds exactly one unload handler, stores a value, raises the lock count to 2
            // and creates both exit lists.
            Assert.Equal(unloadHandlers + 1, CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.Count);
            Assert.True(Module1.HasStoredValue());
            Assert.Equal(2, Module1.__lock_count);
            Assert.True(Module1.__onexitbegin_m != null && Module1.__onexitbegin_app_domain != null);

            // A single unload frees both lists, brings the lock count back to 0 and clears the
            // stored value.
            Module1.OnModuleUnload(null, EventArgs.Empty);
            Assert.True(Module1.__onexitbegin_m == null && Module1.__onexitbegin_app_domain == null);
            Assert.Equal(0, Module1.__lock_count);
            Assert.False(Module1.HasStoredValue());
        }

        [Fact]
        public void NestedLoadFailureKeepsBothExceptions()
        {
            // The thrown exception keeps both messages, the primary failure as InnerException and
            // the nested one as NestedException, as the copy checks below.
            CrtImplementationDetails.ModuleLoadExceptionHandlerException thrown = Assert.Throws<CrtImplementationDetails.ModuleLoadExceptionHandlerException>(
                () => Module1.ThrowNestedException(new InvalidOperationException("primary failure"), new ArgumentException("nested failure")));
            Assert.Contains("primary failure", thrown.ToString());
            Assert.Contains("nested failure", thrown.ToString());

            // The round trip shows that NestedException survives serialization alongside the inner
            // exception.
            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, thrown);
                stream.Position = 0;
                CrtImplementationDetails.ModuleLoadExceptionHandlerException copy = (CrtImplementationDetails.ModuleLoadExceptionHandlerException)formatter.Deserialize(stream);
                Assert.Equal("nested failure", copy.NestedException.Message);
                Assert.Equal("primary failure", copy.InnerException.Message);
            }
        }
    }
}
