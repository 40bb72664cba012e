/*
 * A popup that holds a fixed number of text rows and draws them top to bottom inside its
 * rectangle. Rows are filled from a string by AddText or from a file by AddTextFrom, both wrapping
 * words against the rectangle width. AddTextFrom also turns (A), (B), (X), (Y) and (START) tokens
 * into image buttons placed where the token would have been. A title flag on a row selects the
 * larger title font and spacing. SetNumberOfLines must be called before any text is added.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Cars
{
    public class TextPopup : Popup
    {
        /// <summary>
        /// Bit in a row's lineFlags entry. The popup flags below are a separate bit set kept in
        /// textPopupFlags, so sharing the value 1 does not clash.
        /// </summary>
        public static int TextLineFlag_Title = 1;
        public static int TextPopupFlags_NoBackGround = 1;
        public static int TextPopupFlags_NoBorder = 2;
        /// <summary>
        /// When set, title rows get 15 extra pixels and other rows get 5, both during layout and
        /// during drawing.
        /// </summary>
        public static int TextPopupFlags_SelectionSpacing = 4;

        /// <summary>
        /// Parallel arrays of length numLines; a null row is drawn as blank space.
        /// </summary>
        protected string[] lines;
        protected int[] lineFlags;
        protected int numLines;
        protected int textPopupFlags;
        protected int gapAtEnd;


        private Color textColor;
        public Color TextColor
        {
            get { return textColor; }
            set { textColor = value; }
        }

        public string[] Lines
        {
            get { return lines; }
        }

        public int[] LineFlags
        {
            get { return lineFlags; }
        }

        public int NumLines
        {
            get { return numLines; }
        }

        public int TextPopupFlags
        {
            get { return textPopupFlags; }
            set { textPopupFlags = value; }
        }
        public int GapAtEnd
        {
            get { return gapAtEnd; }
            set { gapAtEnd = value; }
        }

        public TextPopup()
        {
            numLines = 0;
            gapAtEnd = 0;
            textColor = Color.Cyan;
        }

        /// <summary>
        /// Reallocates both arrays and discards earlier text and flags. Set title flags after this
        /// call and before adding text, because the wrap font is chosen from them.
        /// </summary>
        public void SetNumberOfLines(int no)
        {
            lines = new string[no];
            lineFlags = new int[no];
            numLines = no;
        }
        /// <summary>
        /// Add some text to the 'growing' menu
        /// </summary>
        /// <param name="l"></param>
        /// <param name="startLine"></param>
        public void AddText(string l, int startLine)
        {
            // Text is drawn 20 pixels in from the left, so 40 is taken off for both sides; a
            // 760-wide hint popup wraps at 720 minus GapAtEnd.
            int allowedWidth = rectangle.Width - 40;
            int thisLine = startLine;

            lines[thisLine] = string.Empty;
            SpriteFont f = Images.FontHint;
            // The font is picked once from the starting row, so continuation rows are measured
            // with it even if their own flags differ.
            if ((lineFlags[thisLine] & TextLineFlag_Title) != 0)
            {
                f = Images.FontMenuTitle;
            }

            string[] words = l.Split(' ');
            foreach (string s in words)
            {
                // Length() of the measured size is the diagonal of width and line height, so the
                // height also counts against the limit. A word wider than the whole limit still
                // moves to a new row and is added there.
                if (f.MeasureString(lines[thisLine] + s).Length() > allowedWidth - gapAtEnd)
                {
                    // Wrap...
                    thisLine++;
                    if (thisLine >= numLines)
                        break;

                    lines[thisLine] = string.Empty;
                }

                // Each word keeps a trailing space, so every row ends with one.
                lines[thisLine] += s + ' ';
            }
        }

        /// <summary>
        /// Each file line starts a new row and may fill several rows when wrapped. y tracks the top
        /// of the current row so that icon buttons line up with the text.
        /// </summary>
        public void AddTextFrom(string fileName, int startLine, int skipLines, bool bWrap)
        {
            int allowedWidth = rectangle.Width - 40;
            int thisLine = startLine;
            string line;

            using (StreamReader reader = new StreamReader(fileName))
            {
                // Discards skipLines lines; if the file is shorter, ReadLine returns null and the
                // EndOfStream test below ends the reading.
                for (int s = 0; s < skipLines; s++)
                {
                    line = reader.ReadLine();
                }

                // Lamely calculate starting position so that we can put button 'icons' correctly
                int y = rectangle.Y + 18;
                // Adds up the height of each earlier row. For example, a title row adds
                // FontMenuTitle.LineSpacing + 5, plus 15 with SelectionSpacing.
                for (int s = 0; s < startLine; s++)
                {
                    if ((lineFlags[s] & TextLineFlag_Title) != 0)
                    {
                        y += Images.FontMenuTitle.LineSpacing + 5;
                        if ((textPopupFlags & TextPopupFlags_SelectionSpacing) != 0)
                            y += 15;
                    }
                    else
                    {
                        y += Images.FontHint.LineSpacing;
                        if ((textPopupFlags & TextPopupFlags_SelectionSpacing) != 0)
                            y += 5;
                    }
                }


                while (!reader.EndOfStream)
                {
                    // Stops once every row is used; the remaining file lines are ignored.
                    if (thisLine >= numLines)
                        break;

                    line = reader.ReadLine();
                    lines[thisLine] = string.Empty;
                    SpriteFont f = Images.FontHint;
                    if ((lineFlags[thisLine] & TextLineFlag_Title) != 0)
                    {
                        f = Images.FontMenuTitle;
                    }

                    string[] words = line.Split(' ');

                    if (bWrap)
                    {
                        foreach (string s in words)
                        {
                            Vector2 size = f.MeasureString(lines[thisLine] + s);
                            if (size.Length() > allowedWidth - gapAtEnd)
                            {
                                // Wrap...
                                if ((lineFlags[thisLine] & TextLineFlag_Title) != 0)
                                {
                                    y += Images.FontMenuTitle.LineSpacing + 5;
                                    if ((textPopupFlags & TextPopupFlags_SelectionSpacing) != 0)
                                        y += 15;
                                }
                                else
                                {
                                    y += Images.FontHint.LineSpacing;
                                    if ((textPopupFlags & TextPopupFlags_SelectionSpacing) != 0)
                                        y += 5;
                                }

                                thisLine++;
                                // Running out of rows in the middle of a line ends the whole
                                // method, not just this line.
                                if (thisLine >= numLines)
                                    return;

                                lines[thisLine] = string.Empty;
                            }

                            // Tokens must match exactly, brackets and case included; a token with
                            // punctuation attached stays as text.
                            if ((s == "(A)") || (s == "(B)") || (s == "(X)") || (s == "(Y)") || (s == "(START)"))
                            {
                                // Immovable button
                                float x = rectangle.X + 13 + f.MeasureString(lines[thisLine]).X;
                                Button but = new Button(this);
                                but.Type = Button.ButtonType_Image;
                                if (s == "(A)") but.Image = Images.ButtonA;
                                else if (s == "(B)") but.Image = Images.ButtonB;
                                else if (s == "(X)") but.Image = Images.ButtonX;
                                else if (s == "(Y)") but.Image = Images.ButtonY;
                                else but.Image = Images.ButtonStart;
                                this.AddButton(but);
                                but.Position = new Vector2(x, y);
                                // Four spaces keep room for the icon so the following words do not
                                // overlap it.
                                lines[thisLine] += "    ";
                            }
                            else
                            {
                                lines[thisLine] += s + ' ';
                            }
                        }         
                    }
                    else
                    {
                        // Without wrapping, a word is added only if the row stays under the limit.
                        // Words that do not fit are skipped, a shorter later word can still be
                        // added, and no icon tokens are converted.
                        foreach (string s in words)
                        {
                            if (f.MeasureString(lines[thisLine] + s).Length() < allowedWidth - gapAtEnd)
                            {
                                // Ok so some.
                                lines[thisLine] += s + ' ';
                            }
                        }        
                    }

                    // NEXT LINE!!
                    if ((lineFlags[thisLine] & TextLineFlag_Title) != 0)
                    {
                        y += Images.FontMenuTitle.LineSpacing + 5;
                        if ((textPopupFlags & TextPopupFlags_SelectionSpacing) != 0)
                            y += 15;

                    }
                    else
                    {
                        y += Images.FontHint.LineSpacing;
                        if ((textPopupFlags & TextPopupFlags_SelectionSpacing) != 0)
                            y += 5;
                    }

                    thisLine++;
                }
            }
        }

        /// <summary>
        /// Draw the item
        /// </summary>
        public override void Render(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Nothing is drawn, including buttons and later popups in the chain, until
            // SetNumberOfLines has been called with a nonzero count.
            if (numLines == 0)
            {
                return;
            }

            int i;
            {
                Vector2 scale = new Vector2(0, 0);
                int y = rectangle.Y + 20;

                for (i = 0; i < numLines; i++)
                {
                    // Rows never filled stay null and only advance y, which leaves gaps between
                    // sections.
                    if (lines[i] == null)
                    {
                        // Skip a line
                        if ((lineFlags[i] & TextLineFlag_Title) != 0)
                        {
                            y += Images.FontMenuTitle.LineSpacing + 5;
                            if ((textPopupFlags & TextPopupFlags_SelectionSpacing) != 0)
                                y += 15;
                        }
                        else
                        {
                            y += Images.FontHint.LineSpacing;
                            if ((textPopupFlags & TextPopupFlags_SelectionSpacing) != 0)
                                y += 5;
                        }
                        continue;
                    }

                    Vector2 textPos = new Vector2(rectangle.X + 20, y);

                    if ((lineFlags[i] & TextLineFlag_Title) != 0)
                    {
                        spriteBatch.DrawString(Images.FontMenuTitle, lines[i],
                           textPos, textColor, 0, scale, 1.0f, SpriteEffects.None, 0.5f);

                        y += Images.FontMenuTitle.LineSpacing + 5;
                        if ((textPopupFlags & TextPopupFlags_SelectionSpacing) != 0)
                            y += 15;
                    }
                    else
                    {
                        spriteBatch.DrawString(Images.FontHint, lines[i],
                            textPos, textColor, 0, scale, 1.0f, SpriteEffects.None, 0.5f);

                        y += Images.FontHint.LineSpacing;
                        if ((textPopupFlags & TextPopupFlags_SelectionSpacing) != 0)
                            y += 5;
                    }
                }
            }

            // Render Buttons... Must be done after main body
            RenderButtons(spriteBatch, gameTime);

            // Pass rendering to next popup in list....
            base.Render(spriteBatch, gameTime);
        }
    }
}
