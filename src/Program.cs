/*
 * Picks one of three form kinds from the command line: black cover, image, or trailer notice. Any
 * other input prints the one-line usage to standard error and exits with code 1. Otherwise the
 * form runs on the STA message loop. A background thread reads standard input, and each line it
 * gets is marshalled to the UI thread as a fade-out request.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace RalleRo
{
    static class Program
    {
        const string Usage = "usage: RalleRo.exe black <action> [seconds] | image <action> <image file> | trailers <action> <timeout> <min timeout> <json>";

        [STAThread]
        static void Main(string[] args)
        {
            FadeAction act;
            FadingForm form = null;
            // TryParse ignores case and also accepts numeric strings, so IsDefined rejects numbers
            // outside the enum; "blacknow" becomes BlackNow, while "Fade" fails.
            if (args.Length >= 2 && Enum.TryParse(args[1], true, out act) && Enum.IsDefined(typeof(FadeAction), act))
            {
                if (args[0] == "black")
                {
                    // Seconds are optional here; without them the one-argument constructor is
                    // used.
                    form = args.Length > 2 ? new FadingForm(act, int.Parse(args[2])) : new FadingForm(act);
                }
                else if (args[0] == "image" && args.Length > 2)
                {
                    form = new ImageShower(act, args[2]);
                }
                else if (args[0] == "trailers" && args.Length > 4)
                {
                    form = new TrailerInfo(act, int.Parse(args[2]), int.Parse(args[3]), args[4]);
                }
            }
            // Reached for an unknown mode word, a bad action, or too few arguments for the chosen
            // mode.
            if (form == null)
            {
                Console.Error.WriteLine(Usage);
                Environment.Exit(1);
            }
            // Each line on standard input takes the form away with a fade-out, on the UI thread.
            Thread input = new Thread(() =>
            {
                // ReadLine returns null at end of input, which ends the loop without requesting a
                // fade-out.
                while (Console.In.ReadLine() != null)
                {
                    form.BeginInvoke(new Action(() => form.startFadeOut()));
                }
            });
            // As a background thread, a ReadLine still blocked after the form closes does not keep
            // the process alive.
            input.IsBackground = true;
            // Starting the reader on Load means the window handle exists before any BeginInvoke,
            // which needs a created handle.
            form.Load += (sender, e) => input.Start();
            Application.Run(form);
        }
    }
}
