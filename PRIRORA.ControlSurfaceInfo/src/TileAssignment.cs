using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using Options;
using PRIRORA.Severity;

namespace PRIRORA.ControlSurfaceInfo
{
   /// <summary>
   /// Each derived tile assignment subscribes to the shared "TileTestMode" function at
   /// construction, so every configured tile follows the same test mode switch independently.
   /// </summary>
   public abstract class TileAssignment
   {


      /// <summary>
      /// Creates the new instance of this class which manages the assignment.
      /// </summary>
      /// <param name="tileId">The identifier assigned to this tile runtime configuration.</param>
      protected TileAssignment(int tileId)
      {
         m_tileId = tileId;

         EventAssignerControl AssignableToTestMode = new EventAssignerControl("TileAssignment Test Mode Monitor",
            AssignerRegularity.Interpreted, 0, tileId);
         AssignableToTestMode.DisplayChanged += TestModeChanged;
         // Control room core family builds take the test mode from the audio routing backup
         // location; all others take it from the control surface.
         AssignerFunctionLocation location = (Options.Options.IsControlRoomCoreFamily) 
            ? AssignerFunctionLocation.AudioRoutingBackup 
            : AssignerFunctionLocation.ControlSurface;

         Assigner.TheAssigner.AssignById(AssignableToTestMode,
            new NetworkFunctionId("TileTestMode", AssignerRegularity.Interpreted, 0, 0, location));
      }


      /// <summary>
      /// Responds to changes in the tile test mode.
      /// </summary>
      private void TestModeChanged(object o, ValueEventArgs e)
      {
         // Values of any other event argument type are ignored, so the test mode state changes
         // only on a TileTestModeType value.
         if (e is EnumValueEventArgs<TileTestModeType>  enumEventArgs)
         {
            // if in test mode is requested
            bool requestedInTestMode = (TileTestModeType.Off != enumEventArgs.EnumValue); 
            // if the request is different from the state
            if (requestedInTestMode != InTestMode)
            {
               // make the state match the request for test mode
               InTestMode = requestedInTestMode;

               // The tile id is logged as four hex digits, e.g. tile 26 appears as 0x001a.
               s_trace.TraceEvent(TraceEventType.Information, $"Tile 0x{m_tileId:x4} going {(requestedInTestMode ? "into" : "out of")} test mode.");

               // this function must implement new assignment behaviors respecting the new mode
               DoAssignment(); 
            }
         }
      }


      /// <summary>
      /// Derived classes must implement their unique specification for the assignment of control surface functions.
      /// </summary>
      protected abstract void DoAssignment();


      /// <summary>
      /// Queries whether this tile's configuration is in test mode.
      /// </summary>
      protected bool InTestMode { get; private set; } = false;


      static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TileAssignment", SourceLevels.Information);


      private readonly int m_tileId;
   }

}
