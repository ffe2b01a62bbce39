/*
 * Tests the installer's Program class: drawing an embedded logo and single pixels to the console
 * as block glyphs, running the apps listed in an INI file, and reading INI sections. Console
 * drawing is checked by swapping Console.Out through Draw. Installation is checked by launching
 * the built executable under mono in a scratch folder through Install. Each test asserts on
 * captured output lines or on the child process's exit code.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Xunit;

namespace MonsterAppInstaller.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Captures everything draw writes to the console and returns it as lines; the finally
        /// block restores the previous writer even if draw throws, so later tests still write to
        /// the real console.
        /// </summary>
        static string[] Draw(Action draw)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try { draw(); }
            finally { Console.SetOut(console); }
            // RemoveEmptyEntries drops blank lines, so the row counts below include only lines
            // with text.
            return output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void StartDrawsTheLogoAsGlyphsKeepingItsAspect()
        {
            string[] logo = Draw(() => Program.ConsoleWriteImage(Program.ByteToImage(Program.goz)));
            // The embedded logo must come out as 39 rows of exactly 78 characters each.
            Assert.Equal(39, logo.Length);
            Assert.All(logo, row => Assert.Equal(78, row.Length));

            // A blank 100 by 50 bitmap is expected to yield 19 non-empty rows.
            Assert.Equal(19, Draw(() => Program.ConsoleWriteImage(new Bitmap(100, 50))).Length);
        }

        [Fact]
        public void PixelTakesTheFullBlockForATableColourAndAShadeForABlend()
        {
            // Color.FromArgb(0x008080) has alpha 0, red 0, green and blue 128, and must print the
            // full block; the grey 96,96,96 must print the dark shade.
            Assert.Equal("\u2588", string.Concat(Draw(() => Program.ConsoleWritePixel(Color.FromArgb(0x008080)))));
            Assert.Equal("\u2593", string.Concat(Draw(() => Program.ConsoleWritePixel(Color.FromArgb(96, 96, 96)))));
        }

        [Fact]
        public void InstallRunsEachEntryAndExitsWithTheLastStatus()
        {
            string built = AppDomain.CurrentDomain.BaseDirectory;
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // The executable, its config and libkernel32.so are copied so the installer runs in a
            // folder with its own Apps.ini.
            foreach (string file in new[] { "MonsterAppInstaller.exe", "MonsterAppInstaller.exe.config", "libkernel32.so" })
                File.Copy(Path.Combine(built, file), Path.Combine(folder, file));
            string script = Path.Combine(folder, "exit.sh");
            File.WriteAllText(script, "#!/bin/sh\nexit $1\n");
            // Relies on a Unix-like host with chmod, sh and mono.
            Process.Start("chmod", "+x " + script).WaitForExit();
            int exitCode;
            // Entries are a script exiting 0, a file that doesn't exist, and the same script by
            // absolute path exiting 5; the bracketed text is the argument list.
            string output = Install(folder, "[List]\n1=exit.sh[0]\n2=missing.exe[/S]\n3=" + script + "[5]\n", out exitCode);

            int installed = output.IndexOf("App has been installed");
            int missing = output.IndexOf("App file not found\n\r" + Path.Combine(folder, "missing.exe"));
            int failed = output.IndexOf("App can't be installed");
            // The three messages must appear in entry order, so a missing file doesn't stop later
            // entries.
            Assert.True(installed >= 0 && missing > installed && failed > missing, output);
            Assert.Equal(6, exitCode);

            // An entry without [arguments] runs with none; a file that can't be started leaves status 1.
            output = Install(folder, "[List]\n1=exit.sh\n2=Apps.ini[]\n", out exitCode);
            Assert.Contains("App has been installed", output);
            Assert.Equal(1, exitCode);
        }

        static string Install(string folder, string apps, out int exitCode)
        {
            // Apps.ini is rewritten on each call so both scenarios reuse one folder.
            File.WriteAllText(Path.Combine(folder, "Apps.ini"), apps);
            ProcessStartInfo start = new ProcessStartInfo("mono", "MonsterAppInstaller.exe");
            start.WorkingDirectory = folder;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            Process installer = Process.Start(start);
            // Output is read to the end before WaitForExit, so a full redirected pipe can't block
            // the child.
            string output = installer.StandardOutput.ReadToEnd();
            installer.WaitForExit();
            exitCode = installer.ExitCode;
            return output;
        }

        [Fact]
        public void SectionReadsOnlyTheNamedSectionWhateverItsCase()
        {
            string ini = Path.GetTempFileName();
            // The wanted section is lower case and follows another section, so lookup must ignore
            // case and stop at the section's end.
            File.WriteAllText(ini, "[Other]\nx=no\n[list]\na=one[1]\nb=two\n");

            Assert.Equal(new[] { "one[1]", "two" }, Program.GetValues(ini, "List"));
            Assert.Equal(new[] { "a", "b" }, Program.GetKeys(ini, "LIST"));
            // A missing section gives a single empty string, not an empty array.
            Assert.Equal(new[] { "" }, Program.GetValues(ini, "Missing"));
        }
    }
}
