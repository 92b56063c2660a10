/*
 * A command level holds named commands and nested levels in a case-insensitive map, and a lock on
 * that map guards every access. Each level registers a Help command and, unless addQuit is false,
 * a Quit command that sets the interpreter's current level back to LastLevel. FindCmd tries the
 * exact key first and then a match on StringHelperFunctions.JustUpper of each name. FindOrAddLevel
 * builds trees of levels by reusing an existing child level or adding a new one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.CmdInterp
{
    public class CmdLevel : CmdBase
    {
        public CmdLevel(string name, string help)
            : this(name, help, true)
        {
        }

        public CmdLevel(string name, string help, bool addQuit)
            : base(name, help)
        {
            // Help is registered in every level. RemoveCmd refuses to remove Help or Quit by name.
            AddCmd(new Cmd(HelpCommandName, "Show help for commands at this level", HelpCmd));
            if (addQuit)
                AddCmd(new Cmd(QuitCommandName, "Return to the level below", QuitCmd));
        }

        /// <summary>
        /// Set by callers. QuitCmd does nothing while this is null.
        /// </summary>
        public CmdLevel LastLevel { get; set; }

        public CmdLevel AddCmd(CmdBase newCmd)
        {
            PriroraAssert.Assert(newCmd != null, "CmdLevel.AddCmd: newCmd must not be null!");

            // A name already present, in any letter case, makes Dictionary.Add throw. The error is
            // traced and rethrown only when ProcessUtil.UnhandledExceptionsTerminateProcess is
            // set. Otherwise the existing command stays and the new one is dropped.
            try
            {
                lock (m_cmdMap)
                    m_cmdMap.Add(newCmd.Name, newCmd);
            }
            catch (Exception ex)
            {
                Singleton<Interp>.Instance.Trace.TraceEvent(TraceEventType.Error, 0,
                                                            "Attempt to add command with name {0} to level {1} but it already exists {2}.",
                                                            newCmd.Name, this.Name, ex);

                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }

            // Returns this level, so AddCmd calls can be chained.
            return this;
        }

        public bool RemoveCmd(CmdBase cmd)
        {
            PriroraAssert.Assert(cmd != null, "CmdLevel.RemoveCmd: cmd can not be null!");

            // The check is by name, so any command named exactly Help or Quit is refused, not only
            // the built-in ones.
            if (IsUtilCommand(cmd))
                throw new InvalidOperationException(cmd.Name + " command can not be removed from any level.");

            // Removes by name, so the entry under that name goes even if it is a different object.
            // Returns false when no such name exists.
            lock (m_cmdMap)
                return m_cmdMap.Remove(cmd.Name);
        }

        public CmdLevel FindOrAddLevel(string levelName, string help = null)
        {
            PriroraAssert.Assert(!string.IsNullOrWhiteSpace(levelName),
                             "CmdLevel.FindOrAddLevel: level name must not be null or white space!");

            CmdLevel newLevel;
            // The whole find-or-add runs under the lock. FindCmd and AddCmd take the same lock
            // again, which Monitor allows on the same thread.
            lock (m_cmdMap)
            {
                // FindCmd also does JustUpper matching, so levelName can resolve to an existing
                // entry stored under a different name.
                CmdBase existingCmd = FindCmd(levelName);
                if (existingCmd != null)
                {
                    newLevel = existingCmd as CmdLevel;
                    // The name is taken by a non-level command, so the new level is keyed by the
                    // current time text instead of levelName.
                    if (newLevel == null)
                    {
                        Console.WriteLine("FindOrAddLevel: Command with same name as level {0}", levelName);
                        AddCmd(newLevel =
                                   new CmdLevel(DateTime.Now.ToString(CultureInfo.InvariantCulture),
                                                help ?? "Command with same name as level in FindOrAddLevel"));
                    }

                    // An explicit help replaces the found level's help, while null keeps it.
                    if (help != null)
                        newLevel.Help = help;
                }
                else
                {
                    AddCmd(newLevel = new CmdLevel(levelName, help ?? "No help specified by FindOrAddLevel"));
                }
            }

            return newLevel;
        }

        public CmdBase FindCmd(string cmdName)
        {
            PriroraAssert.Assert(cmdName != null, "CmdLevel.FindCmd: cmdName must not be null!");

            CmdBase cmd;
            lock (m_cmdMap)
            {
                // On a miss in the case-insensitive lookup, the input is uppercased and compared
                // ordinally with JustUpper of each key. The first key in map order that matches
                // wins, and null is returned if none does.
                if (!m_cmdMap.TryGetValue(cmdName, out cmd))
                {
                    string upperCmdName = cmdName.ToUpperInvariant();

                    foreach (string key in CommandNames)
                    {
                        if (string.Equals(upperCmdName, StringHelperFunctions.JustUpper(key), StringComparison.Ordinal))
                        {
                            cmd = m_cmdMap[key];
                            break;
                        }
                    }
                }
            }

            return cmd;
        }

        public override string ToString()
        {
            return Help;
        }

        /// <summary>
        /// Returns the live Keys collection. The lock covers only fetching it, so callers enumerate
        /// it while already holding m_cmdMap, as FindCmd does.
        /// </summary>
        private IEnumerable<string> CommandNames
        {
            get
            {
                lock (m_cmdMap)
                    return m_cmdMap.Keys;
            }
        }

        private static bool IsUtilCommand(CmdBase cmd)
        {
            PriroraAssert.Assert(cmd != null, "CmdLevel.IsUtilCommand: cmd must not be null!");

            // A case-sensitive comparison against the exact constant names.
            switch (cmd.Name)
            {
                case HelpCommandName:
                case QuitCommandName:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// With nothing more on the input line, lists Help and Quit first, then a blank line, then
        /// the other commands, all in natural order. With a further token, prints the detailed text
        /// of the matching command or an unknown-command message.
        /// </summary>
        private void HelpCmd()
        {
            Console.WriteLine();

            lock (m_cmdMap)
            {
                if (m_cmdMap.Count == 0)
                    return;

                if (Singleton<Interp>.Instance.EndOfLine())
                {
                    // The padding width is the longest name. For example, Help, Quit and Status
                    // give 6.
                    int longestLength = m_cmdMap.Values.OrderBy(cmd => cmd.Name.Length).Last().Name.Length;

                    void WriteHelp(IEnumerable<CmdBase> cmds)
                    {
                        foreach (var cmd in cmds)
                            Console.WriteLine(cmd.HelpString(longestLength));
                    }

                    var allCommands = m_cmdMap.Values.OrderBy(cmd => cmd.Name, NaturalSortComparer.Ascending).ToArray();
                    // The filter keeps the natural sort order, and Except below removes these
                    // commands from the second list.
                    var utilCommands = allCommands.Where(IsUtilCommand).ToArray();

                    WriteHelp(utilCommands);

                    Console.WriteLine();

                    WriteHelp(allCommands.Except(utilCommands));
                }
                else
                {
                    string tok = Singleton<Interp>.Instance.GetToken();

                    CmdBase helpCmd = FindCmd(tok);
                    if (helpCmd != null)
                        Console.WriteLine(helpCmd);
                    else
                        Console.WriteLine("Unknown command or level '{0}'", tok);
                }
            }
        }

        private void QuitCmd()
        {
            if (LastLevel != null)
                Singleton<Interp>.Instance.CurrentLevel = LastLevel;
        }

        /// <summary>
        /// The comparer for m_cmdMap. Equality ignores case ordinally, and hashing the invariant
        /// uppercase form makes keys that differ only in case hash alike.
        /// </summary>
        private class CaseInsensitiveStringComparer : IEqualityComparer<string>
        {
            public bool Equals(string x, string y)
            {
                return string.Equals(x, y, StringComparison.OrdinalIgnoreCase);
            }

            public int GetHashCode(string obj)
            {
                return obj.ToUpper(CultureInfo.InvariantCulture).GetHashCode();
            }
        }

        private const string HelpCommandName = "Help";
        private const string QuitCommandName = "Quit";
        /// <summary>
        /// Keyed by command name. Every read and write locks this instance.
        /// </summary>
        private readonly Dictionary<string, CmdBase> m_cmdMap = new Dictionary<string, CmdBase>(new CaseInsensitiveStringComparer());
    }
}
