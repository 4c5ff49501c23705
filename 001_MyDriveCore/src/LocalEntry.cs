/*
 * Extends Entry with a settable link to a MasterEntry, null until assigned.
 */
namespace MyDriveCore
{
    public class LocalEntry : Entry
    {
        private MasterEntry _master;
        public MasterEntry Master
        {
            get { return _master; }
            set { _master = value; }
        }
    }
}
