/*
 * Records GL calls as command objects in a GlCommandSequence and plays the sequence twice. Each
 * play must draw the same result and print nothing. The second test reads the driver's version and
 * extension list through VersionInfo.
 */
using System;
using OpenTK.Graphics.OpenGL;
using Xunit;

namespace GlUtil.Tests
{
    public class GlCommandTests : GlTest
    {
        public GlCommandTests(GlWindow gl) : base(gl) { }

        [Fact]
        public void SequenceReplaysRecordedCommands()
        {
            // GetInteger fills this buffer with the viewport at play time, and OrthoFromViewport
            // reads it later in the same play, so the projection is in window pixels.
            var viewport = new HelperBufferIntViewport();
            var sequence = new GlCommandSequence();
            sequence.Push(new GlCmdGetInteger(GetPName.Viewport, viewport));
            sequence.Push(new GlCmdMatrixMode(MatrixMode.Projection));
            // Pushing and popping the projection around the quad leaves the matrix as it was, so
            // the second play starts from the same state.
            sequence.Push(new GlCmdPushMatrix());
            sequence.Push(new GlCmdLoadIdentity());
            sequence.Push(new GlCmdOrthoFromViewport(viewport, -1, 1));
            sequence.Push(new GlCmdBegin(PrimitiveType.Quads));
            sequence.Push(new GlCmdHelperQuadFL(0, 0, 1, 1, 10, 20, 50, 40));
            sequence.Push(new GlCmdEnd());
            sequence.Push(new GlCmdPopMatrix());
            sequence.Push(new GlCmdMatrixMode(MatrixMode.Modelview));

            // Console output is captured during Play and restored in finally; the capture must
            // stay empty.
            var log = new System.IO.StringWriter();
            System.IO.TextWriter stdout = Console.Out;
            for (int play = 0; play < 2; ++play)
            {
                GL.Clear(ClearBufferMask.ColorBufferBit);
                Console.SetOut(log);
                try { sequence.Play(); }
                finally { Console.SetOut(stdout); }
                Assert.Equal("", log.ToString());
                byte[,] screen = ReadScreen();
                // The quad spans x 10 to 50 and y 20 to 40, so exactly 40 times 20, which is 800,
                // pixels light inside it and in the whole window.
                Assert.Equal(40 * 20, Lit(screen, 10, 20, 50, 40));
                Assert.Equal(40 * 20, Lit(screen));
            }
        }

        [Fact]
        public void VersionInfoReadsTheDriver()
        {
            VersionInfo info = VersionInfo.Current;
            // The version string must start with the major and minor numbers, and the extension
            // map must hold the two extensions checked.
            Assert.StartsWith(info.Major + "." + info.Minor, info.VersionName);
            Assert.NotEmpty(info.Extensions);
            Assert.Contains("GL_ARB_multitexture", info.Extensions.Keys);
            Assert.True(info.GLEXT_framebuffer_object);
        }
    }
}
