/*
 * Lazily built holder for the GL version, vendor and renderer strings, read on the first access to
 * Current. Extension names are read on the first Extensions access, from one space-separated
 * string for versions up to 2.1 or by indexed queries otherwise. EnsureExtensionsInit then sets
 * each name's flag once through LoadExtByName, with a transient context held. The GL reads need a
 * current context on the calling thread.
 */
using System;
using System.Collections.Generic;
using OpenTK.Graphics.OpenGL;
using GlUtil.Private;

namespace GlUtil
{
	public class VersionInfo
	{
		/// <summary>
		/// Set once by Current and returned on every later access.
		/// </summary>
		private static VersionInfo _current;
		public int Major { get; private set; }
		public int Minor { get; private set; }
		public string RendererName { get; private set; }
		public string VendorName { get; private set; }
		public string VersionName { get; private set; }
		
		// ExtensionName=bool, indicates if loaded
		private Dictionary <string, bool> _extensions;
		/// <summary>
		/// The first read builds the dictionary from GL, so the first access must happen where GL
		/// calls are valid.
		/// </summary>
		public Dictionary <string, bool> Extensions {
			get {
				if (_extensions == null) {
					InitExtensionNames();
				}
				return _extensions;
			}
		}

		/// <summary>
		/// Set after the flag pass so EnsureExtensionsInit runs it only once.
		/// </summary>
		bool _extensionsInitialized;
		
		private VersionInfo()
		{
			//do nothing
		}
		
		private void InitBase()
		{
			VersionName = GL.GetString (StringName.Version);
			VendorName = GL.GetString (StringName.Vendor);
			RendererName = GL.GetString (StringName.Renderer);

			// Takes the first three characters, for example "4.6.0" gives "4.6", so Major is 4 and
			// Minor is 6.
			Version version	= new Version (VersionName.Length <= 2? VersionName: VersionName.Substring (0, 3)); // 2.1-foobar, parsed as 2.1

			Major = version.Major;
			Minor = version.Minor;
		}
		
		private void InitExtensionNames()
		{
			_extensions = new Dictionary<string, bool>();
			
			Version version = new Version (Major, Minor);
			
			/* 
				OpenGL 3.0 adds more granular data to query extension names.
			*/
			if (version <= new Version (2, 1)) {
				string extensions = GL.GetString (StringName.Extensions);
				// RemoveEmptyEntries drops blanks left by doubled or trailing spaces;
				// Dictionary.Add throws if a name appears twice.
				foreach (string name in extensions.Split (new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) {
					_extensions.Add (name, true);
				}
			} else {
				// GL reports the extension count, then one name per index from 0 up to count minus
				// one.
				int num_extensions = GL.GetInteger (GetPName.NumExtensions);
				for (int i = 0; i < num_extensions; i++)
				{
					string ext = GL.GetString(StringNameIndexed.Extensions, i);
					_extensions.Add (ext, true);
				}
			}
		}

		internal void EnsureExtensionsInit()
		{
			if (_extensionsInitialized) { return; }

			using (new GlResource.TransientContextLock())
			{
				// If Extensions has not been built yet, this call builds it through the getter.
				ProcExtsFromExtString();
				_extensionsInitialized = true;
			}
		}
		
		public static VersionInfo Current
		{
			get
			{
				if (_current == null)
				{
					_current = new VersionInfo();
					_current.InitBase();
				}
				return _current;
			}
		}

		/// <summary>
		/// These test only whether the name is present, not the loaded flag; only the embedded
		/// GL_OES_framebuffer_object name also requires the flag.
		/// </summary>
		public bool GLEXT_SGIS_texture_edge_clamp { get { return Extensions.ContainsKey("GL_SGIS_texture_edge_clamp"); } }
		public bool GLEXT_EXT_texture_edge_clamp { get { return Extensions.ContainsKey("GL_EXT_texture_edge_clamp"); } }
		public bool GLEXT_texture_sRGB { get { return Extensions.ContainsKey("GL_EXT_texture_sRGB"); } }
		public bool GLEXT_texture_non_power_of_two { get { return Extensions.ContainsKey("GL_ARB_texture_non_power_of_two"); } }
		public bool GLEXT_framebuffer_object { get { return Extensions.ContainsKey("GL_ARB_framebuffer_object") || Extensions.ContainsKey("GL_EXT_framebuffer_object") || (Extensions.ContainsKey("GL_OES_framebuffer_object") && Extensions["GL_OES_framebuffer_object"]); } }
		public bool GLEXT_framebuffer_blit { get { return Extensions.ContainsKey("GL_EXT_framebuffer_blit"); } }

		private void ProcExtsFromExtString()
		{
			// Assigning through the indexer while enumerating Keys directly would make the
			// enumerator throw InvalidOperationException.
			List<string> extensionNames = new List<string> (Extensions.Keys); // copy because we will modify things
			foreach (string extName in extensionNames)
			{
				Extensions[extName] = LoadExtByName (extName);
			}
		}
		
		/// <summary>
		/// Returns false for every name, so after EnsureExtensionsInit all flags are false.
		/// Presence-only checks are unaffected, but the GL_OES_framebuffer_object part of
		/// GLEXT_framebuffer_object then reads false.
		/// </summary>
		private bool LoadExtByName(string extName)
		{
			return false;
		}
	}
}
