using System;
using System.IO;
using LorvoRa.Start;
using Xunit;

// Harmony's patches and the plug-in's statics are global: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorvoRa.Tests
{
    /// <summary>
    /// One game world for the run, joined as in a start: the chainloader boots the built plug-in,
    /// then the main scene, ObjectDB and ZNetScene wake with the game's prefabs.
    /// </summary>
    public static class World
    {
        private static GameHost s_host;

        public static string ConfigRoot { get; } = Path.Combine(Path.GetTempPath(), "lorvora-tests-" + Environment.ProcessId);

        public static GameHost Host
        {
            get
            {
                if (s_host == null)
                {
                    Directory.CreateDirectory(ConfigRoot);
                    GameHost.BootPlugins(ConfigRoot, new string[0]);
                    s_host = new GameHost();
                    s_host.LoadMainScene();
                    s_host.WakeObjectDB(null);
                    s_host.WakeZNetScene(false);
                }

                return s_host;
            }
        }

        /// <summary>Runs the action and returns what it logged.</summary>
        public static string Capture(Action action)
        {
            TextWriter previous = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(previous);
            }

            return writer.ToString();
        }
    }
}
