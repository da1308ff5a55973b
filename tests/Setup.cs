using System.IO;
using System.Runtime.CompilerServices;

using SOLNOTEC.Support;

// The tests share the Art-Net and sACN ports and the console.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SOLNOTEC.Tests
{
    internal static class Setup
    {
        /// <summary>The control system's folders, under a temporary folder.</summary>
        [ModuleInitializer]
        internal static void Root()
        {
            // Runs once when the assembly loads, before any test, so every file call lands in a
            // fresh temporary folder.
            SOLNOTECFile.Root = Directory.CreateTempSubdirectory("solnotec").FullName;
        }
    }
}
