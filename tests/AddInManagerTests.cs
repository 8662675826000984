/*
 * Tests AddInManager against a fresh user add-in folder, set up under a temporary XDG_CONFIG_HOME
 * and filled with .addin registrations written by AddinFolder. The three classes are the targets
 * those files name: one logs each call with its AppDomain's name, one throws from Execute, and one
 * does not implement IExternalApplication. The single test loads seven files and checks which two
 * load and why four fail. It then runs, terminates, removes and unloads add-ins by index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FabricationAddin;
using FabricationAddin.Exceptions;
using Xunit;

namespace Fabrication.Tests
{
    // Add-ins that the tests' .addin files name, loaded from this assembly into their own AppDomains.
    public class GoodAddin : IExternalApplication
    {
        /// <summary>
        /// The path is read on each call, so the log follows whichever folder the last
        /// AddinFolder.Create set; environment variables belong to the process, so the add-in's own
        /// AppDomain sees the same value.
        /// </summary>
        public static string LogFile => Path.Combine(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), "addin.log");

        /// <summary>
        /// The domain name written here is what the tests compare with the AddInId.
        /// </summary>
        public void Execute() => File.AppendAllText(LogFile, AppDomain.CurrentDomain.FriendlyName + " Execute\n");

        public void Terminate() => File.AppendAllText(LogFile, AppDomain.CurrentDomain.FriendlyName + " Terminate\n");
    }

    public class ThrowingAddin : IExternalApplication
    {
        public void Execute() => throw new InvalidOperationException("add-in failed");

        public void Terminate() { }
    }

    public class NotAnAddin
    {
        public void Execute() { }
    }

    public static class AddinFolder
    {
        public const string GoodId = "0f7a9c2e-5b1d-4e3a-8c6f-1a2b3c4d5e6f";

        // Points the user's add-in folder at a new temporary folder and returns it.
        public static string Create()
        {
            // A new GUID on each call keeps each run's folder empty, so files left by earlier
            // tests are never loaded.
            string home = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            // The add-in folder the manager is expected to read lies four levels under that home;
            // the full path is returned so registrations can be written into it.
            return Directory.CreateDirectory(Path.Combine(home, "Autodesk", "Fabrication", "Addins", "2025")).FullName;
        }

        public static void Write(string folder, string name, Type type, string id, string assembly = null, string kind = "Application")
        {
            // Name becomes both the file name and the Name element. Assembly defaults to the file
            // that holds type, and kind fills the Type attribute, Application unless given.
            File.WriteAllText(Path.Combine(folder, name + ".addin"), $@"<?xml version=""1.0"" encoding=""utf-8""?>
<FabricationAddIns>
  <AddIn Type=""{kind}"">
    <Name>{name}</Name>
    <Assembly>{assembly ?? type.Assembly.Location}</Assembly>
    <FullClassName>{type.FullName}</FullClassName>
    <AddInId>{id}</AddInId>
  </AddIn>
</FabricationAddIns>
");
        }
    }

    public class AddInManagerTests
    {
        [Fact]
        public void AddinsLoadRunAndEnd()
        {
            string folder = AddinFolder.Create();
            AddinFolder.Write(folder, "Good", typeof(GoodAddin), AddinFolder.GoodId);
            // This file has the same AddInId as Good, so only one of the two may load.
            AddinFolder.Write(folder, "Duplicate", typeof(GoodAddin), AddinFolder.GoodId);
            AddinFolder.Write(folder, "Throwing", typeof(ThrowingAddin), Guid.NewGuid().ToString());
            string oneLine = Path.Combine(folder, "Throwing.addin");
            // Rewrites Throwing.addin with every line trimmed and joined, so its XML has no line
            // breaks or indentation and must still load.
            File.WriteAllText(oneLine, string.Concat(File.ReadAllLines(oneLine).Select(line => line.Trim())));
            AddinFolder.Write(folder, "NotAnAddin", typeof(NotAnAddin), Guid.NewGuid().ToString());
            // Points at Missing.dll, which does not exist, so loading fails with
            // FileNotFoundException.
            AddinFolder.Write(folder, "Missing", typeof(GoodAddin), Guid.NewGuid().ToString(), "Missing.dll");
            // Its Type is not Application; the asserts below expect this file to be neither loaded
            // nor reported as a failure.
            AddinFolder.Write(folder, "Internal", typeof(GoodAddin), Guid.NewGuid().ToString(), kind: "InternalApplication");
            // Unclosed elements make this file unparseable; with no Name to read, its failure is
            // keyed by the file name Broken.addin.
            File.WriteAllText(Path.Combine(folder, "Broken.addin"), "<FabricationAddIns><AddIn Type=\"Application\">");

            Dictionary<AddIn, Exception> failures = null;
            // Load returns true even though four files fail; their errors come back through
            // failures.
            Assert.True(AddInManager.Load(ref failures));

            // Whichever of the two files with one AddInId is read first loads; the other is the duplicate.
            List<string> names = AddInManager.Enumerate();
            string loaded = names.Contains("Good") ? "Good" : "Duplicate";
            string duplicate = loaded == "Good" ? "Duplicate" : "Good";
            // Names are sorted before comparing because the load order follows the order in which
            // the files are read.
            Assert.Equal(new[] { loaded, "Throwing" }, names.OrderBy(name => name));
            Assert.Equal(2, AddInManager.AddinCount());
            Assert.All(AddInManager.EnumerateAssembly(), file => Assert.Equal(typeof(GoodAddin).Assembly.Location, file));
            // Keyed by add-in name; two failures with one name would make ToDictionary throw.
            Dictionary<string, Type> rejected = failures.ToDictionary(failure => failure.Key.Name, failure => failure.Value.GetType());
            Assert.Equal(4, rejected.Count);
            Assert.Equal(typeof(FabricationAPIDuplicateIDException), rejected[duplicate]);
            Assert.Equal(typeof(FabricationAPIBadFormatException), rejected["NotAnAddin"]);
            Assert.Equal(typeof(FileNotFoundException), rejected["Missing"]);
            Assert.Equal(typeof(System.Xml.XmlException), rejected["Broken.addin"]);

            int good = names.IndexOf(loaded), throwing = names.IndexOf("Throwing");
            Assert.Equal(loaded, AddInManager.FindAddinFile(good).Name);
            Exception error = null;
            Assert.True(AddInManager.Execute(good, ref error));
            Assert.Null(error);
            Assert.False(AddInManager.Execute(throwing, ref error));
            // The add-in's own exception arrives as the inner exception of the error Execute
            // reports.
            Assert.Equal("add-in failed", error.InnerException.Message);
            error = null;
            // With two add-ins loaded, index 2 is out of range, so Execute returns false and
            // leaves error null.
            Assert.False(AddInManager.Execute(2, ref error));
            Assert.Null(error);
            AddInManager.Terminate(good);
            // Exactly one Execute line then one Terminate line, each starting with GoodId, shows
            // both calls ran in a domain named after the AddInId.
            Assert.Equal(new[] { AddinFolder.GoodId + " Execute", AddinFolder.GoodId + " Terminate" }, File.ReadAllLines(GoodAddin.LogFile));

            AddInManager.RemoveAddin(throwing);
            // Removing Throwing leaves only the loaded add-in, at index 0, which the last call
            // uses.
            Assert.Equal(new[] { loaded }, AddInManager.Enumerate());
            AddInManager.UnloadAllAddins();
            // After UnloadAllAddins, index 0 no longer reaches a live domain, and the test expects
            // AppDomainUnloadedException rather than a false return.
            Assert.Throws<AppDomainUnloadedException>(() => AddInManager.Execute(0, ref error));
        }
    }
}
