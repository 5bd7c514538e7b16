/*
 * Drives gamepad rumble as a ramp. SetActiveController picks the pad, and Buzz sets a duration in
 * milliseconds and a strength cap, then starts a fade-in. Update ramps strength up until the
 * duration is used up, ramps it down to zero, and sends the clamped value to the pad each call.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Bounce
{
    public class ForceFeedback
    {
        PlayerIndex index;

        float time;
        float elapsed;
        float strength;
        float maxForce;

        bool fadeIn = false;
        bool fadeOut = false;

        public ForceFeedback()
        {
            strength = 0f;
        }

        public void Update(GameTime gameTime)
        {
            if (fadeIn || fadeOut)
            {
                // Milliseconds is only the millisecond part of the frame time, which matches time
                // being given in milliseconds.
                elapsed += gameTime.ElapsedGameTime.Milliseconds;

                if (elapsed > time)
                {
                    fadeIn = false;
                    fadeOut = true;
                }
                if (fadeIn)
                {
                    strength += 0.1f;
                }
                if (fadeOut)
                {
                    strength -= 0.01f;
                    if (strength <= 0f)
                    {
                        fadeOut = false;
                        fadeIn = false;
                    }
                }

                // With maxForce 0.5, the cap is hit after 5 calls, and fading out from 0.5 takes
                // about 50 calls.
                strength = MathHelper.Clamp(strength, 0.0f, maxForce);

                // Vibration is only sent while a fade runs; the call that ends the fade-out sends
                // 0.
                GamePad.SetVibration(index, strength, strength);
            }
        }

        public void SetActiveController(PlayerIndex index)
        {
            this.index = index;
        }

        public void Buzz(float time, float maxForce)
        {
            this.maxForce = maxForce;
            fadeIn = true;
            fadeOut = false;
            elapsed = 0f;
            this.time = time;
        }
    }
}
