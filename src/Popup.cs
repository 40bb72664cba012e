/*
 * Core of the menu system: each Popup owns a linked list of Buttons and a link to a next popup,
 * and input, update and drawing walk that chain from the first popup onward. A press or stick move
 * is offered to the current popup's buttons first and is forwarded down the chain if none matches.
 * Rendering draws a popup before its next one, so later popups appear on top. Hintinfo is a plain
 * record of hint defaults.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cars
{
    /// <summary>
    /// Plain data holder. Type defaults to Button.ButtonType_A, the A-button hint, and
    /// PressTimer defaults to the same 0.1 s input delay HintPopup uses.
    /// </summary>
    public class Hintinfo
    {
        public string Text;
        public float Dist;       // 0 - 1
        public int Level;
        public int Type;
        public float PressTimer;

        public Hintinfo()
        {
            Text = "";
            Dist = 0;
            Level = 1;
            Type = Button.ButtonType_A;
            PressTimer = 0.1f;
        }
    }

    // Just a core. Inherited from by other popups.
    // You can pass button presses and a 'render' function
    public class Popup : Messenger
    {
        /// <summary>
        /// Screen-space area for the popup; subclasses read it for the wrapping width and the text
        /// origin.
        /// </summary>
        protected Rectangle rectangle;

        public Popup NextPopup
        {
            get { return nextPopup; }
            set { nextPopup = value; }
        }

        public Popup PreviousPopup
        {
            get { return previousPopup; }
            set { previousPopup = value; }
        }

        /// <summary>
        /// Chain links. Input, Update and Render are forwarded along nextPopup, while previousPopup
        /// is only stored here.
        /// </summary>
        protected Popup nextPopup;
        protected Popup previousPopup;

        /// <summary>
        /// Head of a singly linked list threaded through Button.Next; order matters because the
        /// first button of a matching type handles a press.
        /// </summary>
        protected Button buttonList;

        public Button ButtonList
        {
            get { return buttonList; }
            set { buttonList = value; }
        }

        public Rectangle Rectangle
        {
            get { return rectangle; }
            set { rectangle = value; }
        }

        public Popup()
        {
            nextPopup = null;
            previousPopup = null;
            buttonList = null;
        }

        public void SetHeight(int h)
        {
            rectangle.Height = h;
        }

        public void SetX(int h)
        {
            rectangle.X = h;
        }

        public void SetY(int h)
        {
            rectangle.Y = h;
        }

        public void SetWidth(int w)
        {
            rectangle.Width = w;
        }

        public void RemoveButton(Button but)
        {
            if (buttonList == but)
            {
                buttonList = but.Next;
                but.Next = null;
                return;
            }

            // Walks the predecessors so the match can be spliced out, and expects a non-empty
            // list; if the button is not in the list, nothing changes.
            for (Button b = buttonList; b.Next != null; b = b.Next)
            {
                if (b.Next == but)
                {
                    b.Next = but.Next;
                    but.Next = null;
                    return;
                }
            }
        }

        public void RemoveNonImageButtons()
        {
            for (Button but = buttonList; but != null; )
            {
                // Next is saved before removal because RemoveButton clears but.Next, which would
                // otherwise end the loop after the first deletion.
                Button next = but.Next;

                if (but.Type != Button.ButtonType_Image)
                {
                    // Delete

                    RemoveButton(but);
                }

                but = next;
            }
        }

        public void RemoveAllButtons()
        {
            for (Button but = buttonList; but != null; )
            {
                Button next = but.Next;

                RemoveButton(but);

                but = next;
            }
        }

        /// <summary>
        /// Appends at the tail by walking the whole list, so earlier buttons keep priority in
        /// PassButtonPress.
        /// </summary>
        public void AddButton(Button but)
        {
            if (buttonList == null)
            {
                buttonList = but;
                return;
            }

            Button b = buttonList;
            for (; b.Next != null; b = b.Next)
            { }

            b.Next = but;
        }

        /// <summary>
        /// Centres the rectangle on a 1280x720 screen; margins 260 and 190 give (260, 190, 760,
        /// 340).
        /// </summary>
        public virtual void SetCentreAndMargin(int xmargin, int ymargin)
        {
            // e.g. 260/190
            rectangle = new Rectangle(xmargin, ymargin, 1280 - 2 * xmargin, 720 - 2 * ymargin);
        }
        public void RenderButtons(SpriteBatch spriteBatch, GameTime gameTime)
        {
            for (Button but = buttonList; but != null; but = but.Next)
            {
                but.Render(spriteBatch, this, gameTime);
            }
        }

        public void DrawBorder(SpriteBatch spriteBatch, int width, Rectangle rectangle)
        {
            //top
            new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, width);            
        }

        /// <summary>
        /// Pass button press to this popup, will be looked after by next popup instead if
        /// no button with type button.
        /// Return true if we want to allow next dialog to process the press.
        /// </summary>
        /// <param name="button"></param>
        public virtual bool PassButtonPress(int button, GameTime gameTime)
        {
            // A 'click' here is just calling button.Clicked();
            // (E.g. when user has pressed the corresponding button or if mouse is over the button)

            for (Button but = buttonList; but != null; but = but.Next)
            {
                // The first button whose Type equals the pressed button number wins; the press is
                // consumed and false is returned.
                if (but.Type == button)
                {
                    // Yes, do it!
                    but.Clicked();
                    return false;
                }
            }

            // If we didn't look after this button, pass it on...
            if (nextPopup != null)
            {
                // The next popup's own result is not used; this popup reports true whenever none
                // of its buttons took the press.
                nextPopup.PassButtonPress(button, gameTime);
            }

            // Do we want next dialog to process the press? Seems sensible.
            return true;
        }

        public virtual bool PassThumbStick(float X, float Y, bool bRight, GameTime gameTime)
        {
            // Stick magnitude must exceed 0.4 before buttons react. For example, X 0.3 and Y 0.3
            // give about 0.42 and count, while 0.3 and 0.2 give about 0.36 and do not.
            float LLen = (float)Math.Sqrt(X * X + Y * Y);
            if (LLen > 0.4f)
            {
                // Move the cursor
                int But = Button.ButtonType_LeftStick;
                // Buttons of type 1 match the left stick and type 2 the right, so one stick never
                // triggers the other's button.
                if (bRight) But = Button.ButtonType_RightStick;

                for (Button but = buttonList; but != null; but = but.Next)
                {
                    if (but.Type == But)
                    {
                        // Yes, do it!
                        but.Clicked();
                        return false;
                    }
                }
            }

            // If we didn't look after this button, pass it on...
            if (nextPopup != null)
            {
                // The move reaches the next popup even when it is inside the dead zone; false
                // comes back up when some popup further down used it.
                if (!(nextPopup.PassThumbStick(X, Y, bRight, gameTime)))
                {
                    return false;
                }
            }

            // No - if we are a popup, we want to be the top one
            return true;
        }

        /// <summary>
        /// Base rendering only forwards to the next popup; subclasses draw themselves first and
        /// then call this, so the rest of the chain draws over them.
        /// </summary>
        public virtual void Render(SpriteBatch spriteBatch, GameTime gameTime)
        {
            if (nextPopup != null)
            {
                nextPopup.Render(spriteBatch, gameTime);
            }
        }

        public virtual void Update(GameTime gameTime)
        {
            if (nextPopup != null)
            {
                nextPopup.Update(gameTime);
            }
        }
    }
}
