/*
 * Registers a "DAWcontrol" command level with the singleton interpreter while this object is being
 * constructed. The level holds three diagnostic commands. ShowAll and ShowPort print each port's
 * DawType and master or extender role from the manager. BodgePort calls SetPortDawType with
 * handshaking on. The port commands check the number against the DawPortNumber range before
 * calling the manager.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl.Assigner
{
    public class DawControlManagerTermCommands
    {
        private readonly DawControlManager m_manager;

        public DawControlManagerTermCommands(DawControlManager manager)
        {
            m_manager = manager;
            // The commands become available as soon as this object exists, and they call into the
            // manager passed in.
            MakeTerminalCommands();
        }



        private void MakeTerminalCommands()
        {
            CmdInterp.CmdLevel cmdLevel = new CmdLevel("DAWcontrol", "DAW Control diagnostics");

            cmdLevel.AddCmd(new Cmd("ShowAll", "Shows info for all DAW ports", ShowAllPorts));

            // The argument text says the port is 1-based, but the actual check is against the
            // DawPortNumber regularity range.
            cmdLevel.AddCmd(new Cmd("ShowPort", "Shows status info for a given IpMidi port", ShowPortCmd,
                new MandatoryArgument("portNumber", "1-based MIDI port number")));

            cmdLevel.AddCmd(new Cmd("BodgePort", "Bodges DAW type for a given IpMidi port", BodgePortCmd,
                new MandatoryArgument("portNumber", "1-based MIDI port number"),
                new MandatoryArgument("DawType", "Daw Type")));

            Singleton<Interp>.Instance.AddCmd(cmdLevel);
        }

        private void ShowPortCmd(UserArgumentValues args)
        {
            args.GetInt32ValueForArgument("portNumber", out int portNumber);

            // Checked here because GetDawPortType indexes its map without validating the port.
            if (portNumber < AssignerRegularityHelper.Min(AssignerRegularity.DawPortNumber) ||
                portNumber > AssignerRegularityHelper.Max(AssignerRegularity.DawPortNumber))
            {
                Console.WriteLine($"Invalid MIDI port number {portNumber}, valid range is {AssignerRegularityHelper.Min(AssignerRegularity.DawPortNumber)}..{AssignerRegularityHelper.Max(AssignerRegularity.DawPortNumber)}.");
                return;
            }

            DawType currentDawType = m_manager.GetDawPortType(portNumber);

            Console.WriteLine($"Port {portNumber} currently set to protocol {currentDawType.ToDescription()} [{(m_manager.GetIsMasterPort(portNumber)? "Master" : "Extender")}].");
        }

        private void BodgePortCmd(UserArgumentValues args)
        {
            args.GetInt32ValueForArgument("portNumber", out int portNumber);

            if (portNumber < AssignerRegularityHelper.Min(AssignerRegularity.DawPortNumber) ||
                portNumber > AssignerRegularityHelper.Max(AssignerRegularity.DawPortNumber))
            {
                Console.WriteLine($"Invalid MIDI port number {portNumber}, valid range is {AssignerRegularityHelper.Min(AssignerRegularity.DawPortNumber)}..{AssignerRegularityHelper.Max(AssignerRegularity.DawPortNumber)}.");
                return;
            }

            // The type is applied only when the argument parses as a DawType, and handshaking is
            // always turned on.
            if (args.GetEnumValueForArgument("DawType", out DawType dawType))
                m_manager.SetPortDawType(portNumber, dawType, useHandshaking: true);
        }

        /// <summary>
        /// Lists every port in the range. The master or extender label is left out for ports whose
        /// type is Unset.
        /// </summary>
        private void ShowAllPorts()
        {
            for (int portNum = AssignerRegularityHelper.Min(AssignerRegularity.DawPortNumber);
                        portNum <= AssignerRegularityHelper.Max(AssignerRegularity.DawPortNumber);
                        portNum++)
            {
                var portDawType = m_manager.GetDawPortType(portNum);
                var config = portDawType != DawType.Unset
                    ? (m_manager.GetIsMasterPort(portNum)? "Master" : "Extender")
                    : "";

                Console.WriteLine($"Port {portNum} currently using protocol {portDawType.ToDescription()} {config}");
            }
        }
    }
}
