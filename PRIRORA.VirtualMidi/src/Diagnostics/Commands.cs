/*
 * Registers a VirtualMidiPortManager command level with the singleton interpreter, holding
 * commands to create a virtual port, list created ports and send a test NoteOn. Each handler works
 * only through the VirtualMidiPortManager singleton, so ports made here share one table with ports
 * made elsewhere.
 */
using System;

using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;
using PRIRORA.MidiUtilsLib.Diagnostics;

namespace PRIRORA.VirtualMidi.Diagnostics
{
    internal class Commands
    {
        /// <summary>
        /// The manager's constructor calls this, so the commands are registered when the manager
        /// singleton is first built.
        /// </summary>
        internal void Build()
        {
            var cmdLevel = new CmdLevel(
                "VirtualMidiPortManager",
                "VirtualMidiPortManager diagnostics");

            cmdLevel.AddCmd(
                new Cmd(
                    "CreateVirtualMidiPort",
                    "Create a VirtualMidiPort",
                    CreateVirtualMidiPortCmd,
                    new MandatoryArgument("MidiPortNumber", "Port number of the virtual midi to create.")
                )
            );

            cmdLevel.AddCmd(
                new Cmd(
                    "Show",
                    "Show all the VirtualMidiPorts which have been created",
                    ShowCmd
                )
            );

            cmdLevel.AddCmd(
                new Cmd(
                    "SendNoteOn",
                    "<port> Send a NoteOn MIDI message to a port (if we created it)",
                    SendNoteOnCmd,
                    new MandatoryArgument("MidiPortNumber", "Port number of the virtual midi to create.")
                )
            );

            Singleton<Interp>.Instance.AddCmd(cmdLevel);
        }

        private static void SendNoteOnCmd(UserArgumentValues args)
        {
            // When the port number can't be read as an Int32 the command stops here with no
            // message of its own.
            if (!args.GetInt32ValueForArgument("MidiPortNumber", out int midiPortNumber))
            {
                return;
            }

            // Only ports already in the manager's table are used; this command never creates one.
            if (Singleton<VirtualMidiPortManager>.Instance.TryGetVirtualMidiPort(midiPortNumber, out IVirtualMidiPort virtualMidiPort))
            {
                if (virtualMidiPort.MidiHandler != null)
                {
                    // The message is built fresh for each call and serialised with ToBinary before
                    // being handed to the port's handler.
                    var m = new MidiUtilsLib.NoteOnMessage(1, 2, 3);
                    Console.WriteLine(string.Format("Sending message to port {0} [{1}]", virtualMidiPort, m));
                    virtualMidiPort.MidiHandler.TxMsg(m.ToBinary());
                }
                else 
                {
                    Console.WriteLine(string.Format("MidiHandler is null for port number {0}.", midiPortNumber));
                }

            }
            else 
            {
                Console.WriteLine(string.Format("MIDI port number {0} not found.", midiPortNumber));
            }
        }


        private static void CreateVirtualMidiPortCmd(UserArgumentValues args)
        {
            if (!args.GetInt32ValueForArgument("MidiPortNumber", out int midiPortNumber))
            {
                return;
            }
            // An existing port number returns the existing port unchanged, and a null result (no
            // creator set or creation failed) skips configuration through the null-conditional
            // call.
            var virtualMidiPort = Singleton<VirtualMidiPortManager>.Instance.CreateVirtualMidiPort(midiPortNumber, new VirtualMidiPortModeInhibitor());
            // The bool result is ignored, so a refused mode change leaves the port as it was
            // without any message.
            virtualMidiPort?.TryConfigurePort(MidiUtilsLib.MidiPortMode.In, new DiagnosticMidiInterface());
        }


        private static void ShowCmd()
        {
            // -1 means no port was named and every port is listed; a trailing integer limits
            // output to that port, e.g. "Show 3" prints only port 3.
            int whichPort = -1;
            if (!Singleton<Interp>.Instance.EndOfLine())
            {
                Singleton<Interp>.Instance.GetInt(ref whichPort);
            }

            var ports = Singleton<VirtualMidiPortManager>.Instance.GetVirtualMidiPorts();
            // The count covers all ports in the copy, even when the listing is filtered to one.
            Console.WriteLine(string.Format("There are {0} virtual MIDI ports:", ports.Count));
            foreach (var port in ports)
            {
                if (whichPort == -1 || whichPort == port.Key)
                {
                    Console.WriteLine(string.Format("  Port number {0}", port.Key));
                    port.Value.Show("    ");
                }
                
            }
        }
    }
}
