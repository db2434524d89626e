/*
 * Shares one OpenTK window across all GL tests through an xUnit collection fixture and gives the
 * tests helpers to read the framebuffer back. The fixture detaches the context from the thread
 * that built it. Each GlTest constructor makes the context current on its own thread, sets a 320
 * by 200 viewport and clears to black. Its Dispose detaches the context again so the next test's
 * thread can take it. Tests in one collection run one after another, so only one thread holds the
 * context at a time.
 */
using System;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using Xunit;

namespace GlUtil.Tests
{
    // One real GL window for all GL tests; it is made current on each test's own thread.
    public class GlWindow : IDisposable
    {
        public const int Width = 320, Height = 200;
        public GameWindow Window { get; } = new GameWindow(Width, Height);

        /// <summary>
        /// A GL context can be current on only one thread, so it is released here for the test
        /// threads to take.
        /// </summary>
        public GlWindow() { Window.Context.MakeCurrent(null); }

        public void Dispose() { Window.Dispose(); }
    }

    [CollectionDefinition("GL")]
    public class GlCollection : ICollectionFixture<GlWindow> { }

    [Collection("GL")]
    public abstract class GlTest : IDisposable
    {
        protected const string Sans = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
        protected const string SansMono = "/usr/share/fonts/truetype/dejavu/DejaVuSansMono.ttf";
        readonly GlWindow _gl;

        protected GlTest(GlWindow gl)
        {
            _gl = gl;
            gl.Window.MakeCurrent();
            GL.Viewport(0, 0, GlWindow.Width, GlWindow.Height);
            GL.ClearColor(0, 0, 0, 1);
            GL.Clear(ClearBufferMask.ColorBufferBit);
        }

        /// <summary>
        /// Virtual so that subclasses can free their own GL objects first, while the context is
        /// still current.
        /// </summary>
        public virtual void Dispose() { _gl.Window.Context.MakeCurrent(null); }

        // Red channel of the framebuffer, row 0 at the top as DrawString places text.
        protected static byte[,] ReadScreen()
        {
            // ReadPixels gives four bytes a pixel, RGBA, with row 0 at the bottom of the window.
            var rgba = new byte[GlWindow.Width * GlWindow.Height * 4];
            GL.ReadPixels(0, 0, GlWindow.Width, GlWindow.Height, PixelFormat.Rgba, PixelType.UnsignedByte, rgba);
            var red = new byte[GlWindow.Height, GlWindow.Width];
            for (int y = 0; y < GlWindow.Height; ++y)
                for (int x = 0; x < GlWindow.Width; ++x)
                    red[GlWindow.Height - 1 - y, x] = rgba[(y * GlWindow.Width + x) * 4];
            return red;
        }

        // Lit pixels inside [x0, x1) x [y0, y1).
        protected static int Lit(byte[,] screen, int x0, int y0, int x1, int y1)
        {
            int n = 0;
            // The range is clamped to the window, and a pixel counts as lit when its red value is
            // above 64.
            for (int y = Math.Max(0, y0); y < Math.Min(y1, GlWindow.Height); ++y)
                for (int x = Math.Max(0, x0); x < Math.Min(x1, GlWindow.Width); ++x)
                    if (screen[y, x] > 64) ++n;
            return n;
        }

        protected static int Lit(byte[,] screen) { return Lit(screen, 0, 0, GlWindow.Width, GlWindow.Height); }

        // The smallest rectangle that holds every lit pixel.
        protected static System.Drawing.Rectangle LitBounds(byte[,] screen)
        {
            // With nothing lit, the starting values stay, and FromLTRB(320, 200, 0, 0) gives a
            // rectangle of negative width and height.
            int x0 = GlWindow.Width, y0 = GlWindow.Height, x1 = 0, y1 = 0;
            for (int y = 0; y < GlWindow.Height; ++y)
                for (int x = 0; x < GlWindow.Width; ++x)
                    if (screen[y, x] > 64) { x0 = Math.Min(x0, x); y0 = Math.Min(y0, y); x1 = Math.Max(x1, x + 1); y1 = Math.Max(y1, y + 1); }
            return System.Drawing.Rectangle.FromLTRB(x0, y0, x1, y1);
        }
    }
}
