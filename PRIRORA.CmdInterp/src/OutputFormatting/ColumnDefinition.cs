/*
 * Describes one output column for elements of type T as a header text and a delegate that reads
 * the cell value from an element. The two Build factories wrap a caller's selector. The wrapper
 * returns a default value, without calling the selector, when a component is missing or the
 * element is not of the wanted subtype. Tabulator reads Header and ValueSelector from each column.
 */
using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.CmdInterp.OutputFormatting
{
    public class ColumnDefinition<T>
    {
        /// <summary>
        /// A selector may return null; Tabulator prints null as an empty cell.
        /// </summary>
        public delegate object SelectValue(T element);

        public ColumnDefinition(string header, SelectValue valueSelector)
        {
            PriroraAssert.Assert(header != null, "ColumnDefinition: header must not be null!");
            PriroraAssert.Assert(valueSelector != null, "ColumnDefinition: valueSelector must not be null!");

            m_header = header;
            m_valueSelector = valueSelector;
        }

        public string Header
        {
            get
            {
                PriroraAssert.Assert(m_header != null, "ColumnDefinition.Header: m_header should not be null!");
                return m_header;
            }
        }

        public SelectValue ValueSelector
        {
            get
            {
                PriroraAssert.Assert(m_valueSelector != null, "ColumnDefinition.ValueSelector: m_valueSelector should not be null!");
                return m_valueSelector;
            }
        }

        /// <summary>
        /// Reads a value in two steps: getComponent picks a sub-object from the element, and
        /// selectValueFromComponent reads the value from that sub-object. If the sub-object is
        /// null, the column shows defaultValue instead of calling the second delegate on null.
        /// </summary>
        public static ColumnDefinition<T> Build<TComponent>(string header, Func<T, TComponent> getComponent, Func<TComponent, object> selectValueFromComponent, object defaultValue = null) where TComponent : class
        {
            PriroraAssert.Assert(header != null, "ColumnDefinition.Build: header must not be null!");
            PriroraAssert.Assert(getComponent != null, "ColumnDefinition.Build: getComponent must not be null!");
            PriroraAssert.Assert(selectValueFromComponent != null, "ColumnDefinition.Build: selectValueFromComponent must not be null!");

            // The lambda captures both delegates and defaultValue, so they run for each element
            // when the table is built, not when Build runs.
            return new ColumnDefinition<T>(header, element =>
            {
                var component = getComponent(element);
                return component == null ? defaultValue : selectValueFromComponent(component);
            });
        }

        public static ColumnDefinition<T> Build<TCast>(string header, Func<TCast, object> selectValueFromCast, object defaultValue = null) where TCast : class
        {
            // elements are not TCast instances, but maybe instances of types derived from TCast
            // if so, we will cast element to TCast and proceed with the selectValueFromCast delegate

            PriroraAssert.Assert(header != null, "ColumnDefinition.Build: header must not be null!");
            PriroraAssert.Assert(selectValueFromCast != null, "ColumnDefinition.Build: selectValueFromComponent must not be null!");

            // The as-cast gives null both for elements of another type and for null elements, and
            // both cases show defaultValue.
            var result = new ColumnDefinition<T>(header, element =>
            {
                var cast = element as TCast;
                return cast == null ? defaultValue : selectValueFromCast(cast);
            });

            PriroraAssert.Assert(result != null, "ColumnDefinition.Build: result should not be null!");
            return result;
        }

        private readonly string m_header;
        private readonly SelectValue m_valueSelector;
    }
}
