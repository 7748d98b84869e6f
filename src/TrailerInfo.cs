/*
 * Builds a fading info form for a movie show from a JSON payload: the show name, the trailer
 * count, their total length with an estimated movie start time, a list of trailers with durations,
 * and a live clock. Text templates, the time format and name-cleanup rules come from an optional
 * trailer_string.ini beside the executable, which LoadSettings reads before the payload is parsed.
 * An optional trailer_list_background.png there replaces the built-in background. A payload that
 * fails any check fades the form out at once; otherwise the constructor lays out four labels,
 * starts a half-second clock timer and sets autoCloseTimer, and closing the form stops the clock.
 */
namespace RalleRo
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class TrailerInfo : FadingForm
    {
        /// <summary>
        /// Ticks every 500 ms to refresh clock_l. It runs from the end of the constructor until
        /// FormClosing.
        /// </summary>
        private Timer clock_timer;
        private Label clock_l;
        public Bitmap bck_image_ovr;
        /// <summary>
        /// Directory of the executable. Both the ini file and the background image are looked up
        /// there, so it must be set before LoadSettings runs.
        /// </summary>
        public string exePath = "";

        /// <summary>
        /// {0} is the show name after SPLNamePublic cleanup.
        /// </summary>
        public string title_string = "Movie show {0} started.";
        public string trailer_string = "no. of trailers: {0} \r\ntotal length: {1}\r\nmovie start:{2}";
        public string trailer_string_ifzero = "no.trailers: {0} \r\nmovie start: {1}";
        public string time_format = "H:mm:ss";

        /// <summary>
        /// String.Trim treats an empty set as whitespace, so an ini value of [] makes these trims
        /// strip spaces instead.
        /// </summary>
        public char[] trim_characters = { ' ', '-', ':' };
        /// <summary>
        /// Matched against the uppercased show name, so only entries written in upper case can
        /// match.
        /// </summary>
        public List<string> delete_words = new List<string>();
        public char[] delete_words_trim = { '(', ')' };

        /// <summary>
        /// The base gets the larger of the two timeouts. The end of the constructor sets the same
        /// value again, or the trailer duration when ac_to is 0.
        /// </summary>
        public TrailerInfo(FadeAction act, int ac_to, int min_ac_to, string json_string) : base(act, Math.Max(min_ac_to, ac_to))
        {
            exePath = Path.GetDirectoryName(Application.ExecutablePath);
            // Runs after the field initializers, so any key absent from the ini keeps its default
            // above.
            LoadSettings();
            string pth = Path.Combine(exePath, "trailer_list_background.png");
            if (pth.Length > 2 && File.Exists(pth))
            {
                try
                {
                    bck_image_ovr = new Bitmap(pth);
                    // The bitmap lives as long as the form. If loading throws, the field stays
                    // null and the built-in resource image is used.
                    Disposed += (sender, e) => bck_image_ovr.Dispose();
                }
                catch
                {

                }
            }
            dynamic obj = null;
            try
            {
                obj = JsonConvert.DeserializeObject(json_string);
            }
            catch
            {

            }
            // The payload must be a JSON array of at least five items: trailer count, total
            // trailer seconds, show name, trailer array and an integer flag. Anything else, also
            // text that is not JSON or is empty, fades the form out at once, with no labels built.
            if (obj == null || obj.GetType() != typeof(JArray) || obj.Count < 5)
            {
                startFadeOut();
                return;
            }
            int trlCount = 0;
            int trlDur = 0;
            string splName = "";
            try
            {
                trlCount = (int)obj[0];
                trlDur = (int)obj[1];
                // A JSON null name casts to a null string, so the throw routes it to the fade-out
                // path too.
                splName = (string)obj[2] ?? throw new ArgumentNullException();
                int showFlag = (int)obj[4];
            }
            catch
            {
                startFadeOut();
                return;
            }
            JArray trailers = new JArray();
            try
            {
                // An element that is not an array fails this cast and fades out.
                trailers = (JArray)obj[3];
            }
            catch
            {
                startFadeOut();
                return;
            }
            if (trailers.GetType() != typeof(JArray))
            {
                startFadeOut();
                return;
            }
            string trailerList = "";
            // Each trailer entry is read as [name, seconds]. A malformed entry fades out like the
            // other bad fields.
            try
            {
                foreach (dynamic trl in trailers)
                {
                    string trlNm = (string)trl[0];
                    int trlSec = (int)trl[1];
                    // Example: ["Intro_DE", 95] adds the line "Intro 1min 35s".
                    trailerList += trlPrettyfy(trlNm) + " " + secondsTommss(trlSec) + Environment.NewLine;
                }
            }
            catch
            {
                startFadeOut();
                return;
            }
            // Double buffering limits flicker when the transparent labels paint over the zoomed
            // background.
            SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            BackgroundImageLayout = ImageLayout.Zoom;
            if (bck_image_ovr != null)
            {
                this.BackgroundImage = bck_image_ovr;
            }
            else
            {
                BackgroundImage = RalleRo.Properties.Resources.TrailerList;
            }
            FormClosing += TrailerInfo_FormClosing;
            clock_timer = new Timer
            {
                Interval = 500
            };
            clock_timer.Tick += Clock_timer_Tick;
           
            Label title_l = new Label
            {
                BackColor = Color.Transparent
            };
            string splNameP = SPLNamePublic(splName);
            title_l.Text = string.Format(title_string, splNameP);
            title_l.Location = new Point(5, 25);
            // Leaves a 5-pixel margin on each side.
            title_l.Width = Width - 10;
            int ttlsz = 58;
            title_l.Height = ttlsz * 4 ;
            title_l.TextAlign = ContentAlignment.MiddleCenter;
            title_l.Font = new Font(FontFamily.GenericSansSerif, ttlsz);
            title_l.ForeColor = Color.White;
            Controls.Add(title_l);

            Label trl_l = new Label
            {
                BackColor = Color.Transparent
            };

            if (trlCount > 0)
            {
                // Example with the default templates: 3 trailers, 600 seconds, at 20:00:00 gives
                // "10min 00s" and a movie start of "20:10:00". The start is always now plus
                // trlDur.
                trl_l.Text = string.Format(trailer_string, trlCount, secondsTommss(trlDur), DateTime.Now.AddSeconds(trlDur).ToString(time_format));
            }
            else
            {
                trl_l.Text = string.Format(trailer_string_ifzero, trlCount, DateTime.Now.AddSeconds(trlDur).ToString(time_format));
            }
            
            // The summary starts at 32% of the form height. The trailer list starts at 58%.
            trl_l.Location = new Point(5, (int)(Height * 0.32f));
            trl_l.Width = Width - 10;
            int trllsz = 52;
            trl_l.Height = trllsz*6;
            trl_l.TextAlign = ContentAlignment.MiddleCenter;
            trl_l.Font = new Font(FontFamily.GenericSansSerif, trllsz);
            trl_l.ForeColor = Color.FromArgb(232, 235, 52);
            Controls.Add(trl_l);

            int clcHght = 100;
            Label trllst_l = new Label
            {
                 BackColor = Color.Transparent
            };
            trllst_l.Text = trailerList;
            trllst_l.Location = new Point(50,(int)(0.58f*Height));
            trllst_l.Width = Width - 100;
            // The list ends exactly where the clock begins: 0.58·H + 0.42·H − 100 = H − 100, apart
            // from integer truncation.
            trllst_l.Height = (int)(0.42f * Height) - clcHght;
            int trllstfntsz = 12;
            trllst_l.Font = new Font(new FontFamily("Tahoma"), trllstfntsz, FontStyle.Italic);
            trllst_l.TextAlign = ContentAlignment.MiddleCenter;
            trllst_l.ForeColor = Color.FromArgb(167, 168, 146);
            Controls.Add(trllst_l);

            clock_l = new Label
            {
                BackColor = Color.Transparent,
                ForeColor = Color.FromArgb(242, 245, 184)
            };
            int clcFntSz = 68;
            // Empty until the first tick, up to half a second after start.
            clock_l.Text = "";
            clock_l.Height = clcHght;
            clock_l.Width = Width;
            clock_l.Location = new Point(0, Height - clcHght);
            clock_l.Font = new Font(new FontFamily("Arial"), clcFntSz, FontStyle.Bold);
            clock_l.TextAlign = ContentAlignment.MiddleCenter;
            Controls.Add(clock_l);
            // With no explicit timeout, the form stays up for the trailer duration, floored at
            // min_ac_to. For example, min 30 and trlDur 600 give 600 s, or 600000 ms.
            if (ac_to == 0)
            {
                ac_to = Math.Max(min_ac_to, trlDur);
            }
            autoCloseTimer.Interval = Math.Max(min_ac_to,ac_to) * 1000;
            autoCloseTimer.Start();
            clock_timer.Start();
        }

        private void TrailerInfo_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stops further ticks from writing to clock_l while the form closes.
            clock_timer.Stop();
        }

        private void Clock_timer_Tick(object sender, EventArgs e)
        {
            // Uses a fixed 24-hour format, independent of time_format.
            clock_l.Text = DateTime.Now.ToString("HH:mm:ss");
        }

        private string secondsTommss(int seconds)
        {
            // The custom format shows only the minutes and seconds components, so 3700 seconds
            // prints as "1min 40s".
            TimeSpan t = TimeSpan.FromSeconds(seconds);
            return t.ToString("m\\m\\i\\n\\ ss\\s");
        }

        private string trlPrettyfy(string trl)
        {
            string ret = trl;
            // Cuts at the first underscore only when it is not the first character. For example,
            // "Intro_DE_v2" becomes "Intro", while "_x" and "Intro" stay as they are.
            int undX = trl.IndexOf('_');
            if (undX > 0)
            {
                ret = trl.Substring(0, undX);
            }
            return ret;
        }

        private string SPLNamePublic(string splname)
        {
            string ret = splname;
            // Matching is done on the uppercased name, and the word is removed in any case.
            string splnameUp = ret.ToUpper();
            foreach (string w in delete_words)
            {
                if (splnameUp.Contains(w))
                {
                    // Example: with "4K" in delete_words, "(4K) Show" becomes "() Show". The trim
                    // then strips the leading parentheses, leaving " Show".
                    ret = Regex.Replace(ret, Regex.Escape(w), "", RegexOptions.IgnoreCase);
                    // This trims only the ends of the whole name, so brackets left in the middle
                    // of the name stay.
                    ret = ret.Trim(delete_words_trim);
                }
            }
            // Removes a trailing version tag of one or two digits. For example, "Show - v2"
            // becomes "Show - " and then "Show" after the trim below.
            Match matchSPLVersion = Regex.Match(ret, @"(v[0-9]{1,2})$");            
            // The pattern is case-sensitive, so "V2" is kept. Replace removes every occurrence of
            // the matched text, not only the trailing one.
            if (matchSPLVersion.Success)
            {
                ret = ret.Replace(matchSPLVersion.Groups[0].ToString(), "");
            }
            ret = ret.Trim(trim_characters);
            return ret;
        }

        private void LoadSettings()
        {
            string pth = Path.Combine(exePath, "trailer_string.ini");
            if (!File.Exists(pth))
            {
                return;
            }
            string[] lines = File.ReadAllLines(pth);
            foreach (string l in lines)
            {
                // Splits at the first '=' only, so a value may itself contain '='.
                string[] pair = l.Split(new char[] { '=' }, 2);
                if (pair.Length < 2)
                {
                    continue;
                }
                string param = pair[0].Trim();
                string value = pair[1].Trim();

                // Keys must match exactly after trimming. Unknown keys are ignored, and a later
                // line for the same key wins.
                if (param == "title_string")
                {
                    // The two-character sequences \r\n written in the file become real line
                    // breaks.
                    title_string = value.Replace("\\r\\n", Environment.NewLine);
                }
                else if (param == "trailer_string")
                {
                    trailer_string = value.Replace("\\r\\n", Environment.NewLine);
                }
                else if (param == "trailer_string_ifzero")
                {
                    trailer_string_ifzero = value.Replace("\\r\\n", Environment.NewLine);
                }
                else if (param == "time_format")
                {
                    time_format = value.Replace("\\r\\n", Environment.NewLine);
                }
                else if (param == "trim_characters")
                {
                    // Value is a JSON array of strings, such as ["(", ")"], of which only the
                    // first character of each is kept.
                    char[] newTC = deserializeChars(value);
                    if (newTC != null)
                    {
                        trim_characters = newTC;
                    }
                }
                else if (param == "delete_words_trim")
                {
                    char[] newDWT = deserializeChars(value);
                    if (newDWT != null)
                    {
                        delete_words_trim = newDWT;
                    }
                }
                else if (param == "delete_words")
                {
                    // An empty JSON array clears delete_words, so no words are removed.
                    List<string> newDW = deserializeList(value);
                    if (newDW != null)
                    {
                        delete_words = newDW;
                    }
                }
            }
        }

        private char[] deserializeChars(string str)
        {
            dynamic obj = null;
            try
            {
                obj = JsonConvert.DeserializeObject(str);
            }
            catch
            {

            }
            // A value that is not a JSON array, also one that is not JSON or is empty, leaves the
            // current setting unchanged, because the caller keeps its default on null.
            if (obj == null || obj.GetType() != typeof(JArray))
            {
                return null;
            }
            string str2 = "";
            foreach (dynamic s in (IEnumerable<object>)obj)
            {
                string c = (string)s;
                // Takes only the first character of each element. For example, ["ab", "-"] yields
                // {'a', '-'}.
                str2 += c[0];
            }
            return str2.ToCharArray();
        }

        /// <summary>
        /// Parses a JSON array of strings into a new list. Like deserializeChars, it returns null
        /// for anything that is not a JSON array, so the caller keeps its current list.
        /// </summary>
        private List<string> deserializeList(string str)
        {
            dynamic obj = null;
            try
            {
                obj = JsonConvert.DeserializeObject(str);
            }
            catch
            {

            }
            if (obj == null || obj.GetType() != typeof(JArray))
            {
                return null;
            }
            List<string> ret = new List<string>();
            foreach (dynamic s in (IEnumerable<object>)obj)
            {
                string c = (string)s;
                ret.Add(c);
            }
            return ret;
        }
    }
}
