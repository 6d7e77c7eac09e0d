/*
 * Two win effects, each loading into the "winanimation" content through StartLoading before Start.
 * WinAlertAnimation starts 60 gold glitter flows and draws them only while visible; its Update
 * advances the glitter every frame either way. FiveOfAKindAnimation loads only on demand and grows
 * a banner rectangle with a ScaleAnimation. It draws the texture's FiveOfAKind strip, one of three
 * equal horizontal strips, into the scaled rectangle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LionOfNemea.Core.Animation;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.Particles;
using LionOfNemea.Core.SpriteBatchExt;
using LionOfNemea.Core.Widgets;

namespace LionOfNemea.Objects.Lion
{
    /// <summary>
    /// The big win: glitter flowing up behind the reels.
    /// </summary>
    public class WinAlertAnimation : Widget
    {
        /// <summary>
        /// The number of flows added on each Start.
        /// </summary>
        private const int Particles = 60;
        private readonly GlitterEffects glitter;

        public WinAlertAnimation(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            glitter = new GlitterEffects(manager, this);
        }

        public void StartLoading()
        {
            // Uses the content that AnimationPlayer creates in its constructor.
            glitter.LoadContent(manager.ContentByName("winanimation"));
        }

        public void Start()
        {
            Visible = true;
            for (int i = 0; i < Particles; i++)
                glitter.AddRandomFlow(Color.Gold);
            glitter.Start();
        }

        public void Stop()
        {
            glitter.Stop();
            Visible = false;
        }

        public override void UnLoadContent()
        {
            // The glitter is stopped before its content goes.
            glitter.Stop();
            glitter.UnLoadContent();
            base.UnLoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            glitter.Update(gameTime);
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (Visible)
                glitter.Draw(spriteBatch);
        }
    }

    /// <summary>
    /// Five of a kind: its banner grows in over the reels.
    /// </summary>
    public class FiveOfAKindAnimation : Widget
    {
        /// <summary>
        /// A 600x100 rectangle; on a 1280-wide screen, x 340 centres it (340 + 300 = 640).
        /// </summary>
        private static readonly Rectangle banner = new Rectangle(340, 280, 600, 100);
        private readonly ScaleAnimation animation = new ScaleAnimation();
        private Texture2D texture;

        public FiveOfAKindAnimation(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            // Nothing loads with the other widgets; content comes only through StartLoading.
            ManualLoading = true;
        }

        public void StartLoading()
        {
            ManualLoadContent(manager.ContentByName("winanimation"));
        }

        public override void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            texture = content.Load<Texture2D>("Lion/Textures/wintext");
            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            texture = null;
            base.UnLoadContent();
        }

        public void Start()
        {
            Visible = true;
            // Stopping first makes a repeated Start begin the growth again.
            animation.Stop();
            animation.Start(banner, new Vector2(120, 20), TimeSpan.FromMilliseconds(400), 1);
        }

        public void Stop()
        {
            animation.Stop();
            Visible = false;
        }

        public override void Update(GameTime gameTime)
        {
            animation.Update(gameTime);
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Nothing is drawn before StartLoading or after unloading.
            if (texture == null)
                return;
            // Example: a 300-high texture gives strips of 100, and the strip whose index is
            // FiveOfAKind is used.
            int height = texture.Height / 3;
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                // FadeColor tints the banner.
                spriteBatch.Draw(texture, animation.ScaledRectangle,
                    new Rectangle(0, (int)WinTextType.FiveOfAKind * height, texture.Width, height), FadeColor);
            }
            finally
            {
                spriteBatch.End();
            }
        }
    }
}
