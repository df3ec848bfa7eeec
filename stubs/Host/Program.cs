// Stand-in for the phone: starts the app and shows its screens as text; commands come typed or piped from a file.
using System;
using System.Threading;

namespace Host
{
    static class Program
    {
        static readonly object Gate = new object();
        static string _shown;

        static void Main()
        {
            Platform.Start();
            Platform.WaitIdle();
            Print(true);
            new Thread(Watch) { IsBackground = true }.Start();
            Console.WriteLine("commands: " + Screen.Commands + ", quit");
            string line;
            while (!Platform.Closed && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line == "quit") break;
                lock (Gate)
                {
                    if (Console.IsInputRedirected) Console.WriteLine("> " + line);
                    var error = Platform.Do(line);
                    if (error != null) Console.WriteLine(error);
                    Print(true);
                }
            }
        }

        /// <summary>Shows a screen that changed by itself (a toast that closed, a page that loaded late).</summary>
        static void Watch()
        {
            while (true)
            {
                Thread.Sleep(500);
                lock (Gate)
                    if (Platform.IsIdle) Print(false);
            }
        }

        static void Print(bool always)
        {
            var text = Platform.Show().Text;
            if (always || text != _shown) Console.Write(text);
            _shown = text;
        }
    }
}
