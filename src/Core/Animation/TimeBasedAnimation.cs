/*
 * Moves a position between 0 and 1 over a set duration, one step per Update from GameTime. Start
 * only acts while idle. Update advances the position and raises OnFinished on the frame the end is
 * reached. It then calls DoUpdateAnimation, so StretchAnimation and ScaleAnimation rebuild their
 * rectangle from Position.
 */
using System;
using Microsoft.Xna.Framework;

namespace LionOfNemea.Core.Animation{
	public class TimeBasedAnimation{
		TimeSpan duration = TimeSpan.Zero;
		/// <summary>
		/// The sign sets the direction and the magnitude multiplies each step, so 2 runs twice as
		/// fast and 0 never finishes.
		/// </summary>
		int animationDirection = 1;
		
		float animationPosition;
		
		bool enabled = false, finished = false;
		
		public float Position{
			get{return animationPosition;}
		}
		
		public int Direction{
			get{return animationDirection;}
		}
		
		public bool Enabled{
			get{return enabled;}
		}
		
		public bool Finished{
			get{return finished;}
		}
		
		//callback
		public event EventHandler OnFinished;
		
		/// <summary>
		/// Ignored while enabled, so a running animation must stop or finish first. A positive dir
		/// runs from 0 up to 1; any other dir runs from 1 down to 0.
		/// </summary>
		public void Start (TimeSpan duration, int dir)
		{
			if (!enabled){
				this.duration = duration;
				animationDirection = dir;
				animationPosition = (dir>0 ? 0.0f : 1.0f);
				finished = false;
				enabled = true;
			}
		}
		
		public void Stop()
		{
			if (enabled){
				enabled = false;
			}
		}
		
		/// <summary>
		/// The finishing frame still calls DoUpdateAnimation with the clamped value; only the next
		/// Update clears enabled, so Enabled stays true one frame after Finished.
		/// </summary>
		public void Update(GameTime gameTime)
		{
			if (enabled){
				if (finished){
					enabled = false;
					return;
				}
				if (!UpdateAnimation (gameTime, duration, animationDirection)){
					finished = true;
					if (OnFinished != null){
						OnFinished (this, EventArgs.Empty);
					}
				}
				DoUpdateAnimation(gameTime);
			}
		}
		
		public void Reset (int dir)
		{
			if (dir > 0){
				animationPosition = 0.0f;
			}else{
				animationPosition = 1.0f;
			}
		}
		
		/// <summary>
		/// Each call adds elapsed/duration, so a 500 ms duration at 16.67 ms frames adds about
		/// 0.033 and ends after about 30 frames. A zero duration jumps the whole way in one call.
		/// Returns false after clamping to exactly 0 or 1.
		/// </summary>
		protected bool UpdateAnimation (GameTime gameTime, TimeSpan time, int dir)
		{
			float frameScale;
			if (time == TimeSpan.Zero){
				frameScale = 1.0f;
			}else{
				frameScale = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
			}
			
			animationPosition += frameScale * dir;
			
			if ((dir < 0 && animationPosition <= 0.0f) || (dir > 0 && animationPosition >= 1.0f)){
				if (dir>0){
					animationPosition = 1.0f;
				}else{
					animationPosition = 0.0f;
				}
				return false;
			}
			return true;
		}
		
		protected virtual void DoUpdateAnimation(GameTime gameTime)
		{
			
		}
	}
	
	/// <summary>
	/// Inflate adds its amount to both sides, so a 100x50 rectangle with stretch (10, 4) at
	/// position 0.5 grows by (5, 2) to 110x54.
	/// </summary>
	class StretchAnimation : TimeBasedAnimation{
		Rectangle rect;
		Vector2 stretch;
		
		Rectangle stretchedRect;
		
		public Rectangle StretchedRectangle{
			get{return stretchedRect;}
		}
		
		public void Start (Rectangle rect, Vector2 stretch, TimeSpan duration, int dir)
		{
			this.rect = rect;
			this.stretch = stretch;
			
			// Base Start sets Position first, so the rectangle is valid before any Update.
			Start(duration, dir);
			stretchedRect = CalcStretchedRectangle (Position);
		}
		
		protected Rectangle CalcStretchedRectangle(float scale)
		{
			var result = rect;
			result.Inflate((int)((stretch.X * scale)), (int)(stretch.Y * scale));
			
			return result;
		}
		
		protected override void DoUpdateAnimation (GameTime gameTime)
		{
			stretchedRect = CalcStretchedRectangle(Position);
		}
	}
	
	/// <summary>
	/// Grows the base rectangle by the smaller relative growth of its two axes, so the aspect ratio
	/// is kept.
	/// </summary>
	class ScaleAnimation:TimeBasedAnimation{
		Vector2 scale = Vector2.Zero;
		
		Rectangle rect;
		
		Vector2 position;
		public Vector2 ScaledPosition{
			get{
				return UpdateVector();
			}
		}
		
		Rectangle scaledRect;
		public Rectangle ScaledRectangle{
			get{return scaledRect;}
		}
		
		public void Start (Rectangle rect, Vector2 scale, TimeSpan duration, int dir)
		{
			this.rect = rect;
			this.scale = scale;
			
			position = new Vector2(rect.X, rect.Y);
			
			Start(duration, dir);
			scaledRect = CalcScaledRect();
		}
		
		/// <summary>
		/// Runs from the rectangle's center at Position 0 toward its top-left as scale * Position
		/// nears 1. Width 100, scale.X 1 and Position 0.5 give an offset of 50 - 25 = 25. Width/2
		/// is integer division, and ScaledPosition recomputes this on every read.
		/// </summary>
		public Vector2 UpdateVector()
		{
			var v = new Vector2(rect.Width / 2 - ( rect.Width * (scale.X * Position / 2)),
								rect.Height / 2 - ( rect.Height * (scale.Y * Position) / 2));
			return position + v;
		}
		
		protected override void DoUpdateAnimation (GameTime gameTime)
		{
			scaledRect = CalcScaledRect();
		}
		
		/// <summary>
		/// With rect 100x50, scale (10, 10) and Position 1, inflating gives 120x70 with ratios 1.2
		/// and 1.4. The smaller one leaves 0.2, so the base grows by (20, 10) to 140x70. A negative
		/// width or height becomes Rectangle.Empty.
		/// </summary>
		protected Rectangle CalcScaledRect()
		{
			var result = rect;
			result.Inflate((int)(scale.X * Position), (int)(scale.Y * Position));
			
			var inflated = new Vector2((float)result.Width / rect.Width,
			                              (float)result.Height / rect.Height);
			
			var max =( inflated.X < inflated.Y ? inflated.X : inflated.Y) - 1.0f;
			
			result = rect;
			result.Inflate((int)(rect.Width * max), (int)(rect.Height * max));
			
			if (result.Width < 0 || result.Height < 0){
				result = Rectangle.Empty;
			}
			return result;
		}
		
		public static Rectangle ScaleRect(Rectangle rect, Vector2 scale)
		{
			var result = rect;
			result.Inflate((int)(scale.X * 1.0f), (int)(scale.Y * 1.0f));
			
			var inflated = new Vector2((float)result.Width / rect.Width,
			                              (float)result.Height / rect.Height);
			
			var max =( inflated.X < inflated.Y ? inflated.X : inflated.Y) - 1.0f;
			
			result = rect;
			result.Inflate((int)(rect.Width * max), (int)(rect.Height * max));
			
			if (result.Width < 0 || result.Height < 0){
				result = Rectangle.Empty;
			}
			return result;
		}
	}
}
