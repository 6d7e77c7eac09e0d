/*
 * A text widget whose content can also be a counting number. AnimateValue reads the current text
 * as an integer. Over the given time, DoUpdate rewrites the text with the value interpolated by
 * the animation's position. When the animation finishes or AbortAnimation is called, Finish writes
 * the exact end value and raises OnFinished. Drawing is aligned by Alignment, optionally with a
 * black shadow behind the text.
 */
using System;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using LionOfNemea.Core.Animation;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.SpriteBatchExt;
using LionOfNemea.Core.Widgets;

namespace LionOfNemea.Core.UI2
{
    /// <summary>
    /// A line of text in a SpriteFont, aligned on its TopLeft. A number in it can count up or
    /// down to a new value (AnimateValue); OnFinished is raised when the count is done.
    /// </summary>
    public class SpriteFontText : Widget2
    {
        #region Fields

        private readonly string fontName;
        private SpriteFont font;
        private string text = "";
        private readonly TimeBasedAnimation animation = new TimeBasedAnimation();
        private int startValue;
        private int targetValue;

        public Color TextColor = Color.White;
        public TextAlignment Alignment = TextAlignment.taLeft;
        public float Spacing;
        public bool DropShadow;
        public Vector2 ShadowOffset = new Vector2(1, 1);

        #endregion

        #region Properties

        public event EventHandler OnFinished;

        public string Text
        {
            get { return text; }
            set { text = value ?? ""; }
        }

        public bool InAnimation
        {
            get { return animation.Enabled; }
        }

        #endregion

        #region Methods

        public SpriteFontText(IWidgetManager manager, IWidget parent, string fontName)
            : base(manager, parent)
        {
            this.fontName = fontName;
        }

        /// <summary>
        /// Counts the shown number by addValue over the time; a second call while counting adds to the end value.
        /// </summary>
        public void AnimateValue(int addValue, TimeSpan time)
        {
            if (!InAnimation)
            {
                // If the text is not an integer, TryParse leaves startValue at 0, so the count
                // starts from zero.
                int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out startValue);
                targetValue = startValue;
            }
            else
            {
                // Restarting from the value now on screen avoids a jump: with 100 counting to 150
                // and 120 shown, adding 30 counts from 120 to 180 over a fresh time.
                startValue = ShownValue;
            }
            targetValue += addValue;
            animation.Stop();
            animation.Start(time, 1);
        }

        /// <summary>
        /// Ends a running count at its end value.
        /// </summary>
        public void AbortAnimation()
        {
            if (!InAnimation)
                return;
            // Finish writes the end value at once and raises OnFinished, just as a normal end
            // does.
            animation.Stop();
            Finish();
        }

        protected override void DoLoadContent(ContentManager content)
        {
            font = content.Load<SpriteFont>(fontName);
        }

        public override void UnLoadContent()
        {
            font = null;
            base.UnLoadContent();
        }

        protected override void DoUpdate(GameTime gameTime)
        {
            if (!InAnimation)
                return;
            animation.Update(gameTime);
            if (animation.Finished)
            {
                // The final text comes from Finish rather than ShownValue, so the last frame shows
                // the exact target.
                animation.Stop();
                Finish();
            }
            else
            {
                text = ShownValue.ToString(CultureInfo.InvariantCulture);
            }
        }

        protected override void DoDraw(SpriteBatch batch, Color color)
        {
            if (font == null || text == "")
                return;
            font.Spacing = Spacing;
            float alpha = color.A / 255f;
            SpriteBatchExtension.Begin(batch);
            try
            {
                if (DropShadow)
                    TextHelper.DrawTextEx(batch, font, text, Position + ShadowOffset, Alignment, Scale, Color.Black * alpha);
                TextHelper.DrawTextEx(batch, font, text, Position, Alignment, Scale, TextColor * alpha);
            }
            finally
            {
                batch.End();
            }
        }

        private int ShownValue
        {
            // This is a rounded interpolation: from 100 to 150 at position 0.4, it gives 100 +
            // round(20) = 120.
            get { return startValue + (int)Math.Round((targetValue - startValue) * animation.Position); }
        }

        private void Finish()
        {
            text = targetValue.ToString(CultureInfo.InvariantCulture);
            // Handlers run after the text already holds the end value, so they can read it or
            // start another count.
            if (OnFinished != null)
                OnFinished(this, EventArgs.Empty);
        }

        #endregion
    }
}
