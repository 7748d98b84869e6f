using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalleRo
{
    public class ImageShower : FadingForm
    {
        public ImageShower(FadeAction act, String image_file) : base(act)
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

            BackgroundImageLayout = ImageLayout.Zoom;
            // A missing file leaves the plain black background of the base form.
            if (System.IO.File.Exists(image_file))
            {
                // Image.FromFile keeps the file locked until the image is disposed with the form.
                BackgroundImage = Image.FromFile(image_file);
                Disposed += (sender, e) => BackgroundImage.Dispose();
            }
        }
    
    }
}
