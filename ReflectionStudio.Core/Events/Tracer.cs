using System;

namespace ReflectionStudio.Core.Events
{
    /// <summary>
    /// Logs errors to the program's error output.
    /// </summary>
    public static class Tracer
    {
        public static void Error(string message, Exception exception)
        {
            Console.Error.WriteLine("{0:s} ERROR {1}: {2}", DateTime.Now, exception.Message, message);
        }
    }
}
