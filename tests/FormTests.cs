/*
 * Tests that drive the forms in-process through the Forms helpers. After schedules a one-shot
 * check on the UI thread, and ClosesWithin runs the message loop until the form closes or a guard
 * closes it. The tests check opacity at Shown and later, and image loading and layout. They check
 * label texts built from a JSON array payload and the auto-close interval chosen from timeout and
 * minimum. They also check that a bad payload gives a form with no labels that still closes
 * quickly.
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
    public class FormTests
    {
        /// <summary>
        /// Trailer count, total trailer seconds, show name, name/seconds pairs, then a trailing
        /// number; 125 + 175 = 300 matches the total.
        /// </summary>
        const string Payload = "[2, 300, \"Big Show (OV) - v2\", [[\"Trailer_HD\", 125], [\"Next_One_4K\", 175]], 0]";

        [Fact]
        public void AutoCloseCoverFadesInAndClosesItselfAfterItsTimeout()
        {
            FadingForm form = new FadingForm(FadeAction.AutoClose, 1);
            // -1 marks "never captured", so an event that does not fire fails the assertions.
            double atShow = -1, faded = -1;
            form.Shown += (sender, e) => atShow = form.Opacity;
            // At 800 ms, inside the one-second timeout, the cover must already be fully opaque.
            Forms.After(800, () => faded = form.Opacity);
            Stopwatch clock = Stopwatch.StartNew();

            Assert.True(Forms.ClosesWithin(form, 5));
            // The form must not close before its one-second timeout has passed.
            Assert.True(clock.Elapsed.TotalSeconds >= 1);
            // Below full opacity at Shown shows that AutoClose fades in rather than appearing at
            // once.
            Assert.True(atShow < 1);
            Assert.Equal(1.0, faded);
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void BlackNowCoverStaysAtFullOpacityUntilStartFadeOut()
        {
            FadingForm form = new FadingForm(FadeAction.BlackNow);
            double atShow = -1;
            bool openAfterDefaultTimeout = false;
            form.Shown += (sender, e) => atShow = form.Opacity;
            // At 2.5 s the form must still be open, then startFadeOut is called directly, as Main
            // does for a line of input.
            Forms.After(2500, () =>
            {
                openAfterDefaultTimeout = form.Visible && !form.IsDisposed;
                form.startFadeOut();
            });

            Assert.True(Forms.ClosesWithin(form, 6));
            // BlackNow appears at full opacity straight away, with no fade-in.
            Assert.Equal(1.0, atShow);
            Assert.True(openAfterDefaultTimeout);
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void ImageShowerZoomsItsImageAndStaysBlackWithoutIt()
        {
            string file = Path.Combine(Path.GetTempPath(), "ralleRo-test-image.png");
            using (Bitmap bitmap = new Bitmap(40, 30))
            {
                bitmap.Save(file);
            }

            ImageShower shown = new ImageShower(FadeAction.BlackNow, file);
            // A missing file must not throw; the form keeps a black background and no image.
            ImageShower missing = new ImageShower(FadeAction.BlackNow, file + ".missing");

            Assert.Equal(new Size(40, 30), shown.BackgroundImage.Size);
            Assert.Equal(ImageLayout.Zoom, shown.BackgroundImageLayout);
            Assert.Null(missing.BackgroundImage);
            Assert.Equal(Color.Black, missing.BackColor);
            shown.Dispose();
            missing.Dispose();
        }

        [Fact]
        public void TrailerInfoShowsItsNoticeWithARunningClockAndClosesAfterItsTimeout()
        {
            TrailerInfo form = new TrailerInfo(FadeAction.AutoClose, 1, 1, Payload);
            // The last of the four controls that is a Label is the clock, read at 800 ms while the
            // form runs.
            Assert.Equal(4, form.Controls.Count);
            Label clock = form.Controls.OfType<Label>().Last();
            string time = "";
            Forms.After(800, () => time = clock.Text);

            Assert.True(Forms.ClosesWithin(form, 5));
            Assert.Matches(@"^\d\d:\d\d:\d\d$", time);
            Assert.NotNull(form.BackgroundImage);
        }

        [Fact]
        public void TrailerInfoLabelsCleanTheShowNameAndFormatTrailersAndFilmStart()
        {
            // The film start (now + 300 s) is captured before and after construction, so a second
            // boundary crossed during construction still matches one of them.
            string start = DateTime.Now.AddSeconds(300).ToString("H:mm:ss");
            Label[] labels = new TrailerInfo(FadeAction.BlackNow, 5, 1, Payload).Controls.OfType<Label>().ToArray();
            string end = DateTime.Now.AddSeconds(300).ToString("H:mm:ss");
            Label[] zero = new TrailerInfo(FadeAction.BlackNow, 5, 1, "[0, 0, \"_Late\", [], 1]").Controls.OfType<Label>().ToArray();
            string nl = Environment.NewLine;

            Assert.Equal("Movie show Big Show (OV) started.", labels[0].Text);
            // The expected lines are joined with a literal \r\n here, while the trailer list below
            // uses Environment.NewLine.
            Assert.Contains(labels[1].Text, new[] { start, end }.Select(t => "no. of trailers: 2 \r\ntotal length: 5min 00s\r\nmovie start:" + t));
            // 125 s gives 2min 05s and 175 s gives 2min 55s, and each name is expected only up to
            // its first underscore.
            Assert.Equal("Trailer 2min 05s" + nl + "Next 2min 55s" + nl, labels[2].Text);
            Assert.Equal("Movie show _Late started.", zero[0].Text);
            // With zero trailers a shorter text without a total length is expected.
            Assert.StartsWith("no.trailers: 0 \r\nmovie start: ", zero[1].Text);
        }

        [Theory]
        [InlineData(0, 30, 300, 300)]
        [InlineData(0, 30, 5, 30)]
        [InlineData(40, 30, 300, 40)]
        public void TrailerInfoTimeoutIsFilmStartForZeroAndNeverBelowTheMinimum(int timeout, int minimum, int trailerSeconds, int closesAfter)
        {
            TrailerInfo form = new TrailerInfo(FadeAction.AutoClose, timeout, minimum, "[1, " + trailerSeconds + ", \"Show\", [[\"A\", 1]], 0]");

            // The interval is in milliseconds, so seconds are multiplied by 1000.
            Assert.Equal(closesAfter * 1000, form.autoCloseTimer.Interval);
            form.Dispose();
        }

        [Theory]
        [InlineData("[2, 300, \"Show\", [], \"flag\"]")]
        [InlineData("not json")]
        [InlineData("[1, 60, null, [], 0]")]
        [InlineData("[1, 60, \"Show\", [[\"A\", \"long\"]], 0]")]
        public void TrailerInfoWithABadPayloadFadesOutWithNoLabels(string payload)
        {
            TrailerInfo form = new TrailerInfo(FadeAction.AutoClose, 5, 1, payload);

            Assert.Empty(form.Controls);
            // Although the timeout is 5 s, the form must close within 3 s.
            Assert.True(Forms.ClosesWithin(form, 3));
        }
    }
}
