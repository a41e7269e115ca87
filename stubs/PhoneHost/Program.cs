// PhoneHost: a stand-in for the phone that hosts the PrivoLia app. The app cannot run on a real
// phone here, so this console program does the phone's part and no more: it shows each screen as
// text and takes taps and typing, one command a line from standard input (see Phone.Do):
//   N  tap control N     hold N      type N text     toggle N     pick N i
//   back     menu     wait S     quit (or end of input)
// While an alert waits, answer it with its button's number or text.
// Start: XDG_DATA_HOME=/tmp/somefolder dotnet run --project stubs/PhoneHost
// The platform part (Phone, Platform.cs) is also what the tests start the app with.
using System;

namespace PhoneHost
{
    public static class Program
    {
        public static void Main()
        {
            var phone = Phone.Start();
            Console.WriteLine("commands: N (tap) | hold N | type N text | toggle N | pick N i | back | menu | wait S | quit");
            Console.Write(phone.Screen());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (Console.IsInputRedirected) Console.WriteLine("> " + line);
                try
                {
                    phone.Do(line);
                }
                catch (CommandException e)
                {
                    Console.WriteLine("! " + e.Message.Split('\n')[0]); // the screen follows anyway
                }
                catch (Exception e)
                {
                    Console.WriteLine("! the app failed: " + e);
                }
                Console.WriteLine();
                Console.Write(phone.Screen());
            }
        }
    }
}
