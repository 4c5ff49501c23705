/*
 * Adds nothing to Entry; a LocalEntry can reference one through Master.
 */
namespace MyDriveCore
{
    public class MasterEntry : Entry
    {
    }
}
