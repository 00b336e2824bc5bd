/*
 * Chooses whether discovered devices matching any or all filters are kept or ignored, or whether
 * every device is kept.
 */
namespace SharedCore.Discovery
{
    public enum DiscovererFilterBehaviour
    {
        KeepWhenMatchingAny,
        KeepWhenMatchingAll,
        IgnoreWhenMatchingAny,
        IgnoreWhenMatchingAll,
        KeepAll,

        // Other names the parts use.
        AcceptAtLeastOneFilter = KeepWhenMatchingAny,
        /// <summary>
        /// Each alias equals its target value and adds no new case.
        /// </summary>
        KnownFilter = KeepWhenMatchingAny,
        MatchAllFilters = KeepWhenMatchingAll,
        MatchNoFilters = IgnoreWhenMatchingAny,
        NoneMatching = IgnoreWhenMatchingAll,
        AcceptAll = KeepAll
    }
}
