/*
 * A fresh folder laid out like the unpacked ZIP (URUCHOM.exe and an empty macrozginieszz.jar),
 * where the launcher runs with mono as a user starts it. HOME points at the folder so that the
 * user-folder search sees only what a case puts there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

internal sealed class Unpacked : IDisposable
{
    // The build copies the launcher and the javaw.exe stand-in, with its run bit, beside the tests.
    public static readonly string Stub = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "javaw.exe");
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "uruchom-" + Guid.NewGuid().ToString("N"));
    public readonly Dictionary<string, string> Env = new Dictionary<string, string>();

    public Unpacked(bool withJar = true)
    {
        Directory.CreateDirectory(Dir);
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "URUCHOM.exe"), Path.Combine(Dir, "URUCHOM.exe"));
        if (withJar)
        {
            File.WriteAllText(Path.Combine(Dir, "macrozginieszz.jar"), "");
        }
        Env["HOME"] = Dir;
    }

    public void Dispose()
    {
        Directory.Delete(Dir, true);
    }

    /// <summary>Puts the stand-in at a path relative to the folder and returns its full path.</summary>
    public string Java(string relative)
    {
        string target = Path.Combine(Dir, relative);
        Directory.CreateDirectory(Path.GetDirectoryName(target));
        File.Copy(Stub, target, true);
        return target;
    }

    /// <summary>
    /// Runs the launcher; with a title, answers that message box with the key. Returns what the
    /// launcher and whatever it started printed.
    /// </summary>
    public string Run(out int exitCode, string title = null, string key = null)
    {
        ProcessStartInfo psi = new ProcessStartInfo("mono", "URUCHOM.exe");
        psi.UseShellExecute = false;
        psi.RedirectStandardOutput = true;
        psi.WorkingDirectory = Dir;
        foreach (KeyValuePair<string, string> kv in Env)
        {
            psi.EnvironmentVariables[kv.Key] = kv.Value;
        }
        using (Process launcher = Process.Start(psi))
        {
            try
            {
                if (title != null)
                {
                    Process box = Process.Start("timeout", "20 xdotool search --sync --name \"" + title + "\" windowfocus --sync key " + key);
                    box.WaitForExit();
                    Assert.True(box.ExitCode == 0, "no message box titled " + title);
                }
                Assert.True(launcher.WaitForExit(30000), "the launcher did not end");
                exitCode = launcher.ExitCode;
                // The stand-in shares the output, so this also waits for its line.
                return launcher.StandardOutput.ReadToEnd();
            }
            finally
            {
                if (!launcher.HasExited)
                {
                    launcher.Kill();
                }
            }
        }
    }
}
