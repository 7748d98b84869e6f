/*
 * Mode each form is built with: close on its own timer, or wait for fade-out.
 */
namespace RalleRo
{
    public enum FadeAction
    {
        AutoClose,
        BlackNow
    }
}
