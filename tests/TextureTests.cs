/*
 * Exercises FtTexture on the shared GL window. The checks cover sizing for the driver, argument
 * checks, block upload, copying into a new texture and deletion. The helpers read level 0 back as
 * one int a texel, fill arrays with consecutive values so that each texel's value shows where it
 * came from, and pin arrays for UpdateRegion's pointer.
 */
using System;
using System.Runtime.InteropServices;
using OpenTK.Graphics.OpenGL;
using SfmlFreeType;
using Xunit;

namespace GlUtil.Tests
{
    public class TextureTests : GlTest
    {
        public TextureTests(GlWindow gl) : base(gl) { }

        static int[] ReadTexture(FtTexture texture)
        {
            // Texels are read back at PhysicalWidth, which may be larger than the size asked for.
            var texels = new int[texture.PhysicalWidth * texture.PhysicalHeight];
            GL.BindTexture(TextureTarget.Texture2D, texture.Id);
            GL.GetTexImage(TextureTarget.Texture2D, 0, OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, texels);
            return texels;
        }

        static int[] Filled(int count, int first)
        {
            var texels = new int[count];
            for (int i = 0; i < count; ++i) texels[i] = first + i;
            return texels;
        }

        static void Upload(FtTexture texture, int[] texels, int width, int height, int x, int y)
        {
            // Pinning keeps the array from moving while UpdateRegion reads through the raw
            // address, and finally unpins it even when the call throws.
            GCHandle pinned = GCHandle.Alloc(texels, GCHandleType.Pinned);
            try { texture.UpdateRegion(pinned.AddrOfPinnedObject(), width, height, x, y); }
            finally { pinned.Free(); }
        }

        [Fact]
        public void SizesTheTextureForTheDriver()
        {
            var texture = new FtTexture(300, 200);
            bool npot = VersionInfo.Current.GLEXT_texture_non_power_of_two;
            // Without non-power-of-two support, sizes round up to powers of two: 300 becomes 512
            // and 200 becomes 256. Memory is 4 bytes a texel, so 512 times 256 times 4 is 524288.
            Assert.Equal(npot ? 300 : 512, texture.PhysicalWidth);
            Assert.Equal(npot ? 200 : 256, texture.PhysicalHeight);
            Assert.Equal(4 * texture.PhysicalWidth * texture.PhysicalHeight, texture.RequiredMemoryUsage);
        }

        [Fact]
        public void RejectsBadSizesAndFormats()
        {
            // A zero width and a negative height are rejected. SetPixelFormat rejects both the
            // Rgba pixel format and the Float pixel type.
            Assert.Throws<ArgumentOutOfRangeException>(() => new FtTexture(0, 16));
            Assert.Throws<ArgumentOutOfRangeException>(() => new FtTexture(16, -1));
            var texture = new FtTexture(16, 16);
            Assert.Throws<ArgumentOutOfRangeException>(() => texture.SetPixelFormat(PixelInternalFormat.Rgba, OpenTK.Graphics.OpenGL.PixelFormat.Rgba, PixelType.UnsignedByte));
            Assert.Throws<ArgumentOutOfRangeException>(() => texture.SetPixelFormat(PixelInternalFormat.Rgba, OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.Float));
        }

        [Fact]
        public void UpdateRegionWritesABlockInsideTheTexture()
        {
            var texture = new FtTexture(16, 16);
            // IntPtr.Zero creates storage without initial data; the full 16 by 16 upload then
            // fills every texel.
            texture.CreateAndBindPhysicalTexture(IntPtr.Zero);
            Upload(texture, Filled(16 * 16, 0), 16, 16, 0, 0);
            // A 4 by 2 block goes to column 3, row 5. Its first texel lands at index 5*16+3 with
            // value 1000, and its last at row 6, column 6 with value 1007. Column 7 keeps 103 from
            // the first fill.
            Upload(texture, Filled(4 * 2, 1000), 4, 2, 3, 5);
            int[] texels = ReadTexture(texture);
            Assert.Equal(1000, texels[5 * 16 + 3]);
            Assert.Equal(1007, texels[6 * 16 + 6]);
            Assert.Equal(6 * 16 + 7, texels[6 * 16 + 7]);
            // Blocks that end past the edge are rejected: x 13 plus width 4 is 17, and y 15 plus
            // height 2 is 17, both over 16.
            Assert.Throws<ArgumentOutOfRangeException>(() => Upload(texture, Filled(4 * 2, 0), 4, 2, 13, 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => Upload(texture, Filled(4 * 2, 0), 4, 2, 0, 15));
            texture.DeletePhysicalTexture();
        }

        [Fact]
        public void CopyKeepsTheTexelsFromTheOriginAndLetsGoOfTheOldTexture()
        {
            var texture = new FtTexture(16, 16);
            texture.CreateAndBindPhysicalTexture(IntPtr.Zero);
            Upload(texture, Filled(16 * 16, 1), 16, 16, 0, 0);
            // Copy returns a new texture, sets the source's Id to -1, and keeps the source texels
            // in the first 256 entries of the taller texture.
            FtTexture taller = texture.Copy(16, 32, 0, 0);
            Assert.Equal(32, taller.PhysicalHeight);
            Assert.Equal(-1, texture.Id);
            int[] texels = ReadTexture(taller);
            Assert.Equal(Filled(16 * 16, 1), new ArraySegment<int>(texels, 0, 16 * 16));

            // The 8 by 8 part starts at column 4, row 2, so each texel equals (2+y)*16+4+x, plus 1
            // because the fill started at 1. For example, x 0 and y 0 give 37.
            FtTexture part = taller.Copy(8, 8, 4, 2);
            texels = ReadTexture(part);
            for (int y = 0; y < 8; ++y)
                for (int x = 0; x < 8; ++x)
                    Assert.Equal((2 + y) * 16 + 4 + x + 1, texels[y * part.PhysicalWidth + x]);
            part.DeletePhysicalTexture();
        }

        [Fact]
        public void DeletePhysicalTextureFreesTheGlTexture()
        {
            var texture = new FtTexture(8, 8);
            int id = texture.CreateAndBindPhysicalTexture(IntPtr.Zero);
            // After DeletePhysicalTexture the driver no longer knows the name, and Id reads -1.
            Assert.True(GL.IsTexture(id));
            texture.DeletePhysicalTexture();
            Assert.False(GL.IsTexture(id));
            Assert.Equal(-1, texture.Id);
        }
    }
}
