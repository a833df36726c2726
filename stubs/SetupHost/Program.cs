// Stand-in for the setup engine that loads the wizard: reads the engine's switches, starts the
// wizard with its installer and prints the exit code and restart option when the wizard closes.
using EmbeddedUI;
using System;
using System.IO;
using System.Linq;

namespace SetupHost
{
    internal static class Program
    {
        /// <summary>
        /// Switches: /install /modify /repair /uninstall /layout /help /passive /cleanup
        /// /promptrestart /forcerestart, and /state:FOLDER for the machine's state (default
        /// beside the exe).
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            var stateFolder = args.FirstOrDefault(arg => arg.StartsWith("/state:", StringComparison.OrdinalIgnoreCase))?.Substring(7)
                ?? Path.Combine(AppContext.BaseDirectory, "state");
            var engine = new SetupEngine(stateFolder, args);
            Bootstrapper.Run(engine.Info, engine, engine.SetProperty, engine.FeatureListPath);
            Console.WriteLine($"Exit code: {engine.ExitCode}, restart: {engine.InstallerRestartOption}");
            return engine.ExitCode;
        }
    }
}
