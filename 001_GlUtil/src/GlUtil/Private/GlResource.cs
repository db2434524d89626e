/*
 * Wraps the acquire/release pair in an IDisposable, so a using block takes the transient context
 * on construction and releases it when the block ends.
 */
using System;

namespace GlUtil.Private {
    internal class GlResource {
        public GlResource() {
        }

        public class TransientContextLock : IDisposable {
            public TransientContextLock() {
                GlContext.AcquireTransientContext();
            }

            public void Dispose() {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            protected virtual void Dispose(bool disposing) {
                // The flag makes repeated Dispose calls release only once; when disposing is
                // false, the object is only marked as disposed and no release happens.
                if(!this._disposed) {
                    if(disposing) {
                        GlContext.ReleaseTransientContext();
                    }
                    this._disposed = true;
                }
            }

            private bool _disposed = false;
        }
    }
}
