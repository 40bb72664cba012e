/*
 * Menu button that reports clicks to a Messenger and draws itself. Clicked forwards the button's
 * type and its owning Messenger to MessageTo. Render both draws the button and runs down its
 * timer. While the timer is above zero the button is neither drawn nor clickable, so the delay
 * only expires if Render keeps being called.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cars
{
    public class Button
    {
        public const int ButtonType_A = 0;
        public const int ButtonType_LeftStick = 1;
        public const int ButtonType_RightStick = 2;
        public const int ButtonType_B = 3;
        public const int ButtonType_Start = 4;
        public const int ButtonType_Y = 5;
        public const int ButtonType_ImageTimer = 6;
        public const int ButtonType_Image = 7;
        public const int ButtonType_X = 8;
        public const int ButtonType_RGB = 9;
        public const int ButtonType_RG = 10;
        public const int ButtonType_RB = 11;
        public const int ButtonType_GB = 12;
        public const int ButtonType_VOICE = 13;

        int type;
        Vector2 position;
        Texture2D image;
        /// <summary>
        /// Link to another button, null by default, which lets buttons form a chain.
        /// </summary>
        Button next;
        Messenger messageTo;
        Messenger owner;
        /// <summary>
        /// Seconds left before the button shows and accepts clicks; Render subtracts each frame's
        /// elapsed time from it.
        /// </summary>
        float timer;

        public int Type
        {
            get { return type; }
            set { type = value; }
        }
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        public Texture2D Image
        {
            get { return image; }
            set { image = value; }
        }
        public Button Next
        {
            get { return next; }
            set { next = value; }
        }
        public Messenger MessageTo
        {
            get { return messageTo; }
            set { messageTo = value; }
        }
        public Messenger Owner
        {
            get { return owner; }
            set { owner = value; }
        }
        public float Timer
        {
            get { return timer; }
            set { timer = value; }
        }
        public Button(Messenger own)
        {
            type = Button.ButtonType_A;
            timer = 0;
            position = new Vector2(100, 100);
            next = null;
            owner = own;
        }
        /// <summary>
        /// Ignored while the timer runs; with no MessageTo set, the click is dropped.
        /// </summary>
        public void Clicked()
        {
            if (timer > 0)
                return;
            if (MessageTo != null)
                MessageTo.ButtonClicked(this.type, owner);
        }
        public void Render(SpriteBatch spriteBatch, Messenger ClickFrom, GameTime gameTime)
        {
            float ela = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (timer > 0)
            {
                timer -= ela;
                return;
            }
            switch (this.type)
            {
                case Button.ButtonType_ImageTimer:
                    break;
                case Button.ButtonType_Image:
                    // Only image buttons draw anything here, tinted light grey at alpha 200 so the
                    // image shows dimmed and partly see-through.
                    spriteBatch.Draw(image, position, new Color(180, 180, 180, 200));
                    break;
                default:
                    break;


            }
        }
    }
}
