/*
 * Builds a GenericGrouping, for the Normal purpose unless another is passed.
 */
namespace PRIRORA.GenericFunctionLib
{
    public interface IHasReplaceableGenericGrouping
    {
        GenericGrouping BuildGenericGrouping(GenericGroupingPurpose groupingPurpose = GenericGroupingPurpose.Normal);
    }
}
