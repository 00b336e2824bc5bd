/*
 * A map position with latitude, longitude, optional accuracy and the time it was updated.
 */
using System;

namespace SharedCore.Maps
{
    public interface IMapLocation
    {
        double Lat { get; set; }
        double Long { get; set; }

        double? Accuracy { get; set; }

        DateTime UpdatedAt { get; set; }
    }
}
