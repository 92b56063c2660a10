/*
 * Prints a table of the queues returned by QueueManager.GetQueues, both for the QueueList List
 * command and as the "Queues" section of the ExportReport info dump. AddCommands must run for
 * either to exist. The table pads or truncates thread names to a common width and can sort by
 * deepest depth.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;
using static PRIRORA.UtilsLib.QueueManager;

namespace PRIRORA.Diagnostics
{
    public static class ListQueues
    {
        public static void AddCommands()
        {
            CmdLevel queueLevel = Singleton<Interp>.Instance.FindOrAddLevel("QueueList", "The Queue Lister.");

            queueLevel.AddCmd(new Cmd("List", "List all the Queues showing their depth info...", ListCmd,
                                      new OptionalArgument("limit", "Limit for name length (useful if names are long)"),
                                      new SwitchArgument('d', "depthOrder", "List the Queues in depth order.")));
            Singleton<ExportReport>.Instance.RegisterInfoAction("Queues",PrintQueues);
        }

        private static void PrintQueues()
        {
            PrintQueueList(GetQueues());
        }

        private static void ListCmd(UserArgumentValues args)
        {
            int? n = null;
            // The call's result decides whether a limit applies; otherwise n stays null and names
            // keep their full length.
            if (args.GetInt32ValueForArgument("limit", out var newLimit))
                n = newLimit;
            bool inDepthOrder = args.ArgumentIsPresent("depthOrder");
            PrintQueueList(GetQueues(), n, inDepthOrder);
        }

        private static void PrintQueueList(List<QueueInfo> queueList, int? nameLimit = null, bool inDepthOrder=false)
        {
            if (queueList.Count == 0)
            {
                Console.WriteLine("No queues.");
                return;
            }

            // Picks the queue whose thread name is longest.
            int maxNameLength = queueList.Aggregate((max, cur) => max.Queue?.ThreadName.Length > cur.Queue.ThreadName.Length ? max : cur).Queue.ThreadName.Length;
            // The limit is used only if it is below the longest name: e.g. with a longest name of
            // 20, a limit of 10 gives 10, while a limit of 30 or no limit gives 20.
            maxNameLength = nameLimit > maxNameLength ? maxNameLength : nameLimit ?? maxNameLength;
            if (inDepthOrder)
                queueList = queueList.OrderBy(q => q.Queue.DeepestDepth).ToList();

            Console.WriteLine("Idx: " + "Name:".PadRight(maxNameLength).Truncate(maxNameLength) + " Depth: Deepest:  Max: Running:");
            foreach (QueueInfo queue in queueList)
            {
                // Columns: index at width 4, the padded name, current depth at width 6, deepest at
                // width 8, then max depth at width 5 or "Inf." when unset, and running padded to
                // 8.
                Console.WriteLine(string.Format("{0,4} {1} {2,6} {3,8} ",
                                                queue.QueueIndex, queue.Queue.ThreadName.PadRight(maxNameLength).Truncate(maxNameLength), queue.Queue.CurrentDepth, queue.Queue.DeepestDepth) +
                                      string.Format("{0,5} {1}", queue.Queue.MaxDepth.HasValue ? queue.Queue.MaxDepth.Value.ToString(CultureInfo.InvariantCulture) : "Inf.", ((queue.Queue.Running) ? "True" : "False").PadRight(8)));
            }
        }
    }
}
