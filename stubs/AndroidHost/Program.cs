// The start: a console program that plays the phone for FenriVex on the Android stand-in. It
// reads commands one a line from standard input and prints what each shows (see Phone).
using System;

namespace AndroidHost
{
    public static class Program
    {
        public static void Main()
        {
            var phone = new Phone(Console.Out);
            string line;
            while (!phone.Quit && (line = Console.ReadLine()) != null)
                phone.Execute(line);
            Console.Out.Flush();
            // The app's download threads never end by themselves, as on a phone.
            Environment.Exit(0);
        }
    }
}
