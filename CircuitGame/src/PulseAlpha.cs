/*
 * Bounces an alpha value between bounds: it adds the increment, and when the result leaves
 * alphaMin to alphaMax it flips the increment and steps back.
 */
namespace CircuitGame
{
    public class PulseAlpha
    {
        public static void Pulse(ref int pulseIncrement, ref int pulseAlpha, int alphaMax, int alphaMin)
        {
            pulseAlpha = pulseAlpha + pulseIncrement;

            if (pulseAlpha > alphaMax || pulseAlpha < alphaMin)
            {
                pulseIncrement *= -1;
                pulseAlpha = pulseAlpha + pulseIncrement;
            }
        }
    }
}
