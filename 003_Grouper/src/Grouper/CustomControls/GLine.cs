/*
 * Plain data holder pairing a string with a start, a count and rectangles.
 */
using System.Drawing;

namespace Grouper.CustomControls
{
    public class GLine
    {
        public int start;
        public int count;
        public Rectangle[] crects;
        public string text;
    }
}
