// Stand-in for SpriteSheetRuntime, the sprite sheet library the game was built with, which no
// registry serves. A sprite sheet is one texture and the rectangles of its sprites. Its content file
// holds a reference to the texture asset and the rectangles; SpriteSheetReader reads it, so that
// ContentManager.Load<SpriteSheet> works.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime
{
    public class SpriteSheet
    {
        public Texture2D _texture;
        private readonly List<Rectangle> rectangles = new List<Rectangle>();

        public Texture2D Texture
        {
            get { return _texture; }
        }

        public Rectangle SourceRectangle(int index)
        {
            return rectangles[index];
        }

        internal void Add(Rectangle rectangle)
        {
            rectangles.Add(rectangle);
        }
    }

    /// <summary>
    /// Reads a sprite sheet: the texture as an external reference, the count of sprites, and for each
    /// its rectangle as four Int32 (x, y, width, height).
    /// </summary>
    public class SpriteSheetReader : ContentTypeReader<SpriteSheet>
    {
        protected override SpriteSheet Read(ContentReader input, SpriteSheet existingInstance)
        {
            var sheet = new SpriteSheet();
            sheet._texture = input.ReadExternalReference<Texture2D>();
            int count = input.ReadInt32();
            for (int i = 0; i < count; i++)
                sheet.Add(new Rectangle(input.ReadInt32(), input.ReadInt32(), input.ReadInt32(), input.ReadInt32()));
            return sheet;
        }
    }
}
