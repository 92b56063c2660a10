/*
 * Three modes, Store, Recall and Both, used to select which side a filter applies to.
 */
namespace PRIRORA.GenericFunctionLib
{
    public enum FilterSetMode
    {
        Store,
        Recall,
        Both
    }
}
