using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The app keeps its state in statics (Config, the data lists, Forms' Application), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElraVia.Tests
{
    static class TestHome
    {
        /// <summary>
        /// The app's files and preferences go to a new home folder, as on a new phone.
        /// </summary>
        [ModuleInitializer]
        internal static void Init()
        {
            var home = Path.Combine(Path.GetTempPath(), "elravia-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
        }
    }
}
