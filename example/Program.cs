using System;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        /// <summary>Opens the title, then reads one command a line until end of input, quit or Application.Quit.</summary>
        public static void Main()
        {
            var host = Host.Start(Environment.TickCount);
            Console.WriteLine(Host.Usage);
            Console.Write(host.View());
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                var error = host.Do(line);
                if (error != null) Console.WriteLine(error);
                Console.WriteLine("> " + line);
                Console.Write(host.View());
            }
        }
    }
}
