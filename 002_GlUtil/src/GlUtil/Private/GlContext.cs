/*
 * Keeps a per-thread reference count for a transient context: each acquire adds one, and each
 * release takes one away and clears the context when the count reaches zero.
 */
using System;
using System.Threading;

namespace GlUtil.Private
{
	class GlContext
	{
		/// <summary>
		/// ThreadStatic gives each thread its own value, and since this is a nullable struct, each
		/// change is made on a copy and stored back.
		/// </summary>
		[ThreadStatic]
		static TransientContext? transientContext;
		
		internal static void AcquireTransientContext()
		{
			lock (Globals.mutex) // the transient context is not overloadable
			{
				if (transientContext == null) { transientContext = new TransientContext(); }
				TransientContext context = transientContext.Value;
				context.refCount++;
				transientContext = context;
			}
		}
		
		internal static void ReleaseTransientContext()
		{
			lock (Globals.mutex) // the transient context is not overloadable
			{
				// Releasing with nothing acquired on this thread throws.
				if (transientContext == null) { throw new AbandonedMutexException(); }
				TransientContext context = transientContext.Value;
				context.refCount--;
				transientContext = context;
				if (transientContext.Value.refCount == 0)
				{
					transientContext = null;
				}
			}
		}
	}
}
