using System;

namespace Host
{
    public static class Program
    {
        public static void Main()
        {
            using var session = new Session();
            Console.WriteLine("The main menu is up. Type help for the commands, show to see the screen.");
            while (!session.Ended && Console.ReadLine() is string line)
                session.Execute(line);
        }
    }
}
