// The start: plays the Unity Editor's part around the SDK (DESIGN.md). It starts the backend stand-in, points the SDK at it,
// starts the editor host on the user's Unity project folder, then reads the user's actions from standard input, one per line,
// printing the screens of the open windows after each.
//   dotnet run --project example -- <Unity project folder> < actions.txt
using System;
using System.IO;
using System.Runtime.CompilerServices;
using RaldaVio.Server;
using UnityEditor.StandIn;

namespace RaldaVio.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- <Unity project folder>   (actions on standard input)");
                return 2;
            }
            using (BackendServer server = BackendServer.Start())
            {
                // Before any SDK type is touched: URLContainer reads it once.
                Environment.SetEnvironmentVariable("RALDAVIO_SERVER_URL", server.BaseUrl);
                Console.WriteLine("Backend stand-in: " + server.BaseUrl);
                Run(args[0]);
            }
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Run(string projectFolder)
        {
            InstallEditorResources(projectFolder);
            EditorHost.Start(projectFolder, typeof(RaldaVio.SDK.URLContainer).Assembly);
            Console.Write(EditorHost.Do("show"));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.Write(EditorHost.Do(line));
                if (line.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase))
                    return;
            }
            EditorHost.Quit();
        }

        // As importing the SDK's package does: its "Editor Default Resources" (placeholder art) go into the project's Assets.
        private static void InstallEditorResources(string projectFolder)
        {
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Editor Default Resources");
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(projectFolder, "Assets", "Editor Default Resources", file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                if (!File.Exists(target))
                    File.Copy(file, target);
            }
        }
    }
}
