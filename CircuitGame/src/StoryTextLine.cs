/*
 * Holds one line of story text revealed one character at a time: charNum counts the visible
 * characters, addNextChar advances it and restarts the per-character time, and getTypewriterText
 * returns the visible prefix.
 */
namespace CircuitGame
{
    public class StoryTextLine
    {
        public string text;

        public float delayTime;

        public int charNum = 0;
        public float timeSinceLastChar = 0;

        public bool lineDone = false;

        public bool reset = true;

        public StoryTextLine(string text, float delayTime)
        {
            this.text = text;
            this.delayTime = delayTime;
        }

        public void addNextChar()
        {
            // Completion is flagged one call after the last character: for "Hi", the third call
            // sets lineDone.
            if (this.charNum < this.text.Length)
            {
                this.charNum++;
            }
            else
            {
                this.lineDone = true;
            }

            this.timeSinceLastChar = 0f;
        }

        public string getTypewriterText()
        {
            // charNum never exceeds the text length here, so Substring stays in range.
            return this.text.Substring(0, this.charNum);
        }

        public void resetCharNum()
        {
            this.charNum = 0;
            // This is the only place reset is cleared.
            this.reset = false;
            this.lineDone = false;
            this.timeSinceLastChar = 0f;
        }

        public void ShowAll()
        {
            // Fills the line without setting lineDone, so isLineDone can stay false after a skip.
            this.charNum = this.text.Length;
        }

        public bool isLineDone()
        {
            return this.lineDone;
        }
    }
}
