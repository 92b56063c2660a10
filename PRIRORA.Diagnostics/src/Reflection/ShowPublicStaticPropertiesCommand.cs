using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;

namespace PRIRORA.Diagnostics.Reflection
{
    /// <summary>
    /// Inherit from this command to have a command that shows the values of the public static properties
    /// of a type in tabulated form.
    /// </summary>
    public abstract class ShowPublicStaticPropertiesCommand
    {
        protected ShowPublicStaticPropertiesCommand(string commandName, Type staticType)
        {
            m_commandName = commandName;
            m_staticType = staticType;
        }

        /// <summary>
        /// Sorted by name so the output order does not depend on the order reflection returns
        /// properties, which is not fixed.
        /// </summary>
        private IEnumerable<PropertyNameValuePair> Properties => ReflectionHelpers.GetValuesOfPublicStaticProperties(m_staticType).OrderBy(element => element.Name);

        /// <summary>
        /// Each read of Cmd makes a new Cmd object. The property values are read each time the
        /// command runs, not when it is registered.
        /// </summary>
        public CmdBase Cmd => new Cmd(m_commandName, $@"Displays the public properties of {m_staticType}", () => { Console.WriteLine(ReflectionHelpers.TabulatePropertyValues(Properties)); });

        private readonly string m_commandName;
        private readonly Type m_staticType;
    }
}
