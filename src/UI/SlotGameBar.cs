/*
 * Drives the slot machine's bottom bar: its buttons, the credit, win and bet counters, and the
 * status and payout messages. Every button sits in an array slot given by its SlotGameBarButton
 * value cast to int. The lookup methods index that slot directly, and click events are mapped back
 * to a button value by searching the array. The win counter and a large status message share one
 * spot, and SwitchPunkteGewinn toggles between them. Once a win animation ends with a zero win,
 * the status message returns with a grow-in animation driven from DoUpdate. The FreeGames flag
 * swaps the bet controls for the free-games counter.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using LionOfNemea.Core;
using LionOfNemea.Core.Widgets;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.UI2;
using LionOfNemea.Core.Animation;
using LionOfNemea.Core.Localization;
using LionOfNemea.Core.SpriteBatchExt;

namespace LionOfNemea.UI
{

  /// <summary>
  /// Carries the value of the bar button that raised OnButtonClick.
  /// </summary>
  public class SlotGameBarEventArgs : EventArgs
  {
    public SlotGameBarButton Button;
  }

  public class SlotGameBar : Widget2
  {
    private Color textColor = Color.White;
    private Texture2D textureBackground = null;
    private Texture2D textureFreeGames = null;
    private Texture2D textureStatusbar = null;
    private SpriteFontText textPunktegewinn;
    private SpriteFontText textPunktespeicher;
    private SpriteFontText textEinsatz;
    private SpriteFontText textFreeGames;
    private SpriteFontText textEinsatzFreeGames;
    private SpriteFontText textLineWin;
    private SpriteFontText textGameWin;
    private SpriteFontText textStatus;
    private SpriteFontText textStatusBig;
    private TimeBasedAnimation aniStatusBig = new TimeBasedAnimation();
    private int punkteSpeicher;
    private int punkteGewinn;
    private int einsatz;
    private bool freegames = false;

    private UISlotGameBarButton btnStart = null;
    private UISlotGameBarButton btnPaytable = null;
    private UISlotGameBarButton btnGamble = null;
    private UISlotGameBarButton btnCollect = null;
    private UISlotGameBarButton btnBetInc = null;
    private UISlotGameBarButton btnBetDec = null;
    private UISlotGameBarButton btnAutostart = null;
    private UISlotGameBarButton btnStop = null;
    private UISlotGameBarButton btnMoreInfo = null;

    /// <summary>
    /// Filled in CreateControls by each button's enum value; the methods below read every slot, so
    /// each slot must hold a button before they run.
    /// </summary>
    private UISlotGameBarButton[] buttons = new UISlotGameBarButton[9];

    public event EventHandler<SlotGameBarEventArgs> OnButtonClick;

    public int Punktespeicher
    {
      get { return punkteSpeicher; }
      // Refreshes the displayed text even when the value is unchanged.
      set
      {
        if (punkteSpeicher != value)
        {
          punkteSpeicher = value;
        }
        textPunktespeicher.Text = punkteSpeicher.ToString();
      }
    }
    public int Punktegewinn
    {
      get { return punkteGewinn; }
      set
      {
        if (punkteGewinn != value)
        {
          punkteGewinn = value;
          if (punkteGewinn == 0)
            textPunktegewinn.Text = "0";
          else
            textPunktegewinn.Text = value.ToString();
          // A positive win shows the win counter; zero or less shows the big status message in its
          // place.
          SwitchPunkteGewinn(punkteGewinn > 0);
        }
      }
    }
    public int Einsatz
    {
      get { return einsatz; }
      set
      {
        if (einsatz != value)
        {
          einsatz = value;
          textEinsatz.Text = einsatz.ToString();
          // Both bet texts are kept in step so either can be shown when the free-games mode
          // changes.
          textEinsatzFreeGames.Text = einsatz.ToString();
        }
      }
    }
    /// <summary>
    /// True while either counter is still running an AnimateValue transition.
    /// </summary>
    public bool InAnimation { get { return textPunktegewinn.InAnimation || textPunktespeicher.InAnimation; } }
    public bool Enabled { get; set; }
    public bool FreeGames
    {
      get { return freegames; }
      set
      {
        if (freegames != value)
        {
          freegames = value;
          // In free games, the bet buttons and normal bet text are hidden, and the free-games
          // counter and its own bet text are shown.
          btnBetDec.Visible = !freegames;
          btnBetInc.Visible = !freegames;
          textEinsatz.Visible = !freegames;
          textFreeGames.Visible = freegames;
          textEinsatzFreeGames.Visible = freegames;
        }
      }
    }
    public string StatusText { get { return textStatus.Text; } set { textStatus.Text = value; } }
    public Color TextColor
    {
      get { return textColor; }
      set
      {
        if (textColor != value)
        {
          textColor = value;
          // Only the line-win, game-win and status texts follow this colour; the counters keep
          // their own colours.
          textLineWin.TextColor = textColor;
          textGameWin.TextColor = textColor;
          textStatus.TextColor = textColor;
        }
      }
    }

    public SlotGameBar(IWidgetManager manager, IWidget parent)
      : base(manager, parent)
    {
      // Controls are created here, before content loads, so the setters and lookups can be used
      // right after construction.
      CreateControls();
      ContentName = "default";
      Enabled = true;
    }

    public void SwitchButton(SlotGameBarButton button, bool value)
    {
      buttons[(int)button].Visible = value;
    }
    public void SwitchButton(SlotGameBarButton[] buttons)
    {
      // Shows each button listed in the argument and hides, un-highlights and disables every other
      // one. Listed buttons are made visible but not enabled. During free games, BetDec, BetInc
      // and Gamble are skipped, so their state stays as it was.
      for (int i = this.buttons.GetLowerBound(0); i <= this.buttons.GetUpperBound(0); i++)
      {
        var btn = this.buttons[i].Button;
        if (FreeGames && (btn == SlotGameBarButton.BetDec || btn == SlotGameBarButton.BetInc || btn == SlotGameBarButton.Gamble))
          continue;
        if (!buttons.Contains(btn))
        {
          this.buttons[(int)btn].Highlighted = false;
          this.buttons[(int)btn].Visible = false;
          this.buttons[(int)btn].Enabled = false;

        }
        else
        {
          this.buttons[(int)btn].Visible = true;
        }
      }
    }
    public void EnableButton(SlotGameBarButton button, bool value)
    {
      buttons[(int)button].Enabled = value;
    }
    public bool ButtonIsEnabled(SlotGameBarButton button)
    {
      return buttons[(int)button].Enabled;
    }
    public void BlinkButton(SlotGameBarButton button, bool value)
    {
      buttons[(int)button].Blink = value;
    }
    public void DownButton(SlotGameBarButton button, bool value)
    {
      // Only buttons created with AllowDown can latch down: Paytable, Autostart and Stop.
      if (buttons[(int)button].AllowDown)
        buttons[(int)button].Down = value;
    }
    public bool ButtonIsDown(SlotGameBarButton button)
    {
      return buttons[(int)button].Down;
    }
    public void AddPunktegewinn(int addValue, TimeSpan time)
    {
      // Visibility follows the added amount, not the new total, so a non-zero change keeps the
      // counter shown while it animates. The hide is left to textPunktegewinn_OnFinished.
      SwitchPunkteGewinn(addValue != 0);
      punkteGewinn += addValue;
      textPunktegewinn.AnimateValue(addValue, time);
    }
    public void AddPunktegewinn(int addValue)
    {
      // Unlike the timed overload, this one tests the resulting total, and it sets the text at
      // once without animating.
      SwitchPunkteGewinn(punkteGewinn + addValue != 0);
      punkteGewinn += addValue;
      textPunktegewinn.Text = punkteGewinn.ToString();
    }
    public void AddPunktespeicher(int addValue, TimeSpan time)
    {
      punkteSpeicher += addValue;
      textPunktespeicher.AnimateValue(addValue, time);
    }
    public void GewinnBuchen(TimeSpan time) 
    {
      // Moves the whole win into the store with both counters animating over the same time. For a
      // win of 50 and a store of 100, the store becomes 150 and the win 0. By then punkteGewinn is
      // already 0, so the two lines after the calls leave both values as they are.
      AddPunktespeicher(Punktegewinn, time);
      AddPunktegewinn(-Punktegewinn, time);
      punkteSpeicher += punkteGewinn;
      punkteGewinn = 0;
    }
    public void AbortAnimation()
    {
      textPunktespeicher.AbortAnimation();
      textPunktegewinn.AbortAnimation();
    }
    public void UpdateFreeGames(int played, int total, int multiplier)
    {
      if (!FreeGames)
        FreeGames = true;
      // Shows the games left. With total 10 and played 3 it shows "7".
      textFreeGames.Text = (total - played).ToString();
    }
    public void UpdateLinePays(int line, int pays)
    {
      // A zero line or zero payout clears the line message instead of formatting it.
      if (line == 0 || pays == 0)
      {
        textLineWin.Text = "";
        return;
      }
      // The line number and payout are passed in that order as the format arguments of the
      // localized "linepays" string.
      textLineWin.Text = string.Format(MultiLanguageSupport.GetLocalizedString("linepays"), line.ToString(), pays.ToString());
    }
    public void UpdateGamePays(int pays)
    {
      if (pays == 0)
      {
        textGameWin.Text = "";
        return;
      }
      // Free games use a separate localized template for the game payout.
      if (freegames)
        textGameWin.Text = string.Format(MultiLanguageSupport.GetLocalizedString("gamepays_feature"), pays.ToString());
      else
        textGameWin.Text = string.Format(MultiLanguageSupport.GetLocalizedString("gamepays"), pays.ToString());
    }
    public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
    {
      // While Enabled is false, the base input handling is skipped, so touches and gestures on the
      // bar are ignored.
      if (Enabled)
        base.HandleInput(touchState, gestures);   
    }


    protected override void DoUpdate(GameTime gameTime)
    {
      // While the status animation runs, its position drives the big status text's scale, which
      // SwitchPunkteGewinn reset to 0.
      if (aniStatusBig.Enabled)
      {
        aniStatusBig.Update(gameTime);
        textStatusBig.Scale = aniStatusBig.Position;
      }
      base.DoUpdate(gameTime);
    }

    protected override void DoLoadContent(ContentManager content)
    {
      textureBackground = content.Load<Texture2D>(MultiLanguageSupport.FormatLocalizedTexture("Gamebar", "gamebar"));
      // The bar's size comes from the localized background texture, so AfterLoadContent can place
      // the bar only after this runs.
      Height = textureBackground.Height;
      Width = textureBackground.Width;
      textureFreeGames = content.Load<Texture2D>(MultiLanguageSupport.FormatLocalizedTexture("Gamebar", "freegames"));
      textureStatusbar = content.Load<Texture2D>(@"Gamebar/statusbar");
    }

    public override void UnLoadContent()
    {
      if (textureBackground != null && !textureBackground.IsDisposed)
        textureBackground.Dispose();
      textureBackground = null;
      if (textureFreeGames != null && !textureFreeGames.IsDisposed)
        textureFreeGames.Dispose();
      textureFreeGames = null;
      if (textureStatusbar != null && !textureStatusbar.IsDisposed)
        textureStatusbar.Dispose();
      textureStatusbar = null;

      base.UnLoadContent();
    }

    protected override void AfterLoadContent()
    {
      // Puts the bar at the screen bottom, 7 pixels lower than flush. With a bottom of 720 and a
      // height of 100, the top is at 627.
      TopLeft = new Vector2(0, manager.ScreenRect.Bottom - Height + 7);
    }

    protected override void DoDraw(SpriteBatch spriteBatch, Color color)
    {
      SpriteBatchExtension.Begin(spriteBatch);
      try
      {
        spriteBatch.Draw(textureBackground, Position, color);
        if (freegames)
          spriteBatch.Draw(textureFreeGames, Position + new Vector2(546, 5), color);
        if (textStatus.Text != "")
          spriteBatch.Draw(textureStatusbar, Position + new Vector2(Width / 2 - textureStatusbar.Width/2, -textureStatusbar.Height), color * 0.8f);
      }
      finally
      {
        spriteBatch.End();
      }
    }


    protected void CreateControls()
    {
      btnStart = new UISlotGameBarButton(manager, this);
      btnStart.Button = SlotGameBarButton.Start;
      // Start and Collect share this position, and MoreInfo copies it below. Gamble, Autostart and
      // Stop share the left position. Which button of each group shows is managed by the
      // visibility switches.
      btnStart.TopLeft = new Vector2(1107, 8);
      btnStart.OnClick += new EventHandler(button_OnClick);
      buttons[(int)btnStart.Button] = btnStart;

      btnPaytable = new UISlotGameBarButton(manager, this);
      btnPaytable.Button = SlotGameBarButton.Paytable;
      btnPaytable.TopLeft = new Vector2(172, 11);
      btnPaytable.AllowDown = true;
      btnPaytable.OnClick += new EventHandler(button_OnClick);
      buttons[(int)btnPaytable.Button] = btnPaytable;

      btnGamble = new UISlotGameBarButton(manager, this);
      btnGamble.Button = SlotGameBarButton.Gamble;
      btnGamble.TopLeft = new Vector2(27, 8);
      // Gamble, Collect, Stop and MoreInfo start hidden; Gamble and MoreInfo also start disabled.
      btnGamble.Visible = false;
      btnGamble.Enabled = false;
      btnGamble.OnClick += new EventHandler(button_OnClick);
      buttons[(int)btnGamble.Button] = btnGamble;

      btnCollect = new UISlotGameBarButton(manager, this);
      btnCollect.Button = SlotGameBarButton.Collect;
      btnCollect.TopLeft = new Vector2(1107, 8);
      btnCollect.Visible = false;
      btnCollect.OnClick += new EventHandler(button_OnClick);
      buttons[(int)btnCollect.Button] = btnCollect;

      btnAutostart = new UISlotGameBarButton(manager, this);
      btnAutostart.Button = SlotGameBarButton.Autostart;
      btnAutostart.TopLeft = new Vector2(27, 8);
      btnAutostart.AllowDown = true;
      btnAutostart.OnClick += new EventHandler(button_OnClick);
      buttons[(int)btnAutostart.Button] = btnAutostart;

      btnStop = new UISlotGameBarButton(manager, this);
      btnStop.Button = SlotGameBarButton.Stop;
      btnStop.TopLeft = new Vector2(27, 8);
      btnStop.Visible = false;
      btnStop.AllowDown = true;
      btnStop.OnClick += new EventHandler(button_OnClick);
      buttons[(int)btnStop.Button] = btnStop;

      btnMoreInfo = new UISlotGameBarButton(manager, this);
      btnMoreInfo.Button = SlotGameBarButton.MoreInfo;
      btnMoreInfo.TopLeft = btnStart.TopLeft;
      btnMoreInfo.Visible = false;
      btnMoreInfo.Enabled = false;
      btnMoreInfo.OnClick += new EventHandler(button_OnClick);
      buttons[(int)btnMoreInfo.Button] = btnMoreInfo;

      btnBetInc = new UISlotGameBarButton(manager, this);
      btnBetInc.Button = SlotGameBarButton.BetInc;
      btnBetInc.TopLeft = new Vector2(553, 4);
      btnBetInc.OnClick += new EventHandler(button_OnClick);
      buttons[(int)btnBetInc.Button] = btnBetInc;

      btnBetDec = new UISlotGameBarButton(manager, this);
      btnBetDec.Button = SlotGameBarButton.BetDec;
      btnBetDec.TopLeft = new Vector2(773, 4);
      btnBetDec.OnClick += new EventHandler(button_OnClick);
      buttons[(int)btnBetDec.Button] = btnBetDec;

      textPunktespeicher = new SpriteFontText(manager, this, @"Gamebar/FontScoreSmall");
      textPunktespeicher.Alignment = TextAlignment.taRight;
      textPunktespeicher.Spacing = -1;
      textPunktespeicher.TopLeft = new Vector2(531, 51);
      textPunktespeicher.TextColor = Color.White;

      textEinsatz = new SpriteFontText(manager, this, @"Gamebar/FontScoreSmall");
      textEinsatz.Alignment = TextAlignment.taRight;
      textEinsatz.TopLeft = new Vector2(757, 51);
      textEinsatz.Spacing = -1;
      textEinsatz.TextColor = Color.White;

      textPunktegewinn = new SpriteFontText(manager, this, @"Gamebar/FontScore");
      textPunktegewinn.TopLeft = new Vector2(980, 56);
      textPunktegewinn.Alignment = TextAlignment.taCenter;
      textPunktegewinn.Spacing = -1;
      textPunktegewinn.TextColor = Color.White;
      textPunktegewinn.Text = "0";
      // Starts hidden because the win is 0, leaving the big status text at the same spot free to
      // show.
      textPunktegewinn.Visible = false;
      // Hides the win counter again once its animation finishes with the win at 0, as after
      // GewinnBuchen.
      textPunktegewinn.OnFinished += new EventHandler(textPunktegewinn_OnFinished);

      textStatusBig = new SpriteFontText(manager, this, @"Gamebar/fontMessage");
      // Same position as textPunktegewinn; SwitchPunkteGewinn shows only one of the two at a time.
      textStatusBig.TopLeft = new Vector2(980, 56);
      textStatusBig.Alignment = TextAlignment.taCenter;
      textStatusBig.Spacing = 2;
      textStatusBig.TextColor = Color.Yellow;
      textStatusBig.Text = MultiLanguageSupport.GetLocalizedString("status_luck");

      textFreeGames = new SpriteFontText(manager, this, @"Gamebar/fontMessage");
      textFreeGames.Alignment = TextAlignment.taCenter;
      textFreeGames.TopLeft = new Vector2(623, 51);
      textFreeGames.TextColor = Color.Yellow;
      textFreeGames.Spacing = 2;
      textFreeGames.Visible = false;

      textEinsatzFreeGames = new SpriteFontText(manager, this, @"Gamebar/fontScoreSmall");
      textEinsatzFreeGames.Alignment = TextAlignment.taRight;
      textEinsatzFreeGames.TopLeft = new Vector2(830, 51);
      textEinsatzFreeGames.Spacing = -1;
      textEinsatzFreeGames.TextColor = Color.White;
      textEinsatzFreeGames.Visible = false;

      textLineWin = new SpriteFontText(manager, this, @"Gamebar/fontMessage");
      textLineWin.Alignment = TextAlignment.taLeft;
      // The negative y places the line, game and status messages above the bar, over the status
      // strip drawn in DoDraw.
      textLineWin.TopLeft = new Vector2(56, -14);
      textLineWin.TextColor = Color.White;
      textLineWin.ShadowOffset = new Vector2(0, 1);
      textLineWin.DropShadow = true;
      textLineWin.Scale = 0.6f;
      textLineWin.Text = "";
      textLineWin.Spacing = 2;

      textGameWin = new SpriteFontText(manager, this, @"Gamebar/fontMessage");
      textGameWin.Alignment = TextAlignment.taRight;
      textGameWin.TopLeft = new Vector2(1217, -14);
      textGameWin.TextColor = Color.White;
      textGameWin.ShadowOffset = new Vector2(0, 1);
      textGameWin.DropShadow = true;
      textGameWin.Scale = 0.6f;
      textGameWin.Text = "";
      textGameWin.Spacing = 2;

      textStatus = new SpriteFontText(manager, this, @"Gamebar/fontMessage");
      textStatus.Spacing = 2;
      textStatus.Alignment = TextAlignment.taCenter;
      textStatus.TopLeft = new Vector2(640, -15);
      textStatus.TextColor = Color.White;
      textStatus.ShadowOffset = new Vector2(1, 1);
      textStatus.DropShadow = true;
      textStatus.Scale = 0.6f;
      textStatus.Text = MultiLanguageSupport.GetLocalizedString("status_gameover");
    }

    private void textPunktegewinn_OnFinished(object sender, EventArgs e)
    {
      if (punkteGewinn == 0)
      {
        SwitchPunkteGewinn(false);
      }
    }

    protected void button_OnClick(object sender, EventArgs e)
    {
      doButtonClick(sender);
    }
    protected void doButtonClick(object sender)
    {
      // Nothing is searched when no handler is attached.
      if (OnButtonClick != null)
      {
        for (int i = buttons.GetLowerBound(0); i <= buttons.GetUpperBound(0); i++)
        {
          // The sender is matched by reference against the array. The event is raised with that
          // button as sender and its enum value in the arguments.
          if (buttons[i] == sender)
          {
            SlotGameBarEventArgs args = new SlotGameBarEventArgs();
            args.Button = buttons[i].Button;
            OnButtonClick(buttons[i], args);
            break;
          }
        }
      }
    }
    protected void SwitchPunkteGewinn(bool value)
    {
      textPunktegewinn.Visible = value;
      textStatusBig.Visible = !value;
      // Each time the status text is shown, its scale restarts at 0 and a 200 ms animation grows
      // it back in through DoUpdate.
      if (textStatusBig.Visible)
      {
        textStatusBig.Scale = 0;
        aniStatusBig.Start(TimeSpan.FromMilliseconds(200), 1);
      }
    }
  }
}
