// The start: registers the scene set-ups, opens the Menu and plays typed commands from standard input,
// one a line (a file of commands can be piped in). Lines starting with # are comments.
using System;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Scenes.RegisterAll();
            StandInEngine.Reset();
            try
            {
                StandInEngine.LoadScene((int)SceneName.Menu);
            }
            catch (Exception e)
            {
                StandInEngine.Print($"! {e.GetType().Name} while loading the Menu: {e.Message}\n{e.StackTrace}");
            }
            string line;
            while (!StandInEngine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                StandInEngine.Print("> " + line);
                Play.Execute(line);
            }
            return 0;
        }
    }
}
