/*
 * Each AssignerVariable<T> owns a VariableControl assigned by id to the VariableFunction for its
 * name and location. The first variable created under s_functionLock makes that function if it is
 * not found locally. Setting Value sends the value as input, and the function passes it on with
 * SendToDisplays. Each VariableControl that receives it stores it in its variable's m_value, then
 * raises OnValueChanged. The setter never writes m_value itself, so Value returns only what a
 * display has delivered.
 */
using System;
using System.Threading;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// An AssignerVariable holding a T. OnValueChanged reports (name, value) each time the shared
    /// value is set, from here or from another variable of the same name.
    /// </summary>
    public class AssignerVariable<T> : AssignerVariable
    {
        /// <summary>
        /// Static in a generic type, so it is shared per closed T. The first Interlocked.Increment
        /// gives 1, the next gives 2, and so on.
        /// </summary>
        private static int s_controlIndex;
        private static readonly object s_functionLock = new object();

        private readonly VariableControl m_control;
        private T m_value;

        public AssignerVariable(string name, AssignerFunctionLocation location)
            : base(name, location)
        {
            var functionId = GetFunctionId(name, location);
            // The check and the creation happen under one lock, so two variables of the same T
            // built at once do not both create a function.
            lock (s_functionLock)
            {
                if (((IAssignerInternals)Assigner.TheAssigner).FindFunctionLocally(functionId) == null)
                {
                    _ = new VariableFunction(functionId);
                }
            }

            m_control = new VariableControl(this);
            Assigner.TheAssigner.AssignById(m_control, functionId);
        }

        public event Action<string, T> OnValueChanged;

        public T Value
        {
            get => m_value;
            set => m_control.Send(new VariableValueEventArgs(value));
        }

        private sealed class VariableValueEventArgs : ValueEventArgs
        {
            public VariableValueEventArgs(T value)
            {
                Value = value;
            }

            public T Value { get; }
        }

        private sealed class VariableFunction : AssignerFunction
        {
            /// <summary>
            /// It starts with default(T) as its value, for example 0 for int or null for a
            /// reference type.
            /// </summary>
            public VariableFunction(FunctionId functionId)
                : base(functionId, DisplayAs.Text, new VariableValueEventArgs(default))
            {
            }

            protected internal override void Input(ValueEventArgs e)
            {
                // Input of any other type, including a value of a different T, is not passed to
                // the displays.
                if (e is VariableValueEventArgs)
                {
                    SendToDisplays(e);
                }
            }
        }

        private sealed class VariableControl : AssignerControl
        {
            private readonly AssignerVariable<T> m_variable;

            public VariableControl(AssignerVariable<T> variable)
                : base("AssignerVariable." + variable.Name, AssignerRegularity.Special, 0, Interlocked.Increment(ref s_controlIndex))
            {
                m_variable = variable;
            }

            public override void Display(ValueEventArgs e)
            {
                if (e is VariableValueEventArgs variableValue)
                {
                    // Stored before the event is raised, so handlers that read Value see the new
                    // value.
                    m_variable.m_value = variableValue.Value;
                    m_variable.OnValueChanged?.Invoke(m_variable.Name, variableValue.Value);
                }
            }

            public override void Prepare(PrepareEventArgs e)
            {
            }
        }
    }
}
