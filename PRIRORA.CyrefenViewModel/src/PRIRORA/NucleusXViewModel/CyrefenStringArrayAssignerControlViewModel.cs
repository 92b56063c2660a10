/*
 * Keeps a string-array property, registered under its own name, updated from display events that
 * carry either a string list or a single text.
 */
using PRIRORA.CyrefenProperties;
using PRIRORA.CyrefenViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.NucleusXViewModel
{
    public class CyrefenStringArrayAssignerControlViewModel : CyrefenAssignerControlViewModel
    {
        public CyrefenPropertyStringArray ItemString { get; }

        public CyrefenStringArrayAssignerControlViewModel()
        {
            AddProperty(ItemString = new CyrefenPropertyStringArray(), nameof(ItemString));
        }

        /// <summary>
        /// Events of any other type leave ItemString unchanged, while a single text value becomes a
        /// one-element array.
        /// </summary>
        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            if (valueEventArgs is StringListValueEventArgs svargs)
            {
                ItemString.SetValue(svargs.StringListValue.ToArray(), true);
            }
            if (valueEventArgs is TextValueEventArgs targs)
            {
                ItemString.SetValue(new[] { targs.TxtValue}, true);
            }
        }
    }
}
