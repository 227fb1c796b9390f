/*
 * A story element with no timing of its own: it stays unfinished until SetAsDone or SkipToEnd
 * marks it done, and Reset clears that flag, carrying only the billboard index it was built with.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CircuitGame
{
    public class StoryBillboard : StoryElement
    {
        private bool isDone = false;

        public int billboardIndex = -1;
        public StoryBillboard(int billboardIndex)
        {
            this.billboardIndex = billboardIndex;
        }

        public void SetAsDone()
        {
            this.isDone = true;
        }

        public override void SkipToEnd()
        {
            this.isDone = true;
        }

        public override bool IsAtEnd()
        {
            return this.isDone;
        }

        public override void Reset()
        {
            this.isDone = false;
            base.Reset();
        }
    }
}
