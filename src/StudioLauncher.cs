/*
 * Starts a Java desktop tool from the launcher's own folder: it first checks that the archive
 * exists, then asks FindJava for a javaw.exe, and either starts the archive with it or offers a
 * download page. FindJava builds an ordered list of candidate paths from bundled folders,
 * JAVA_HOME, known install roots and user folders, and returns the first one that exists. PATH is
 * searched only when none of those candidates exist. All user-facing errors end in a message box,
 * and the launcher never waits for the started process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

internal static class StudioLauncher
{
    /// <summary>
    /// Returns a full path to javaw.exe, or null when no source yields one. Paths are only tested
    /// after collection, so list order is the search priority.
    /// </summary>
    private static string FindJava()
    {
        string baseDir = AppDomain.CurrentDomain.BaseDirectory;
        List<string> candidates = new List<string>();
        // Runtimes bundled beside the launcher come first, so they win over any system install.
        candidates.Add(Path.Combine(baseDir, "jre", "bin", "javaw.exe"));
        candidates.Add(Path.Combine(baseDir, "runtime", "bin", "javaw.exe"));

        string jh = Environment.GetEnvironmentVariable("JAVA_HOME");
        if (!string.IsNullOrWhiteSpace(jh))
        {
            // Quotes are trimmed as in the PATH loop below, since `set JAVA_HOME="C:\..."` keeps
            // them in the value and Path.Combine would throw on them.
            candidates.Add(Path.Combine(jh.Trim().Trim('"'), "bin", "javaw.exe"));
        }

        string pf = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        string pf86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
        string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        // Each root is scanned two levels deep. Subfolders come in the order the file system
        // returns them, not sorted by version, so the first matching one wins.
        string[] jdkRoots = new string[] {
            Path.Combine(pf, "Java"),
            Path.Combine(pf, "Eclipse Adoptium"),
            Path.Combine(pf, "AdoptOpenJDK"),
            Path.Combine(pf, "Microsoft"),
            Path.Combine(pf, "Zulu"),
            Path.Combine(pf, "BellSoft"),
            Path.Combine(pf86, "Java"),
            Path.Combine(pf86, "Eclipse Adoptium"),
            Path.Combine(pf86, "Minecraft Launcher", "runtime")
        };

        foreach (string rootDir in jdkRoots)
        {
            if (!Directory.Exists(rootDir))
            {
                continue;
            }

            try
            {
                string[] subs = Directory.GetDirectories(rootDir);
                foreach (string sub in subs)
                {
                    candidates.Add(Path.Combine(sub, "bin", "javaw.exe"));
                    // An unreadable subfolder is skipped by the empty catch without abandoning the
                    // rest of its root.
                    try
                    {
                        string[] inner = Directory.GetDirectories(sub);
                        foreach (string innerSub in inner)
                        {
                            candidates.Add(Path.Combine(innerSub, "bin", "javaw.exe"));
                            candidates.Add(Path.Combine(innerSub, "java-runtime-gamma", "bin", "javaw.exe"));
                            candidates.Add(Path.Combine(innerSub, "java-runtime-delta", "bin", "javaw.exe"));
                            candidates.Add(Path.Combine(innerSub, "jre-legacy", "bin", "javaw.exe"));
                        }
                    }
                    catch { }
                }
            }
            catch { }
        }

        string[] userDirs = new string[] {
            Path.Combine(local, "Programs", "Eclipse Adoptium"),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".lunarclient", "jre")
        };

        foreach (string ud in userDirs)
        {
            if (!Directory.Exists(ud))
            {
                continue;
            }

            try
            {
                // This is a recursive search. Any exception during it discards every result for
                // this directory, because the array is never returned.
                string[] found = Directory.GetFiles(ud, "javaw.exe", SearchOption.AllDirectories);
                foreach (string file in found)
                {
                    candidates.Add(file);
                }
            }
            catch { }
        }

        foreach (string p in candidates)
        {
            // Existence is checked only here, which is why unchecked guesses could be added freely
            // above.
            if (!string.IsNullOrWhiteSpace(p) && File.Exists(p))
            {
                return p;
            }
        }

        string path = Environment.GetEnvironmentVariable("PATH") ?? "";
        // For example, a value of `C:\a;;"C:\b"` gives two entries, because the empty one is
        // dropped and the quotes are trimmed below.
        string[] parts = path.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string part in parts)
        {
            // Path.Combine throws on illegal path characters, and the catch then skips just that
            // entry.
            try
            {
                string cleanPart = part.Trim().Trim('"');
                string exe = Path.Combine(cleanPart, "javaw.exe");
                if (File.Exists(exe))
                {
                    return exe;
                }
            }
            catch { }
        }

        return null;
    }

    /// <summary>
    /// Windows Forms dialogs and shell execution expect a single-threaded apartment.
    /// </summary>
    [STAThread]
    private static void Main()
    {
        try
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // The archive is resolved against the executable's folder, not the current directory.
            string jar = Path.Combine(baseDir, "macrozginieszz.jar");

            if (!File.Exists(jar))
            {
                MessageBox.Show(
                    "Nie znaleziono pliku macrozginieszz.jar w folderze:\n" + baseDir +
                    "\n\nRozpakuj całą paczkę ZIP do jednego folderu i uruchom URUCHOM.exe ponownie.",
                    "Macrozginieszz Studio",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return;
            }

            string javaw = FindJava();
            if (string.IsNullOrEmpty(javaw))
            {
                DialogResult dr = MessageBox.Show(
                    "Nie wykryto zainstalowanej Javy (Java 8 lub nowszej) na tym komputerze.\n\n" +
                    "Czy otworzyć oficjalną stronę pobierania Java (Temurin JRE)?",
                    "Macrozginieszz Studio — wymagana Java",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning);

                if (dr == DialogResult.Yes)
                {
                    ProcessStartInfo installPsi = new ProcessStartInfo("https://adoptium.net/temurin/releases/?os=windows&arch=x64&package=jre");
                    // Shell execution lets the default browser open the URL. The launcher returns
                    // whether or not the user accepts.
                    installPsi.UseShellExecute = true;
                    Process.Start(installPsi);
                }
                return;
            }

            // The archive path is quoted so folders with spaces survive argument parsing.
            ProcessStartInfo psi = new ProcessStartInfo(javaw, "-jar \"" + jar + "\"");
            // UseShellExecute must be false for EnvironmentVariables to be editable and for
            // CreateNoWindow to apply.
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.WorkingDirectory = baseDir;
            // This edits only the child's copied environment. Removing an absent key has no
            // effect.
            psi.EnvironmentVariables.Remove("MZ_BACKGROUND");
            Process.Start(psi);
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                "Nie można uruchomić makra: " + ex.Message,
                "Macrozginieszz Studio",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }
    }
}
