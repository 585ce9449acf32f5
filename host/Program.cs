/*
 * Parses the command line into a data folder, a random seed and a scene name, starts GameHost with
 * them, then passes each line of standard input to the host and prints every non-empty reply.
 */
using System;

// The console start: `[--data DIR] [--seed N] [SCENE]`, then one command a line from standard input.
public static class Program {
    static void Main(string[] args) {
        string dataDir = null;
        int seed = 0;
        string scene = "Startup";
        for (int i = 0; i < args.Length; i++) {
            if (args[i] == "--data" && i + 1 < args.Length) {
                dataDir = args[++i];
            } else if (args[i] == "--seed" && i + 1 < args.Length) {
                seed = int.Parse(args[++i]);
            } else {
                // Any argument that is not a flag with a value becomes the scene, so the last one
                // wins; a flag given last, with no value after it, is taken as the scene name.
                scene = args[i];
            }
        }
        GameHost.Start(dataDir, seed, scene);
        string line;
        while (!GameHost.Done && (line = Console.ReadLine()) != null) {
            Print(GameHost.Run(line));
        }
        // When input ends before the host is done, a final quit command still runs.
        if (!GameHost.Done) {
            Print(GameHost.Run("quit"));
        }
    }

    static void Print(string text) {
        if (!string.IsNullOrEmpty(text)) {
            Console.WriteLine(text);
        }
    }
}
