/*
 * Screen orientation with explicit values; zero means undefined.
 */
namespace SalesAcademy
{
    public enum Orientation
    {
        Undefined = 0,
        Land = 1,
        Port = 2
    }
}
