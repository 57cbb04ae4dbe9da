/*
 * Playback direction where Reverse and Forward have opposite signs and Toggle is zero.
 */
namespace AnimationOrTween
{
    public enum Direction
    {
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }
}
