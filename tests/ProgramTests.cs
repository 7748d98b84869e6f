/*
 * End-to-end tests that start the built executable as a child process under mono, with standard
 * input and error redirected. They check three things: one line on standard input ends a BlackNow
 * cover with exit code 0; bad arguments print a single usage line and exit with 1; and settings
 * and background files placed beside the running executable change the notice texts, time format,
 * name cleaning and background image.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace RalleRo.Tests
{
    public class ProgramTests
    {
        // Starts the built RalleRo.exe under Mono, as the README does.
        static Process Start(string args)
        {
            // CodeBase is a URI, so it is turned into a local path; the path is quoted so spaces
            // survive.
            string exe = new Uri(typeof(FadingForm).Assembly.CodeBase).LocalPath;
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + args)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardError = true
            };
            return Process.Start(info);
        }

        [Fact]
        public void BlackNowCoverStartedByMainIsTakenAwayByALineOnStandardInput()
        {
            using (Process program = Start("black blacknow"))
            {
                // WaitForExit returning false after 3 s shows the cover stays open without input.
                Assert.False(program.WaitForExit(3000));
                // An empty line is enough, since Main fades out on any line.
                program.StandardInput.WriteLine();

                Assert.True(program.WaitForExit(5000));
                Assert.Equal(0, program.ExitCode);
            }
        }

        [Theory]
        [InlineData("black")]
        [InlineData("black Fade")]
        [InlineData("movie AutoClose 2")]
        public void MainPrintsOneUsageLineAndExitsWithOneOnBadArguments(string args)
        {
            using (Process program = Start(args))
            {
                // Reading standard error to the end before waiting keeps the child from blocking
                // on a full pipe.
                string error = program.StandardError.ReadToEnd();

                Assert.True(program.WaitForExit(5000));
                Assert.Equal(1, program.ExitCode);
                Assert.StartsWith("usage: ", error);
                // Empty entries are dropped, so the trailing newline from WriteLine does not count
                // as a second line.
                Assert.Single(error.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
            }
        }

        [Fact]
        public void SettingsBesideTheProgramChangeWhatTrailerInfoShows()
        {
            // The files go beside the running process's executable, for the TrailerInfo built
            // in-process below.
            string folder = Path.GetDirectoryName(Application.ExecutablePath);
            string ini = Path.Combine(folder, "trailer_string.ini");
            string background = Path.Combine(folder, "trailer_list_background.png");
            // Some keys appear twice; the expected name "Big Show", taken from "[OV] Big Show*",
            // needs the JSON-list lines for deleting OV and trimming brackets, spaces and
            // asterisks.
            File.WriteAllLines(ini, new[]
            {
                "title_string = Now: {0}\\r\\nEnjoy",
                "trailer_string = {0} trailers, {1}, film at {2}",
                "trailer_string_ifzero = {0} trailers, film at {1}",
                "time_format = HH.mm",
                "trim_characters = -",
                "trim_characters = [\" \", \"*\"]",
                "delete_words =",
                "delete_words = [\"OV\"]",
                "delete_words_trim = [\"[\", \"]\"]"
            });
            using (Bitmap bitmap = new Bitmap(20, 10))
            {
                bitmap.Save(background);
            }
            // The finally block deletes both files so later tests see the default settings again.
            try
            {
                TrailerInfo form = new TrailerInfo(FadeAction.BlackNow, 5, 1, "[1, 65, \"[OV] Big Show*\", [[\"A\", 65]], 0]");
                Label[] labels = form.Controls.OfType<Label>().ToArray();
                Label[] zero = new TrailerInfo(FadeAction.BlackNow, 5, 1, "[0, 0, \"Show\", [], 0]").Controls.OfType<Label>().ToArray();

                // The escaped \r\n in the ini text is expected to become a real line break.
                Assert.Equal("Now: Big Show" + Environment.NewLine + "Enjoy", labels[0].Text);
                // 65 s is expected as 1min 05s.
                Assert.StartsWith("1 trailers, 1min 05s, film at ", labels[1].Text);
                // time_format HH.mm gives two-digit hours and minutes with a dot.
                Assert.Matches(@"film at \d\d\.\d\d$", labels[1].Text);
                Assert.Matches(@"^0 trailers, film at \d\d\.\d\d$", zero[1].Text);
                // The 20x10 file replaces the built-in background.
                Assert.Equal(new Size(20, 10), form.BackgroundImage.Size);
            }
            finally
            {
                File.Delete(ini);
                File.Delete(background);
            }
        }
    }
}
