/*
 * A pay table text line in the larger FontPt font that can be highlighted. Highlighting switches
 * the text to black and draws a win-mark texture behind it. The mark is loaded and disposed
 * alongside the base ScoreText content, and it is drawn in its own sprite batch before the base
 * text.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.SpriteBatchExt;
using LionOfNemea.Core.UI;

namespace LionOfNemea.Objects
{
    public class PayTableTextLarge : ScoreText
    {
        #region Fields

        private Texture2D textureHighlight;
        private bool highlighted;

        #endregion

        #region Properties

        /// <summary>
        /// The setter acts only on a change, so repeated assignments do not reapply TextColor.
        /// </summary>
        public bool Highlighted
        {
            get { return highlighted; }
            set
            {
                if (value != highlighted)
                {
                    highlighted = value;

                    if (highlighted)
                        TextColor = Color.Black;
                    else
                        TextColor = Color.White;
                }
            }
        }

        #endregion

        #region Methods

        public PayTableTextLarge(IWidgetManager manager, IWidget parent)
            : base(manager, parent, "FontPt")
        {
            valuesOffset = 2;
            charOffsetL = 1;
            charOffsetS = 1;
            charCountL = 10;

            ContentName = @"default";
        }

        public override void LoadContent(ContentManager content)
        {
            textureHighlight = content.Load<Texture2D>(@"Textures/WinMarkLarge");

            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            if (textureHighlight != null && !textureHighlight.IsDisposed)
                textureHighlight.Dispose();
            textureHighlight = null;

            base.UnLoadContent();
        }

        /// <summary>
        /// The mark is drawn first so the base text renders over it. Its right edge sits 7 px right
        /// of X and its bottom 1 px below Y, so with X 300 and a 100 px wide mark it starts at 207.
        /// Alpha follows transitionPosition, so the mark fades with the widget.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (Highlighted)
            {
                spriteBatch.Begin();
                try
                {
                    spriteBatch.Draw(textureHighlight, new Vector2((X - textureHighlight.Width) + 7, Y - textureHighlight.Height + 1), Color.White * transitionPosition);
                }
                finally
                {
                    // Ending in finally keeps the batch from staying open if Draw throws, which
                    // would make any later Begin on this batch throw.
                    spriteBatch.End();
                }           
            }

            base.Draw(spriteBatch);
        }


        #endregion
    }
}
