using System;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// A named value shared through the Assigner: every variable of one name is a control on one
    /// function, so a value set through any of them reaches them all.
    /// </summary>
    public abstract class AssignerVariable
    {
        private static readonly Lazy<CmdLevel> s_cmdLevel = new Lazy<CmdLevel>(
            () => Singleton<Interp>.Instance.FindOrAddLevel("AssignerVariable", "Assigner variable commands"));

        protected AssignerVariable(string name, AssignerFunctionLocation location)
        {
            Name = name;
            Location = location;
        }

        public static CmdLevel CmdLevel => s_cmdLevel.Value;

        public string Name { get; }

        public AssignerFunctionLocation Location { get; }

        protected static FunctionId GetFunctionId(string name, AssignerFunctionLocation location)
        {
            return new NetworkFunctionId("AssignerVariable." + name, AssignerRegularity.Global, 0, 0, location);
        }
    }
}
