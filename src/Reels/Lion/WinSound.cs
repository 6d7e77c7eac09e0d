/*
 * Plays the slot win sounds through the widget manager's sound manager and a named timer. A timed
 * win sound starts a looping track, plus a one-shot start track for big wins, and arms the timer.
 * Update polls the timer each frame and, when it fires, plays the matching stop track and stops
 * the loop. StopWinSound ends the sequence early the same way, so Update must run every frame for
 * a timed sound to end on its own.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using LionOfNemea.Core.Interfaces;

namespace LionOfNemea.Reels.Lion
{
    public class WinSound
    {
        #region Fields

        private const String timerName = @"tmr_winsound";
        private IWidgetManager manager;
        private String assetName;
        private String stopAssetName;
        private bool enabled;

        #endregion

        #region Methods

        public WinSound(IWidgetManager manager)
        {
            this.manager = manager;

            // Registers the timer once with zero length; PlayWinSound restarts it with the real
            // duration.
            manager.Timer.AddTimer(timerName, TimeSpan.Zero);
        }

        public void PlayWinSound(double duration, bool big)
        {
            if (big)
            {
                assetName = @"winsoundlong";
                stopAssetName = @"winsoundlongstop";

            } else
            {
                assetName = @"winsoundshort";
                stopAssetName = @"winsoundstop";
            }

            // The timer fires 200 ms before the requested duration so the stop track overlaps the
            // end: a 2000 ms win arms it for 1800 ms.
            manager.Timer.StartTimer(timerName, TimeSpan.FromMilliseconds(duration - 200));
            
            if (big)
                manager.SoundManager.PlayMusic( "winsoundlongstart", false);

            manager.SoundManager.PlayMusic( assetName, true);

            enabled = true;
        }

        /// <summary>
        /// One-shot sounds that bypass the timer and the enabled flag, so StopWinSound and Update
        /// ignore them.
        /// </summary>
        public void PlayWinSound(bool small)
        {
            if (small)
                manager.SoundManager.PlayMusic("winsmall", false);
            else
                manager.SoundManager.PlayMusic("wintiny", false);        
        }

        public void StopWinSound()
        {
            // The enabled guard makes the stop track play once, whether StopWinSound or the timer
            // ends the sound first.
            if (enabled)
            {
                enabled = false;
                manager.Timer.StopTimer(timerName);

                manager.SoundManager.PlayMusic( stopAssetName, false);
                manager.SoundManager.StopMusic( assetName);
            }
        }

        public void Update(GameTime gameTime)
        {
            if (!enabled)
                return;

            if (manager.Timer.CheckTimerState(timerName))
            {
                manager.SoundManager.PlayMusic( stopAssetName, false);
                manager.SoundManager.StopMusic( assetName);

                enabled = false;
            }
        }

        /// <summary>
        /// Assets are loaded by full path and later removed by their last path segment, so
        /// UnloadContent must be kept in step with these paths.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            manager.SoundManager.LoadMusic(content, @"Lion/Sounds/winsounds/winsoundshort");
            manager.SoundManager.LoadMusic(content, @"Lion/Sounds/winsounds/winsoundlong");
            manager.SoundManager.LoadMusic(content, @"Lion/Sounds/winsounds/winsoundlongstart");
            manager.SoundManager.LoadMusic(content, @"Lion/Sounds/winsounds/winsoundlongstop");
            manager.SoundManager.LoadMusic(content, @"Lion/Sounds/winsounds/winsoundstop");
            manager.SoundManager.LoadMusic(content, @"Lion/Sounds/winsounds/wintiny");
            manager.SoundManager.LoadMusic(content, @"Lion/Sounds/winsounds/winsmall");
       
            manager.SoundManager.LoadSound(content, @"Lion/Sounds/winalert");
        
            manager.SoundManager.LoadMusic(content, @"Core/Sounds/musicloopwait");
        }

        public void UnloadContent()
        {
            manager.SoundManager.RemoveMusic("winsoundshort");
            manager.SoundManager.RemoveMusic("winsoundlong");
            manager.SoundManager.RemoveMusic("winsoundlongstart");
            manager.SoundManager.RemoveMusic("winsoundlongstop");
            manager.SoundManager.RemoveMusic("winsoundstop");
            manager.SoundManager.RemoveMusic("wintiny");
            manager.SoundManager.RemoveMusic("winsmall");
            manager.SoundManager.RemoveSound("winalert");
            manager.SoundManager.RemoveMusic("musicloopwait");
        }

        #endregion
    }
}
