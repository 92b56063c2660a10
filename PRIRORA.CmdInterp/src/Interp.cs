using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// The typed-command interpreter. Each line is read token by token from the current level:
    /// a command runs with the rest of the line as its input; a level is entered when it ends the
    /// line, or passed through when more tokens follow ("ASSigner STats").
    /// </summary>
    public class Interp
    {
        public Interp()
        {
            m_rootLevel = new CmdLevel("Root", "Top level commands", false);
            CurrentLevel = m_rootLevel;
        }

        public static Interp Instance => Singleton<Interp>.Instance;

        public SeverityTraceSource Trace => s_trace;

        public CmdLevel CurrentLevel { get; set; }

        public CmdLevel AddCmd(CmdBase newCmd)
        {
            return m_rootLevel.AddCmd(newCmd);
        }

        public CmdLevel FindOrAddLevel(string levelName, string help = null)
        {
            return m_rootLevel.FindOrAddLevel(levelName, help);
        }

        public void AddExitCommand()
        {
            m_rootLevel.AddCmd(new Cmd("Exit", "Leave the program", () => m_exitRequested = true));
        }

        /// <summary>
        /// Runs the lines of the file named after batchSwitch on the command line, if any, then
        /// reads lines from the console until Exit or the end of input.
        /// </summary>
        public void CmdInterpLoop(string[] args, string batchSwitch)
        {
            var batchFileName = GetSwitchArgValue(args, batchSwitch, true);
            if (!string.IsNullOrWhiteSpace(batchFileName))
            {
                try
                {
                    foreach (var line in File.ReadAllLines(batchFileName))
                    {
                        if (m_exitRequested)
                        {
                            return;
                        }

                        ExecuteLine(line);
                    }
                }
                catch (IOException ex)
                {
                    Console.WriteLine("Unable to read command file {0}: {1}", batchFileName, ex.Message);
                }
            }

            while (!m_exitRequested)
            {
                Console.Write(Prompt);
                var line = Console.ReadLine();
                if (line == null)
                {
                    break;
                }

                ExecuteLine(line);
            }
        }

        public void ExecuteLine(string line)
        {
            m_line = line ?? string.Empty;
            m_position = 0;

            try
            {
                CmdLevel level = CurrentLevel;
                while (!EndOfLine())
                {
                    string token = GetToken();
                    CmdBase cmd = level.FindCmd(token);
                    if (cmd == null)
                    {
                        Console.WriteLine("Unknown command or level '{0}', type Help for the list", token);
                        return;
                    }

                    if (cmd is CmdLevel subLevel)
                    {
                        subLevel.LastLevel = level;
                        level = subLevel;
                        if (EndOfLine())
                        {
                            CurrentLevel = subLevel;
                        }
                    }
                    else
                    {
                        ((Cmd)cmd).Call();
                        return;
                    }
                }
            }
            catch (InterpArgumentException ex)
            {
                Console.WriteLine(ex.Message);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Command failed: {0}", ex.Message);
                s_trace.TraceEvent(TraceEventType.Error, 0, "Command \"{0}\" failed: {1}", m_line, ex);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
        }

        public bool EndOfLine()
        {
            SkipWhiteSpace();
            return m_position >= m_line.Length;
        }

        /// <summary>
        /// The next white-space separated token, or an empty string at the end of the line.
        /// </summary>
        public string GetToken()
        {
            SkipWhiteSpace();
            int start = m_position;
            while (m_position < m_line.Length && !char.IsWhiteSpace(m_line[m_position]))
            {
                m_position++;
            }

            return m_line.Substring(start, m_position - start);
        }

        public string RestOfLine()
        {
            SkipWhiteSpace();
            string rest = m_line.Substring(m_position);
            m_position = m_line.Length;
            return rest;
        }

        /// <summary>
        /// Reads the next token as a number; a token that isn't one is an InterpArgumentException.
        /// </summary>
        public bool GetInt(ref int value)
        {
            string token = GetToken();
            if (!int.TryParse(token, NumberStyles.Integer, CultureInfo.CurrentCulture, out int parsed))
            {
                throw new InterpArgumentException($"Expected a number but found '{token}'");
            }

            value = parsed;
            return true;
        }

        /// <summary>
        /// The argument after switchName in args; empty when the switch ends the list, null when
        /// it isn't there.
        /// </summary>
        public static string GetSwitchArgValue(string[] args, string switchName, bool ignoreCase)
        {
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            for (int i = 0; i < args.Length; i++)
            {
                if (string.Equals(args[i], switchName, comparison))
                {
                    return i + 1 < args.Length ? args[i + 1] : string.Empty;
                }
            }

            return null;
        }

        private string Prompt
        {
            get
            {
                var names = new List<string>();
                for (var level = CurrentLevel; level != null && level != m_rootLevel; level = level.LastLevel)
                {
                    names.Insert(0, level.Name);
                }

                return string.Join(" ", names) + "> ";
            }
        }

        private void SkipWhiteSpace()
        {
            while (m_position < m_line.Length && char.IsWhiteSpace(m_line[m_position]))
            {
                m_position++;
            }
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("Interp");
        private readonly CmdLevel m_rootLevel;
        private volatile bool m_exitRequested;
        private string m_line = string.Empty;
        private int m_position;
    }
}
