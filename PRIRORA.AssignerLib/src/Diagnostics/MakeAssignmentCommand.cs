/*
 * Defines the MakeAssignment command. Its handler reads eight mandatory arguments, four for a
 * control id and four for a function id (name, regularity, regular, index). It then builds both
 * ids, prints them and asks the shared Assigner to assign the control to the function by id.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.Diagnostics
{
    /// <summary>
    /// Assigns a control to a function, both named by their ids as typed (quote names with
    /// spaces).
    /// </summary>
    public class MakeAssignmentCommand
    {
        public MakeAssignmentCommand()
        {
            // The arguments are declared in the order they are typed, the control's four and then
            // the function's four, for example: MakeAssignment Fader Special 0 1 Gain Special 0 1.
            Cmd = new Cmd("MakeAssignment", "<control id> <function id> Assign a control to a function by id", MakeAssignmentCmd,
                new MandatoryArgument("control name", "Control name"),
                new MandatoryArgument("control regularity", "Control regularity"),
                new MandatoryArgument("control regular", "Control regular"),
                new MandatoryArgument("control index", "Control index"),
                new MandatoryArgument("function name", "Function name"),
                new MandatoryArgument("function regularity", "Function regularity"),
                new MandatoryArgument("function regular", "Function regular"),
                new MandatoryArgument("function index", "Function index"));
        }

        public Cmd Cmd { get; }

        private static void MakeAssignmentCmd(UserArgumentValues args)
        {
            args.GetValueForArgument("control name", out string controlName);
            args.GetEnumValueForArgument("control regularity", out AssignerRegularity controlRegularity);
            args.GetInt32ValueForArgument("control regular", out int controlRegular);
            args.GetInt32ValueForArgument("control index", out int controlIndex);
            args.GetValueForArgument("function name", out string functionName);
            args.GetEnumValueForArgument("function regularity", out AssignerRegularity functionRegularity);
            args.GetInt32ValueForArgument("function regular", out int functionRegular);
            args.GetInt32ValueForArgument("function index", out int functionIndex);

            // The ids are built from the values as read. The message is printed before AssignById,
            // so it still appears if the assignment throws.
            var controlId = new ControlId(controlName, controlRegularity, controlRegular, controlIndex);
            var functionId = new FunctionId(functionName, functionRegularity, functionRegular, functionIndex);
            Console.WriteLine($"Assigning control [{controlId}] to function [{functionId}]");
            Assigner.TheAssigner.AssignById(controlId, functionId);
        }
    }
}
