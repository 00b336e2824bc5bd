// Stands in for Xamarin.Forms.Maps' Distance: a length on the map.
namespace Xamarin.Forms.Maps
{
    public struct Distance
    {
        public Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public double Kilometers => Meters / 1000.0;

        public static Distance FromMeters(double meters)
        {
            return new Distance(meters);
        }
    }
}
