namespace PRIRORA.TalbeVik.RobustFile
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Helpers to support rolling file versions for robust file copy.
    /// A file version of "null" represents the original; non-null for versions.
    /// </summary>
    internal struct FileInfo : IEquatable<FileInfo>
    {
        /// <summary>
        /// Full path to the original file.
        /// </summary>
        public string FullFilePath { get; }

        /// <summary>
        /// Positive version number; null for original file.
        /// </summary>
        public int? VersionNumber { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileInfo"/> struct.
        /// </summary>
        /// <param name="fullFilePath">Original file name.</param>
        /// <param name="versionNumber">Version number: null for original, positive integer for version.</param>
        public FileInfo(string fullFilePath, int? versionNumber)
        {
            // No check is made that the version number is positive; zero and negatives are stored
            // as given.
            this.FullFilePath = fullFilePath;
            this.VersionNumber = versionNumber;
        }

        /// <inheritdoc/>
        [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
        public override bool Equals(object obj) => obj is FileInfo fileInfo && this.Equals(fileInfo);

        /// <inheritdoc/>
        [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
        public bool Equals(FileInfo other) => this.FullFilePath.Equals(other.FullFilePath, StringComparison.Ordinal) && this.VersionNumber.Equals(other.VersionNumber);

        /// <inheritdoc/>
        [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
        public override int GetHashCode()
        {
            int hash = 27;
            unchecked
            {
                // Unchecked lets the multiply and add wrap on overflow instead of throwing. A null
                // FullFilePath throws here and in Equals.
                hash = (13 * hash) + this.FullFilePath.GetHashCode();
                // A null version number hashes to 0, so original and version 0 share this term;
                // Equals still tells them apart.
                hash = (13 * hash) + this.VersionNumber.GetHashCode();
            }

            return hash;
        }

        /// <inheritdoc/>
        public static bool operator ==(FileInfo left, FileInfo right) => left.Equals(right);

        /// <inheritdoc/>
        public static bool operator !=(FileInfo left, FileInfo right) => !(left == right);
    }

    /// <summary>
    /// Implementation of <see cref="IComparer{T}"/> for Descending Order by version number.
    /// </summary>
    internal class FileInfoVersionComparer : IComparer<FileInfo>
    {
        /// <inheritdoc/>
        int IComparer<FileInfo>.Compare(FileInfo x, FileInfo y)
        {
            // A null version (the original) sorts after every numbered version, so a descending
            // sort lists versions newest first and the original last; two originals compare equal.
            if (x.VersionNumber == null)
            {
                return y.VersionNumber == null ? 0 : 1;
            }

            if (y.VersionNumber == null)
            {
                return x.VersionNumber == null ? 0 : -1;
            }

            // Descending Order
            if (x.VersionNumber.Value > y.VersionNumber.Value)
            {
                return -1;
            }

            // Equal version numbers return 0; the path is not compared, so files with different
            // paths but the same number tie.
            return x.VersionNumber.Value < y.VersionNumber.Value ? 1 : 0;
        }
    }
}
