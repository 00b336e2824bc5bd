/*
 * Timer callback signature that takes one untyped state object.
 */
namespace SharedCore.Helpers
{
    public delegate void TimerCallback(object state);
}
