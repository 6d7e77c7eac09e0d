/*
 * Contract for a blink toggle that can be enabled and queried.
 */
namespace LionOfNemea.Core.Interfaces
{
    public interface IBlinkState
    {
        bool Enabled { set;  get; }
        bool State { get; }
        float StatePosition { get; }
    }
}
