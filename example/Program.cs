using System;
using System.Drawing;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using SfmlFreeType;

// Opens a window and draws a string with FtFontFace.DrawString on each frame until the window
// is closed. Built against either part: example/001 or example/002.
static class Program
{
    static int Main(string[] args)
    {
        uint sizeInPx;
        if (args.Length < 3 || !uint.TryParse(args[2], out sizeInPx))
        {
            Console.WriteLine("usage: Example.exe FONT_FILE TEXT PIXEL_SIZE");
            return 1;
        }

        using (GameWindow window = new GameWindow(640, 240))
        using (FtFontFace face = new FtFontFace(args[0]))
        {
            bool printed = false;
            window.RenderFrame += (sender, e) =>
            {
                GL.Viewport(0, 0, window.Width, window.Height);
                GL.Clear(ClearBufferMask.ColorBufferBit);
                Size drawn = face.DrawString(args[1], sizeInPx, false, 10, 10);
                if (!printed)
                {
                    Console.WriteLine("DrawString returned " + drawn.Width + " x " + drawn.Height + " px");
                    printed = true;
                }
                window.SwapBuffers();
            };
            window.Run(30);
        }
        return 0;
    }
}
