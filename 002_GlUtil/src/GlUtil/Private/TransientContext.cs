/*
 * Internal value type holding one unsigned counter, refCount, which starts at zero.
 */
namespace GlUtil.Private
{
    using System;
    using OpenTK.Graphics.OpenGL;

    internal struct TransientContext
    {
        internal UInt32 refCount;
    }
} // namespace GlUtil.Private
