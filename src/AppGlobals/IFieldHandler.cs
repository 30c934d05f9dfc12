/*
 * Contract for making keys of one field type and comparing their raw values.
 */
namespace AppGlobals
{
    using App.Data;

    internal interface IFieldHandler
    {
        IndexKey CreateKey();

        int Compare(object first, object second);
    }
}
