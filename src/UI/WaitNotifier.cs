/*
 * Shows a pause overlay: a dark band with a fixed "PAUSE" title and a localized wait message
 * beneath it. Show sizes the band and fades it in over 400 ms, and Hide fades it out over 200 ms.
 * Enabled reports which of the two was called last. Draw scales the background by the transition
 * position and the text by FadeColor, so the overlay fades as a whole.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using LionOfNemea.Core.Widgets;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.Localization;
using LionOfNemea.Core.UI;
using LionOfNemea.Core.Animation;
using LionOfNemea.Core.SpriteBatchExt;

namespace LionOfNemea.UI
{
  public class WaitNotifier : Widget
  {
    private SpriteFont font;
    private Texture2D texture;
    private Rectangle bkRect;
    /// <summary>
    /// Shifts the band and both texts down by the same amount so they stay aligned.
    /// </summary>
    private int offset = 10;
    private bool enabled;
    private string text;

    public bool Enabled { get { return enabled; } }

    public WaitNotifier(IWidgetManager manager, IWidget widget)
      : base(manager, widget)
    {

    }
    public void Show()
    {
      CalcDimensions();
      enabled = true;
      FadeInTransition(TimeSpan.FromMilliseconds(400));
    }

    public void Hide()
    {
      enabled = false;
      FadeOutTransition(TimeSpan.FromMilliseconds(200));
    }

    public override void LoadContent(ContentManager content)
    {
      font = content.Load<SpriteFont>(@"Menu/GameFontLarge");
      texture = content.Load<Texture2D>(@"Core/Textures/Blank");
      // The wait message is read once per content load, so a language change shows only after a
      // reload.
      text = MultiLanguageSupport.GetLocalizedString("status_wait");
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
      font.Spacing = -3;
      SpriteBatchExtension.Begin(spriteBatch);
      try
      {
        spriteBatch.Draw(texture, bkRect, Color.Black * 0.9f * transitionPosition);
        // The title and message use a fixed x of 640 rather than the screen width. With offset 10
        // they sit at y 260 and 410, inside the band that runs from 192 to 466.
        TextHelper.DrawText(spriteBatch, font,"PAUSE", new Vector2(640, 250 + offset), TextAlignment.taCenter, 1.0f, FadeColor); 
        TextHelper.DrawTextEx(spriteBatch, font, text, new Vector2(640, 400 + offset), TextAlignment.taCenter, 0.4f, FadeColor);     
      }
      finally
      {
        spriteBatch.End();
      }
      base.Draw(spriteBatch);
    }

    public override void Update(GameTime gameTime)
    {
      base.Update(gameTime);
    }

    protected void CalcDimensions()
    {
      // Only the band's width follows the screen; its top and height are fixed, at 182 + offset
      // and 274.
      bkRect = new Rectangle(0, 182 + offset, manager.ScreenRect.Width, 274);
    }
  }
}
