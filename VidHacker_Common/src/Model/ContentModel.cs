/*
 * Plain holder pairing an image source with a title and a tip string.
 */
using System.Windows.Media;

namespace VidHacker_Common.Model
{
    public class ContentModel
    {
        public ImageSource ImageName { get; set; }

        public string Title { get; set; }

        public string Tip { get; set; }
    }
}
