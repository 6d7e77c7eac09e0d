/*
 * Contract for named timers. Each timer is added with a duration, started with an optional new
 * time, stopped, and queried for state and time left.
 */
using System;

namespace LionOfNemea.Core.Interfaces
{
    public interface ITimerController
    {
        void AddTimer(string name, TimeSpan duration);
        void RemoveTimer(string name);

        void StartTimer(string name);
        void StartTimer(string name, TimeSpan time);
        void StopTimer(string name);

        bool CheckTimerState(string name);
        bool CheckTimer(string name);
        void ResetTimerState(string name);
        void SetTimerState(string name);
        TimeSpan TimerTimeLeft(string name);
    }
}
