/*
 * Holds a dotted property path and hashes it with the same function VersionMapper uses.
 */
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Hashing;

namespace PRIRORA.PropertyNotification
{
    public class VmPath
    {
        public string Path { get; set; }

        public VmPath() { }

        public VmPath(string path)
        {
            Path = path;
        }

        public VmPath(VmPath other)
        {
            PriroraAssert.Assert(other != null);
            Path = other.Path;
            
        }

        /// <summary>
        /// Returns a new path and leaves this one unchanged: from null, Extend("a") gives "a"; from
        /// "x", it gives "x.a".
        /// </summary>
        public VmPath Extend(string addedName)
        {
            PriroraAssert.Assert(addedName != null);
            return new VmPath { Path = Path == null ? addedName : Path + "." + addedName };
        }

        public long GetHash()
        {
            return HashingJuce.GetJuceHash(Path);            
        }
    }
}
