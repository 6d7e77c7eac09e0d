/*
 * Pops a menu dialog in: the scale grows to 1.5, shrinks to 1 while fading in, overshoots to 1.02
 * and settles at 1. DoUpdateTransition runs these stages as a state machine driven by one
 * TimeBasedAnimation. When that animation stops running, it starts the next timed stage. Each
 * update writes the current scale to Widget.
 */
using System;
using Microsoft.Xna.Framework;
using LionOfNemea.Core.Widgets;
using LionOfNemea.Core.Animation;

namespace LionOfNemea.UI.Menu
{
	internal class MenuDialogInTransition: Widget2Transition
	{
		private int aniState = -1;
		private TimeBasedAnimation animation = new TimeBasedAnimation();
		private float transitionScale;
		private float transitionFade;

		public float TransitionScale
		{
			get
			{
				return transitionScale;
			}
		}

		public float Scale = 1f;
		public Widget2 Widget;

		public override Color Color
		{
			get
			{
				return Color.White * transitionFade;
			}
		}

		protected override void DoInitTransition ()
		{
			aniState = 0;
			transitionFade = 0;
		}


		protected override void DoTransitionEnd ()
		{
			aniState = -1;
			// Forces full opacity, so the dialog ends opaque even if the fade-in stage did not
			// finish.
			transitionFade = 1;
			base.DoTransitionEnd ();
		}


		protected override void DoUpdateTransition (GameTime gameTime)
		{
			//Reset/1.5/1/1.02/1
			switch (aniState) {
			case 0:
				animation.Update (gameTime);
				if (!animation.Enabled) {
					transitionScale = 1.5f;
					aniState = 1;
					animation.Start (TimeSpan.FromMilliseconds (150), 1);
				} else {
					transitionScale = MathHelper.Lerp (1, 1.5f, (animation.Position));
				}
				break;
			case 1:
				animation.Update (gameTime);
				if (!animation.Enabled) {
					transitionScale = 1;
					aniState = 2;
					animation.Start (TimeSpan.FromMilliseconds (100), 1);
				} else {
					// Example: halfway through this stage (Position 0.5) the scale is 1.25 and the
					// fade is 0.5.
					transitionScale = MathHelper.Lerp (1.5f, 1f, (animation.Position));
					transitionFade = (animation.Position);
				}
				break;
			case 2:
				animation.Update (gameTime);
				if (!animation.Enabled) {
					transitionScale = 1.02f;
					aniState = 3;
					animation.Start (TimeSpan.FromMilliseconds (100), 1);
				} else {
					transitionScale = MathHelper.Lerp (1, 1.02f, (animation.Position));
				}
				break;
			case 3:
				animation.Update (gameTime);
				if (!animation.Enabled) {
					transitionScale = 1f;
					aniState = 4;
					// State 4 has no case, so from here the scale stays 1 and the fade keeps its
					// last value until DoTransitionEnd.
					animation.Start (TimeSpan.FromSeconds (1), 1);
				} else {
					transitionScale = MathHelper.Lerp (1.02f, 1, (animation.Position));
				}
				break;
			}

			if (Widget != null) 
			{
				Widget.Scale = transitionScale;
			}
		}


	}
}
