using System;
using System.Threading;
using OpenTK.Graphics.OpenGL;
using GlUtil;
using GlUtil.Private;

namespace SfmlFreeType
{
	/// <summary>
	/// A 2D texture whose physical size may be rounded up to a power of two; pixels are Bgra, one
	/// unsigned byte per channel.
	/// </summary>
	public class FtTexture
    {
		private static Mutex maximumSizeMutex = new Mutex ();
		/// <summary>
		/// Cached GL max texture size, filled on first use; the warn flags make each warning print
		/// only once per process.
		/// </summary>
		private static int? maximumSizeN = null;
		private static bool clampWarned = false;
		private static bool srgbWarned = false;
		/// <summary>
		/// Shared by all instances and overwritten by every CreateAndBindPhysicalTexture call.
		/// </summary>
		private static bool textureEdgeClamp = false;
		private static bool textureSrgb = false;
		
		private bool _isRepeated;
		private bool _isSmooth;
		
		private int _bitmapChannelCount = -1;
		private int _bitmapChannelBytes = -1;

		/// <summary>
		/// Leaves Id at 0, unlike the public constructor, which uses -1 for "no GL texture".
		/// </summary>
		private FtTexture ()
        {
			RequestedWidth = 0; // texture width
			RequestedHeight = 0; //texture height
			
			Id = 0;
			PhysicalWidth = 0;
			PhysicalHeight = 0;

			SetPixelFormat (PixelInternalFormat.Rgba, PixelFormat.Bgra, PixelType.UnsignedByte);
        }
		
		public FtTexture (int requestedWidth, int requestedHeight)
        {
			if (requestedWidth <= 0) { throw new ArgumentOutOfRangeException ("The 'publicWidth' must be a positive value greater than 0."); }
			if (requestedHeight <= 0) { throw new ArgumentOutOfRangeException ("The 'publicHeight' must be a positive value greater than 0."); }
			
			RequestedWidth = requestedWidth;
			RequestedHeight = requestedHeight;
			// -1 marks "not created yet"; DeletePhysicalTexture and UpdateRegion test Id >= 0.
			Id = -1;
			
			PhysicalWidth = ToValidSize (requestedWidth); // texture width
			PhysicalHeight = ToValidSize (requestedHeight); //texture height
		
			// Needs a current GL context, because it may query the driver.
			int maxTexSize = GetMaximumSize();
			if (PhysicalWidth > maxTexSize || PhysicalHeight > maxTexSize)
			{
				Console.WriteLine ("Failed to create texture. It's internal size is too big: " + PhysicalWidth + "x" + PhysicalHeight + ", maximum is " + maxTexSize + "x" + maxTexSize + "");
				throw new ArgumentOutOfRangeException ("The 'width' * 'height' is too big.");
			}
			
			// default format
			SetPixelFormat (PixelInternalFormat.Rgba, PixelFormat.Bgra, PixelType.UnsignedByte);
        }
		
		/// <summary>
		/// Only Bgra with UnsignedByte is accepted, giving 4 channels of 1 byte each; anything else
		/// throws before any property changes.
		/// </summary>
		public void SetPixelFormat (PixelInternalFormat pixelInternalFormat, PixelFormat pixelFormat, PixelType pixelType) {
			if (pixelFormat == PixelFormat.Bgra) { _bitmapChannelCount = 4; }
			else { throw new ArgumentOutOfRangeException ("The 'pixelFormat' is unknown."); }
			
			if (pixelType == PixelType.UnsignedByte) { _bitmapChannelBytes = 1; }
			else { throw new ArgumentOutOfRangeException ("The 'pixelType' is unknown."); }
			
			this.PxInternalFormat = pixelInternalFormat;
			this.PxFormat = pixelFormat;
			this.PxType = pixelType;
		}
		
		// The texture Id from OpenTK
		public int Id { get; set; }
		// returns the physical texture width (which can be different to the requested width, the requested size doesn't need to be a power of two)
		public int PhysicalWidth { get; private set; }
		// returns the physical texture height (which can be different to the requested height, the requested size doesn't need to be a power of two)
		public int PhysicalHeight { get; private set; }
		
		public int RequestedWidth { get; private set; } // returns the requested texture width
		public int RequestedHeight { get; private set; } // returns the requested texture height
		public bool SRgb { get; private set; }
		
		public PixelInternalFormat PxInternalFormat { get; private set; }
		public PixelFormat PxFormat { get; private set; }
		public PixelType PxType { get; private set; }

		// IN BYTES!!
		public int RequiredMemoryUsage
		{
			get
			{
				if (PhysicalWidth <= 0) { throw new InvalidOperationException ("The 'PhysicalWidth' must be a positive value greater than 0."); }
				if (PhysicalHeight <= 0) { throw new InvalidOperationException ("The 'PhysicalHeight' must be a positive value greater than 0."); }
				if (_bitmapChannelCount < 0 || _bitmapChannelBytes < 0) { throw new InvalidOperationException ("The pixel format must be set before the calculation of required memory usage."); }
	
				// Example: a 256x128 physical texture takes 4 * 1 * 256 * 128 = 131072 bytes.
				return _bitmapChannelCount * _bitmapChannelBytes * PhysicalWidth * PhysicalHeight;
			}
		}
		
		public bool TextureEdgeClamp { get { return textureEdgeClamp; } }
		public bool TextureSrgb { get { return textureSrgb; } }
		
		public static int GetMaximumSize()
		{
			// The null check outside the lock lets concurrent first callers query GL more than
			// once; the result is the same.
			if (maximumSizeN != null) { return maximumSizeN.Value; }
			
			lock (maximumSizeMutex)
			{
				maximumSizeN = GL.GetInteger (GetPName.MaxTextureSize);
			}
			return maximumSizeN.Value;
		}
		
		/// <summary>
		/// Makes a texture of the new size holding the region from the origin that fits, then
		/// deletes this texture's GL object. After the call this instance's Id is -1.
		/// </summary>
		public FtTexture Copy (int newWidth, int newHeight, int originX, int originY)
        {
			// copying with GL.CopyTexSubImage2D is too slow
			
			GL.Enable (EnableCap.Texture2D);
			
			// create pixel buffer object
			int pbo;
			GL.GenBuffers (1, out pbo);
			GL.BindBuffer (BufferTarget.PixelPackBuffer, pbo);
			// Allocates the pack buffer with no initial data, sized to this texture's full pixel
			// data.
			GL.BufferData (BufferTarget.PixelPackBuffer, (IntPtr)this.RequiredMemoryUsage, IntPtr.Zero, BufferUsageHint.StreamDraw);
			
			// read pixels from the texture to pbo
			GL.BindTexture (TextureTarget.Texture2D, this.Id);
			// With a pack buffer bound, the last argument is an offset into that buffer, not a
			// client pointer, so zero writes to the buffer start.
			GL.GetTexImage (TextureTarget.Texture2D, 0, this.PxFormat, this.PxType, IntPtr.Zero);
			GL.BindBuffer (BufferTarget.PixelPackBuffer, 0);
			
			// create new texture and bind it as the active
			FtTexture targetTexture = new FtTexture (newWidth, newHeight);
			targetTexture.SetPixelFormat (this.PxInternalFormat, this.PxFormat, this.PxType); // must be the same format
			targetTexture.CreateAndBindPhysicalTexture (IntPtr.Zero);
			
			// Binding the buffer as the unpack source makes the null pointer below mean offset 0
			// in the buffer.
			GL.BindBuffer (BufferTarget.PixelUnpackBuffer, pbo);
			// The copy is limited to the smaller of the two sizes from the origin in each
			// direction. The rows in the buffer are this texture's physical width apart.
			GL.PixelStore (PixelStoreParameter.UnpackRowLength, this.PhysicalWidth);
			GL.TexSubImage2D (TextureTarget.Texture2D, 0, 0, 0, 
			                  Math.Min(newWidth, this.PhysicalWidth - originX), Math.Min(newHeight, this.PhysicalHeight - originY), // copy from the smaller one!
			                  targetTexture.PxFormat, targetTexture.PxType,
			                  (IntPtr)((originY * this.PhysicalWidth + originX) * _bitmapChannelCount * _bitmapChannelBytes));
			GL.PixelStore (PixelStoreParameter.UnpackRowLength, 0);
			GL.BindBuffer (BufferTarget.PixelUnpackBuffer, 0);
			
			GL.DeleteBuffers (1, new int[] {pbo});
			
			GL.DeleteTextures (1, new int[] {this.Id}); // delete BEFORE enabled = false
			this.Id = -1;
			GL.Disable (EnableCap.Texture2D);
			
			return targetTexture;
        }

		/// <summary>
		/// Allocates GL storage at the physical size, optionally uploading data (zero leaves it
		/// undefined), and leaves the texture bound.
		/// </summary>
		public int CreateAndBindPhysicalTexture (IntPtr data)
        {
			VersionInfo versionInfo = VersionInfo.Current;
			versionInfo.EnsureExtensionsInit();
			
			textureEdgeClamp = versionInfo.GLEXT_SGIS_texture_edge_clamp || versionInfo.GLEXT_EXT_texture_edge_clamp;
			// Prefers the SGIS enum, then the EXT one, then core ClampToEdge; all share the value
			// 0x812F.
			int clampMode = !versionInfo.GLEXT_SGIS_texture_edge_clamp? (!versionInfo.GLEXT_EXT_texture_edge_clamp? (int)TextureWrapMode.ClampToEdge
			                                                                                                     : Globals.GL_CLAMP_TO_EDGE_EXT
			                                                          						): Globals.GL_CLAMP_TO_EDGE_SGIS;
			
			textureSrgb = versionInfo.GLEXT_texture_sRGB;

			if (!textureEdgeClamp && !clampWarned)
			{
				Console.WriteLine ("WARNING: No edge clamp extension available. Texture clamping involves the border textel/color and might as they have artifacts.");
				clampWarned = true;
			}
			
			if (!textureSrgb && !srgbWarned)
			{
				Console.WriteLine ("WARNING: No sRGB color space extension available. Colors don't reach the best quality available for display on monitors.");
				srgbWarned = true;
			}
			
			Id = GL.GenTexture ();
			GL.BindTexture (TextureTarget.Texture2D, Id);
			GL.TexImage2D (TextureTarget.Texture2D, 0, this.PxInternalFormat, PhysicalWidth, PhysicalHeight, 0, this.PxFormat, this.PxType, data);
			// Without an edge-clamp extension, plain Clamp is used, which may sample the border
			// color at the edges.
			GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureWrapS, !_isRepeated? (!textureEdgeClamp? (int) TextureWrapMode.Clamp: clampMode) 
            																		              : (int) TextureWrapMode.Repeat);
			GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureWrapT, !_isRepeated? (!textureEdgeClamp? (int) TextureWrapMode.Clamp: clampMode) 
			                                                                                  : (int) TextureWrapMode.Repeat);
            //If filtering is requested, we use GL_LINEAR, else GL_NEAREST
            GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, !_isSmooth? (int) TextureMagFilter.Nearest: (int) TextureMagFilter.Linear);
            GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, !_isSmooth? (int) TextureMinFilter.Nearest: (int) TextureMinFilter.Linear);
            return Id;
        }
		
		public void DeletePhysicalTexture()
		{
			if (Id >= 0)
			{
				GL.DeleteTextures (1, new int[] { Id });
				Id = -1;
			}
		}

		/// <summary>
		/// Returns the smallest power of two at or above the size unless non-power-of-two textures
		/// are supported. For example 300 becomes 512 and 256 stays 256.
		/// </summary>
		private int ToValidSize(int requestedSize) {
			VersionInfo versionInfo = VersionInfo.Current;
			versionInfo.EnsureExtensionsInit();
			if (versionInfo.GLEXT_texture_non_power_of_two) { return requestedSize; }

			int valid = 1;

			for (; valid < requestedSize; valid *= 2)
				;
               // nothing to do

			return valid;
		}

		/// <summary>
		/// Writes a width x height block at (x, y). Only the upper bounds are checked; a null
		/// pointer or an uncreated texture makes this a silent no-op.
		/// </summary>
		public void UpdateRegion(IntPtr pixels, int width, int height, int x, int y)
		{
			if (x + width > PhysicalWidth) { throw new ArgumentOutOfRangeException ("width", "Update coordinates outside the permitted width."); }
			if (y + height > PhysicalHeight) { throw new ArgumentOutOfRangeException ("height", "Update coordinates outside the permitted height."); }

			if (pixels != IntPtr.Zero && Id >= 0)
			{
				using (new GlResource.TransientContextLock())
				{
					// Just to make sure buffer is unbinded - to not interrupt the rendering
					int prevBind = GL.GetInteger (GetPName.TextureBinding2D);
					
					// Unbinds any unpack buffer so pixels is read as a client pointer rather than
					// a buffer offset.
					GL.BindBuffer (BufferTarget.PixelUnpackBuffer, 0);
					if (prevBind != this.Id) {
						GL.BindTexture (TextureTarget.Texture2D, this.Id);
					}
					GL.TexSubImage2D (TextureTarget.Texture2D, 0, x, y, width, height, this.PxFormat, this.PxType, pixels);
					GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, !_isSmooth? (int) TextureMagFilter.Nearest: (int) TextureMagFilter.Linear);
            		GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, !_isSmooth? (int) TextureMinFilter.Nearest: (int) TextureMinFilter.Linear);
					GL.Flush();
					// Restores the caller's binding so drawing state outside this call is
					// unchanged.
					if (prevBind != this.Id) {
						GL.BindTexture (TextureTarget.Texture2D, prevBind);
					}
				}
			}
		}
    }
}
