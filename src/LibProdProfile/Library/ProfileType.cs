/*
 * Declares a bool-returning callback that takes an index string, and the four-value OverlayType
 * enumeration.
 */
namespace Library
{
    public delegate bool EventProfileLoadProdIndex(string Index);

    public enum OverlayType
    {
        Set,
        Add,
        DropEntry,
        DropRecord
    }
}
