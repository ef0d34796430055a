using System.Diagnostics;
using System.IO;
using Xunit;

namespace ProjectCrimsonNinja.Tests
{
    /// <summary>
    /// Exit Game ends the process, so it is tried on the README's start in a process of its own,
    /// on its own virtual display, with the keyboard; in the game's collection, so nothing else runs
    /// beside it.
    /// </summary>
    [Collection("Game")]
    public class QuitTests
    {
        [Fact]
        public void QuitAsksFirstThenExitGameClosesTheWindow()
        {
            string press = "xdotool keydown {0}; sleep 0.15; xdotool keyup {0}; sleep 0.5; ";
            string Keys(params string[] keys) { string s = ""; foreach (string k in keys) s += string.Format(press, k); return s; }
            string script = "dotnet VirtualGamePad.dll & game=$!; "
                + "until xdotool search --name . >/dev/null 2>&1; do sleep 0.2; done; sleep 6; "
                + Keys("a") + "sleep 2; "
                + Keys("Down", "Down", "Down", "Down", "Down", "a", "a")       // Quit, then Back on the question
                + "kill -0 $game || exit 98; "
                + Keys("a", "Up", "a")                                          // Quit, then Exit Game
                + "for i in $(seq 40); do kill -0 $game 2>/dev/null || { wait $game; exit $?; }; sleep 0.5; done; kill $game; exit 99";
            ProcessStartInfo start = new ProcessStartInfo("xvfb-run", new[] { "-a", "-s", "-screen 0 1280x720x24", "bash", "-c", script })
            {
                WorkingDirectory = Path.GetDirectoryName(typeof(VirtualGamePad).Assembly.Location),
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.Environment["ALSOFT_DRIVERS"] = "null";
            start.Environment["XDG_DATA_HOME"] = Path.Combine(Path.GetTempPath(), "crimson-quit-test");
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                Assert.True(process.WaitForExit(90000));
                Assert.True(process.ExitCode == 0, "exit " + process.ExitCode + ": " + output);
            }
        }
    }
}
