/*
 * Adds a "Test" command level under AssignerVariable.CmdLevel for creating named string
 * AssignerVariable instances, setting their values and listing them. Create must run before Set
 * for a given name. Each created variable prints its new value through OnValueChanged whenever it
 * reports a change.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.AssignerLib
{
    internal class AssignerVariableTest
    {
        /// <summary>
        /// Keyed by the name given to Create, and touched only by these command handlers. Creating
        /// the same name twice makes Add throw.
        /// </summary>
        private readonly Dictionary<string, AssignerVariable<string>> m_variables = new Dictionary<string, AssignerVariable<string>>();
        private void ShowCmd()
        {
            Console.WriteLine("Variables:");
            foreach (KeyValuePair<string, AssignerVariable<string>> nameValue in m_variables)
            {
                Console.WriteLine($"  Name: \"{nameValue.Value.Name}\" Value: \"{nameValue.Value.Value}\"");
            }
        }

        private void SetCmd(PRIRORA.CmdInterp.UserArgumentValues args)
        {
            args.GetValueForArgument("name", out string name);
            args.GetValueForArgument("value", out string value);

            // Only an existing variable is updated; an unknown name just prints a message.
            if (m_variables.TryGetValue(name, out AssignerVariable<string> variable))
            {
                variable.Value = value;
            }
            else
            {
                Console.WriteLine($"No variable called \"{name}\" found. Create it before setting...");
            }
        }
        private void CreateCmd(PRIRORA.CmdInterp.UserArgumentValues args)
        {
            args.GetValueForArgument("name", out string name);
            // If the optional location is missing or cannot be parsed as AssignerFunctionLocation,
            // Client is used.
            if (!args.GetEnumValueForArgument("location", out NetworkTypes.AssignerFunctionLocation location))
            {
                location = NetworkTypes.AssignerFunctionLocation.Client;
            }

            AssignerVariable<string> variable = new AssignerVariable<string>(name, location);
            Console.WriteLine($"Creating variable \"{name}\" for location {location}");
            // The handler is attached before the variable is stored, so every later change through
            // Set is printed.
            variable.OnValueChanged += OnValueChanged;
            m_variables.Add(name, variable);
        }

        private void OnValueChanged(string name, string value)
        {
            Console.WriteLine($"Variable \"{name}\" is now set to \"{value}\"");
        }

        /// <summary>
        /// Builds the level and its three commands and attaches them to AssignerVariable.CmdLevel;
        /// nothing is created until Create is run.
        /// </summary>
        public AssignerVariableTest()
        {
            var varLevel = new PRIRORA.CmdInterp.CmdLevel("Test", "Commands for testing Assigner Variable.");
            varLevel.AddCmd(new PRIRORA.CmdInterp.Cmd("Create", "Create an AssignerVariable", CreateCmd, new PRIRORA.CmdInterp.MandatoryArgument("name", "Variable name"), new PRIRORA.CmdInterp.OptionalArgument("location", "Variable location")));
            varLevel.AddCmd(new PRIRORA.CmdInterp.Cmd("Show", "Show the values of all variables we've created", ShowCmd));
            varLevel.AddCmd(new PRIRORA.CmdInterp.Cmd("Set", "Set a value for the given variabe", SetCmd, new PRIRORA.CmdInterp.MandatoryArgument("name", "Variable name"), new PRIRORA.CmdInterp.MandatoryArgument("value", "A new value for the variable")));
            AssignerVariable.CmdLevel.AddCmd(varLevel);
        }
    }
}
