/*
 * Re-indents a compact JSON string in one pass. It breaks lines after opening brackets and commas
 * and before closing brackets, indents each line by nesting depth using Indent, and drops
 * whitespace outside strings. For example, {"a":[1,2]} becomes "a" : [ with 1 and 2 on their own
 * lines, indented two levels.
 */
using System;
using System.Text;

namespace fastJSON
{
	
	internal static class Formatter
    {
        public static string Indent = "   ";
        public static void AppendIndent(StringBuilder sb, int count)
        {
            // A count of zero or less appends nothing.
            for(; count > 0; --count)
                sb.Append(Indent);
        }

        public static string PrettyPrint(string input)
        {
            StringBuilder output = new StringBuilder();
            int depth = 0;
            var len = input.Length;
            char[] c = input.ToCharArray();
            for (var i = 0; i < len; ++i)
            {
                char ch = c[i];
                // Quoted text, escapes included, is copied unchanged, so brackets or commas inside
                // strings don't affect the layout. A backslash always copies the next character,
                // so \" does not end the string. The closing quote itself is appended by the
                // default case below.
                if (ch == '"')
                {
                    bool inString = true;
                    while (inString)
                    {
                        output.Append(ch);
                        ch = c[++i];
                        if (ch == '\\')
                        {
                            output.Append(ch);
                            ch = c[++i];
                        }
                        else if (ch == '"')
                            inString = false;
                    }
                }
                switch (ch)
                {
                    case '[':
                    case '{':
                        output.Append(ch);
                        output.AppendLine();
                        AppendIndent(output, ++depth);
                        break;
                    case ']':
                    case '}':
                        output.AppendLine();
                        AppendIndent(output, --depth);
                        output.Append(ch);
                        break;
                    case ',':
                        output.Append(ch);
                        output.AppendLine();
                        AppendIndent(output, depth);
                        break;
                    case ':':
                        output.Append(" : ");
                        break;
                    default:
                        if (!Char.IsWhiteSpace(ch))
                            output.Append(ch);
                        break;
                }
            }
            return output.ToString();
        }

    }
}
