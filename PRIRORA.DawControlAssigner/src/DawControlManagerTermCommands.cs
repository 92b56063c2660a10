/*
 * Registers a "DAWcontrol" level with the terminal interpreter that holds three diagnostic
 * commands. ShowAll lists every DAW port. ShowPort prints the type and the master or extender role
 * of one port. BodgePort sets a port's DAW type by hand. All three read or change state only
 * through the DawControlManager passed to the constructor.
 */
#nullable enable

using System;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControlAssigner
{
  public class DawControlManagerTermCommands
  {
    public DawControlManagerTermCommands(DawControlManager manager)
    {
      m_manager = manager;
      MakeTerminalCommands();
    }

    private void MakeTerminalCommands()
    {
      var dawControlLevel = new CmdLevel("DAWcontrol", "DAW Control diagnostics");

      dawControlLevel.AddCmd(
        new Cmd(
          "ShowAll",
          "Shows info for all DAW ports",
          ShowAllPorts
        )
      );

      dawControlLevel.AddCmd(
        new Cmd(
          "ShowPort",
          "Shows status info for a given IpMidi port",
          ShowPortCmd,
          new Argument[]
          {
            new MandatoryArgument(
              "portNumber",
              "1-based MIDI port number"
            ),
          }
        )
      );

      dawControlLevel.AddCmd(
        new Cmd(
          "BodgePort",
          "Bodges DAW type for a given IpMidi port",
          BodgePortCmd,
          new Argument[]
          {
            new MandatoryArgument(
              "portNumber",
              "1-based MIDI port number"
            ),
            new MandatoryArgument(
              "DawType",
              "Daw Type"
            ),
          }
        )
      );

      // Registered with the process-wide interpreter singleton, so commands are available as soon
      // as this object is built.
      Singleton<Interp>.Instance.AddCmd(dawControlLevel);
    }

    private void ShowPortCmd(UserArgumentValues args)
    {
      args.GetInt32ValueForArgument("portNumber", out var portNum);
      // The range is checked before the lookup because GetDawPortType indexes its map directly.
      if (portNum < AssignerRegularityHelper.Min(AssignerRegularity.Daw) ||
        portNum > AssignerRegularityHelper.Max(AssignerRegularity.Daw))
      {
        Console.WriteLine($"Invalid MIDI port number {portNum}, valid range is {AssignerRegularityHelper.Min(AssignerRegularity.Daw)}..{AssignerRegularityHelper.Max(AssignerRegularity.Daw)}.");
        return;
      }

      var dawType = m_manager.GetDawPortType(portNum);
      Console.WriteLine($"Port {portNum} currently set to protocol {dawType.ToDescription()} [{(m_manager.GetIsMasterPort(portNum)? "Master" : "Extender")}].");
    }

    private void BodgePortCmd(UserArgumentValues args)
    {
      args.GetInt32ValueForArgument("portNumber", out var portNum);
      if (portNum < AssignerRegularityHelper.Min(AssignerRegularity.Daw) ||
        portNum > AssignerRegularityHelper.Max(AssignerRegularity.Daw))
      {
        Console.WriteLine($"Invalid MIDI port number {portNum}, valid range is {AssignerRegularityHelper.Min(AssignerRegularity.Daw)}..{AssignerRegularityHelper.Max(AssignerRegularity.Daw)}.");
        return;
      }

      // The type is applied only when the argument parses as a DawType; otherwise the command
      // prints nothing. Handshaking uses the manager's default.
      if (args.GetEnumValueForArgument<DawType>("DawType", out var dawType))
      {
        m_manager.SetPortDawType(portNum, dawType, DawControlManager.UseHandshakingDefaultValue);
      }
    }

    private void ShowAllPorts()
    {
      for (var portNum = AssignerRegularityHelper.Min(AssignerRegularity.Daw);
        portNum <= AssignerRegularityHelper.Max(AssignerRegularity.Daw);
        ++portNum)
      {
        var dawType = m_manager.GetDawPortType(portNum);
        // Unknown ports print no master or extender label.
        var directionality = dawType == DawType.Unknown? "" : m_manager.GetIsMasterPort(portNum)? "Master" : "Extender";
        Console.WriteLine($"Port {portNum} currently using protocol {dawType.ToDescription()} {directionality}");
      }
    }

    private readonly DawControlManager m_manager;
  }
}
