// Stand-in for System.Device (not part of Mono). RestAPI holds a GeoCoordinateWatcher field, so
// the type must load for RestAPI to load under Mono; nothing in the program uses its location.
namespace System.Device.Location
{
    public class GeoCoordinateWatcher
    {
    }
}
