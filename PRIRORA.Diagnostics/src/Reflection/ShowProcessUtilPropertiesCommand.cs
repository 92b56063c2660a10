using PRIRORA.Diagnostics.Reflection;
using PRIRORA.UtilsLib;

namespace PRIRORA.Diagnostics
{
    /// <summary>
    /// The "ProcessUtil" command: shows the public static properties of UtilsLib's ProcessUtil.
    /// </summary>
    public class ShowProcessUtilPropertiesCommand : ShowPublicStaticPropertiesCommand
    {
        public ShowProcessUtilPropertiesCommand()
            : base("ProcessUtil", typeof(ProcessUtil))
        {
        }
    }
}
