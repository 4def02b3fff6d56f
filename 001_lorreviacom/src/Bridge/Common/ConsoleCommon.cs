using System;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// Console output in colour and single-key questions.
    /// </summary>
    public static class ConsoleCommon
    {
        /// <summary>
        /// Writes a line to standard output in a colour, then resets the console's colours (Mono
        /// does not know the terminal's own colour, so setting the old one back would not give it).
        /// </summary>
        public static void WriteLine(string inText, ConsoleColor inColor)
        {
            Console.ForegroundColor = inColor;
            Console.WriteLine(inText);
            Console.ResetColor();
        }

        /// <summary>
        /// Writes the prompt and reads a key until it is one of inKeys, and gives its index. When
        /// inIgnoreCase is set, 'y' is taken for 'Y'. From a terminal one key press is read; when
        /// input is redirected, a line is read and its first character is the key. At the end of
        /// redirected input the last key (by convention the "no" answer) is taken.
        /// </summary>
        public static int WriteReadKey_Index(string inPrompt, char[] inKeys, bool inIgnoreCase)
        {
            while (true)
            {
                Console.Write(inPrompt + " ");
                char key;
                if (Console.IsInputRedirected)
                {
                    string line = Console.In.ReadLine();
                    if (line == null)
                    {
                        Console.WriteLine();
                        return inKeys.Length - 1;
                    }
                    line = line.Length > 0 ? line.Substring(0, 1) : string.Empty;
                    Console.WriteLine(line);
                    key = line.Length > 0 ? line[0] : '\0';
                }
                else
                {
                    key = Console.ReadKey().KeyChar;
                    Console.WriteLine();
                }

                for (int i = 0; i < inKeys.Length; i++)
                {
                    if (key == inKeys[i]
                        || (inIgnoreCase && char.ToUpperInvariant(key) == char.ToUpperInvariant(inKeys[i])))
                    {
                        return i;
                    }
                }
            }
        }
    }
}
