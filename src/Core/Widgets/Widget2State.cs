/*
 * Internal transition states of Widget2, in the same order as WidgetState.
 */
namespace LionOfNemea.Core.Widgets
{
    enum Widget2State
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }
}
