/*
 * TransientContextLock acquires the transient context when it is constructed and releases it in
 * Dispose, so it is meant for using blocks; a second Dispose does nothing.
 */
using System;

namespace GlUtil.Private
{
	class GlResource
	{
		public class TransientContextLock : IDisposable
		{
			bool _disposed;

			public TransientContextLock()
			{
				GlContext.AcquireTransientContext();
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			protected virtual void Dispose(bool disposing)
			{
				if (_disposed) return;
				
				if (disposing)
				{
					GlContext.ReleaseTransientContext();
				}
				_disposed = true;
			}
		}
	}
}
