/*
 * Installs a list of apps: it reads entries from the List section of Apps.ini next to the
 * executable and runs each one, then exits with a status code. Main sets the console title and
 * hands control to IniyiOku. IniyiOku draws the embedded image through ByteToImage and
 * ConsoleWriteImage, gets entries from GetValues, splits each into a path and arguments, and
 * starts each file it finds through KomutCalistir. Entries run one after another, and each waits
 * for the previous process to exit. The static cikisKodu is overwritten for every entry, so the
 * last entry decides the exit code.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Drawing.Imaging;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;
using System.IO;

namespace MonsterAppInstaller
{

    class Program
    {
        /// <summary>
        /// Embedded image bytes, decoded from base64 when the type initializes and drawn as a
        /// banner by IniyiOku.
        /// </summary>
        public static byte[] goz = Convert.FromBase64String("R0lGODlhyADIALMAAAAAAP///0AAQIBAgADAAACAAABAAEDAQIDAgICAgEBAQD8/P////wAAAAAAAAAAACH5BAEAAAwALAAAAADIAMgAAAT/EMhJq7046827/2AojmRpnmiqrmzrvnAsz3Rt33iu73zv/8CgcEgsGo/IpHLJbDqf0Kh0Sq1ar9isdsvter/gsHhMLpvP6LR6zW673/C4fE6v2+94X2KfyK/5fX5pgIKDfIU4CooKgI2Oj5CRkoeIMouMk5mam4GVMJecoaKEnp+Lo6iccqepra6voW6ssLS1tbKKtrq7qLiYvMDBkGqXG5fHyMnKy8zNzsmpZsUaz9XW19igvWXTGdnf4OG/otKLxuLo6cvR3Mwo6vDO7GDN7/H30Nv07if4/tqjyi27IaCggH/YYoWpZ8PgQYTWFO4b2NAgxIiqFvKr4fBiNYlf/74dQZixi0gjJDeFzDbyX0kuJ4uk1CQm3ZJ7k7zYVIJTkk50N+PlNAmUp1CfROEFhTcUy72l6ppeeWqUKVKn8aCmk6oF3FSrjrrGpHI0bBavVso2EssyLdi1SZ+tDAdpgd0FbqvNBVf3bl65P+k+uou3yrW93/ratQLI2Rl0w6I0ZthOsFkokzeSgfxISmaKlfl2lsxH2QsDqA0UWF2AgGsCCGLLjv1D9OUln7uxSK2a9WvYs2XXTjyaSW5zLnizbv06uHAftuEaL53sdOrlv53Thk78thJIukfwHn99ue/frw+oPzB7PfvnOa5RSgIeeQny5M2fR0/Affv1s+0g3/8euD0Sngj4jaffavy55p9sD24XH0adIFGfIickqNyCDfYHIIQfSpgIhQVeBYKG5S24X4foRRice6RMeEyMRGQiHoq9qcggi/y5+J96NN6QD4FG2IggjjquyKODIb64XpA2DFnhEEaGgGOOOi7ZYpM/HgBlDVIeUeWJSCZpnpZadskBbyMc6I19QIz5wZVmnokmj2puwKYIbmLQ5w5yekBnnUreiV6eGuwZwp8WMJpDoB0MSihzhjaIaAaKguAoBZsCylWi+E2qX6VausfBcjhqCqcTkGKQoKh2ksqiqRugiqKqGJJmop6hwlqorL/RqoGtGuKqgGefYtqrr5QC2+P/eqeyluoHnRbR6gWvMhursx6q52qKxF5ZbBXXWpCttr+SKmwFG5on7rRUlMvusug26+y6FLQb7rvkMZbst/nVuyO33R4AMJbS8pugvyqBihq6BOMJXwWiKrywBF/W+BK24MIaMYsBXlCxxf1iPJ+FG5vbsagfdxiyBSOTrGjGVKY878PatmzpxBTELDNqE9AsxGeRKYtzkr/V+TG+E2j7c9Ani0ldLsUdrPRrVxPMtAROyww1kfRNPY7QAOirYtJmLg2tyMw+bTLYKO8BkHRWp4213VqvDXPbXr89ZZFi6xZ10yzfPTAB2EW8rsAFuA0A2XEGDufgXBfuWuKXp1vp/+ICOw75D8fl+jYGHhveLObccl6v55RrLHd1X5NuOeIron6v3gAwzjrcUr8O2N5Im472qDoT0HPnfWMmOWgU40374WcXf/zqyT8RumlsB5859BxKTzj1JCPru2PZZym86bZHPD26jk8xluwCF/88+z+n9pc10cZfvO71A21YW8NinPz417/76aVWAtwf8gr4P3XAr14fM9uk2mfAcDwQYhGTIKEo2MCdAA+CGVzZBqtXQbR8EIME02CdOEgWf9RtUhHkV8IYiBV8vJBQMXzXDOvHFqqo7Gg4DKEOV9M//9XQhzdDmPOcpbAdsvArNkQgDA21ryLCqwKrksI/8hfEO/9V0YrjapToWhjFAE7Ri04EYxixOEb3uVCKXUTTF9VYMjEeywvLs2D5ssYiOl7MA1nMQh5N2Lwz9tGPdexAILEwyPd9L44dQmQiObBILRDmeoeBY/r4Q0djVesKl2zkAc24rUiq0ZOV5EIox0fIC2ruNZ2kFuzGsMoEeDAD0eNRLAE5SzVcSI8nTJfCZKmZOPyylY/cJAGGyctiwuGYjqwc8TjJL2Iyz5gGKkowD/cbZiqSMnaAJgDZqAgV/ZGS+CuEOLHhp0WYEz/WJJ8g1plJOyrgnZOkRjrnmU1xtLOcCzrnOUZZCr8hMV/2G6g8C9oBTEazbAnV5+8YygGHjhO7oUZ800QpqgGLspNjGf3nQjna0H4CU6N3JGkM6LlPlKpUBiwlqEhfulKTItOeNMWBR0eaUz2IcqM97cFOwRlUof6Up0X1KSsfmtQbDNWZTdXpUYkaVaku9aJVHY5MsyqEenJ1CF79qkyoKtaukrWsQEAqWrV6zbUSgTBuZQJc46qEudIVCXa9q173yte++vWvgA2sYAdL2MIa9rCITaxiF8vYxjr2sZCNrGQnS9nKWvaymM2sZjfL2SZEAAA7");
        /// <summary>
        /// Exit status shared by KomutCalistir and IniyiOku. Every entry overwrites it: 0 for
        /// success, the process exit code plus 1 for a failed install, 1 when the process can't
        /// start, and 999 when the file is missing.
        /// </summary>
        public static int cikisKodu = 0;
        /// <summary>
        /// Win32 call that fills the buffer with the section's key=value lines, each ending in a
        /// null character. Strings are marshalled as ANSI, which matches the ASCII decoding in
        /// GetValues and GetKeys.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileSection([In] [MarshalAs(UnmanagedType.LPStr)] string lpAppName, [In] [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeParamIndex = 2)] byte[] lpszReturnBuffer, int nSize, [In] [MarshalAs(UnmanagedType.LPStr)] string lpFileName);
        static void Main(string[] args)
        {
            // The first argument only changes the title and has no effect on what gets installed.
            if (args.Length != 0) Console.Title = "MONSTER  " + args[0] + " APP INSTALLER";
            else Console.Title = "MONSTER APP INSTALLER";
            IniyiOku();
        }
        /// <summary>
        /// The outer Bitmap is a copy that no longer depends on the stream, which lets the stream
        /// be disposed before the bitmap is returned.
        /// </summary>
        public static Bitmap ByteToImage(byte[] blob)
        {
            MemoryStream mStream = new MemoryStream();
            mStream.Write(blob, 0, blob.Length);
            // Copied while the stream is open: GDI+ reads a bitmap's stream for as long as it lives.
            Bitmap bm = new Bitmap(new Bitmap(mStream, false));
            mStream.Dispose();
            return bm;
        }
        /// <summary>
        /// Runs the file at yol with the argument string parametre, blocks until it exits, and
        /// records the result in cikisKodu. For example, exit code 0 leaves 0, while exit code 1603
        /// becomes 1604.
        /// </summary>
        static void KomutCalistir(string yol ,string parametre)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(yol);
                startInfo.CreateNoWindow = false;//true  yaptığını arka planda gönderir yapmazsa ekranda açılır uygulamayı
                startInfo.UseShellExecute = false;
                startInfo.Arguments = " " + parametre;
                // stderr is read asynchronously while stdout is read synchronously. Draining both
                // pipes at once stops a child that writes a lot to one of them from blocking. The
                // text that is read is never printed.
                startInfo.RedirectStandardError = true ;
                startInfo.RedirectStandardOutput = true;
                Process process = Process.Start(startInfo);
                var errorTask = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                // Called only after stdout has reached its end, so the wait can't stall on a full
                // output pipe.
                process.WaitForExit();
                var error = errorTask.Result;
                cikisKodu = process.ExitCode;
                if (process.ExitCode == 0)
                {
                    Console.WriteLine("App has been installed");
                }
                else
                {
                    Console.WriteLine("App can't be installed");
                    cikisKodu = cikisKodu + 1;
                }
                process.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // An app that can't be started leaves status 1, not the previous entry's status.
                cikisKodu = 1;
            }
        }
        /// <summary>
        /// Never returns, because it ends the process with Environment.Exit after the last entry.
        /// </summary>
        public static void IniyiOku()
        {
            Bitmap bm = ByteToImage(goz);
            ConsoleWriteImage(bm);        
            Console.WriteLine("Monster App Installer");
            Thread.Sleep(1000);
            Console.WriteLine("App Installing...");
            Console.WriteLine("");
            List<string> ini = GetValues(AppDomain.CurrentDomain.BaseDirectory.ToString()  +"Apps.ini", "List");
            foreach (string deger in ini)
            {
                string yol = string.Empty;                
                // The rooted check sees the whole entry, including any [arguments] part.
                if (Path.IsPathRooted(deger)) // mutlak yol
                {
                    yol = deger;
                }
                else // göreceki yol
                {
                    yol = AppDomain.CurrentDomain.BaseDirectory.ToString() +  deger ;
                }

                string uygulamayolu = string.Empty;
                string parametre = string.Empty;
                // Entries are expected as path[arguments], e.g. "setup.exe[/S]" yields "setup.exe"
                // and "/S"; an entry without [arguments] runs with none.
                uygulamayolu = yol.Split('[', ']')[0];
                // Only the first bracketed part counts. For example, "a.exe[/S][x]" splits into
                // "a.exe", "/S", "", "x", "" and yields "/S".
                parametre = yol.Split('[', ']').ElementAtOrDefault(1) ?? string.Empty;
                // A missing file sets status 999 and the loop moves on to the next entry. An empty
                // section reaches this branch too, because GetValues returns one empty string,
                // which resolves to the base directory and not to a file.
                if (File.Exists(uygulamayolu) == true)
                {                   
                    KomutCalistir(uygulamayolu, parametre);
                    // Each launch already waits for its process to exit. This pause only spaces
                    // out the console messages.
                    Thread.Sleep(1000);
                }
                else
                {
                    Console.WriteLine("App file not found\n\r"+ uygulamayolu);
                    cikisKodu = 999;
                }                
                              
            }
            // Keeps the final messages on screen before the console closes.
            Thread.Sleep(2000);
            Environment.Exit(cikisKodu);
        }
        /// <summary>
        /// Returns the text after the first '=' of each line in the section. For example,
        /// "1=setup.exe[/S]" gives "setup.exe[/S]", and a line without '=' is returned whole
        /// because IndexOf gives -1. The API truncates a section longer than the 2048-byte buffer.
        /// After the trailing nulls are trimmed, an empty section splits into a single empty
        /// string.
        /// </summary>
        public static List<string> GetValues(string iniFile, string category)
        {
            byte[] buffer = new byte[2048];
            GetPrivateProfileSection(category, buffer, buffer.Length, iniFile);
            string[] tmp = Encoding.ASCII.GetString(buffer).Trim('\0').Split('\0');
            List<string> result = new List<string>();
            foreach (string s in tmp)
            {
                int idx = s.IndexOf('=');
                result.Add(s.Substring(idx + 1, s.Length - idx - 1));
            }
            return result;
        }

        /// <summary>
        /// Returns the text before the first '=' of each line. A line without '=', including the
        /// single empty string from an empty section, makes Substring get length -1, which throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static List<string> GetKeys(string iniFile, string category)
        {
            byte[] buffer = new byte[2048];
            GetPrivateProfileSection(category, buffer, buffer.Length, iniFile);
            String[] tmp = Encoding.ASCII.GetString(buffer).Trim('\0').Split('\0');
            List<String> result = new List<string>();
            foreach (String entry in tmp) result.Add(entry.Substring(0, entry.IndexOf("=")));
            return result;
        }

        /// <summary>
        /// RGB values listed in the order of the ConsoleColor enum, from Black at 0 to White at 15.
        /// That order lets an index be cast straight to ConsoleColor in ConsoleWritePixel.
        /// </summary>
        private static int[] cColors = { 0x000000, 0x000080, 0x008000, 0x008080, 0x800000, 0x800080, 0x808000, 0xC0C0C0, 0x808080, 0x0000FF, 0x00FF00, 0x00FFFF, 0xFF0000, 0xFF00FF, 0xFFFF00, 0xFFFFFF };
        
        /// <summary>
        /// Tries every combination of 4 shade glyphs, 16 foreground and 16 background colours, 1024
        /// in all. It keeps the blend with the smallest squared RGB distance to cValue and writes
        /// that one character.
        /// </summary>
        public static void ConsoleWritePixel(Color cValue)
        {
            Color[] cTable = cColors.Select(x => Color.FromArgb(x)).ToArray();
            
            char[] rList = new char[] { '\u2591', '\u2592', '\u2593', '\u2588' };
            
            // The slots hold foreground index, background index, glyph coverage from 1 to 4, and
            // best score.
            int[] bestHit = new int[] { 0, 0, rList.Length, int.MaxValue };

            // The search runs from the full block down. Because only a strictly lower score
            // replaces the best hit, a tie keeps the denser glyph.
            for (int rChar = rList.Length; rChar > 0; rChar--)
            {
                for (int cFore = 0; cFore < cTable.Length; cFore++)
                {
                    for (int cBack = 0; cBack < cTable.Length; cBack++)
                    {
                        // The foreground colour is weighted by glyph coverage.
                        // Example: coverage 3 with white over black gives (255*3+0)/4 = 191.
                        int R = (cTable[cFore].R * rChar + cTable[cBack].R * (rList.Length - rChar)) / rList.Length;
                        int G = (cTable[cFore].G * rChar + cTable[cBack].G * (rList.Length - rChar)) / rList.Length;
                        int B = (cTable[cFore].B * rChar + cTable[cBack].B * (rList.Length - rChar)) / rList.Length;
                        
                        int iScore = (cValue.R - R) * (cValue.R - R) + (cValue.G - G) * (cValue.G - G) + (cValue.B - B) * (cValue.B - B);
                        // The two middle shades with coverage 2 and 3 are dropped when their score
                        // is over 50000. The light shade and the full block are always candidates.
                        if (!((rChar > 1 && rChar < rList.Length) && iScore > 50000))
                        {
                            if (iScore < bestHit[3])
                            {
                                bestHit[3] = iScore;
                                bestHit[0] = cFore;
                                bestHit[1] = cBack;
                                bestHit[2] = rChar;
                            }
                        }
                    }
                }
            }

            Console.ForegroundColor = (ConsoleColor)bestHit[0];
            Console.BackgroundColor = (ConsoleColor)bestHit[1];
            // Coverage runs from 1 to 4, so subtracting 1 gives the glyph's index.
            Console.Write(rList[bestHit[2] - 1]);
        }

        /// <summary>
        /// Scales the image to fit 39 cells on its longer side and draws each scaled pixel as two
        /// characters side by side. For example, a 200x200 source gets scale 0.195, so 39x39, and
        /// is resampled to 78x39, giving 39 rows of 78 characters.
        /// </summary>
        public static void ConsoleWriteImage(Bitmap source)
        {
            int cWidth = 39;
            decimal iScale = Math.Min((decimal)(cWidth) / source.Width, (decimal)(cWidth) / source.Height);
            Size scaleSize = new Size((int)(source.Width * iScale), (int)(source.Height * iScale));
            Bitmap bmpMax = new Bitmap(source, scaleSize.Width * 2, scaleSize.Height);

            for (int i = 0; i < scaleSize.Height; i++)
            {
                for (int j = 0; j < scaleSize.Width; j++)
                {
                    ConsoleWritePixel(bmpMax.GetPixel(j * 2, i));
                    ConsoleWritePixel(bmpMax.GetPixel((j * 2) + 1, i));
                }
                Console.WriteLine();
            }
            // Restores the default colours so the text that follows isn't drawn in the last
            // pixel's colours.
            Console.ResetColor();
        }
    }
}
