/*
 * Game component that holds the widgets and the focused widget and shares services with them:
 * sound, named timers, a blink state, the screen rectangle, trial and memory flags, and named
 * content managers. Its events report background loading, loading completion and game exit.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using System;
using Color = Microsoft.Xna.Framework.Color;

namespace LionOfNemea.Core.Interfaces
{
    public interface IWidgetManager : IGameComponent, IDisposable
    {
        event EventHandler OnLoadingThread;
        event EventHandler OnLoadingComplete;

        event EventHandler OnExitGame;

        ISoundManager SoundManager { get; }
        ITimerController Timer { get; }

        Rectangle ScreenRect { get; }

        IWidget FocusedWidget { get; }
        IBlinkState BlinkState { get; }

        bool IsTrial { set;  get; }
        bool TrailLimitFlag { set; get; }

        bool IsLowMemoryDevice { get; }

        bool InGameLoading { get; set; }
        bool IgnoreLowMemory { get; set; }

        Microsoft.Xna.Framework.Game Game { get; }
        Microsoft.Xna.Framework.Graphics.GraphicsDevice GraphicsDevice { get; }

        void AddWidget(IWidget widget);
        void RemoveWidget(IWidget widget);
        void FocusWidget(IWidget widget);

        /// <summary>
        /// Looks up a content manager by the name that was passed to CreateContent.
        /// </summary>
        ContentManager ContentByName(string name);
        void CreateContent(string name, string root);
        void ExitGame();
    }
}
