using System.Diagnostics;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;

namespace PRIRORA.ControlSurfaceInfo
{
   /// <summary>
   /// A singleton that provides the tile test mode assigner function, the switches selecting each test mode
   /// and the terminal commands that set the test mode.
   /// </summary>
   public class TileTestMode : Singleton<TileTestMode>
   {
      /// <summary>
      /// Creates the test mode assigner function, its switches and the terminal commands.
      /// </summary>
      public TileTestMode()
      {
         // The function starts at Off, so tiles begin out of test mode until a switch or command
         // selects another mode.
         m_testModeAssignerFunction = new TestModeAssignerFunction("TileTestMode", AssignerRegularity.Interpreted, 0, 0);
         CreateTypeSwitches(AssignerRegularity.Interpreted, 0);

         // create a local level for tile config diagnostics
         CmdLevel cmdLevelTileConfig = new CmdLevel("TEST", "Tile test mode commands");
         cmdLevelTileConfig.AddCmd(new Cmd("Off", "Disable Test Mode", TestModeOffCmd));
         cmdLevelTileConfig.AddCmd(new Cmd("Test", "Enable Interactive Test Mode", TestModeOnCmd));
         cmdLevelTileConfig.AddCmd(new Cmd("Soak", "Enable Soak Test Mode", TestModeSoakCmd));
         cmdLevelTileConfig.AddCmd(new Cmd("Mole", "Enable Whack-A-Mole Test Mode", TestModeMoleCmd));
         // add it to the "TileConfig" level
         Interp.Instance.FindOrAddLevel("TileConfig", "Tile config diagnostics").AddCmd(cmdLevelTileConfig);
      }


      /// <summary>
      /// Add to the assigner the switches that select each tile test mode.
      /// </summary>
      private void CreateTypeSwitches(AssignerRegularity regularity, int regular)
      {
         // Each switch binds one TileTestModeType value to the "TileTestMode" function; the string
         // arrays are the display names for that switch.
         new EnumToSwitch<TileTestModeType>
            ("TileTestMode", regularity, regular, 0, "TileTestOff", new string[] { "Off", }, 
            TileTestModeType.Off, null, null, true, false);
         new EnumToSwitch<TileTestModeType>
            ("TileTestMode", regularity, regular, 0, "TileTestOn",  new string[] { "Test", }, 
            TileTestModeType.TestModeInteractive, null, null, true, false);
         new EnumToSwitch<TileTestModeType>
            ("TileTestMode", regularity, regular, 0, "TileTestSoak", new string[] { "Soak", }, 
            TileTestModeType.TestModeRepeating, null, null, true, false);
         // Whack-a-mole has three alternate names so the switch can be labelled to fit the
         // available display.
         new EnumToSwitch<TileTestModeType>
            ("TileTestMode", regularity, regular, 0, "TileTestMole", new string[] { "Mole", "WhckMole", "Whack a Mole" }, 
            TileTestModeType.TestModeWhackAMole, null, null, true, false);

      }


      /// <summary>
      /// Forces the creation of the singleton instance.
      /// </summary>
      public void Init()
      { 
      }


      // the command methods on this object
      void TestModeOffCmd()
      {
         // Commands push the mode straight to the displays, the same path a network input takes,
         // so tile assignments receive it through DisplayChanged.
         m_testModeAssignerFunction?.SendToDisplays(EnumValueEventArgs<TileTestModeType>.GetEnumValueEventArgs(TileTestModeType.Off));
      }
      void TestModeOnCmd()
      {
         m_testModeAssignerFunction?.SendToDisplays(EnumValueEventArgs<TileTestModeType>.GetEnumValueEventArgs(TileTestModeType.TestModeInteractive));
      }
      void TestModeSoakCmd()
      {
         m_testModeAssignerFunction?.SendToDisplays(EnumValueEventArgs<TileTestModeType>.GetEnumValueEventArgs(TileTestModeType.TestModeRepeating));
      }
      void TestModeMoleCmd()
      {
         m_testModeAssignerFunction?.SendToDisplays(EnumValueEventArgs<TileTestModeType>.GetEnumValueEventArgs(TileTestModeType.TestModeWhackAMole));
      }



      private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TileTestMode", SourceLevels.Information);

      #region Local private class
      /// <summary>
      /// local class for the display of tile the test mode.
      /// </summary>
      private class TestModeAssignerFunction : AssignerFunction
      {
         public TestModeAssignerFunction(string name, AssignerRegularity regularity, int regular, int index) :
            base(name, regularity, regular, index,
            DisplayAs.TileTestMode, EnumValueEventArgs<TileTestModeType>.GetEnumValueEventArgs(TileTestModeType.Off),
            InputValidity.FromInputSocket, OutputValidity.FromInterpreter, DisplayUnits.Generic, LedColourType.Green, true)
         { }

         protected internal override void Input(ValueEventArgs e)
         {
            // Input of any other type is logged as an error and not forwarded, leaving the current
            // mode unchanged.
            if (e is EnumValueEventArgs<TileTestModeType> localEArgs)
            {
               s_trace.TraceEvent(TraceEventType.Information, 0, "About to apply tile test mode: {0}.", localEArgs.EnumValueName);
               SendToDisplays(localEArgs);  // uses the Interpretation to look up the EnumKeyValuePair and set the display switches
            }
            else
            {
               s_trace.TraceEvent(TraceEventType.Error, 0, "Input received value of unsupported type {0}", e.GetType());
            }
         }

      }

      #endregion

      private readonly TestModeAssignerFunction m_testModeAssignerFunction;


   }

}
