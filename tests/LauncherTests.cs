/*
 * One test per launcher job, each through the built URUCHOM.exe in a folder laid out like the
 * unpacked ZIP. The javaw.exe stand-in prints one line starting with "javaw:", so its absence
 * means that nothing was started.
 */
using System.IO;
using Xunit;

public class LauncherTests
{
    [Fact]
    public void StartsTheArchiveWithTheFoundJavaInItsFolderWithoutMzBackground()
    {
        using (Unpacked u = new Unpacked())
        {
            string javaw = u.Java("jre/bin/javaw.exe");
            u.Env["MZ_BACKGROUND"] = "1";
            int exitCode;
            string output = u.Run(out exitCode);
            Assert.Equal(0, exitCode);
            Assert.Equal(
                "javaw: " + javaw + "; args: -jar \"" + Path.Combine(u.Dir, "macrozginieszz.jar") + "\"; folder: " + u.Dir + "; MZ_BACKGROUND: unset",
                output.Trim());
        }
    }

    // Every case also has a javaw.exe in the second PATH entry, so each shows that PATH loses to
    // its source, and the last that PATH is reached when nothing else exists.
    [Theory]
    [InlineData("jre/bin/javaw.exe", "jh/bin/javaw.exe")]
    [InlineData("jh/bin/javaw.exe", null)]
    [InlineData("Eclipse Adoptium/jdk-17/bin/javaw.exe", null)]
    [InlineData(".lunarclient/jre/a/b/bin/javaw.exe", null)]
    [InlineData("b/javaw.exe", null)]
    public void FindsJavaInPriorityOrder(string expected, string lower)
    {
        using (Unpacked u = new Unpacked())
        {
            u.Java("b/javaw.exe");
            string javaw = u.Java(expected);
            if (lower != null)
            {
                u.Java(lower);
            }
            Directory.CreateDirectory(Path.Combine(u.Dir, "a"));
            u.Env["JAVA_HOME"] = "  \"" + Path.Combine(u.Dir, "jh") + "\"  ";
            u.Env["PATH"] = Path.Combine(u.Dir, "a") + ";;\"" + Path.Combine(u.Dir, "b") + "\"";
            int exitCode;
            Assert.StartsWith("javaw: " + javaw + ";", u.Run(out exitCode));
        }
    }

    [Fact]
    public void MissingArchiveShowsErrorAndStartsNothing()
    {
        using (Unpacked u = new Unpacked(withJar: false))
        {
            u.Java("jre/bin/javaw.exe");
            int exitCode;
            Assert.DoesNotContain("javaw:", u.Run(out exitCode, "^Macrozginieszz Studio$", "Return"));
            Assert.Equal(0, exitCode);
        }
    }

    [Fact]
    public void NoJavaAsksAndNoEndsQuietly()
    {
        using (Unpacked u = new Unpacked())
        {
            int exitCode;
            // Mono stores the title's UTF-8 bytes in WM_NAME, which xdotool matches, so the dash
            // is matched by a wildcard.
            Assert.DoesNotContain("javaw:", u.Run(out exitCode, "^Macrozginieszz Studio .+ wymagana Java$", "n"));
            Assert.Equal(0, exitCode);
        }
    }

    [Fact]
    public void FailedStartShowsErrorAndStartsNothing()
    {
        using (Unpacked u = new Unpacked())
        {
            // Written, not copied, so the stand-in lacks its run bit and cannot be started.
            Directory.CreateDirectory(Path.Combine(u.Dir, "jre", "bin"));
            File.WriteAllText(Path.Combine(u.Dir, "jre", "bin", "javaw.exe"), File.ReadAllText(Unpacked.Stub));
            int exitCode;
            Assert.DoesNotContain("javaw:", u.Run(out exitCode, "^Macrozginieszz Studio$", "Return"));
        }
    }
}
