/*
 * Checks that configuration text has the expected shape. Comments and blank lines are removed
 * first, and the rest must be wrapped as [Tests= ... ]. Each remaining line must be one test call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ramtest_gui
{
    public static class ConfigValidator
    {
        /// <summary>
        /// Long form: any word name followed by three integers and up to two comma-free extra
        /// fields, e.g. refreshTest(1,2,3,a). The name is not checked against the terms.
        /// </summary>
        private static readonly Regex advancedTestRegex = new Regex(@"^\w+\(\d+,\d+,\d+(?:,[^,]*)?(?:,[^,]*)?\)$");

        public static bool IsValidConfigFormat(string configText, HashSet<string> terms)
        {
            if (string.IsNullOrWhiteSpace(configText))
                return false;

            string cleanedText = string.Join("\n",
                configText.Split('\n')
                          .Select(line =>
                          {
                              int commentIndex = line.IndexOf("//");
                              return commentIndex >= 0
                                  ? line.Substring(0, commentIndex).Trim()
                                  : line.Trim();
                          })
                          .Where(line => !string.IsNullOrWhiteSpace(line)));

            if (!cleanedText.StartsWith("[Tests=") || !cleanedText.EndsWith("]"))
                return false;

            // Cuts off the 7-character "[Tests=" prefix and the final "]".
            // "[Tests=\nidleTest(10)\n]" leaves "idleTest(10)", while "[Tests=]" leaves no lines
            // and returns true.
            string content = cleanedText.Substring(7, cleanedText.Length - 8).Trim();
            string[] lines = content.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string line in lines)
            {
                string trimmed = line.Trim();

                if (string.IsNullOrWhiteSpace(trimmed) ||
                    !trimmed.Contains("(") ||
                    !trimmed.Contains(")"))
                    return false;

                if (!advancedTestRegex.IsMatch(trimmed))
                {
                    // Short form: the name must be in terms and the text between the first "(" and
                    // ")" must parse as an int. idleTest(10) passes, while foo(10) and idleTest()
                    // fail.
                    int openParen = trimmed.IndexOf('(');
                    int closeParen = trimmed.IndexOf(')');
                    if (openParen == -1 || closeParen == -1 || openParen > closeParen || openParen == closeParen - 1)
                        return false;

                    string termPart = trimmed.Substring(0, openParen);
                    string paramPart = trimmed.Substring(openParen + 1, closeParen - openParen - 1);

                    if (string.IsNullOrWhiteSpace(termPart) ||
                        !terms.Contains(termPart) ||
                        !int.TryParse(paramPart, out _))
                        return false;
                }

            }

            return true;
        }
    }
}
