using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PRIRORA.CmdInterp.OutputFormatting;

namespace PRIRORA.Diagnostics.Reflection
{
    /// <summary>
    /// Helper functions for dealing with reflection.
    /// </summary>
    public static class ReflectionHelpers
    {
        /// <summary>
        /// Gets all of the public static properties of a type and returns a collection of name/value pairs.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>The pairs.</returns>
        public static IEnumerable<PropertyNameValuePair> GetValuesOfPublicStaticProperties(Type type)
        {
            // Each property getter runs when the sequence is enumerated, not when this method is
            // called, and a getter that throws stops the enumeration.
            return type.GetProperties(BindingFlags.Static | BindingFlags.Public)
                .Select(propertyInfo => new PropertyNameValuePair { Name = propertyInfo.Name, Value = propertyInfo.GetValue(null) });
        }

        /// <summary>
        /// Tabulates the given properties.
        /// </summary>
        /// <param name="properties">The properties.</param>
        /// <returns>The properties tabulated.</returns>
        public static string TabulatePropertyValues(IEnumerable<PropertyNameValuePair> properties)
        {
            // The value column uses ValueForDisplay, so multi-line values keep each row to one
            // line.
            using (var tabulator = new Tabulator<PropertyNameValuePair>(
                new ColumnDefinition<PropertyNameValuePair>("name", element => element.Name),
                new ColumnDefinition<PropertyNameValuePair>("value", element => element.ValueForDisplay)
            ))
            {
                // The properties are enumerated here, inside the using block, so the getters run
                // while the tabulator is alive.
                return tabulator.Tabulate(properties, false);
            }
        }
    }
}
