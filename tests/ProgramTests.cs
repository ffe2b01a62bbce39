using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace MonsterAppInstaller.Tests
{
    public class ProgramTests
    {
        static string[] Draw(Action draw)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try { draw(); }
            finally { Console.SetOut(console); }
            return output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void StartDrawsTheLogoAsGlyphsKeepingItsAspect()
        {
            string[] logo = Draw(() => Program.ConsoleWriteImage(Program.ByteToImage(Program.goz)));
            Assert.Equal(39, logo.Length);
            Assert.All(logo, row => Assert.Equal(78, row.Length));

            Assert.Equal(19, Draw(() => Program.ConsoleWriteImage(new Bitmap(100, 50))).Length);
        }

        [Fact]
        public void PixelTakesTheFullBlockForATableColourAndAShadeForABlend()
        {
            Assert.Equal("\u2588", string.Concat(Draw(() => Program.ConsoleWritePixel(Color.FromArgb(0x008080)))));
            Assert.Equal("\u2593", string.Concat(Draw(() => Program.ConsoleWritePixel(Color.FromArgb(96, 96, 96)))));
        }
    }
}
