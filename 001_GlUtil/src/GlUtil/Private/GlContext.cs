/*
 * Keeps a per-thread use count for a transient context, stored as a nullable struct in a
 * thread-static field and changed under the shared Globals.mutex lock. AcquireTransientContext
 * creates the entry on first use and increments the count. ReleaseTransientContext decrements it
 * and clears the field at zero, so each acquire must be matched by one release on the same thread.
 */
using System;
using System.Threading;

using OpenTK;
using OpenTK.Graphics;
using OpenTK.Platform.Windows;
using OpenTK.Graphics.OpenGL;
using GlUtil.Private;

namespace GlUtil.Private {
    internal class GlContext {
        public GlContext() {
        }

        internal static void AcquireTransientContext() {
            lock(Globals.mutex) {
                if(transientContext == null) {
                    transientContext = new TransientContext();
                }
                // Nullable<T>.Value returns a copy of the struct, so the count is changed on the
                // local and written back to the field.
                TransientContext context = transientContext.Value;
                ++context.refCount;
                transientContext = context;
            }
        }

        internal static void ReleaseTransientContext() {
            lock(Globals.mutex) {
                // A release with no prior acquire on this thread throws here.
                if(transientContext == null)
                    throw new AbandonedMutexException();
                TransientContext context = transientContext.Value;
                --context.refCount;
                transientContext = context;
                if(transientContext.Value.refCount == 0)
                    transientContext = null;
            }

        }

        [ThreadStatic]
        static TransientContext? transientContext = null;
    }
}
