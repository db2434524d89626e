/*
 * Reads the OpenGL version, vendor and renderer strings once into a cached instance and parses the
 * major and minor numbers from the version string. The extension list is built from the driver on
 * first access to Extensions, with every name mapped to true. EnsureExtensionsInit later
 * overwrites each value with LoadExtByName's result while holding a transient context. Most
 * feature properties test only whether a name is present, not its stored value.
 */
using System.Collections.Generic;

using System;
using OpenTK;
using OpenTK.Graphics.OpenGL;

using GlUtil.Private;

namespace GlUtil
{
    public class VersionInfo
    {
        private int _major;
        private int _minor;
        private string _rendererName;
        private string _vendorName;
        private string _versionName;
        /// <summary>
        /// Stays null until Extensions is first read.
        /// </summary>
        private Dictionary<string, bool> _extensions = null;
        /// <summary>
        /// Set only by EnsureExtensionsInit, and only after every entry has been processed.
        /// </summary>
        private bool _extensionsInitialized = false;

        public static VersionInfo Current {
            get {
                // The first read builds and initialises the instance, so a GL context must be
                // current at that point; later reads return the cached object.
                if(_current == null)
                {
                    _current = new VersionInfo();
                    _current.InitBase();
                }
                return _current;
            }
        }

        private VersionInfo()
        {
        }

        private void InitBase()
        {
            VersionName = GL.GetString(StringName.Version);
            VendorName = GL.GetString(StringName.Vendor);
            RendererName = GL.GetString(StringName.Renderer);
            // Only the first three characters are parsed: "4.6.0 NVIDIA" becomes "4.6", giving
            // Major 4 and Minor 6.
            Version version = new Version(VersionName.Length <= 2 ? VersionName : VersionName.Substring(0, 3));
            this.Major = version.Major;
            this.Minor = version.Minor;
        }

        private void InitExtensionNames()
        {
            _extensions = new Dictionary<string, bool>();
            Version version = new Version(this.Major, this.Minor);
            // Versions up to 2.1 return one space-separated string, so "GL_A  GL_B" yields the
            // keys GL_A and GL_B, with empty entries dropped; later versions are read by index up
            // to NumExtensions.
            if(version <= new Version(2, 1))
            {
                String extensions = GL.GetString(StringName.Extensions);
                // Dictionary.Add throws if the driver lists the same name twice.
                foreach(String item in extensions.Split(new Char[] {' '}, StringSplitOptions.RemoveEmptyEntries))
                    _extensions.Add(item, true);
            }
            else
            {
                int count = GL.GetInteger(GetPName.NumExtensions);
                for(int i=0; i<count; ++i)
                {
                    string item = GL.GetString(StringNameIndexed.Extensions, i);
                    _extensions.Add(item, true);
                }
            }
        }

        public Dictionary<string, bool> Extensions
        {
            get
            {
                if(_extensions == null)
                    InitExtensionNames();
                return _extensions;
            }
        }

        public int Major {
            get { return _major; }
            private set { _major = value; }
        }

        public int Minor {
            get { return _minor; }
            private set { _minor = value; }
        }

        public string RendererName {
            get { return _rendererName; }
            private set { _rendererName = value; }
        }

        public string VendorName {
            get { return _vendorName; }
            private set { _vendorName = value; }
        }

        public string VersionName {
            get { return _versionName; }
            private set { _versionName = value; }
        }

        /// <summary>
        /// The flag is set inside the using block, so if processing throws it stays false and the
        /// next call tries again.
        /// </summary>
        internal void EnsureExtensionsInit() {
            if(_extensionsInitialized) return;
            using(new GlResource.TransientContextLock()) {
                ProcExtsFromExtString();
                _extensionsInitialized = true;
            }
        }

        /// <summary>
        /// Reading Extensions builds the dictionary on first use.
        /// </summary>
        public bool GLEXT_SGIS_texture_edge_clamp {
            get {
                return Extensions.ContainsKey("GL_SGIS_texture_edge_clamp");
            }
        }

        public bool GLEXT_EXT_texture_edge_clamp {
            get {
                return Extensions.ContainsKey("GL_EXT_texture_edge_clamp");
            }
        }

        public bool GLEXT_texture_sRGB {
            get {
                return Extensions.ContainsKey("GL_EXT_texture_sRGB");
            }
        }

        public bool GLEXT_texture_non_power_of_two {
            get {
                return Extensions.ContainsKey("GL_ARB_texture_non_power_of_two");
            }
        }

        public bool GLEXT_framebuffer_object {
            get {
                // Desktop drivers name the ARB or EXT extension. Unlike the other checks the
                // embedded name also reads the stored value, so after EnsureExtensionsInit it
                // follows what LoadExtByName returned.
                return Extensions.ContainsKey("GL_ARB_framebuffer_object") || Extensions.ContainsKey("GL_EXT_framebuffer_object")
                    || (Extensions.ContainsKey("GL_OES_framebuffer_object") && Extensions["GL_OES_framebuffer_object"]);
            }
        }

        public bool GLEXT_framebuffer_blit {
            get {
                return Extensions.ContainsKey("GL_EXT_framebuffer_blit");
            }
        }

        private void ProcExtsFromExtString() {
            // The keys are copied first so the loop does not enumerate the live key collection
            // while it writes values into the dictionary.
            List<string> extNames = new List<string>(Extensions.Keys);
            foreach(string extName in extNames) {
                Extensions[extName] = LoadExtByName(extName);
            }
        }

        private bool LoadExtByName(string extName) {
            return false;
        }

        /// <summary>
        /// Shared cache behind Current, filled on its first read.
        /// </summary>
        private static VersionInfo _current = null;
    }
}
