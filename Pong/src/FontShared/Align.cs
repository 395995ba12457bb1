/*
 * Lists the horizontal text alignment choices: left, right or centered.
 */
namespace FontShared
{
    public enum Align
    {
        Left,
        Right,
        Center
    }
}
