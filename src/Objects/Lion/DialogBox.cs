/*
 * Shows a box at the start or the end of the free games, and tells listeners when it has gone.
 * Show stores the type and number, centres the box, saves the focused widget, takes the focus and
 * fades in over 300 ms. A tap once no transition is running calls Close. Close gives the focus
 * back and fades out, and OnClose is raised only after the fade-out ends. DoDraw writes three
 * localized lines, each formatted with Value.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.Localization;
using LionOfNemea.Core.SpriteBatchExt;
using LionOfNemea.Core.UI2;
using LionOfNemea.Core.Widgets;

namespace LionOfNemea.Objects.Lion
{
    /// <summary>
    /// The box at the start of the free games (how many) and at their end (what they won). It takes
    /// the focus while shown; a tap closes it, and OnClose is raised when it is gone.
    /// </summary>
    public class DialogBox : Widget2
    {
        private Texture2D texture;
        private SpriteFont font;
        private IWidget savedFocus;

        /// <summary>
        /// Chooses the third line: free games at the start, credits at the end.
        /// </summary>
        public DialogBoxType Type { get; private set; }
        public int Value { get; private set; }

        public event EventHandler OnClose;

        public DialogBox(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            Visible = false;
        }

        /// <summary>
        /// Shows the box of the type with its number: the free games at the start, the credits at the end.
        /// </summary>
        public void Show(DialogBoxType type, int value)
        {
            Type = type;
            Value = value;
            // Width and Height come from the texture, so the box is placed correctly only after
            // loading. Example: on a 720-high screen with a 300-high texture, Y = (720 - 100) / 2
            // - 150 = 160.
            TopLeft = new Vector2(manager.ScreenRect.Width / 2 - Width / 2, (manager.ScreenRect.Height - 100) / 2 - Height / 2);
            // Saved so Close can give the focus back.
            savedFocus = manager.FocusedWidget;
            manager.FocusWidget(this);
            ExecuteInTransition(new Widget2FadeTransition { TransitionDirection = 1, TransitionTime = TimeSpan.FromMilliseconds(300) });
        }

        public void Close()
        {
            // The focus is restored only if the box still holds it, so a focus that moved
            // elsewhere is kept.
            if (manager.FocusedWidget == this)
                manager.FocusWidget(savedFocus);
            ExecuteOutTransition(new Widget2FadeTransition { TransitionDirection = -1, TransitionTime = TimeSpan.FromMilliseconds(300) });
        }

        protected override void DoLoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>("Lion/Textures/dialogbox");
            font = content.Load<SpriteFont>("Gamebar/fontMessage");
            Width = texture.Width;
            Height = texture.Height;
        }

        protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            // Taps during a fade are ignored, so a box that is fading in or already closing is not
            // closed again; only the first gesture counts.
            if (Transition == null && gestures.Count > 0 && gestures[0].GestureType == GestureType.Tap)
                Close();
        }

        protected internal override void DoAfterOutTransition()
        {
            // Raised after the fade-out, so listeners act once the box is hidden.
            if (OnClose != null)
                OnClose(this, EventArgs.Empty);
        }

        protected override void DoDraw(SpriteBatch batch, Color color)
        {
            var elements = Type == DialogBoxType.FeatureStart
                ? new[] { DialogElement.Congrats, DialogElement.YouWin, DialogElement.FreeGames }
                : new[] { DialogElement.Congrats, DialogElement.YouWin, DialogElement.Credits };
            font.Spacing = 2;
            SpriteBatchExtension.Begin(batch);
            try
            {
                batch.Draw(texture, Position, color);
                for (int i = 0; i < elements.Length; i++)
                {
                    // The key is "dialog_" plus the element name in lower case, e.g.
                    // "dialog_freegames", and {0} in the string receives Value.
                    string text = string.Format(MultiLanguageSupport.GetLocalizedString("dialog_" + elements[i].ToString().ToLowerInvariant()), Value);
                    // The lines are centred at y 70, 160 and 250. The third line is yellow, and
                    // the colour is scaled by the fade alpha so the text fades with the box.
                    TextHelper.DrawTextEx(batch, font, text, Position + new Vector2(Width / 2, 70 + i * 90), TextAlignment.taCenter, 1f,
                        (i == 2 ? Color.Yellow : Color.White) * (color.A / 255f));
                }
            }
            finally
            {
                // The batch is ended even if drawing throws.
                batch.End();
            }
        }
    }
}
