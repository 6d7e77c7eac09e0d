/*
 * Static lookup tables that map slot animation types to content asset names and frame counts, and
 * winning symbols to animation types.
 */
namespace LionOfNemea.Objects.Lion
{
    public class AnimationHelper
    {
        /// <summary>
        /// Both names and frames are indexed by the enum value plus one, so an enum value of 0
        /// reads entry 1, and entry 0 is reached only by a value of -1.
        /// </summary>
        private static string[] names = 
        {
            "",
            @"animation_harp", @"animation_helmet", @"animation_ring", @"animation_column", @"animation_apple",
            @"animation_cup", @"animation_vase", @"animation_map", @"animation_person",
            @"animation_wildtext", @"animation_scatter1", @"animation_scatter2"
        };

        /// <summary>
        /// Rows are indexed by the SlotSymbol value and columns by the large flag. Every row holds
        /// the same type in both columns, so the flag does not change the result.
        /// </summary>
        private static SlotAnimationType[,] symbolMap =
        {
            { SlotAnimationType.Harp, SlotAnimationType.Harp }, { SlotAnimationType.Helmet, SlotAnimationType.Helmet },
            { SlotAnimationType.Ring, SlotAnimationType.Ring }, { SlotAnimationType.Column, SlotAnimationType.Column },
            { SlotAnimationType.Apple, SlotAnimationType.Apple }, { SlotAnimationType.Cup, SlotAnimationType.Cup },
            { SlotAnimationType.Vase, SlotAnimationType.Vase }, { SlotAnimationType.Map, SlotAnimationType.Map },
            { SlotAnimationType.Wild, SlotAnimationType.Wild }, 
            { SlotAnimationType.Scatter1, SlotAnimationType.Scatter1 }, 
            { SlotAnimationType.Scatter2, SlotAnimationType.Scatter2 }
        };
			
        private static int[] frames = 
        { 
            0,
            15, 15, 15, 15, 15, 15, 15, 15, 30,
            30, 15, 15, 15, 15, 15, 15, 15, 15, 15
        };

        public static string AnimationAssetName(SlotAnimationType type)
        {
            return names[(int)type + 1];
        }

        public static int AnimationFrameCount(SlotAnimationType type)
        {
            return frames[(int)type + 1];
        }

        public static SlotAnimationType WinPatternToType(Logic.Lion.SlotSymbol symbol, bool large)
        {
            return symbolMap[(int)symbol, large ? 1 : 0];
        }

        public static SlotAnimationType WinPatternToType(Logic.Lion.SlotSymbol symbol, int winCount)
        {
            // Wins of five or more symbols select the large column; a count of 4 selects column 0.
            return WinPatternToType(symbol, winCount > 4);
        }
    }
}
