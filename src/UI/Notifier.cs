/*
 * Shows a timed message banner across the middle of the screen and fades it in and out. Show
 * splits the text into lines, restarts a named timer on the widget manager, sizes the banner to
 * the text and starts a 400 ms fade-in. Update polls the same timer each frame and starts a 400 ms
 * fade-out once the timer reports expiry. Draw scales both the background and text colours by the
 * transition position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using LionOfNemea.Core.Widgets;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.UI;
using LionOfNemea.Core.SpriteBatchExt;

namespace LionOfNemea.UI
{
  public class Notifier : Widget
  {
    private SpriteFont font;
    private Texture2D texture;
    private string[] text;
    private Rectangle bkRect;
    private Vector2 textPos;
    private bool enabled;
    private Color textColor;
    private Color bkColor;

    public Notifier(IWidgetManager manager, IWidget widget)
      : base(manager, widget)
    {
      // Registers the timer once with zero duration; each Show restarts it with the requested
      // duration.
      manager.Timer.AddTimer("tmrNotifier", TimeSpan.Zero);
    }

    public void Show(string text, TimeSpan duration, Color textColor, Color bkColor)
    {
      this.textColor = textColor;
      this.bkColor = bkColor;
      // Splits on the two-character sequence "/n", not on a newline character, so "a/nb" gives two
      // lines.
      this.text = text.Split(new string[] { "/n" }, StringSplitOptions.None);
      manager.Timer.StartTimer("tmrNotifier", duration);
      // Must follow the split, because the banner size is measured from the new lines.
      CalcDimensions();
      enabled = true;
      FadeInTransition(TimeSpan.FromMilliseconds(400));
    }

    public void Show(string text, TimeSpan duration)
    {
      Show(text, duration, Color.White, Color.Black);
    }

    public override void LoadContent(ContentManager content)
    {
      font = content.Load<SpriteFont>(@"Menu/fontMenu");
      texture = content.Load<Texture2D>(@"Core/Textures/Blank");
    }

    public override void UnLoadContent()
    {
      font = null;
      if (texture != null && !texture.IsDisposed)
        texture.Dispose();
      texture = null;
      base.UnLoadContent();
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
      font.Spacing = 2;
      SpriteBatchExtension.Begin(spriteBatch);
      try
      {
        spriteBatch.Draw(texture, bkRect, bkColor * 0.8f * transitionPosition);
        TextHelper.DrawTextMultiline(spriteBatch, font, text, 40, textPos, TextAlignment.taCenter, 1.0f, textColor * transitionPosition);
      }
      finally
      {
        spriteBatch.End();
      }
      base.Draw(spriteBatch);
    }

    public override void Update(GameTime gameTime)
    {

      // The enabled flag makes the fade-out start once per Show rather than on every frame after
      // expiry.
      if (enabled && manager.Timer.CheckTimer("tmrNotifier"))
      {
        enabled = false;
        FadeOutTransition(TimeSpan.FromMilliseconds(400));
      }
      base.Update(gameTime);
    }

    protected void CalcDimensions()
    {
      var textSize = TextHelper.MeasureString(text, 10, font);
      int height = (int)textSize.Y + (10 * 6);
      // Centres the full-width band within the screen height less 100. For a 720-high screen and
      // text 80 high, height is 140, y is 620/2 - 70 = 240 and the text's y on the next line is
      // 624/2 - 40 = 272.
      bkRect = new Rectangle(0, (manager.ScreenRect.Height - 100) / 2 - height / 2, manager.ScreenRect.Width, height);
      textPos = new Vector2(manager.ScreenRect.Width / 2, (manager.ScreenRect.Height - 100 + 4) / 2 - textSize.Y / 2);
    }
  }
}
