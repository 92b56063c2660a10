/*
 * Registers a GenerateProtoFile command with the shared command interpreter on construction and,
 * when run, picks an exporter for the named product. With the l switch the schema body is printed
 * to the console; otherwise the exporter writes the full file, header included.
 */
using PRIRORA.UtilsLib;
using System;
using PRIRORA.CmdInterp;
using System.Collections.Generic;

namespace PRIRORA.PropertyNotification
{
    public sealed class ProtoBufManager
    {
        public ProtoBufManager()
        {
            InitCommands();
        }
        private void InitCommands()
        {
            CmdLevel proto = Singleton<Interp>.Instance.FindOrAddLevel( "ProtoBufManager", "Access to ProtoBuf Manager commands." );

            proto.AddCmd(
                new Cmd(
                    "GenerateProtoFile",
                    "Generates a product specific proto file from which c++ protobuf parsers can be built through the protoc executable. Usage: gpf [ 360 | Plugin ] (add optional -l switch to print to screen instead).",
                    GenerateProtoFileCmd,
                    new MandatoryArgument("product", "The product that you wish to generate the proto file for. Options: [ 360 | Plugin ]"),
                    new SwitchArgument('l', "list", "List the proto file to screen instead of writing to file.")
                )
            );
        }

        private void GenerateProtoFileCmd( UserArgumentValues args )
        {
            string chosenEnv;

            if ( args.GetValueForArgument( "product", out chosenEnv ) )
            {
                ProtoBufExporter exporter = null;
                // Product names are compared exactly and case-sensitively, so "plugin" is rejected
                // with the message below and nothing is generated.
                if (chosenEnv == "360")
                {
                    exporter = new Prirora360ProtoBufExporter();
                }
                else if (chosenEnv == "Plugin")
                {
                    exporter = new PluginProtoBufExporter();
                }
                else
                {
                    Console.WriteLine($"Provided product '{chosenEnv}' is not an option, please use '360' or 'Plugin'.");
                }

                if (exporter != null)
                {
                    if (args.ArgumentIsPresent("list"))
                    {
                        // GenerateProtoString omits the syntax and package lines that
                        // GenerateProtoFile adds, so the listing is not a complete proto file.
                        Console.WriteLine(exporter.GenerateProtoString());
                    }
                    else
                    {
                        exporter.GenerateProtoFile();
                    }
                }
            }
            else
            {
                // Reached only if the interpreter passes a call without the mandatory product
                // argument.
                PriroraAssert.Fail("Mandatory argument was not supplied, CMD Interpreter should've filtered this out.");
            }
        }
    }
}
