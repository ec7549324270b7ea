/*
 * Writes each published line to standard output.
 */
using System;

namespace LauncherLog.Handlers
{
    public class ConsoleLoggerHandler : ILoggerHandler
    {
        public void Publish(string line)
        {
            Console.WriteLine(line);
        }
    }
}
