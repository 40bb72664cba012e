/*
 * A text popup listing lines, with one line highlighted that the left thumbstick moves up and
 * down. The highlight index wraps at both ends, and a 0.2 s delay between moves keeps a held stick
 * from skipping lines. Thumbstick input and drawing are both passed on to a nested nextPopup after
 * this popup handles them. The highlight is matched against the line index, so title lines and
 * blank lines count as positions too.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Cars
{
    public class SelectionPopup : TextPopup
    {
        protected string title;
        protected int currentSelected;
        protected float moveTimer;
        protected int numSelections;
        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        public int CurrentSelected
        {
            get { return currentSelected; }
            set { currentSelected = value; }
        }
        public int NumSelections
        {
            get { return numSelections; }
            set { numSelections = value; }
        }
        public SelectionPopup()
        {
            currentSelected = 0;
            moveTimer = 0.0f;
            numSelections = 0;
        }
        /// <summary>
        /// Returns false only when the nested popup returns false; otherwise it returns true, even
        /// when no popup is nested.
        /// </summary>
        public override bool PassThumbStick(float X, float Y, bool bRight, GameTime gameTime)
        {
            if (!bRight)
            {
                // While the delay runs, the call only counts it down, so the first move after the
                // delay happens on the following call.
                if( moveTimer > 0.0f )
                {
                    float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
                    moveTimer -= elapsedTime;
                }
                else
                {
                    float YAbs = Math.Abs(Y);
                    // Only the vertical axis is read, and only beyond half deflection; pushing up
                    // lowers the index.
                    if (YAbs > 0.5f)
                    {
                        if (Y > 0.0f)
                        {
                            currentSelected--;
                            moveTimer = 0.2f;
                            if (currentSelected < 0)
                            {
                                // Going up from 0 wraps to the last entry; with numSelections 0
                                // this leaves the index at -1.
                                currentSelected = numSelections - 1;
                            }
                        }
                        else
                        {
                            currentSelected++;
                            moveTimer = 0.2f;
                            if (currentSelected >= numSelections)
                            {
                                // Going down past the last entry wraps to 0, so with 3 selections
                                // the index runs 2 to 0.
                                currentSelected = 0;
                            }
                        }
                    }
                }
            }
            if (nextPopup != null)
            {
                if (nextPopup.PassThumbStick(X, Y, bRight, gameTime) == false)
                {
                    return false;
                }
            }
            return true;
        }
        public override void Render(SpriteBatch spriteBatch, GameTime gameTime)
        {
            int i;
            Vector2 titleMeasure = new Vector2(0, 0);
            int txtHeight = Rectangle.Y + 20;
            Vector2 vec1 = new Vector2(Rectangle.X + 20, txtHeight);
            if (title != null)
            {
                spriteBatch.DrawString(Images.FontMenuTitle, title, vec1, Color.Black, 0.0f, titleMeasure, 1.0f, SpriteEffects.None, 0.5f);
            }
            // The list always starts below the space reserved for the title, even when there is no
            // title.
            txtHeight += Images.FontMenuTitle.LineSpacing + 20;
            for (i = 0; i < NumLines; i++)
            {
                if (lines[i] == null)
                {
                    // A null line leaves a blank gap one menu line high, and because it skips the
                    // rest of the loop it can never show the highlight.
                    txtHeight += Images.FontMenu.LineSpacing;
                    continue;
                }
                if ((lineFlags[i] & TextPopup.TextLineFlag_Title) != 0)
                {
                    // Title-flagged lines get 10 px of extra space above them.
                    txtHeight += 10;
                }
                vec1 = new Vector2(Rectangle.X + 20, txtHeight);
                if ((lineFlags[i] & TextPopup.TextLineFlag_Title) != 0)
                {
                    spriteBatch.DrawString(Images.FontMenuTitle, lines[i], vec1, Color.Black, 0.0f, titleMeasure, 1.0f, SpriteEffects.None, 0.5f);
                }
                else
                {
                    spriteBatch.DrawString(Images.FontMenu, lines[i], vec1, Color.Black, 0.0f, titleMeasure, 1.0f, SpriteEffects.None, 0.5f);
                }
                if (currentSelected == i)
                {
                    // The highlight is a half-transparent red bar across the popup, 20 px in from
                    // each side and one menu line high.
                    Rectangle selectedRect = new Rectangle(Rectangle.X + 20, txtHeight, Rectangle.Width - 40, Images.FontMenu.LineSpacing);
                    spriteBatch.Draw(Images.SelectedImage, selectedRect, new Color(255, 0, 0, 128));
                }
                // Every drawn line, title lines included, moves down by the menu font's spacing
                // plus 5 px.
                txtHeight += Images.FontMenu.LineSpacing + 5;
            }
            RenderButtons(spriteBatch, gameTime);
            if( nextPopup != null )
            {
                // The nested popup is drawn after this popup's lines and buttons.
                nextPopup.Render(spriteBatch, gameTime);
            }
        }
    }
}
