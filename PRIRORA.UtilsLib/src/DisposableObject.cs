using System;

namespace PRIRORA.UtilsLib
{
	/// <summary>
	/// Base for the dispose pattern: Dispose() calls Dispose(true) once and suppresses
	/// finalization; derived classes override Dispose(bool) and call the base.
	/// </summary>
	public abstract class DisposableObject : IDisposable
	{
		public bool IsDisposed { get; private set; }

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool canDisposeManagedResources)
		{
			IsDisposed = true;
		}
	}
}
