using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace PRIRORA.Diagnostics
{
    // This class is used to dump diagnostic information that can be consumed by
    //   diagnosis tools. For example, you could implement an action to dump
    //   a list of queue names, names of all the threads or whatever else
    //   you want to do that would aid in exported diagnostics.
    //
    // You can add new Actions... and have them be able to be processed and added to
    //   the output. It works like a collection of "lists" of things. The system adds prefixes and
    //   separators to make it easier for the consumer to process these results.
    //
    // The format of the report is very simple. Each separating section begins and ends with a ####... line with the name of the section in
    //   the separator.
    //
    // The "RegisterWaitForOutputAction" can be used to register an optional action that will be called after
    //   all the 'info' actions are complete. This could be used to insert some type of delay to the process
    //   to give some time to catch up. The reports can get hung on too much output at once.
    public class ExportReport : Singleton<ExportReport>
    {
        /// <summary>
        /// Creating the singleton also registers the console commands, so the terminal singleton
        /// must be usable at this point.
        /// </summary>
        public ExportReport()
        {
            m_actionList = new List<ActionInfo>();
            AddTerminalCommands();
        }

        // Register a new action to perform when dumping the info
        public void RegisterInfoAction(string infoName, Action infoAction)
        {
            lock (m_actionList)
                m_actionList.Add(new ActionInfo(infoName, infoAction));
        }

        // Register a new action to be invoked when all info actions complete
        public void RegisterWaitForOutputAction(Action waitForOutputAction)
        {
            m_waitFotOutputAction = waitForOutputAction;
        }

        // The actions that dump information produce their list in an exported's consumable format.
        public void CallInfoActions()
        {
            List<ActionInfo> copiedActions;
            // The list is copied under the lock so info actions run without holding it; an action
            // that registers another action therefore does not deadlock or change the list
            // mid-loop.
            lock (m_actionList)
                copiedActions = new List<ActionInfo>(m_actionList);
            Console.WriteLine(Separator(90, '$', "EXPORT REPORT INFO DUMP"));
            foreach (var info in copiedActions)
            {
                Console.WriteLine(Separator(90, '#', info.InfoName));
                // An exception from an info action leaves this method, so the closing separator,
                // the later actions and the wait action are all skipped.
                info.InfoAction();
                Console.WriteLine(Separator(90, '#'));
            }
            Console.WriteLine(Separator(90, '$', "EXPORT REPORT INFO DUMP COMPLETE"));

            // Runs only once, after the final banner, and only if one was registered; a later
            // registration replaces the earlier one.
            m_waitFotOutputAction?.Invoke();
        }

        private string Separator(int length, char bannerChar, string name = null)
        {
            // A name longer than the banner is cut to the banner width and gets no fill characters
            // at all.
            if (name!=null && name.Length > length)
                return name.Substring(0, length);
            if (name==null)
                return new string(bannerChar, length);
            // Worked example: length 90 and a 23-character name give 32 fill characters per side,
            // so the line is 32+1+23+1+32 = 89 characters before padding.
            var leftHashes = new string(bannerChar, (length - (name.Length + 2)) / 2);

            string full = leftHashes + " " + name + " "+leftHashes;
            // Integer halving drops one character when length minus the name's length is odd, so
            // one banner character is appended to keep every separator exactly length wide.
            if (full.Length < length)
                full = full + bannerChar;
            return full;
        }

        private void AddTerminalCommands()
        {
            Interp terminal = Singleton<Interp>.Instance;
            CmdLevel cmds = terminal.FindOrAddLevel("ExportReport", "The Export Report Commands.");
            cmds.AddCmd(new Cmd("DumpInfo", "Dump some useful information to the terminal", DumpCommand));
        }

        private void DumpCommand()
        {
            CallInfoActions();
        }

        private class ActionInfo
        {
            public string InfoName { get; }
            public Action InfoAction { get; }

            public ActionInfo(string infoName, Action infoAction)
            {
                InfoName = infoName;
                InfoAction = infoAction;
            }
        }
        private readonly List<ActionInfo> m_actionList;
        private Action m_waitFotOutputAction;
    }
}
