/*
 * Shows a win-line count graphic over the reels, loading its four textures on a thread-pool thread
 * into a content manager named winlineinfo. StartLoading flags the manager as loading and queues
 * the work. The worker loads the textures, clears the flags and starts a 100 ms fade-in. After the
 * fade-out, the textures and the whole content manager are unloaded, so each showing reloads them.
 * The line count is mirrored to and from PlayerAccount.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Threading;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.Logic;
using LionOfNemea.Core.SpriteBatchExt;
using LionOfNemea.Core.Widgets;

namespace LionOfNemea.Reels.Lion
{
    public class WinLineInfo : Widget
    {
        #region Fields

        /// <summary>
        /// Static and volatile so the flag cleared by the worker thread is seen by the game thread
        /// across all instances, and StartLoading is ignored while a load is in progress.
        /// </summary>
        private static volatile bool isLoading;
        private Texture2D[] texture = new Texture2D[4];
        private int linecount = 5;

        #endregion

        #region Properties

        public static bool IsLoading
        {
            get { return isLoading; }
        }

        public int LineCount
        {
            get { return linecount; }
            set
            {
                linecount = value;
                PlayerAccount.Instance.LineCount = value;
            }
        }

        #endregion

        #region Methods

        public WinLineInfo(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            ManualLoading = true;

            // Registers the named content manager that ThreadLoadContent and DoAfterOutTransition
            // look up by the same name.
            manager.CreateContent("winlineinfo", "Content");
        }

        public void StartLoading()
        {
            if (!isLoading && !Visible)
            {
                manager.InGameLoading = true;

                isLoading = true;

                ThreadPool.QueueUserWorkItem(ThreadLoadContent);
            }
        }

        protected void ThreadLoadContent(Object stateInfo)
        {
            ManualLoadContent(manager.ContentByName("winlineinfo"));
            manager.InGameLoading = false;

            isLoading = false;

            FadeInTransition(TimeSpan.FromMilliseconds(100));
        }

        /// <summary>
        /// Disposes the textures, unloads the named manager, then forces a collection and waits for
        /// finalizers so the released memory is reclaimed before the base transition continues.
        /// </summary>
        protected override void DoAfterOutTransition()
        {
            UnLoadContent();

            manager.ContentByName("winlineinfo").Unload();

            GC.Collect();
            GC.WaitForPendingFinalizers();

            base.DoAfterOutTransition();
        }

        public override void LoadContent(ContentManager content)
        {
            if (CanLoadContent)
            {
                texture[0] = content.Load<Texture2D>(@"Lion/Textures/w_20");
                texture[1] = content.Load<Texture2D>(@"Lion/Textures/w_15");
                texture[2] = content.Load<Texture2D>(@"Lion/Textures/w_10");
                texture[3] = content.Load<Texture2D>(@"Lion/Textures/w_5");
            }

            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            for (int i = texture.GetLowerBound(0); i <= texture.GetUpperBound(0); i++)
            {
                if (texture[i] != null && !texture[i].IsDisposed)
                    texture[i].Dispose();

                texture[i] = null;
            }

            base.UnLoadContent();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            try
            {
                Texture2D lineTexture;

                // Picks the texture for 20, 15 or 10 lines; any other count falls back to
                // texture[3], so LineCount 12 shows the w_5 texture.
                switch (LineCount)
                {
                    case 15: lineTexture = texture[1]; break;
                    case 10: lineTexture = texture[2]; break;
                    case 20: lineTexture = texture[0]; break;
                    default: lineTexture = texture[3]; break;
                }

                // Texture slots are null before the background load finishes and after unloading,
                // and nothing is drawn then.
                if (lineTexture != null)
                    spriteBatch.Draw(lineTexture, new Vector2(174, 122 + ReelInfo.ReelOffsY), FadeColor);
            }
            finally
            {
                spriteBatch.End();
            }

            base.Draw(spriteBatch);
        }


        /// <summary>
        /// Takes the initial count from PlayerAccount; the setter writes the same value back.
        /// </summary>
        protected override void DoInitWidget()
        {
            LineCount = PlayerAccount.Instance.LineCount;

            base.DoInitWidget();
        }

        #endregion
    }
}
