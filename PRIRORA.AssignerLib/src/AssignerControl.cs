using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// A control known to the Assigner: registered under its id while it lives, so it can be
    /// assigned by id, and deregistered when disposed.
    /// </summary>
    public abstract class AssignerControl : AssignableControl, IDisposable
    {
        private bool m_disposed;

        protected AssignerControl(string name, AssignerRegularity regularity, int regular = 0, int index = 0)
            : this(new ControlId(name, regularity, regular, index))
        {
        }

        protected AssignerControl(ControlId id)
            : base(id)
        {
            Assigner.TheAssigner.RegisterControl(this);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources && !m_disposed)
            {
                m_disposed = true;
                Unassign();
                Assigner.TheAssigner.DeregisterControl(this);
            }
        }
    }
}
