/*
 * Records fixed-function OpenGL calls made through OpenTK as objects, so a drawing sequence can be
 * built once and replayed. Each command class takes its arguments in the constructor and issues
 * one GL call, or a fixed group of calls, when Play runs. GlCommandSequence keeps commands in push
 * order and plays them in that order. HelperBufferIntViewport is a shared four-int buffer:
 * GlCmdGetInteger fills it during playback and GlCmdOrthoFromViewport reads it later in the same
 * playback, so the query command must be pushed before the ortho command.
 */
using System.Collections.Generic;

namespace GlUtil {
	public interface GlCommand {
		void Play();
	}

	/// <summary>
	/// Pushes the attribute groups selected by the mask onto GL's attribute stack; a matching
	/// GlCmdPopAttrib later in the sequence restores them.
	/// </summary>
	public class GlCmdPushAttrib : GlCommand {
		private OpenTK.Graphics.OpenGL.AttribMask _am;
		private GlCmdPushAttrib () {}
		public GlCmdPushAttrib (OpenTK.Graphics.OpenGL.AttribMask attribMask) { _am = attribMask; }
        public void Play() {
			OpenTK.Graphics.OpenGL.GL.PushAttrib(_am);
		}
	}
	public class GlCmdPopAttrib : GlCommand {
		public GlCmdPopAttrib () {}
		public void Play() {
			OpenTK.Graphics.OpenGL.GL.PopAttrib();
		}
	}
	/// <summary>
	/// Playing it does nothing; it implements GlCommand but serves as storage. Values returns the
	/// same array on every call, so a write made through one command is seen by every command
	/// holding this instance.
	/// </summary>
	public class HelperBufferIntViewport : GlCommand {
		private int[] _array;
		public HelperBufferIntViewport () { _array = new int[4]; }
		public int[] Values { get { return _array; } }
		public void Play() {}
	}
	/// <summary>
	/// Values are read into the buffer at play time, not at construction, so each playback
	/// refreshes them from the current GL state. The buffer holds four ints, which fits a viewport
	/// query of x, y, width and height.
	/// </summary>
	public class GlCmdGetInteger : GlCommand {
		private OpenTK.Graphics.OpenGL.GetPName _pName;
		private HelperBufferIntViewport _arrayBuffer;
		private GlCmdGetInteger () {}
		public GlCmdGetInteger (OpenTK.Graphics.OpenGL.GetPName pName, HelperBufferIntViewport arrayBuffer) { 
			_pName = pName;
			_arrayBuffer = arrayBuffer;
		}
		public void Play() {
			OpenTK.Graphics.OpenGL.GL.GetInteger(_pName,_arrayBuffer.Values);
		}
	}

	public class GlCmdMatrixMode : GlCommand {
		private OpenTK.Graphics.OpenGL.MatrixMode _mm;
		private GlCmdMatrixMode () {}
		public GlCmdMatrixMode (OpenTK.Graphics.OpenGL.MatrixMode mm) { _mm = mm; }
		public void Play() {
			OpenTK.Graphics.OpenGL.GL.MatrixMode(_mm);
		}
	}

	public class GlCmdPushMatrix : GlCommand {
		public GlCmdPushMatrix () {}
		public void Play() {
			OpenTK.Graphics.OpenGL.GL.PushMatrix();
		}
	}

	public class GlCmdPopMatrix : GlCommand {
		public GlCmdPopMatrix () {}
		public void Play() {
			OpenTK.Graphics.OpenGL.GL.PopMatrix();
		}
	}

	public class GlCmdLoadIdentity : GlCommand {
		public GlCmdLoadIdentity () {}
		public void Play() {
			OpenTK.Graphics.OpenGL.GL.LoadIdentity();
		}
	}

	public class GlCmdOrthoFromIndividualValues : GlCommand {
		private double _left;
		private double _right;
		private double _bottom;
		private double _top;
		private double _zNear;
		private double _zFar;
		private GlCmdOrthoFromIndividualValues () {}
        public GlCmdOrthoFromIndividualValues (double left, double right, double bottom, double top, double zNear, double zFar) { 
			_left = left; _right = right; _bottom = bottom; _top = top;
			_zNear = zNear; _zFar = zFar;
		}
        public void Play() {
			OpenTK.Graphics.OpenGL.GL.Ortho(_left,_right,_bottom,_top,_zNear,_zFar);
		}
	}

	/// <summary>
	/// Reads the buffer at play time as x, y, width and height, and passes left = x, right = width,
	/// bottom = height, top = y. For a viewport of 0, 0, 800, 600 this gives Ortho(0, 800, 600, 0),
	/// so one unit is one pixel and y grows downward from the top edge.
	/// </summary>
	public class GlCmdOrthoFromViewport : GlCommand {
		private HelperBufferIntViewport _viewport;
		private double _zNear;
		private double _zFar;
		private GlCmdOrthoFromViewport () {}
		public GlCmdOrthoFromViewport (HelperBufferIntViewport viewport, double zNear, double zFar) { 
			_viewport = viewport;
			_zNear = zNear; _zFar = zFar;
		}
		public void Play() {
			OpenTK.Graphics.OpenGL.GL.Ortho(_viewport.Values[0],_viewport.Values[2],_viewport.Values[3],_viewport.Values[1],
				_zNear,_zFar);
		}
	}

	public class GlCmdEnable : GlCommand {
		private OpenTK.Graphics.OpenGL.EnableCap _ec;
		private GlCmdEnable () {}
		public GlCmdEnable (OpenTK.Graphics.OpenGL.EnableCap enableCapability) { _ec = enableCapability; }
        public void Play() {
			OpenTK.Graphics.OpenGL.GL.Enable(_ec);
		}
	}

	public class GlCmdDisable : GlCommand {
		private OpenTK.Graphics.OpenGL.EnableCap _ec;
		private GlCmdDisable () {}
		public GlCmdDisable (OpenTK.Graphics.OpenGL.EnableCap enableCapability) { _ec = enableCapability; }
        public void Play() {
			OpenTK.Graphics.OpenGL.GL.Disable(_ec);
		}
	}

	public class GlCmdBlendFunc : GlCommand {
		private OpenTK.Graphics.OpenGL.BlendingFactorSrc _blendingFactorSrc;
		private OpenTK.Graphics.OpenGL.BlendingFactorDest _blendingFactorDest;
		private GlCmdBlendFunc () {}
		public GlCmdBlendFunc (OpenTK.Graphics.OpenGL.BlendingFactorSrc blendingFactorSrc,
			OpenTK.Graphics.OpenGL.BlendingFactorDest blendingFactorDest) {
				_blendingFactorSrc = blendingFactorSrc;
				_blendingFactorDest = blendingFactorDest;
		}
		public void Play() {
			OpenTK.Graphics.OpenGL.GL.BlendFunc(_blendingFactorSrc,_blendingFactorDest);
		}
	}

	public class GlCmdBindTexture : GlCommand {
		private OpenTK.Graphics.OpenGL.TextureTarget _textureTarget;
		private int _textureId;
		private GlCmdBindTexture () {}
		public GlCmdBindTexture (OpenTK.Graphics.OpenGL.TextureTarget textureTarget, int textureId) {
			_textureTarget = textureTarget;
			_textureId = textureId;
		}
		public void Play() {
			OpenTK.Graphics.OpenGL.GL.BindTexture(_textureTarget,_textureId);
		}
    }

	public class GlCmdTexParameter : GlCommand {
		private OpenTK.Graphics.OpenGL.TextureTarget _textureTarget;
		private OpenTK.Graphics.OpenGL.TextureParameterName _textureParameterName;
		private int _value;
		private GlCmdTexParameter () {}
		public GlCmdTexParameter (OpenTK.Graphics.OpenGL.TextureTarget textureTarget, 
			OpenTK.Graphics.OpenGL.TextureParameterName textureParameterName, int value) {
				_textureTarget = textureTarget;
				_textureParameterName = textureParameterName;
				_value = value;
		}
		public void Play() {
			OpenTK.Graphics.OpenGL.GL.TexParameter(_textureTarget,_textureParameterName,_value);
		}
	}

	public class GlCmdBegin : GlCommand {
		private OpenTK.Graphics.OpenGL.PrimitiveType _primitiveType;
		private GlCmdBegin () { }
		public GlCmdBegin (OpenTK.Graphics.OpenGL.PrimitiveType primitiveType) { _primitiveType = primitiveType; }
		public void Play() {
			OpenTK.Graphics.OpenGL.GL.Begin(_primitiveType);
		}
	}

	public class GlCmdEnd : GlCommand {
		public GlCmdEnd () {}
		public void Play() {
			OpenTK.Graphics.OpenGL.GL.End();
		}
	}

	public class GlCmdTexCoord2 : GlCommand {
		private float _s;
		private float _t;
		private GlCmdTexCoord2 () {}
		public GlCmdTexCoord2 (float s, float t) { _s = s; _t = t; }
		public void Play() {
			OpenTK.Graphics.OpenGL.GL.TexCoord2(_s,_t);
		}
	}

	/// <summary>
	/// Coordinates are stored as long and cast to float when played; a float holds integers exactly
	/// only up to 2^24 in magnitude, so larger positions are rounded.
	/// </summary>
	public class GlCmdVertex2 : GlCommand {
		private long _x;
		private long _y;
		private GlCmdVertex2 () {}
		public GlCmdVertex2 (long x, long y) { _x = x; _y = y; }
		public void Play() {
			OpenTK.Graphics.OpenGL.GL.Vertex2((float)_x,(float)_y);
		}
	}

	/// <summary>
	/// Emits one textured quad as four texture-coordinate and vertex pairs without Begin or End, so
	/// it must be played between GlCmdBegin and GlCmdEnd. Corners go (x1,y2), (x2,y2), (x2,y1),
	/// (x1,y1), each paired with the texture corner on the same sides: s1 and s2 follow x1 and x2,
	/// t1 and t2 follow y1 and y2.
	/// </summary>
	public class GlCmdHelperQuadFL : GlCommand {
		private float _s1;
		private float _t1;
		private float _s2;
		private float _t2;
		private long _x1;
		private long _y1;
		private long _x2;
		private long _y2;
		private GlCmdHelperQuadFL () {}
		public GlCmdHelperQuadFL (float s1, float t1, float s2, float t2,
		long x1, long y1, long x2, long y2) {
			_s1 = s1; _t1 = t1; _s2 = s2; _t2 = t2;
			_x1 = x1; _y1 = y1; _x2 = x2; _y2 = y2;
		}
		public void Play() {
			OpenTK.Graphics.OpenGL.GL.TexCoord2(_s1,_t2);
			OpenTK.Graphics.OpenGL.GL.Vertex2((float)_x1,(float)_y2);
			OpenTK.Graphics.OpenGL.GL.TexCoord2(_s2,_t2);
			OpenTK.Graphics.OpenGL.GL.Vertex2((float)_x2,(float)_y2);
			OpenTK.Graphics.OpenGL.GL.TexCoord2(_s2,_t1);
			OpenTK.Graphics.OpenGL.GL.Vertex2((float)_x2,(float)_y1);
			OpenTK.Graphics.OpenGL.GL.TexCoord2(_s1,_t1);
			OpenTK.Graphics.OpenGL.GL.Vertex2((float)_x1,(float)_y1);
		}
	}

	/// <summary>
	/// Commands are held by reference and kept after playback, so the same sequence can be played
	/// repeatedly, and a command with shared fields, such as a viewport buffer, sees their current
	/// values each time. For Begin, Vertex2, End the block flag becomes true, stays true, then
	/// turns false, so only End triggers a check.
	/// </summary>
	public class GlCommandSequence {
		private List<GlCommand> _list;
		public GlCommandSequence () { _list = new List<GlCommand>(); }
		public void Push (GlCommand cmd) { _list.Add(cmd); }
		/// <summary>
		/// The error check runs after every command outside a begin/end block, where GL forbids
		/// it, so a failure is reported with the type name of the command that caused it, or of
		/// the GlCmdEnd that closes its block. An empty sequence plays nothing.
		/// </summary>
		public void Play () { bool inBlock = false; foreach (GlCommand cmd in _list) { cmd.Play(); inBlock = (cmd is GlCmdBegin) || (inBlock && !(cmd is GlCmdEnd)); if (!inBlock) Globals.CheckError(typeof(GlCommandSequence).Name,"Play",cmd.GetType().Name); } }
	}
}
