/*
 * Contract for objects that expose one tap action, TapObject.
 */
namespace SharedUI.Interfaces
{
    public interface ITappable
    {
        void TapObject();
    }
}
