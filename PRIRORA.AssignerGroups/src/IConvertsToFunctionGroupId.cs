namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// Something that names a function group once given the group's name.
    /// </summary>
    public interface IConvertsToFunctionGroupId
    {
        FunctionGroupId ToFunctionGroupId(string functionGroupName);
    }
}
