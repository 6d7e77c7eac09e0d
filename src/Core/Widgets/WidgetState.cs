/*
 * Public widget states: transitioning on, active, transitioning off, hidden.
 */
namespace LionOfNemea.Core.Widgets
{
    public enum WidgetState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }
}
