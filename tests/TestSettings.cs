using System.IO;
using System.Runtime.CompilerServices;
using LionOfNemea.Core.Logic;

namespace LionOfNemea.Tests
{
    internal static class TestSettings
    {
        /// <summary>
        /// The tests keep their account in a folder of their own and reach no casino server.
        /// </summary>
        [ModuleInitializer]
        internal static void Initialize()
        {
            // The process id keeps concurrent test runs from sharing an account file.
            GameSettings.DataFolder = Path.Combine(Path.GetTempPath(), "LionOfNemea.Tests." + System.Environment.ProcessId);
            // Port 1 reaches no server, unless a test passes its own address.
            GameSettings.CasinoServer = "http://localhost:1/";
        }
    }
}
