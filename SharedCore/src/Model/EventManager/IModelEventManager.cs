/*
 * Sends model changes keyed by model type, event kind and object id, and registers async
 * SQLiteEvent callbacks for them. Send and StopListen return an int.
 */
using System;
using System.Threading.Tasks;

namespace SharedCore.Model.EventManager
{
    public delegate Task SQLiteEvent(Type modelType, EventType eventType, string objectId);

    public interface IModelEventManager : IDisposable
    {
        int Send<T>(EventType eventType, string objectID);

        void ListenFor<T>(object listener, EventType eventType, string objectID, SQLiteEvent callback, bool isBlocking = false);

        int StopListen<T>(object listener, EventType eventType, string objectId);
    }
}
