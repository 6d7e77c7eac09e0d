/*
 * Builds SymbolMovieAnimation instances for a slot animation type, taking the asset name and frame
 * count from AnimationHelper.
 */
using LionOfNemea.Core.Interfaces;

namespace LionOfNemea.Objects.Lion
{
    public class AnimationFactory
    {
        public static SlotAnimation CreateAnimation(SlotAnimationType type, IWidgetManager manager)
        {
            string contentName = AnimationHelper.AnimationAssetName(type);

            // Wild and WildText clips get 30 frames and loop back to frame 15, so only their
            // second half repeats.
            if (type == SlotAnimationType.Wild || type == SlotAnimationType.WildText)
                return new SymbolMovieAnimation(contentName, 30, 15){ LoopAt = 15};
            else
                return new SymbolMovieAnimation(contentName, AnimationHelper.AnimationFrameCount(type), 15);
        }
    }
}
