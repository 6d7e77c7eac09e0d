/*
 * States of the reel machine: ready, starting, spinning, finished, animation and nudge.
 */
using LionOfNemea.Core.Widgets;

using Microsoft.Xna.Framework;

namespace LionOfNemea.Reels.Lion
{
    public enum SlotMachineState
    {
        Ready,
        Starting,
        Spinning,
        Finished,
        Animation,
        Nudge,
    }
}
