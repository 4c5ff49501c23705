/*
 * Declares an empty type that each Entry can reference through its Drive property.
 */
namespace MyDriveCore
{
    public class Drive
    {
    }
}
