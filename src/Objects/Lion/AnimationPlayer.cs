/*
 * Keeps one SlotAnimation per SlotAnimationType except None, plus the set of types the current
 * wins need. LoadAll runs first and fills the dictionary. Then, for each game, AddFromPayLines
 * collects the needed types from the winning cells, and StartLoading loads any of them not yet
 * loaded into the "winanimation" content. UnloadAnimations disables and releases every animation.
 * Update advances all of them each frame, whether loaded or not.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.Widgets;
using LionOfNemea.Logic.Lion;
using LionOfNemea.Reels.Lion;

namespace LionOfNemea.Objects.Lion
{
    /// <summary>
    /// The Slotmachine's media: its sounds, and a win animation for each symbol, of which those a
    /// game's wins need are loaded into the "winanimation" content and released after the game.
    /// </summary>
    public class AnimationPlayer : Widget
    {
        /// <summary>
        /// None is never a key, so Get returns null for it.
        /// </summary>
        private readonly Dictionary<SlotAnimationType, SlotAnimation> animations = new Dictionary<SlotAnimationType, SlotAnimation>();
        /// <summary>
        /// Rebuilt from scratch on each call to AddFromPayLines.
        /// </summary>
        private readonly HashSet<SlotAnimationType> needed = new HashSet<SlotAnimationType>();

        public AnimationPlayer(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            // The content is created here so that it exists before any StartLoading, including
            // WinAlertAnimation's.
            manager.CreateContent("winanimation", "Content");
        }

        /// <summary>
        /// Loads the machine's sounds and makes an animation for each symbol.
        /// </summary>
        public void LoadAll()
        {
            var content = manager.ContentByName("default");
            manager.SoundManager.LoadSound(content, "Lion/Sounds/reelstop");
            manager.SoundManager.LoadMusic(content, "Lion/Sounds/Nudge");
            manager.SoundManager.LoadMusic(content, "Lion/Sounds/winscatter");
            for (int i = 1; i <= 4; i++)
                manager.SoundManager.LoadMusic(content, "Lion/Sounds/reelrun" + i);
            foreach (SlotAnimationType type in Enum.GetValues(typeof(SlotAnimationType)))
                if (type != SlotAnimationType.None)
                    animations[type] = AnimationFactory.CreateAnimation(type, manager);
        }

        public SlotAnimation Get(SlotAnimationType type)
        {
            SlotAnimation animation;
            // TryGetValue leaves null for a missing type, such as None or any type before LoadAll.
            animations.TryGetValue(type, out animation);
            return animation;
        }

        /// <summary>
        /// Notes the animations of the symbols that win.
        /// </summary>
        public void AddFromPayLines(PayLines payLines, Slotmachine slotmachine)
        {
            // Cleared so the set holds only the latest pay lines' types.
            needed.Clear();
            foreach (var line in payLines.Lines)
                for (int reel = 0; reel < SlotMatrix.ReelCount; reel++)
                    for (int row = 0; row < SlotMatrix.RowCount; row++)
                        if (line.Cells[reel, row])
                        {
                            var type = AnimationHelper.WinPatternToType(slotmachine.StopValues.GetValues(reel, row), false);
                            needed.Add(type);
                            // A winning Wild cell also needs WildText, and a Scatter1 cell also
                            // needs Scatter2, so both halves of the scatter load.
                            if (type == SlotAnimationType.Wild)
                                needed.Add(SlotAnimationType.WildText);
                            if (type == SlotAnimationType.Scatter1)
                                needed.Add(SlotAnimationType.Scatter2);
                        }
        }

        public void StartLoading()
        {
            var content = manager.ContentByName("winanimation");
            // Indexing throws for a type that is not a key, so LoadAll must have run and None must
            // not be in the set.
            foreach (var type in needed)
                if (!animations[type].IsLoaded)
                    animations[type].LoadContent(content);
        }

        public void UnloadAnimations()
        {
            // Releases every animation, not only the needed ones.
            foreach (var animation in animations.Values)
            {
                animation.Enabled = false;
                animation.ReleaseContent();
            }
        }

        public override void UnLoadContent()
        {
            UnloadAnimations();
            base.UnLoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            foreach (var animation in animations.Values)
                animation.Update(gameTime);
            base.Update(gameTime);
        }
    }
}
