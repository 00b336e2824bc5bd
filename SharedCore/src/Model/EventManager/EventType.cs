/*
 * Kinds of model change; each alias equals its target, so Added and Insert are interchangeable.
 */
namespace SharedCore.Model.EventManager
{
    public enum EventType
    {
        Insert,
        Update,
        Remove,
        Cleared,
        ClientMessageRead,

        // Other names the parts use.
        Added = Insert,
        Changed = Update,
        Updated = Update,
        Removed = Remove,
        Clear = Cleared
    }
}
