/*
 * Lets the player step the number of played lines through a fixed cycle by tapping a square at a
 * fixed screen position, and draws the current count over a texture. The constructor starts at the
 * first step, but LoadContent replaces that with the account's LineCount. A tap plays a click
 * sound and raises OnClick after SelectedLines has changed, so handlers read the new value. A tap
 * counts only while isKeyDown is clear, and isKeyDown is cleared by any input pass whose first
 * gesture is not a tap.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.Logic;
using LionOfNemea.Core.SpriteBatchExt;
using LionOfNemea.Core.UI;
using LionOfNemea.Core.Widgets;

namespace LionOfNemea.Reels.Lion
{
    /// <summary>
    /// The line selector beside the reels: a tap moves to the next of 5, 10, 15 and 20 lines and raises OnClick.
    /// </summary>
    public class WinLinePoints : Widget
    {
        private static readonly int[] lineSteps = { 5, 10, 15, 20 };
        /// <summary>
        /// Fixed screen rectangle used both to hit-test the transformed tap position and to place
        /// the texture and text.
        /// </summary>
        private static readonly Rectangle bounds = new Rectangle(20, 250, 110, 110);
        private Texture2D texture;
        private SpriteFont font;
        private bool isKeyDown;

        public int SelectedLines { get; private set; }

        public event EventHandler OnClick;
        public event EventHandler OnLockClick;

        public WinLinePoints(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            SelectedLines = lineSteps[0];
        }

        public override void LoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>("Lion/Textures/winlinepoints");
            font = content.Load<SpriteFont>("Gamebar/fontMessage");
            // If LineCount is not one of lineSteps, IndexOf later returns -1 and the next tap
            // selects lineSteps[0]: (-1 + 1) % 4 = 0, giving 5.
            SelectedLines = PlayerAccount.Instance.LineCount;
            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            texture = null;
            font = null;
            base.UnLoadContent();
        }

        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            if (gestures.Count > 0 && gestures[0].GestureType == GestureType.Tap)
            {
                Vector2 pos = gestures[0].Position.Transform();
                // isKeyDown stops taps in back-to-back input passes from stepping twice; a pass
                // without a leading tap must come between them.
                if (!isKeyDown && bounds.Contains((int)pos.X, (int)pos.Y))
                {
                    isKeyDown = true;
                    // Wraps past the last step: from 20 the index is 3, (3 + 1) % 4 = 0, so the
                    // count returns to 5.
                    SelectedLines = lineSteps[(Array.IndexOf(lineSteps, SelectedLines) + 1) % lineSteps.Length];
                    manager.SoundManager.PlaySoundNew("click");
                    if (OnClick != null)
                        OnClick(this, EventArgs.Empty);
                }
            }
            else
            {
                isKeyDown = false;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Skips drawing before LoadContent or after UnLoadContent; font is set and cleared
            // together with texture.
            if (texture == null)
                return;
            font.Spacing = 0;
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                spriteBatch.Draw(texture, bounds, FadeColor);
                // The yellow text takes the widget's fade alpha so it fades with the texture,
                // centered 30 pixels below the top of bounds.
                TextHelper.DrawText(spriteBatch, font, SelectedLines.ToString(), new Vector2(bounds.Center.X, bounds.Y + 30),
                    TextAlignment.taCenter, 1f, Color.Yellow * (FadeColor.A / 255f));
            }
            finally
            {
                spriteBatch.End();
            }
        }
    }
}
