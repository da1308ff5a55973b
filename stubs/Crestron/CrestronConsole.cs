// A stand-in for Crestron's SDK (Crestron.SimplSharp): the console of a control system.
using System;

namespace Crestron.SimplSharp
{
    public static class CrestronConsole
    {
        /// <summary>What answers a control system command; the host side may set it.</summary>
        public static Func<string, string> ControlSystemCommandHandler;

        public static void PrintLine(string message)
        {
            Console.WriteLine(message);
        }

        /// <summary>Hands the command to the handler; false and an empty response where none is set.</summary>
        public static bool SendControlSystemCommand(string command, ref string response)
        {
            var handler = ControlSystemCommandHandler;

            response = handler == null ? string.Empty : handler(command) ?? string.Empty;

            return handler != null;
        }
    }
}
