using System;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LionOfNemea.Core;
using LionOfNemea.Core.SpriteBatchExt;
using LionOfNemea.Core.UI;
using LionOfNemea.Core.Widgets;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using LionOfNemea.Logic;
using LionOfNemea.Logic.Lion;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.Localization;
#if WINDOWS
using Microsoft.Xna.Framework.Input;
#else
using Microsoft.Xna.Framework.Input.Touch;
#endif

namespace LionOfNemea.GameScreens.Lion
{

    internal class PayTableHelper
    {
        public static SlotSymbol GetSlotSymbol(int index)
        {
            return symbolMap[index];
        }

        protected static SlotSymbol[] symbolMap = new SlotSymbol[] 
            {
                SlotSymbol.Harp,
                SlotSymbol.Helmet,
                SlotSymbol.Ring,
                
                SlotSymbol.Map,
                SlotSymbol.Cup,
                SlotSymbol.Column,

                SlotSymbol.Vase,
                SlotSymbol.Apple,
                SlotSymbol.Wild,
            };

        public static Vector2[] Position = new Vector2[] 
            { 
                new Vector2( 464f,93f),
                new Vector2( 773f,93f),

                new Vector2( 312f,254f),
                new Vector2( 620f,254f),
                new Vector2( 932f,254f),

                new Vector2( 312f,419f),
                new Vector2( 620f,419f),
                new Vector2( 932f,419f),
                new Vector2( 697f,232f),
            };

        public static int[] TextCount = new int[] 
            { 
                3, 3, 3, 
                3, 3, 3, 
                3, 3, 3,
                3, 3, 3, 
                };

        public static int[] TextLineOffset = new int[] 
            { 
                35, 35, 35, 
                35, 35, 35, 
                35, 35, 35 ,
                35, 35, 35,
                };

        public static float[] TextScale = new float[] 
            { 
                0.65f, 0.65f, 0.65f, 
                0.65f, 0.65f, 0.65f, 
                0.65f, 0.65f, 0.80f,
                0.65f, 0.65f, 0.65f,
                };

        public static Vector2 TextPosition(int symbolIndex, int row)
        {
            return new Vector2(Position[symbolIndex].X, Position[symbolIndex].Y + row * TextLineOffset[symbolIndex]);
        }

        public static string FormatPayout(int payout, SpriteFont font)
        {
            return (MultiLanguageSupport.FormatNumber(payout, font, "N0"));
        }
    }

    internal class PayTableScreen : Widget2
    {
        Texture2D textureBackground;
        Texture2D textureSymbols;
        Texture2D textureScatter;
        Texture2D textureWild;

        PlayerLogic player;

        SpriteFont font;
        SpriteFont fontInfo;

        String[,] text = new String[9,3];

        String rulesTitel;
        String[] rulesText;

        Widget2VerticalSlideTransition transition = new Widget2VerticalSlideTransition();

        protected int pageIndex;
        protected static bool isLoading = false;
        public static bool IsLoading { get { return isLoading; } }

        public PayTableScreen(IWidgetManager manager, IWidget parent, PlayerLogic player)
            : base(manager, parent)
        {
            ManualLoading = true;
            this.player = player;

            Width = 976;
            Height = 679;
            manager.CreateContent("paytable", "Content");
        }

        protected override void DoLoadContent(ContentManager content)
        {
            if (CanLoadContent)
            {
                textureBackground = content.Load<Texture2D>("Lion/Backgrounds/paytable");
                textureSymbols = content.Load<Texture2D>("Lion/Backgrounds/paytable_symbols");
                textureScatter = content.Load<Texture2D>(MultiLanguageSupport.FormatLocalizedTexture("Lion", "Backgrounds/paytable_scatter"));
                textureWild = content.Load<Texture2D>(MultiLanguageSupport.FormatLocalizedTexture("Lion", "Backgrounds/paytable_wild"));

                font = content.Load<SpriteFont>("Lion/Fonts/PaytableScoreFont");
                fontInfo = content.Load<SpriteFont>("Lion/Fonts/PaytableFont");

                rulesTitel = MultiLanguageSupport.GetLocalizedString("paytable_titel_rules");
                rulesText = MultiLanguageSupport.GetLocalizedStringList("paytable_rules_text", new String[] { MultiLanguageSupport.FormatNumber(player.GambleLimit, fontInfo, "N0"), player.minBet.ToString() });

                manager.SoundManager.LoadSound(content, "Core/Sounds/overlayclose");
                manager.SoundManager.LoadSound(content, "Core/Sounds/overlayopen");

                isLoading = false;
                manager.InGameLoading = false;
            }
        }

        public override void UnLoadContent()
        {
            if (textureBackground != null && !textureBackground.IsDisposed) textureBackground.Dispose();
            textureBackground = null;

            if (textureSymbols != null && !textureSymbols.IsDisposed) textureSymbols.Dispose();
            textureSymbols = null;

            if (textureScatter != null && !textureScatter.IsDisposed) textureScatter.Dispose();
            textureScatter = null;
            
            if (textureWild != null && !textureWild.IsDisposed) textureWild.Dispose();
            textureWild = null;
            
            font = null;
            
            if (fontInfo.Texture != null && !fontInfo.Texture.IsDisposed) fontInfo.Texture.Dispose();
            fontInfo = null;

            rulesText = null;
            rulesTitel = null;

            manager.SoundManager.RemoveSound("overlayclose");
            manager.SoundManager.RemoveSound("overlayopen");

            base.UnLoadContent();
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            font.Spacing = -3;
            fontInfo.Spacing = -4;

            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                spriteBatch.Draw(textureBackground, Position, color);

                switch (pageIndex)
                {
                    case 0:
                        spriteBatch.Draw(textureSymbols, Position + new Vector2(21, 69), color);

                        for (int symbolIndex = text.GetLowerBound(0); symbolIndex < text.GetUpperBound(0); symbolIndex++)
                            for (int row = 0; row < PayTableHelper.TextCount[symbolIndex]; row++)
                                DrawScore(spriteBatch, symbolIndex, row, color);
                        break;
                    case 1:
                        spriteBatch.Draw(textureScatter, Position + new Vector2(183, 94), color);
                        break;
                    case 2:
                        spriteBatch.Draw(textureWild, Position + new Vector2(213, 133), color);
                        for (int row = 0; row < PayTableHelper.TextCount[8]; row++)
                            DrawScore(spriteBatch, 8, row, color);
                        break;
                    case 3:
                        TextHelper.DrawTextEx(spriteBatch, fontInfo, rulesTitel, Position + new Vector2(Width / 2, 71), TextAlignment.taCenter, 1f, Color.Black);
                        TextHelper.DrawTextMultiline(spriteBatch, fontInfo, rulesText, 30, Position + new Vector2(Width / 2, 141), TextAlignment.taCenter, 0.8f, Color.Black);

                        TextHelper.DrawTextEx(spriteBatch, fontInfo, rulesTitel, Position + new Vector2(Width / 2, 70), TextAlignment.taCenter, 1f, Color.White);
                        TextHelper.DrawTextMultiline(spriteBatch, fontInfo, rulesText, 30, Position + new Vector2(Width / 2, 140), TextAlignment.taCenter, 0.8f, Color.White);
                        break;
                }

                TextHelper.DrawTextEx(spriteBatch, fontInfo, (pageIndex + 1) + " / 4", Position + new Vector2(Width / 2, 566), TextAlignment.taCenter, 0.66f, color);

            }
            finally
            {
                spriteBatch.End();
            }
        }

        protected internal override void DoAfterOutTransition()
        {
            UnLoadContent();
            manager.ContentByName("paytable").Unload();
            GC.Collect();
            GC.WaitForPendingFinalizers();

            base.DoAfterOutTransition();
        }

        public void StartLoading()
        {
            isLoading = true;
            manager.InGameLoading = true;
            ThreadPool.QueueUserWorkItem(ThreadLoadingContent);
        }

        public void ShowPayTable(Boolean feature)
        {
            TopLeft = new Vector2(152, -657);//off screen
            pageIndex = 0;
            UpdatePayOut(player.Einsatz, feature);

            manager.SoundManager.PlaySound("overlayopen", false);

            transition.TransitionDirection = 1;
            transition.TransitionTime = TimeSpan.FromMilliseconds(300);
            transition.Widget = this;
            ExecuteInTransition(transition);
        }

        public void HidePayTable()
        {
            manager.SoundManager.PlaySound("overlayclose", false);

            transition.TransitionDirection = -1;
            transition.TransitionTime = TimeSpan.FromMilliseconds(300);
            transition.Widget = this;
            ExecuteOutTransition(transition);
        }

        public void UpdatePayTable(Boolean feature)
        {
            UpdatePayOut(player.Einsatz, feature);
        }

        public void MoveToNextPage()
        {
            manager.SoundManager.PlaySoundNew("click");

            if (pageIndex + 1 > 3)
                pageIndex = 0;
            else
                pageIndex++;
        }

        protected void UpdatePayOut(float value, Boolean feature)
        {
            for (int symbolIndex = text.GetLowerBound(0); symbolIndex <= text.GetUpperBound(0); symbolIndex++)
                for (int row = 0; row < PayTableHelper.TextCount[symbolIndex]; row++)
                {
                    int payout = (int)(OddsTable.GetMultiplier(PayTableHelper.GetSlotSymbol(symbolIndex), 5 - row, player.LineCount) * value);
                    text[symbolIndex, row] = PayTableHelper.FormatPayout(payout, font);
                }
            rulesText = MultiLanguageSupport.GetLocalizedStringList("paytable_rules_text", new String[] { MultiLanguageSupport.FormatNumber(player.GambleLimit, fontInfo, "N0"), player.minBet.ToString() });
        }

        protected void DrawScore(SpriteBatch batch, int symbolIndex, int row, Color color)
        {

            TextHelper.DrawTextEx(batch, font, text[symbolIndex, row], PayTableHelper.TextPosition(symbolIndex, row) + Position + new Vector2(0, -1), TextAlignment.taRight, PayTableHelper.TextScale[symbolIndex], new Color(255, 215, 179));
            TextHelper.DrawTextEx(batch, font, text[symbolIndex, row], PayTableHelper.TextPosition(symbolIndex, row) + Position, TextAlignment.taRight, PayTableHelper.TextScale[symbolIndex], new Color(75, 34, 0));
        }

        protected void ThreadLoadingContent(object stateInfo)
        {
            ManualLoadContent(manager.ContentByName("paytable"));
        }
    }
}
