using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LionOfNemea.Core.SpriteBatchExt
{
    /// <summary>
    /// Drawing and touch in the 1280x720 virtual screen, whatever the size of the back buffer.
    /// </summary>
    public static class SpriteBatchExtension
    {
        public const int ScreenWidth = 1280;
        public const int ScreenHeight = 720;

        private static Vector2 screenScale = Vector2.One;

        /// <summary>
        /// Begins the batch with the screen transform.
        /// </summary>
        public static void Begin(SpriteBatch batch)
        {
            Begin(batch, SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null);
        }

        public static void Begin(SpriteBatch batch, SpriteSortMode sortMode, BlendState blendState, SamplerState samplerState,
            DepthStencilState depthStencilState, RasterizerState rasterizerState)
        {
            var viewport = batch.GraphicsDevice.Viewport;
            screenScale = new Vector2((float)viewport.Width / ScreenWidth, (float)viewport.Height / ScreenHeight);
            batch.Begin(sortMode, blendState, samplerState, depthStencilState, rasterizerState, null,
                Matrix.CreateScale(screenScale.X, screenScale.Y, 1f));
        }

        /// <summary>
        /// Maps a touch point of the window into screen coordinates.
        /// </summary>
        public static Vector2 Transform(this Vector2 position)
        {
            return position / screenScale;
        }
    }
}
