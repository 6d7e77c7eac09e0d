/*
 * Contract for a screen element that loads and unloads content, updates, draws with a post-render
 * pass, and handles touches and gestures. Widgets form a tree through Parent and the child
 * registration calls. They are told when a manager adds or removes them, and they expose focus,
 * visibility, transition and exit state.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace LionOfNemea.Core.Interfaces
{
    public interface IWidget
    {
        void LoadContent(ContentManager defaultContent);
        void UnLoadContent();
        
        void Update(GameTime gameTime);
        void Draw(SpriteBatch batch);
        void PostRender(SpriteBatch batch);
        void HandleInput(TouchCollection touchState, List<GestureSample> gestures);

        void SetFocus();
        void KillFocus();

        void Initialize();
        void RegisterChild(IWidget widget);
        void UnregisterChild(IWidget widget);

        void AddedToManager();
        void RemovedFromManager();

        bool Visible { get; set; }
        bool ThreadedLoading { get; set; }

        bool IsActive { get; }       
        bool InTransition { get; }
        bool HasFocus { get; }        
        bool NeedUpdate { get; }
        bool ExitFlag { get; }

        Color Color { get; }
        Vector2 Position { get; }

        IWidget Parent { get; set; }

        string ContentName { get; }
    }
}
