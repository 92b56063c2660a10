using System;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Attribute to flag a function as being IActionLinkable
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class ActionLinkableAttribute : Attribute
    {
        /// <summary>
        /// True if this class is IActionLinkable, false otherwise.
        /// </summary>
        public bool IsActionLinkable { get; }

        /// <summary>
        /// Constructs an ActionLinkableAttribute
        /// </summary>
        /// <param name="isActionLinkable"></param>
        public ActionLinkableAttribute(bool isActionLinkable = true)
        {
            IsActionLinkable = isActionLinkable;
        }

        /// <summary>
        /// Checks if an object is marked as IActionLinkable
        /// </summary>
        /// <param name="itemToCheckForLinkable"></param>
        /// <returns></returns>
        public static bool Check(object itemToCheckForLinkable)
        {
            var attrs = itemToCheckForLinkable.GetType()
                .GetCustomAttributes(typeof(ActionLinkableAttribute), inherit: true);
            // This needs exactly one attribute found across the type and its bases; with
            // AllowMultiple false that means zero or one.
            return attrs.Length == 1 && (attrs[0] as ActionLinkableAttribute).IsActionLinkable;
        }
    }
}
