using System;
using System.Threading;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using GlUtil;

namespace SfmlFreeType
{
	/// <summary>
	/// This class is a wrapper for the Texture GPU resource.
	/// </summary>
	/// <threadsafety static="true" instance="false" />
	public class FtTexture
	{
		/// <summary>
		/// Both flags stay false in this class and are read only when the wrap mode and filter
		/// parameters are set.
		/// </summary>
		private bool _isRepeated = false;
		private bool _isSmooth = false; // default: false


		/// <summary>
		/// The OpenGL Texture resource, which handles access to the 'physical memory'
		/// and describes how the bytes (texels) are encoded.
		/// </summary>
		public int Id { get; set; }
		
		
		
		/// <summary>
		/// Width of the texel array in the 'physical memory/GPU RAM', in pixels, at least 1.
		/// The 'physical memory' is either the server memory, video memory or a mix, depending
		/// on the server's OpenGL implementation. The latter is true when modern
		/// display adapters and drivers are in use.
		/// 
		/// Note: May differ from RequestedWidth if the server/adapter has no hardware support
		///       for non-square dimensions or non-power-of-two sized textures.
		/// </summary>
		public int PhysicalWidth{get;private set;}
		
		/// <summary>
		/// Height of the texel array in the 'physical memory/GPU RAM', in pixels, at least 1.
		/// 
		/// Note: May differ from RequestedHeight if the server/adapter has no hardware support
		///       for non-power-of-two sized textures.
		/// </summary>
		public int PhysicalHeight{get;private set;}
		
		/// <summary>
		/// Width of the texel array provided by the API consumer. Usually identical
		/// to the texture image dimensions.
		/// 
		/// Note: May differ from PhysicalWidth if the server/adapter has no hardware support
		///       for non-square dimensions or non-power-of-two sized textures.
		/// </summary>
		public int RequestedWidth{get;private set;}
		
		/// <summary>
		/// Height of the texel array provided by the API consumer. Usually identical
		/// to the texture image dimensions.
		/// 
		/// Note: May differ from PhysicalHeight if the server/adapter has no hardware support
		///       for non-power-of-two sized textures.
		/// </summary>
		public int RequestedHeight{get;private set;}
		
		/// <summary>
		/// True, if the pixel data is expected to represent a single texel in sRGB colorspace,
		/// false if the pixel data is expected to represent a single texel in linear
		/// color space (which has higher resolution for dark appearance, but is less
		/// likely to be expected by the display server/adapter).
		/// </summary>
		public bool SRgb{get;private set;} // false
		
		/// <summary>
		/// How pixels/texels are represented in the server's memory or GPU memory.
		/// The internal format is used for the GL texture driver/emulator on the server
		/// or on the GPU.
		/// </summary>
		public PixelInternalFormat PxInternalFormat{get;private set;}
		
		/// <summary>
		/// How pixels/texels are represented 'outside'. This format is used for the
		/// upload, i.e. the side of the application that consumes this Texture instance.
		/// </summary>
		public PixelFormat PxFormat{get;private set;}
		
		/// <summary>
		/// How pixels/texels are represented in client's memory.
		/// The client's format represents the data transferred in the network.
		/// </summary>
		public PixelType PxType{get;private set;}
		
		
		/// <summary>
		/// Number of bytes this Texture instance reserves on the API server, or the GPU, when
		/// the texture is uploaded to the GPU.
		/// </summary>
		public int RequiredMemoryUsage
		{
			// Throws rather than returning 0, so Copy cannot size its transfer buffer from a
			// texture that has no dimensions or no pixel format.
			get
			{
				if (PhysicalWidth<=0)
					throw new InvalidOperationException(
						"The 'PhysicalWidth' must be a positive value greater than 0."
					);
				if (PhysicalHeight<=0)
					throw new InvalidOperationException(
						"The 'PhysicalHeight' must be a positive value greater than 0."
					);
				if (_bitmapChannelCount<0 || _bitmapChannelBytes<0)
					throw new InvalidOperationException(
						"The pixel format must be set before the calculation of required memory usage."
					);
				
				// Bytes for the padded physical size, not the requested size. With
				// Bgra/UnsignedByte and 300x200 padded to 512x256, this is 4*1*512*256 = 524288.
				return
					_bitmapChannelCount *
					_bitmapChannelBytes *
					PhysicalWidth *
					PhysicalHeight;
			}
		}
		
		/// <summary>
		///     True, if texture edge clamping is available. This will almost
		///     always be true on modern systems.
		/// </summary>
		public bool TextureEdgeClamp
		{
			get
			{
				return textureEdgeClamp;
			}
		}
		
		/// <summary>
		///     True, if texture sRGB expansion is available.
		/// </summary>
		public bool TextureSrgb
		{
			get
			{
				return textureSrgb;
			}
		}
		
		
		
		
		
		// <summary>
		///  Lock that synchronizes access to the "maximum_size" property.
		/// </summary>
		private static Mutex maximumSizeMutex = new Mutex();

		/// <summary>
		//  The largest size of width and height we can request
		/// </summary>
		private static int? maximumSizeN = null;
		
		
		/// <summary>
		/// Process-wide flags, so each warning is printed at most once across all textures.
		/// </summary>
		private static bool clampWarned = false;
		private static bool srgbWarned = false;
		
		/// <summary>
		/// Shared by every instance and overwritten each time any texture creates its GL object.
		/// </summary>
		private static bool textureEdgeClamp = false;
		private static bool textureSrgb = false;
		
		/// <summary>
		/// A value of -1 means no format has been set yet; RequiredMemoryUsage checks for this.
		/// </summary>
		private int _bitmapChannelCount = -1;
		private int _bitmapChannelBytes = -1;


		/// <summary>
		/// Get the OpenGL driver/server texture size limit. Result is guaranteed to be non-null..
		/// </summary>
		/// <returns></returns>
		public static int GetMaximumSize()
		{
			// This fast path reads the cache without taking the lock. It queries the current GL
			// context, so a GL context must be current on the first call.
			if (maximumSizeN != null)
				return (int)maximumSizeN;

			lock (maximumSizeMutex)
			{
				maximumSizeN = GL.GetInteger(GetPName.MaxTextureSize);
			}
			return (int)maximumSizeN;
		}
		
		
		/// <summary>
		/// Private default constructor. The resulting texture must not be used.
		/// </summary>
		private FtTexture()
		{
			// Id is 0 here, but the public constructor uses -1 for "no GL object".
			// DeletePhysicalTexture treats 0 as a live handle.
			RequestedWidth = 0;
			RequestedHeight = 0;
			Id = 0;
			PhysicalWidth = 0;
			PhysicalHeight = 0;
			
			
			SetPixelFormat(
				PixelInternalFormat.Rgba, // PixelInternalFormat
				PixelFormat.Bgra,              // PixelFormat
				PixelType.UnsignedByte         // PixelType
			);
			
		}

		/// <summary>
		/// Construct a new texture. The client's pixel order is Bgra, 8-bit, unsigned integer. It can be
		/// converted by the server while writing to GPU memory.
		/// </summary>
		/// <param name="requestedWidth">Texel array width the caller wants to provide. Can differ from the final texture size if the display server doesn't support this width.</param>
		/// <param name="requestedHeight">Texel array height the caller wants to provide. Can differ from the final texture size if the display server doesn't support this height.</param>
		/// <exception cref="System.ArgumentOutOfRangeException">Failed because one of the supplied sizes is zero or negative.</exception>
		/// <exception cref="System.ArgumentOutOfRangeException">Failed because one of the supplied sizes exceeds the maximum size that is supported.</exception>
		public FtTexture(int requestedWidth, int requestedHeight)
		{
			if (requestedWidth <= 0)
				throw new ArgumentOutOfRangeException("The 'publicWidth' must be a positive value greater than 0.");
			
			if (requestedHeight <= 0)
				throw new ArgumentOutOfRangeException("The 'publicHeight' must be a positive value greater than 0.");
			
			RequestedWidth = requestedWidth;
			RequestedHeight = requestedHeight;
			// -1 marks "no GL texture yet". UpdateRegion skips and DeletePhysicalTexture ignores
			// negative ids.
			Id = -1;
			// Padding needs extension info, so a GL context must be current while constructing.
			PhysicalWidth = ToValidSize(requestedWidth);
			PhysicalHeight = ToValidSize(requestedHeight);
			
			// The check is done after padding, so a request under the limit can still fail once
			// rounded up. For example, a request of 5000 becomes 8192 against a 4096 limit.
			int maximumSize = GetMaximumSize();
			if (PhysicalWidth > maximumSize || PhysicalHeight > maximumSize)
			{
				Console.WriteLine("Failed to create texture. It's internal size is too big: " +
				                  PhysicalWidth + "x" + PhysicalHeight + ", maximum is " +
				                  maximumSize + "x" + maximumSize);
				throw new ArgumentOutOfRangeException("The 'width' * 'height' is too big.");

			}
			
			SetPixelFormat(
				PixelInternalFormat.Rgba, // PixelInternalFormat
				PixelFormat.Bgra,              // PixelFormat
				PixelType.UnsignedByte         // PixelType
			);
			

		}
		
		/// <summary>
		/// Set the format the pixels or texels are stored in in the client's memory,
		/// in the physical/GPU memory and how those two differ.
		/// </summary>
		/// <param name="pixelInternalFormat">How pixels/texels are represented in physical memory or GPU memory. The internal format is used for the GL texture driver/emulator on the server or on the GPU.</param>
		/// <param name="pixelFormat">How pixels/texels are represented 'outside'. This format is used for the upload, i.e. the side of the application that consumes this Texture instance.</param>
		/// <param name="pixelType">How pixels/texels are represented in client's memory. The client's format represents the data transferred in the network.</param>
		/// <exception cref="System.ArgumentOutOfRangeException">Will be thrown if the pixel format is unknown or unsupported.</exception>
		public void SetPixelFormat(PixelInternalFormat pixelInternalFormat, PixelFormat pixelFormat, PixelType pixelType)
		{
			// Only Bgra with UnsignedByte is accepted; any other combination throws, and the
			// earlier format stays unchanged.
			if (pixelFormat == PixelFormat.Bgra)
				_bitmapChannelCount = 4;
			else
				throw new ArgumentOutOfRangeException("The 'pixelFormat' is unknown.");
			
			if (pixelType == PixelType.UnsignedByte)
				_bitmapChannelBytes = 1;
			else
				throw new ArgumentOutOfRangeException("The 'pixelType' is unknown.");
			
			// The internal format is stored as given and not checked; only the client-side format
			// decides the byte count.
			PxInternalFormat = pixelInternalFormat;
			PxFormat = pixelFormat;
			PxType = pixelType;
		}
		
		/// <summary>
		/// Take the graphics memory region this texture reserved, create a new and blank
		/// texture with the same or different dimensions, copy the memory (the pixels
		/// might be out of sync or overwritten with random data during this operation) into the new
		/// texture with the old and new textures cut to their lesser dimension and return
		/// the new texture.
		/// This method does not use a client memory buffer (i.e. client-GPU-client roundtrip),
		/// and is therefore probably fast on all OpenGL implementation.
		/// Note: The returning of the texture must not be confused with a transfer of ownership.
		/// The old texture is deleted from physical memory before the method returns.
		/// </summary>
		/// <param name="newWidth">Requested width of the new texture.</param>
		/// <param name="newHeight">Requested height of the new texture.</param>
		/// <param name="originX">X component of the origin of the source rectangle in the old texture the method should read.</param>
		/// <param name="originY">Y component of the origin of the source rectangle in the old texture the method should read.</param>
		/// <returns>An instance of the newly created texture. The graphics memory the old texture occupied will be deallocated before the method returns.</returns>
		/// <exception cref="System.ArgumentException"></exception>
		public FtTexture Copy(int newWidth, int newHeight, int originX, int originY) {
			// The procedure of this method is:
			// (1) Create a buffer with the required size, this case the same as the texture's.
			// (2) Assign the buffer to the texture.
			// (3) Transfer texel data from the texture to the buffer. While this operation requires a 
			//     *beginning at the beginning* pointer of the texture, the buffer must be large enough
			//     to store the texture. Otherwise the memory after the applies texture would be overwritten.
			// (4) Detach the buffer from the texture.
			// (5) Delete the old (original) texture
			// (6) Create a new texture using the dimensions of the (asked) target texture.
			// (7) Attach the buffer to the new texture.
			// (8) Transfer the buffered pixel/texel data to the new texture.
			// (9) Remove the buffer from the new texture.
			//(10) Delete the buffer.
			// The main reason for this procedure is that *not* deleting the original texture version
			// involves reallocation of memory, which is needed by the OpenGL implementation to store
			// both, the old texture and new texture.
			string method = "Copy";
			
			// We need GL_TEXTURE_2D here (but just at runtime, not at compile time)
			GL.Enable(EnableCap.Texture2D);
			Globals.CheckError( typeof(FtTexture).Name, method, "GL.Enable" );
			
			// Create temporary OpenGL buffer to avoid overwriting risk
			int tmpBufferId;
			// The pixels go through a GL buffer object, so the copy stays on the server and never
			// passes through client memory.
			GL.GenBuffers(1, out tmpBufferId);
			Globals.CheckError( typeof(FtTexture).Name, method, "GL.GenBuffers" );
			
			// Bind the new OpenGL buffer
			GL.BindBuffer(BufferTarget.PixelPackBuffer, tmpBufferId);
			Globals.CheckError( typeof(FtTexture).Name, method, "GL.BindBuffer-1" );
			
			// Init buffer size without mapping (no data supplied yet)
			// With a null data pointer, BufferData only reserves storage. It is sized from the
			// padded physical size because GetTexImage writes the whole level 0 image.
			GL.BufferData(
				BufferTarget.PixelPackBuffer,
				(IntPtr)(this.RequiredMemoryUsage),
				IntPtr.Zero,
				BufferUsageHint.StreamDraw
			);
			Globals.CheckError( typeof(FtTexture).Name, method, "GL.BufferData" );
			
			// Transfer texel data from the instance to the newly created buffer. The old texture
			// will be deleted after this.
			GL.BindTexture(TextureTarget.Texture2D, this.Id);
			Globals.CheckError( typeof(FtTexture).Name, method, "GL.BindTexture" );
			
			// While a pack buffer is bound, the pointer argument of GetTexImage is read as a byte
			// offset into that buffer, so zero means the start of the buffer.
			IntPtr bufferUploadDataOffset = IntPtr.Zero; // set to offset to buffer start
			
			GL.GetTexImage(
				TextureTarget.Texture2D,
				0,
				this.PxFormat,
				this.PxType,
				bufferUploadDataOffset            // "that the data is allowed to be offset into." (OpenTK documentation)
			);
			Globals.CheckError( typeof(FtTexture).Name, method, "GL.GetTexImage" );
			
			// Deactivate the global pixel buffer again
			GL.BindBuffer(BufferTarget.PixelPackBuffer, 0);
			Globals.CheckError( typeof(FtTexture).Name, method, "GL.BindBuffer-2" );
			
			// Create a new empty texture
			FtTexture tex2 = new FtTexture( newWidth, newHeight );
			tex2.SetPixelFormat(
				this.PxInternalFormat,
				this.PxFormat,
				this.PxType
			);
			// This binds tex2 to the 2D target, which is the texture TexSubImage2D below writes
			// into.
			tex2.CreateAndBindPhysicalTexture( IntPtr.Zero );
			
			// Transfer dirty image *from* tmpBufferId *to* the new texture
			GL.BindBuffer(BufferTarget.PixelUnpackBuffer, tmpBufferId);
			Globals.CheckError( typeof(FtTexture).Name, method, "GL.BindBuffer-3" );
			

			// The buffer was supplied with texel data of the size of the old texture, in rows
			// of its physical width. The new texture is supplied with the region from the
			// origin that fits into it. If the texture is larger, the rest stays blank.
			GL.PixelStore(PixelStoreParameter.UnpackRowLength, this.PhysicalWidth);
			Globals.CheckError( typeof(FtTexture).Name, method, "GL.PixelStore-1" );
			GL.TexSubImage2D(
				TextureTarget.Texture2D,
				0,
				0, 0,
				Math.Min(newWidth, this.PhysicalWidth - originX),
				Math.Min(newHeight, this.PhysicalHeight - originY),
				
				tex2.PxFormat,
				tex2.PxType,
				(IntPtr)((originY * this.PhysicalWidth + originX) * _bitmapChannelCount * _bitmapChannelBytes)
			);
			Globals.CheckError( typeof(FtTexture).Name, method, "GL.TexSubImage2D" );
			GL.PixelStore(PixelStoreParameter.UnpackRowLength, 0);
			Globals.CheckError( typeof(FtTexture).Name, method, "GL.PixelStore-2" );
			
			// Disable transfer
			GL.BindBuffer(BufferTarget.PixelUnpackBuffer, 0);
			Globals.CheckError( typeof(FtTexture).Name, method, "GL.BindBuffer-4" );
			
			// Free the temporary buffer
			GL.DeleteBuffers(1, new int[] { tmpBufferId } );
			Globals.CheckError( typeof(FtTexture).Name, method, "GL.DeleteBuffers" );
			
			// Free texture that the caller wishes to resize.
			GL.DeleteTextures(1, new int[]{ this.Id } );
			Globals.CheckError( typeof(FtTexture).Name, method, "GL.DeleteTextures" );
			this.Id = -1;

			GL.Disable(EnableCap.Texture2D);
			Globals.CheckError( typeof(FtTexture).Name, method, "GL.Disable" );
			
			return tex2;
		}
		
		/// <summary>
		///  Create a new OpenGL texture on the settings of this FtTexture instance and bind
		///  it to the currently visible context, if applicatble.
		/// </summary>
		/// <param name="data">GraphicsAdapterMemory (link which is also an OpenGL object type) to bind and write to.</param>
		public int CreateAndBindPhysicalTexture(IntPtr data)
		{
			string method = "CreateAndBindPhysicalTexture";
			
				// The flags read below depend on the extension info being loaded first.
				GlUtil.VersionInfo.Current.EnsureExtensionsInit();
		
			textureEdgeClamp = GlUtil.VersionInfo.Current.GLEXT_SGIS_texture_edge_clamp
					   || GlUtil.VersionInfo.Current.GLEXT_EXT_texture_edge_clamp;

			// A vendor clamp token is preferred when one is advertised. Both vendor constants
			// share the same value as core ClampToEdge.
			int clampMode = GlUtil.VersionInfo.Current.GLEXT_SGIS_texture_edge_clamp ?
					Globals.GL_CLAMP_TO_EDGE_SGIS :
				GlUtil.VersionInfo.Current.GLEXT_EXT_texture_edge_clamp ?
					Globals.GL_CLAMP_TO_EDGE_EXT :
					(int)TextureWrapMode.ClampToEdge;

			textureSrgb = GlUtil.VersionInfo.Current.GLEXT_texture_sRGB;
				 
			if (!textureEdgeClamp && !clampWarned)
			{
				Console.WriteLine( "WARNING: No edge clamp extension available. " +
					"Texture clamping involves the border textel/color and might " +
					"as they have artifacts." );
				clampWarned = true;
			}
			if (!textureSrgb && !srgbWarned)
			{
				Console.WriteLine( "WARNING: No sRGB color space extension available. " +
					"Colors don't reach the best quality available for display on monitors." );
				srgbWarned = true;
			}
			
			
			// Create a texture object

			Id = GL.GenTexture();
			Globals.CheckError( typeof(FtTexture).Name, method, "GL.GenTexture" );
			
			GL.BindTexture(TextureTarget.Texture2D, Id);
			Globals.CheckError( typeof(FtTexture).Name, method, "GL.BindTexture" );
			
			// Uses the padded physical size. Passing IntPtr.Zero as data only reserves storage and
			// leaves the contents undefined.
			GL.TexImage2D(
				target: TextureTarget.Texture2D,
				level: 0,
				internalformat: PxInternalFormat,
				width: PhysicalWidth,
				height: PhysicalHeight,
				border: 0,
				format: PxFormat,
				type: PxType,
				pixels: data
			);
			Globals.CheckError( typeof(FtTexture).Name, method, "GL.TexImage2D" );
			
			GL.TexParameter(
                TextureTarget.Texture2D,
                TextureParameterName.TextureWrapS,
				(_isRepeated ? 
			         (int)TextureWrapMode.Repeat : 
					 textureEdgeClamp ? 
					     clampMode :
					     (int)TextureWrapMode.Clamp)
			);
			Globals.CheckError( typeof(FtTexture).Name, method, "GL.TexParameter-1" );
			
			GL.TexParameter(
				TextureTarget.Texture2D,
				TextureParameterName.TextureWrapT,
				(_isRepeated ?
					(int)TextureWrapMode.Repeat :
					textureEdgeClamp ?
					    clampMode :
						(int)TextureWrapMode.Clamp)
				);
			Globals.CheckError( typeof(FtTexture).Name, method, "GL.TexParameter-2" );
			
			GL.TexParameter(
				TextureTarget.Texture2D,
				TextureParameterName.TextureMagFilter,
				_isSmooth ? (int)TextureMagFilter.Linear : (int)TextureMagFilter.Nearest
			);
			Globals.CheckError( typeof(FtTexture).Name, method, "GL.TexParameter-3" );
			
			// The magnification enum values are cast as integers, and both values are valid for
			// the minification filter. With no mipmap filter, level 0 alone makes the texture
			// complete.
			GL.TexParameter(
				TextureTarget.Texture2D,
				TextureParameterName.TextureMinFilter,
				_isSmooth ? (int)TextureMagFilter.Linear : (int)TextureMagFilter.Nearest
			);
			Globals.CheckError( typeof(FtTexture).Name, method, "GL.TexParameter-4" );

			return Id;
		}
		
		/// <summary>
		/// Free the texture. Called by the OpenGL driver/server or the GPU memory management.
		/// Also needed by the view/context handler on context disposal.
		/// </summary>
		public void DeletePhysicalTexture() {
			// Negative Id means already deleted or never created, so a repeated call does nothing.
			if (Id>=0) {
				GL.DeleteTextures( 1, new int[]{ Id } );
				Globals.CheckError( typeof(FtTexture).Name, "DonePhysicalTexture", "GL.DeleteTextures" );
				Id = -1;
			}
		}


		/// <summary>
		/// Without non-power-of-two support, a size rounds up to the next power of two: 300 becomes
		/// 512, 512 stays 512, 1 stays 1. Very large inputs would overflow the doubling.
		/// </summary>
		private int ToValidSize(int requestedSize)
		{
			GlUtil.VersionInfo.Current.EnsureExtensionsInit();
			if (GlUtil.VersionInfo.Current.GLEXT_texture_non_power_of_two)
			{
				// The server claims to support non-square dimensions and also sizes that are not 
				// powers of two.
				
				return requestedSize;
			}
			else
			{
				// Server requires square sizings that are a power of two.
				
				int ret = 1;
				while (ret<requestedSize)
					ret*=2;
					
				return ret;
			}
		}

		/// <summary>
		/// Writes a width x height block of client pixels at (x, y). Only the right and bottom
		/// edges are checked; negative offsets go on to GL.
		/// </summary>
		public void UpdateRegion(
			IntPtr pixels,
			int width, int height,
			int x, int y
		) {
			string method = "CreateAndBindPhysicalTexture";
			
			// NOTE: Could be solved with dynamic enlargement of the texture and remapping of texel
			//       data. In our case, the texture memory is shared between several textures as a
			//       texture atlas, so such enlargement would cause the re-basing of the other textures
			//       in the atlas.
			if (x + width > PhysicalWidth)
					throw new ArgumentOutOfRangeException("width", "Update coordinates outside the permitted width.");
			if (y + height > PhysicalHeight)
					throw new ArgumentOutOfRangeException("height", "Update coordinates outside the permitted height.");
			
			// A null pointer or a texture without a GL object is silently ignored.
			if (pixels != System.IntPtr.Zero && this.Id >= 0)
			{
				// Holds the context lock for the whole block, so the saved binding and the restore
				// below are not interleaved with another thread.
				using(new GlUtil.Private.GlResource.TransientContextLock()) {
					// Avoid rebinding of same handle
					int currentTexture = GL.GetInteger( GetPName.TextureBinding2D );
					Globals.CheckError( typeof(FtTexture).Name, method, "GL.GetInteger" );
					
					// Never write from a bound unpack buffer.
					GL.BindBuffer(BufferTarget.PixelUnpackBuffer, 0);
					Globals.CheckError( typeof(FtTexture).Name, method, "GL.BindBuffer" );
					
					if (currentTexture != this.Id)
					{
						GL.BindTexture(TextureTarget.Texture2D, this.Id);
						Globals.CheckError( typeof(FtTexture).Name, method, "GL.BindTexture-1" );
					}

					GL.TexSubImage2D(
						TextureTarget.Texture2D,
						0, // Always mip-map level, no sub-mip-map copying possible.
						
						// Update a blockSize x blockSize block
						x, y, // Write offset
						width, // width and height
						height,
						this.PxFormat, this.PxType,
						pixels
					);					
					Globals.CheckError( typeof(FtTexture).Name, method, "GL.TexSubImage2D" );
						
					GL.TexParameter(
						TextureTarget.Texture2D,
						TextureParameterName.TextureMagFilter,
						_isSmooth ? (int)TextureMagFilter.Linear : (int)TextureMagFilter.Nearest
					);
					Globals.CheckError( typeof(FtTexture).Name, method, "GL.TexParameter-3" );
					
					GL.TexParameter(
						TextureTarget.Texture2D,
						TextureParameterName.TextureMinFilter,
						_isSmooth ? (int)TextureMagFilter.Linear : (int)TextureMagFilter.Nearest
					);
					Globals.CheckError( typeof(FtTexture).Name, method, "GL.TexParameter-4" );
 	
					// Finish the task now (down to the GPU, not only the caller's context).
					GL.Flush();
					Globals.CheckError( typeof(FtTexture).Name, method, "GL.Flush" );
					
					// Avoid unnecessary rebinding of the texture
					if (currentTexture != this.Id)
					{
						GL.BindTexture(TextureTarget.Texture2D, currentTexture);
						Globals.CheckError( typeof(FtTexture).Name, method, "GL.BindTexture-2" );
					}
					
					// Context lock will be unlocked by 'using'
					
				}
			}
		}
	}
}
