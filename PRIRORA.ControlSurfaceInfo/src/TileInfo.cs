using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;




namespace PRIRORA.ControlSurfaceInfo
{
   /// <summary>
   /// This class manages full tile configuration of a control surface app. It sets up a monitor on the Control Surface Config
   /// information and when a new tile is reported it's called back to configure.
   /// </summary>
   public class TileInfo
   {

      /// <summary>
      /// Terminal commands and the test mode singleton are set up here, before any tile list can
      /// arrive, so the test mode function exists when the first tile assignment subscribes to it.
      /// </summary>
      public TileInfo(Action<ServerLocation> foundReturningTileAction)
      {
         AddTerminalCommands();
         Singleton<TileTestMode>.Instance.Init();
         m_foundReturningTileAction = foundReturningTileAction;
      }


      // signature of delegate called to perform tile configuration after identification of tile
      public delegate TileAssignment TileAddedCallback(TileValueEventArgs tile);


      // an event raised once, when the first tile list arrives, so that other objects can install their handlers
      public event EventHandler Configure;


      /// <summary>
      /// This method is called by other object to register a method to be called when the assigner indicates 
      /// presence of a new tile of a given type. The method returns a TileAssignment object derived class which has
      /// overridden its DoAssignment method to perform the specifics of configuring the tile if need be.
      /// </summary>
      public void RegisterTileAddedCallback(TileType tileType, TileAddedCallback callback)
      {
         // Registration shares the lock with tile list handling, so a callback is never added
         // while a list is being processed.
         lock (m_addTileLock)
         {
            // The first callback registered for a tile type wins; later registrations for the same
            // type are silently ignored.
            if (!m_tileAddedCallbacks.ContainsKey(tileType))
            {
               m_tileAddedCallbacks.Add(tileType, callback);
            }
         }
      }


      /// <summary>
      /// Registers with the assigner for monitoring the indications of tiles present in the control surface.
      /// The Configure event is raised when the first tile list arrives.
      /// </summary>
      public void MonitorControlSurfaceTiles()
      {
         EventAssignerControl ControlSurfaceTilesAssignableControl = new EventAssignerControl(
            "Tile Information Monitor", AssignerRegularity.Interpreted, 0, 0);
         ControlSurfaceTilesAssignableControl.DisplayChanged += TileAdded;

         // Control room core family builds read the tile list from the audio routing backup
         // location; all others read it from the routing SCC.
         AssignerFunctionLocation location = (Options.Options.IsControlRoomCoreFamily) 
            ? AssignerFunctionLocation.AudioRoutingBackup 
            : AssignerFunctionLocation.AudioRoutingSCC;

         Assigner.TheAssigner.AssignById(ControlSurfaceTilesAssignableControl,
            new NetworkFunctionId("Tile Information", AssignerRegularity.Interpreted, 0, 0, location));
      }


      #region Private Members
      /// <summary>
      /// Handle a callback from the processor for a new Tile, start a specific thread for this.
      /// </summary>
      void TileAdded(object o, ValueEventArgs e)
      {
         // Tile lists are handled off the assigner's notification thread because callbacks and the
         // Configure event can run for a long time; the lock inside keeps lists processed one at a
         // time.
         Task.Run(() => { CheckAndAddTilesTask(e); });
      }


      private void CheckAndAddTilesTask(ValueEventArgs e)
      {
         try
         {
            ThreadManager.AddAndSetDebugName("CheckAndAddTilesTask");

            lock (m_addTileLock)
            {
               if (e is TileListValueEventArgs tileListEventArgs)
               {
                  s_trace.TraceEvent(TraceEventType.Information, 0, "CHECKING FOR TILES....");
                  // Configure is raised once, before the first list is examined, so handlers it
                  // installs can register callbacks in time for the tiles in that same list.
                  if (!m_configured)
                  {
                     // raise the Configure event to install other handlers
                     Configure?.Invoke(this, EventArgs.Empty);
                     m_configured = true;
                  }
                  bool found_returning_tile = false;
                  // A tile id that was configured before is treated as returning, and its callback
                  // is never run a second time.
                  foreach (TileValueEventArgs tile in tileListEventArgs.TileList)
                  {
                     if (!m_tilesAdded.ContainsKey(tile.TileId))
                     {
                        // this tile is not yet handled. Find a method to call
                        if (m_tileAddedCallbacks.ContainsKey(tile.TileType))
                        {

                           s_trace.TraceEvent(TraceEventType.Information, 0, "Configuring tile ID:{0} Type:{1}...",
                               tile.TileId, tile.TileType);
                           // the callback is fully responsible for interpreting this tile id and type and configuring it
                           // imperatively because it knows something with that type.
                           TileAssignment newTileAssignment = m_tileAddedCallbacks[tile.TileType](tile);
                           // A null result means the tile is left unrecorded, so it is attempted
                           // again on the next tile list.
                           if (newTileAssignment != null)
                           {
                              m_tilesAdded.Add(tile.TileId, newTileAssignment); // make sure it's not registered again
                           }
                           else
                           {
                              s_trace.TraceEvent(TraceEventType.Error, 0, "Configuring tile ID:{0} Type:{1} failed.", tile.TileId, tile.TileType);
                           }
                        }
                        else
                        {
                           // Tiles of an unregistered type are not recorded either, so a callback
                           // registered later still gets them on a later list.
                           s_trace.TraceEvent(TraceEventType.Information, 0, "No method registered to configure tile Type:{0}", tile.TileType);
                        }
                     }
                     else
                     {
                        s_trace.TraceEvent(TraceEventType.Information, 0, "Tile ID:{0} Type{1} returns.", tile.TileId, tile.TileType);
                        found_returning_tile = true;
                     }
                  }
                  // The returning tile action runs once per list, however many returning tiles it
                  // contains.
                  if (found_returning_tile)
                  {
                     m_foundReturningTileAction?.Invoke(ServerLocation.SCC);
                  }
                  s_trace.TraceEvent(TraceEventType.Information, 0, "TILE CHECKING DONE.");
               }
            }
         }
         catch (Exception x)
         {
            s_trace.TraceEvent(TraceEventType.Error, 0, "CheckAndAddTilesTask {0}", x);
            // The exception is rethrown only when the process is set to terminate on unhandled
            // exceptions; otherwise it is logged and the task ends.
            if (ProcessUtil.UnhandledExceptionsTerminateProcess)
            {
               throw;
            }
         }
         finally
         {
            // The debug name is cleared even on failure because the task runs on a pooled thread
            // that will be reused.
            ThreadManager.ClearDebugName();
         }
      }

      void AddTerminalCommands()
      {
         CmdLevel cmdLevelTileInfo = new CmdLevel("TileInfo", "Tile info diagnostics");
         cmdLevelTileInfo.AddCmd(new Cmd("MONitor", "Assign the tile monitor", MonitorCmd));
         cmdLevelTileInfo.AddCmd(new Cmd("SHOW",    "Show the tile list",      ShowCmd));
         Singleton<Interp>.Instance.AddCmd(cmdLevelTileInfo);
      }

      void MonitorCmd()
      {
         MonitorControlSurfaceTiles();
      }


      void ShowCmd()
      {
         Console.WriteLine("TileId");
         // This reads the dictionary without the lock, while a tile list task may be adding to it.
         foreach(var tile in m_tilesAdded) 
         {
            Console.WriteLine("{0,-8}", tile.Key);
         }
      }

      private static SeverityTraceSource s_trace = new SeverityTraceSource("TileInfo");

      private bool m_configured = false;

      readonly object m_addTileLock = new object();

      readonly Dictionary<int, TileAssignment> m_tilesAdded = new Dictionary<int, TileAssignment>();

      readonly Dictionary<TileType, TileAddedCallback> m_tileAddedCallbacks = new Dictionary<TileType, TileAddedCallback>();

      private readonly Action<ServerLocation> m_foundReturningTileAction;

      #endregion
   }
}
