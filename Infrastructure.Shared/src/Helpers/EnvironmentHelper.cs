/*
 * Appends directories to the PATH of the current process only, after its existing entries, joined
 * with the platform's path separator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Infrastructure.Shared.Helpers
{
    public class EnvironmentHelper
    {
        /// <summary>
        /// 환경변수 PATH에 새로운 경로를 추가합니다.
        /// </summary>
        public static void AddEnvironmentPaths(IEnumerable<string> paths)
        {
            // An unset PATH becomes an empty first entry, so the result then starts with a
            // separator, e.g. ";B;C" on Windows.
            string[] allPaths = new[] { Environment.GetEnvironmentVariable("PATH") ?? string.Empty };
            var path = string.Join(Path.PathSeparator.ToString(), allPaths.Concat(paths));

            Environment.SetEnvironmentVariable("PATH", path);
        }
    }
}
