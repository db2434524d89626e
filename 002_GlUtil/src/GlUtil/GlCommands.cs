/*
 * Records OpenGL fixed-function calls as objects and replays them later. Each command class
 * captures its arguments in its constructor and issues the matching GL call when Play runs, and
 * GlCommandSequence keeps commands in a list and plays them in the order they were pushed.
 * HelperBufferIntViewport is the one piece of shared state: a GlCmdGetInteger writes into it
 * during playback, and a GlCmdOrthoFromViewport pushed after it reads the same array, so the
 * projection follows whatever viewport is current at play time. Paired commands such as push and
 * pop, or begin and end, must be pushed in balanced order because nothing here checks it.
 */
namespace GlUtil
{
    using System;
    using System.Collections.Generic;
    using OpenTK.Graphics.OpenGL;

    /// <summary>
    /// Play issues the stored GL call on the current context and returns nothing.
    /// </summary>
    public interface GlCommand
    {
        void Play();
    }

    public class GlCmdPushAttrib : GlCommand
    {
        AttribMask _am;

        /// <summary>
        /// The private parameterless constructor stops callers from building the command without
        /// its mask; the other commands repeat this pattern.
        /// </summary>
        GlCmdPushAttrib() { } // not available

        public GlCmdPushAttrib(AttribMask attribMask)
        {
            _am = attribMask;
        }

        public void Play()
        {
            GL.PushAttrib(_am);
        }
    }

    public class GlCmdPopAttrib : GlCommand
    {
        public GlCmdPopAttrib() { }

        public void Play()
        {
            GL.PopAttrib();
        }
    }

    /// <summary>
    /// Implements GlCommand with an empty Play so it can sit in a sequence without effect; its real
    /// role is the four-int array that commands share by reference.
    /// </summary>
    public class HelperBufferIntViewport : GlCommand
    {
        int[] _array;

        public HelperBufferIntViewport()
        {
            // Four slots, enough for a viewport query's x, y, width and height.
            _array = new Int32[4];
        }

        /// <summary>
        /// Returns the same array on every call, so writes made through one holder are seen by
        /// every other holder.
        /// </summary>
        public int[] Values { get { return _array; } }

        public void Play() { }
    }

    public class GlCmdGetInteger : GlCommand
    {
        GetPName _pName;
        HelperBufferIntViewport _arrayBuffer;

        GlCmdGetInteger() { } // not available

        public GlCmdGetInteger(GetPName pName, HelperBufferIntViewport arrayBuffer)
        {
            _pName = pName;
            _arrayBuffer = arrayBuffer;
        }

        public void Play()
        {
            // Writes into the shared array at play time rather than at construction time; the
            // array must be large enough for what the chosen parameter returns.
            GL.GetInteger(_pName, _arrayBuffer.Values);
        }
    }

    public class GlCmdMatrixMode : GlCommand
    {
        MatrixMode _mm;

        GlCmdMatrixMode() { } // not available

        public GlCmdMatrixMode(MatrixMode mm)
        {
            _mm = mm;
        }

        public void Play()
        {
            GL.MatrixMode(_mm);
        }
    }

    public class GlCmdPushMatrix : GlCommand
    {
        public GlCmdPushMatrix() { }

        public void Play()
        {
            GL.PushMatrix();
        }
    }

    public class GlCmdPopMatrix : GlCommand
    {
        public GlCmdPopMatrix() { }

        public void Play()
        {
            GL.PopMatrix();
        }
    }

    public class GlCmdLoadIdentity : GlCommand
    {
        public GlCmdLoadIdentity() { }

        public void Play()
        {
            GL.LoadIdentity();
        }
    }

    public class GlCmdOrthoFromIndividualValues : GlCommand
    {
        double _left;
        double _right;
        double _bottom;
        double _top;
        double _zNear;
        double _zFar;

        GlCmdOrthoFromIndividualValues() { } // not available

        public GlCmdOrthoFromIndividualValues(
            double left, double right,
            double bottom, double top,
            double zNear, double zFar)
        {
            _left = left;
            _right = right;
            _bottom = bottom;
            _top = top;
            _zNear = zNear;
            _zFar = zFar;
        }

        public void Play()
        {
            GL.Ortho(_left, _right, _bottom, _top, _zNear, _zFar);
        }
    }

    public class GlCmdOrthoFromViewport : GlCommand
    {
        HelperBufferIntViewport _viewport;
        double _zNear;
        double _zFar;

        GlCmdOrthoFromViewport() { } // not available

        public GlCmdOrthoFromViewport(
            HelperBufferIntViewport viewport,
            double zNear, double zFar)
        {
            _viewport = viewport;
            _zNear = zNear;
            _zFar = zFar;
        }

        public void Play()
        {
            // Maps values [0], [2], [3] and [1] to left, right, bottom and top. For a viewport of
            // 0, 0, 800, 600 that gives left 0, right 800, bottom 600 and top 0, so y grows
            // downward with the origin at the top-left. Right is taken from the width value, which
            // matches the right edge when the viewport starts at x 0. The values are read when
            // Play runs, so the GetInteger command must play first.
            GL.Ortho(
                _viewport.Values[0], _viewport.Values[2],
                _viewport.Values[3], _viewport.Values[1],
                _zNear, _zFar
            );
        }
    }

    public class GlCmdEnable: GlCommand
    {
        EnableCap _ec;

        GlCmdEnable() { } // not available

        public GlCmdEnable(EnableCap enableCapability)
        {
            _ec = enableCapability;
        }

        public void Play()
        {
            GL.Enable(_ec);
        }
    }

    public class GlCmdDisable: GlCommand
    {
        EnableCap _ec;

        GlCmdDisable() { } // not available

        public GlCmdDisable(EnableCap enableCapability)
        {
            _ec = enableCapability;
        }

        public void Play()
        {
            GL.Disable(_ec);
        }
    }

    public class GlCmdBlendFunc: GlCommand
    {
        BlendingFactorSrc _blendingFactorSrc;
        BlendingFactorDest _blendingFactorDest;

        GlCmdBlendFunc() { } // not available

        public GlCmdBlendFunc(
            BlendingFactorSrc blendingFactorSrc,
            BlendingFactorDest blendingFactorDest)
        {
            _blendingFactorSrc = blendingFactorSrc;
            _blendingFactorDest = blendingFactorDest;
        }

        public void Play()
        {
            GL.BlendFunc(_blendingFactorSrc, _blendingFactorDest);
        }
    }

    public class GlCmdBindTexture: GlCommand
    {
        TextureTarget _textureTarget;
        Int32 _textureId;

        GlCmdBindTexture() { } // not available

        public GlCmdBindTexture(TextureTarget textureTarget, Int32 textureId)
        {
            _textureTarget = textureTarget;
            _textureId = textureId;
        }

        public void Play()
        {
            GL.BindTexture(_textureTarget, _textureId);
        }
    }

    public class GlCmdTexParameter: GlCommand
    {
        TextureTarget _textureTarget;
        TextureParameterName _textureParameterName;
        Int32 _value;

        GlCmdTexParameter() { } // not available

        public GlCmdTexParameter(TextureTarget textureTarget, TextureParameterName textureParameterName, Int32 value)
        {
            _textureTarget = textureTarget;
            _textureParameterName = textureParameterName;
            _value = value;
        }

        public void Play()
        {
            GL.TexParameter(_textureTarget, _textureParameterName, _value);
        }
    }

    public class GlCmdBegin: GlCommand
    {
        PrimitiveType _primitiveType;

        GlCmdBegin() { } // not available

        public GlCmdBegin(PrimitiveType primitiveType)
        {
            _primitiveType = primitiveType;
        }

        public void Play()
        {
            GL.Begin(_primitiveType);
        }
    }

    public class GlCmdEnd: GlCommand
    {
        public GlCmdEnd() { }

        public void Play()
        {
            GL.End();
        }
    }

    public class GlCmdTexCoord2: GlCommand
    {
        float _s;
        float _t;

        GlCmdTexCoord2() { } // not available

        public GlCmdTexCoord2(float s, float t)
        {
            _s = s;
            _t = t;
        }

        public void Play()
        {
            GL.TexCoord2(_s, _t);
        }
    }

    public class GlCmdVertex2: GlCommand
    {
        Int64 _x;
        Int64 _y;

        GlCmdVertex2() { } // not available

        public GlCmdVertex2(Int64 x, Int64 y)
        {
            _x = x;
            _y = y;
        }

        public void Play()
        {
            GL.Vertex2(_x, _y);
        }
    }

    /// <summary>
    /// Emits four textured vertices but no Begin or End, so it must be played between a GlCmdBegin
    /// for quads and a GlCmdEnd.
    /// </summary>
    public class GlCmdHelperQuadFL: GlCommand
    {
        float _s1;
        float _t1;
        float _s2;
        float _t2;
        Int64 _x1;
        Int64 _y1;
        Int64 _x2;
        Int64 _y2;

        GlCmdHelperQuadFL() { } // not available

        public GlCmdHelperQuadFL(
            float s1, float t1, float s2, float t2,
            Int64 x1, Int64 y1, Int64 x2, Int64 y2)
        {
            _s1 = s1;
            _t1 = t1;
            _s2 = s2;
            _t2 = t2;
            _x1 = x1;
            _y1 = y1;
            _x2 = x2;
            _y2 = y2;
        }

        public void Play()
        {
            // Corners go (x1,y2), (x2,y2), (x2,y1), (x1,y1), each paired with the texture
            // coordinate of the same corner. Under the y-down projection, with y1 as the top, this
            // walks bottom-left, bottom-right, top-right, top-left, and texture coordinate t1
            // lands on the top edge.
            GL.TexCoord2(_s1, _t2);
            GL.Vertex2(_x1, _y2);

            GL.TexCoord2(_s2, _t2);
            GL.Vertex2(_x2, _y2);

            GL.TexCoord2(_s2, _t1);
            GL.Vertex2(_x2, _y1);

            GL.TexCoord2(_s1, _t1);
            GL.Vertex2(_x1, _y1);
        }
    }

    /// <summary>
    /// Ordered list of commands. The list is never cleared, so a sequence can be played any number
    /// of times and replays the same calls each time.
    /// </summary>
    public class GlCommandSequence
    {
        List<GlCommand> _list;

        public GlCommandSequence()
        {
            _list = new List<GlCommand>();
        }

        public void Push(GlCommand cmd)
        {
            _list.Add(cmd);
        }

        public void Play()
        {
            // Plays in insertion order; a command that throws stops the loop, and the commands
            // after it are not issued.
            foreach(GlCommand cmd in _list)
                cmd.Play();
        }
    }
} // namespace GlUtil
