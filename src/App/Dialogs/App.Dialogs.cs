/*
 * Declares the sort direction; Ascending is 0, the default value.
 */
namespace App.Dialogs
{
    public enum SortOrder
    {
        Ascending = 0,
        Descending = 1
    }
}
