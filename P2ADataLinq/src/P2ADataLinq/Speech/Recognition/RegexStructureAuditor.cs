/*
 * Checks a regex pattern's parentheses for balance and prints its findings to the console instead
 * of returning them. One pass pairs each unescaped '(' with a later unescaped ')' using a stack. A
 * ')' with nothing open is logged as an error at once, and any opens still on the stack at the end
 * are reported as a count. It also prints a short peek at each group that starts with '(?'.
 */
using System;
using System.Collections.Generic;

namespace P2ADataLinq.Speech.Recognition;

using System;
using System.Collections.Generic;

public static class RegexStructureAuditor
{
    public static void Audit(string pattern)
    {
        int parenDepth = 0;
        int unmatchedOpen = 0;
        int unmatchedClose = 0;
        Stack<char> stack = new Stack<char>();
        List<string> errors = new List<string>();

        for (int i = 0; i < pattern.Length; i++)
        {
            char c = pattern[i];

            // A paren counts as escaped only when the single character before it is a backslash;
            // one at index 0 has no predecessor and so always counts.
            if (c == '(' && (i <= 0 || pattern[i - 1] != '\\'))
            {
                stack.Push(c);
                parenDepth++;
                unmatchedOpen++;

                if (i + 1 < pattern.Length)
                {
                    if (pattern[i + 1] == '?')
                    {
                        // Shows at most five characters after '(?', fewer near the end: for
                        // "(?'stop'x)" at index 0 it prints "'stop".
                        string after = (i + 2 < pattern.Length)
                            ? pattern.Substring(i + 2, Math.Min(5, pattern.Length - i - 2))
                            : "";

                        Console.WriteLine($"Group at {i} is: {after}");
                    }
                }
            }
            else if (c == ')' && (i <= 0 || pattern[i - 1] != '\\'))
            {
                if (stack.Count == 0)
                {
                    errors.Add($"Unmatched ')' at index {i}");
                }
                else
                {
                    char open = stack.Pop();
                    parenDepth--;
                    unmatchedClose++;
                }
            }
        }

        if (stack.Count > 0)
        {
            errors.Add($"{stack.Count} unclosed '(' group(s)");
        }

        Console.WriteLine($"Total group opens: {unmatchedOpen}");
        Console.WriteLine($"Total group closes: {unmatchedClose}");
        Console.WriteLine($"Max nesting depth: {Math.Max(parenDepth, stack.Count)}");

        if (errors.Count > 0)
        {
            Console.WriteLine("Structural Errors:");
            foreach (var err in errors)
            {
                Console.WriteLine("  - " + err);
            }
        }
        else
        {
            Console.WriteLine("No structural group errors found.");
        }
    }
}
