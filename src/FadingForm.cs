/*
 * Shows a borderless, topmost black window over the first non-primary screen, or over the first
 * screen if there is none, and fades its opacity in and out with two 10 ms timers. Load starts the
 * fade-in unless the action is BlackNow. startFadeOut is called directly or by the auto-close
 * timer after the given seconds. It stops the fade-in and lowers opacity until the form closes
 * itself. Each fade handler stops the other timer, so only one direction runs at a time, and
 * closing the form disposes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalleRo
{
    public class FadingForm : Form
    {
        FadeAction m_act;
        Timer fadeInTimer = new Timer();
        Timer fadeOutTimer = new Timer();
        public Timer autoCloseTimer = new Timer();

        public FadingForm(FadeAction act, int autoclosetimeout = 2)
        {
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            m_act = act;
            Load += new EventHandler(FadingForm_Load);
            FormClosed += new FormClosedEventHandler(FadingForm_FormClosed);
            this.BackColor = Color.Black;
            FormBorderStyle = FormBorderStyle.None;
            TopMost = true;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;

            // Defaults to index 0. With screens [primary, secondary] the loop stops at index 1,
            // and with a single screen it stays 0.
            int selectScr = 0;
            int countScr = 0;
            foreach (Screen onescreen in Screen.AllScreens)
            {
                if (!onescreen.Primary)
                {
                    selectScr = countScr;
                    break;
                }
                ++countScr;
            }

            int scrX = Screen.AllScreens[selectScr].Bounds.Location.X;
            int scrY = Screen.AllScreens[selectScr].Bounds.Location.Y;
            int scrW = Screen.AllScreens[selectScr].Bounds.Width;
            int scrH = Screen.AllScreens[selectScr].Bounds.Height;
            Location = new Point(scrX, scrY);
            
            this.Size = new Size(scrW, scrH);

            autoCloseTimer.Tick += new EventHandler(AutoCloseTimer_Tick);
            if (act == FadeAction.AutoClose)
            {
                // The timeout is in seconds, so the default of 2 gives a 2000 ms interval.
                autoCloseTimer.Interval = autoclosetimeout * 1000;
                autoCloseTimer.Start();
            }
        }

        private void AutoCloseTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the tick fire once, so the fade-out is started only once.
            autoCloseTimer.Stop();
            startFadeOut();
        }

        private void FadingForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Disposing raises Disposed, which ImageShower uses to release its background image.
            Dispose();
        }

        private void FadingForm_Load(object sender, EventArgs e)
        {
            // BlackNow keeps full opacity and skips the fade-in.
            if (m_act != FadeAction.BlackNow)
            {
                this.Opacity = 0.0;
            }
            fadeInTimer.Interval = 10;
            fadeInTimer.Tick += new EventHandler(fadeIn);
            // A fade-out started before the form was shown goes on instead of a fade-in.
            if (m_act != FadeAction.BlackNow && !fadeOutTimer.Enabled)
                fadeInTimer.Start();
            fadeOutTimer.Interval = 10; //set the properties for fade out.
            fadeOutTimer.Tick += new EventHandler(fadeOut);
        }

        private void fadeIn(object sender, EventArgs e)
        {
            fadeOutTimer.Stop();
            if (Opacity >= 1)
            {
                fadeInTimer.Stop();
            }
            else
            {
                // Steps of 0.05 on each 10 ms tick take about 20 ticks to go from 0 to 1.
                this.Opacity += 0.05;
            }
        }

        private void main_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        public bool startFadeOut()
        {
            fadeInTimer.Stop();
            // This can be called before Load, and Load then sees the running fade-out timer and
            // skips the fade-in. It always returns true.
            fadeOutTimer.Start();
            return true;
        }

        private void fadeOut(object sender, EventArgs e)
        {
            fadeInTimer.Stop();
            // The form closes only once opacity has reached zero, and FormClosed then disposes it.
            if (this.Opacity <= 0.0)
            {
                fadeOutTimer.Stop();
                this.Close();
            }
            else
                this.Opacity -= 0.05;
        }
        
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= (0x80 | 0x8000000); //WS_EX_TOOLWINDOW | WS_EX_NOACTIVATE
                return cp;
            }
        }
    }
}
