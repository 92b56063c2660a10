/*
 * Holds a naming scheme's title and the command that applies it; equality depends on the title
 * alone.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace PRIRORA.DisplayUtils
{
    public class NamingScheme : IEquatable<NamingScheme>
    {
        public string Title { get { return m_title; } set { m_title = value; } }
        public ICommand Apply { get; set; }

        public bool Equals(NamingScheme other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(other, this))
                return true;

            // Ordinal comparison makes case count, so "A" and "a" are different schemes; the hash
            // uses the same title, which keeps the hashes of equal schemes equal.
            return string.Equals(Title, other.Title, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as NamingScheme);
        }

        public override int GetHashCode()
        {
            return m_title.GetHashCode();
        }

        string m_title = string.Empty;
    }
}
