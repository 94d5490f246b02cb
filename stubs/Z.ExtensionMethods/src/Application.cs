// Stand-in for Z.ExtensionMethods (namespace Z.ExtensionMethods.VB): the members ObdaNo.Application calls,
// and the classes its jobs import statically.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Z.ExtensionMethods.VB
{
    public static partial class Extensions_507
    {
        /// <summary>True when the object is null.</summary>
        public static bool IsNullOrEmpty(this object @this) => @this == null;

        /// <summary>True when the sequence is null or has no items.</summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> @this) => @this == null || !@this.Any();

        /// <summary>Joins the items with the separator.</summary>
        public static string Join<T>(this IEnumerable<T> @this, string separator) => string.Join(separator, @this);

        /// <summary>Zips the folder's content into the file (an existing file is replaced).</summary>
        public static void CreateZipFile(this DirectoryInfo @this, string destinationArchiveFileName)
        {
            if (File.Exists(destinationArchiveFileName))
            {
                File.Delete(destinationArchiveFileName);
            }
            ZipFile.CreateFromDirectory(@this.FullName, destinationArchiveFileName);
        }
    }

    public static partial class Extensions_459
    {
    }

    public static partial class Extensions_508
    {
    }

    public static partial class Extensions_566
    {
    }
}
