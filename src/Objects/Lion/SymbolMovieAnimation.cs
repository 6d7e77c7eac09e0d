using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using LionOfNemea.Core.SpriteBatchExt;
using LionOfNemea.Reels.Lion;

namespace LionOfNemea.Objects.Lion
{
    /// <summary>
    /// A symbol's win animation: its frames, the size of a symbol each, stand in rows of five in the
    /// texture Lion/Animations/contentName.
    /// </summary>
    public class SymbolMovieAnimation : SlotAnimation
    {
        private const int Columns = 5;
        private readonly string contentName;
        private Texture2D texture;

        public SymbolMovieAnimation(string contentName, int frames, int framesPerSecond)
            : base(frames)
        {
            this.contentName = contentName;
            animationFramesPerSecond = framesPerSecond;
            Width = ReelInfo.Width;
            Height = ReelInfo.Height;
        }

        public override void LoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>("Lion/Animations/" + contentName);
            isLoaded = true;
        }

        public override void ReleaseContent()
        {
            texture = null;
            base.ReleaseContent();
        }

        /// <summary>
        /// Draws the current frame; with batch the animation begins and ends a batch of its own.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, bool batch)
        {
            if (!isLoaded || !Enabled)
                return;
            var source = new Rectangle(animationIndex % Columns * Width, animationIndex / Columns * Height, Width, Height);
            var position = drawPosition + scaleOffset + new Vector2(DrawOffsetX, DrawOffsetY);
            if (batch)
                SpriteBatchExtension.Begin(spriteBatch);
            spriteBatch.Draw(texture, position, source, Color.White, 0f, Vector2.Zero, Scale, SpriteEffects.None, 0f);
            if (batch)
                spriteBatch.End();
        }
    }
}
