/*
 * Static layout values for the Lion reels: reel width, height, reel count and a vertical offset of
 * -38.
 */
using LionOfNemea.Core.UI2;

namespace LionOfNemea.Reels.Lion
{	public class ReelInfo
	{
        public static int Width = 185;
        public static int Height = 150;
        public static int ReelCount = 4;
        public static int ReelOffsY = -10 - 28;
	}
}
