/*
 * Whether an animation plays once or repeats in a loop.
 */
namespace LionOfNemea.Objects.Lion
{
    public enum AnimationType
    {
        RunOnce,
        Loop
    }
}
