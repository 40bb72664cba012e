/*
 * Draws the throttle bar and the race timer into a SpriteBatch that the caller has already begun.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cars
{
    public class HUD
    {
        public void DrawSpeedBar(SpriteBatch batch, Car car)
        {
            int x = 200;
            int y = 600;
            int h = 20;
            int w = 300;
            // o is the width of the reverse part: with limits of -5 and 10, o = 150. A throttle of
            // 5 fills 150 cyan pixels to the right of x. A throttle of -5 fills magenta from 50 to
            // 200. Zero takes the reverse branch with width 0.
            int o = (int)(-w * car.Props.MinThrottle / car.Props.MaxThrottle);

            if (car.Throttle > 0)
            {
                float wa = w * car.Throttle / car.Props.MaxThrottle;
                int wi = (int)wa;
                Rectangle fr = new Rectangle(x, y, wi, h);
                batch.Draw(Images.BlankWhite, fr, new Color(0, 255, 255, 255));
            }
            else
            {
                float wa = o * car.Throttle / car.Props.MinThrottle;
                int wi = (int)wa;
                Rectangle fr = new Rectangle(x - wi, y, wi, h);
                batch.Draw(Images.BlankWhite, fr, new Color(255, 0, 255, 255));
            }
            // The frame is drawn after the fill and spans both parts plus margins.
            Rectangle br = new Rectangle(x - o - 16, y - 10, w + o + 20, h+20);
            batch.Draw(Images.SpeedBar, br, new Color(255, 255, 255, 255));

        }
        public void DrawHud(SpriteBatch batch, Car car)
        {
            if (car.Props.DriveControlType == CarProperties.DRIVE_CONTROL_TYPE_TARGETSPEED)
                DrawSpeedBar(batch, car);
            Vector2 origin;
            origin = new Vector2(0f, 0f);
            Vector2 digpos;
            digpos = new Vector2(965f, 585f);
            string timestr = G.MainScreen.TimeToStringNoExtra();
            Vector2 v2 = Images.FontMenu.MeasureString(timestr);
            float width = v2.X;
            // Subtracting the measured width right-aligns the time at x 965, which leaves room for
            // the label at 975.
            digpos.X = digpos.X - width;
            batch.DrawString(Images.FontMenu, timestr, digpos, Color.White, 0,
                origin, 1f, SpriteEffects.None, 0.5f);
            digpos = new Vector2(975f, 585f);
            batch.DrawString(Images.FontMenu, "Seconds", digpos, Color.White, 0,
                origin, 1f, SpriteEffects.None, 0.5f);
        }
    }
}
