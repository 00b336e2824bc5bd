/*
 * Exposes a concurrent observable list of map locations and a target name.
 */
using SharedCore.Maps;
using SharedCore.Model;

namespace SharedUI.Maps
{
    public interface IMapViewModel
    {
        ConcurrentObservableList<IMapLocation> TargetPositions { get; }

        string TargetName { get; }
    }
}
