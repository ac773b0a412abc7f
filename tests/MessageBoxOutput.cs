using System;
using System.IO;

namespace RegistryEditor.Tests
{
    /// <summary>
    /// The MessageBox stand-in writes to standard output. Tests that read it share the "MessageBox"
    /// collection, so that no two of them redirect the output at once.
    /// </summary>
    internal static class MessageBoxOutput
    {
        public static string Read(Action action)
        {
            TextWriter standardOutput = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(standardOutput);
            }
            return output.ToString();
        }
    }
}
