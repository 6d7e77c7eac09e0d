/*
 * Scales a dialog between 0.8 and 1 and fades it between transparent and opaque as
 * TransitionPosition moves, ending at scale 0.8 and fully transparent.
 */
using Microsoft.Xna.Framework;
using LionOfNemea.Core.Widgets;

namespace LionOfNemea.UI.Menu
{
	public class MenuDialogOutTransition: Widget2Transition
	{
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

		/// <summary>
		/// Tint for the dialog: white scaled by the fade factor.
		/// </summary>
		public override Color Color
		{
			get
			{
				return Color.White * transitionFade;
			}
		}

		protected override void DoInitTransition ()
		{
			transitionScale = 1f;
			transitionFade = 1;
			base.DoInitTransition ();
		}


		protected override void DoTransitionEnd ()
		{
			transitionScale = 0.8f;
			transitionFade = 0;
			base.DoTransitionEnd ();
		}


		protected override void DoUpdateTransition (GameTime gameTime)
		{
			// Example: a TransitionPosition of 0.5 gives scale 0.9 and fade 0.5.
			transitionScale = MathHelper.Lerp(0.8f, 1f, TransitionPosition);
			transitionFade = MathHelper.Lerp(0f, 1f, TransitionPosition);

			if (Widget != null) 
				Widget.Scale = transitionScale;
		}


	}
}
