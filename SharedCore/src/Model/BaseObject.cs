using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace SharedCore.Model
{
    /// <summary>
    /// Base of every model object. DatabaseId is the row id given by the storage; it is not part of
    /// the JSON form. An object that cannot refresh itself from a newer copy is never shared by the
    /// memory cache.
    /// </summary>
    public class BaseObject : INotifyPropertyChanged
    {
        [JsonIgnore]
        public int DatabaseId { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void SetDatabaseId(int databaseId)
        {
            DatabaseId = databaseId;
        }

        public virtual bool IsRefreshable()
        {
            return false;
        }

        /// <summary>
        /// Copies the state of a newer copy of the same row into this object. Only refreshable
        /// objects override it.
        /// </summary>
        public virtual Task Refresh(BaseObject source)
        {
            return Task.CompletedTask;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
