/*
 * Picks a local drive other than C: that the process can actually list and write to. Both pickers
 * first ask GetDriversUseWmi for the roots of internal disks, and only when that list is empty do
 * they fall back to the fixed drives reported by DriveInfo.GetDrives. A drive qualifies once
 * listing its root and then creating and deleting a probe file there both succeed; any exception
 * just moves on to the next candidate. GetMaxDriver tries the largest free space first and ends at
 * the root of the application's base directory, while GetOsNextDriver goes in name order and ends
 * with null.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// 로컬 디스크를 관리하는 Helper 입니다.
    /// </summary>
    public class DriverHelper
    {
        /// <summary>
        /// 쓰기 가능한 가장 큰 용량의 드라이브를 가져옵니다.
        /// </summary>
        public static DriveInfo GetMaxDriver()
        {
            // Roots come back as strings like "D:\", so the comparison with "C:\" below works on
            // that exact form.
            List<string> drives = GetDriversUseWmi();  // WMI를 통한 드라이브 감지

            // A non-empty WMI list decides the branch: even if every entry then fails the checks,
            // the DriveInfo fallback below is not tried and the base-directory root is returned
            // instead.
            if (drives.Count > 0)
            {
                // 1. 드라이브 리스트가 로컬 드라이버 일때
                foreach (DriveInfo driver in drives.Where(d => !d.Equals("C:\\", StringComparison.OrdinalIgnoreCase))
                                                   .Select(d => new DriveInfo(d))
                                                   .Where(d => d.IsReady)
                                                   .OrderByDescending(d => d.TotalFreeSpace))
                {
                    // Candidates are ordered by TotalFreeSpace descending, so with D: at 200 GB
                    // free and E: at 50 GB free, D: is tried first and E: only if D: throws or is
                    // skipped.
                    try
                    {
                        // Listing the root throws for a drive that cannot be read, which sends it
                        // to the empty catch.
                        Directory.GetFiles(driver.Name);

                        // Google Drive 스트리밍 드라이브 제외
                        if (!string.IsNullOrEmpty(driver.VolumeLabel) && driver.VolumeLabel.Contains("Google", StringComparison.OrdinalIgnoreCase))
                            continue;

                        // The probe file proves write access and is removed right away; the drive
                        // is returned only after both steps succeed.
                        File.AppendAllText($"{driver.Name}\\tmp.test.txt", "");
                        File.Delete($"{driver.Name}\\tmp.test.txt");
                        return driver;
                    }
                    catch (Exception)
                    { }
                }

                // Reached when no WMI drive passed; this root can be C: itself when the
                // application runs from there.
                return new DriveInfo(Path.GetPathRoot(AppContext.BaseDirectory));
            }

            // 2. 마지막 방법
            foreach (DriveInfo driver in DriveInfo.GetDrives().Where(driveInfo => driveInfo != null
                                                                             && driveInfo.IsReady
                                                                             && driveInfo.DriveType == DriveType.Fixed)
                                                                 .ToList()
                                                                 .Where(driveInfo => driveInfo.Name != "C:\\")
                                                                 .OrderByDescending(d => d.TotalFreeSpace))
            {
                try
                {
                    Directory.GetFiles(driver.Name);

                    // In both branches of GetMaxDriver, volumes whose label contains "Google" in
                    // any case are skipped even when they are writable.
                    if (!string.IsNullOrEmpty(driver.VolumeLabel) && driver.VolumeLabel.Contains("Google", StringComparison.OrdinalIgnoreCase))
                        continue;

                    File.AppendAllText($"{driver.Name}\\tmp.test.txt", "");
                    File.Delete($"{driver.Name}\\tmp.test.txt");
                    return driver;
                }
                catch (Exception)
                { }
            }

            // Same last resort as in the WMI branch.
            return new DriveInfo(Path.GetPathRoot(AppContext.BaseDirectory));
        }

        /// <summary>
        /// 쓰기 가능한 Drivers: 에 가능한 위치를 반환합니다.
        /// </summary>
        public static string GetOsNextDriver()
        {
            List<string> drives = GetDriversUseWmi();  // WMI를 통한 드라이브 감지

            // Here candidates are taken in ordinal name order, e.g. "D:\" before "E:\". Only the
            // list and write probes apply, with no label or free-space check, and the root string
            // is returned as WMI gave it.
            if (drives.Count > 0)
            {
                // 1. 드라이브 리스트가 로컬 드라이버 일때
                foreach (string driver in drives.Where(d => !d.Equals("C:\\", StringComparison.OrdinalIgnoreCase))
                                                .OrderBy(d => d))
                {
                    try
                    {
                        Directory.GetFiles(driver);

                        File.AppendAllText($"{driver}\\tmp.test.txt", "");
                        File.Delete($"{driver}\\tmp.test.txt");
                        return driver;
                    }
                    catch (Exception)
                    { }
                }

                // 쓰기 가능한 비 시스템 드라이브가 없으면 null
                return null;
            }

            // 2. 마지막 방법
            foreach (DriveInfo driver in DriveInfo.GetDrives().Where(driveInfo => driveInfo != null
                                                                             && driveInfo.IsReady
                                                                             && driveInfo.DriveType == DriveType.Fixed)
                                                                 .ToList()
                                                                 .Where(driveInfo => !driveInfo.Name.Equals("C:\\", StringComparison.OrdinalIgnoreCase))
                                                                 .OrderBy(d => d.Name))
            {
                try
                {
                    // Drives with 100 bytes or less available to the current user are passed over
                    // before any probing.
                    if (driver.AvailableFreeSpace <= 100)
                        continue;

                    Directory.GetFiles(driver.Name);

                    if (!string.IsNullOrEmpty(driver.VolumeLabel) && driver.VolumeLabel.Contains("Google", StringComparison.OrdinalIgnoreCase))
                        continue;

                    File.AppendAllText($"{driver.Name}\\tmp.test.txt", "");
                    File.Delete($"{driver.Name}\\tmp.test.txt");
                    return driver.Name;
                }
                catch (Exception)
                { }
            }

            // 용량이 있는 비 시스템 드라이브가 없으면 null
            return null;
        }

        /// <summary>
        /// WMI를 사용하여 드라이브 정보를 가져옵니다 (외장/이동식 디스크 제외).
        /// </summary>
        public static List<string> GetDriversUseWmi()
        {
            // Collects roots of logical disks that sit on physical disks whose MediaType is set
            // and is neither external nor removable media, walking disk to partition to logical
            // disk through WMI associations.
            List<string> drives = new();

            // Any WMI failure ends the walk silently, so the caller gets whatever roots were
            // gathered up to that point, possibly none.
            try
            {
                // 물리적 디스크부터 조회
                ManagementClass diskClass = new ManagementClass("Win32_DiskDrive");
                // Each WMI object gets a five-second timeout, which bounds how long its queries
                // may wait.
                diskClass.Options.Timeout = TimeSpan.FromSeconds(5);

                foreach (ManagementObject disk in diskClass.GetInstances())
                {
                    disk.Options.Timeout = TimeSpan.FromSeconds(5);

                    // 미디어 타입 체크
                    if (disk.Properties["MediaType"].Value != null &&
                        !(disk.Properties["MediaType"].Value.ToString()?.Equals("External hard disk media", StringComparison.OrdinalIgnoreCase) ?? false) &&
                        !(disk.Properties["MediaType"].Value.ToString()?.Equals("Removable Media", StringComparison.OrdinalIgnoreCase) ?? false))
                    {
                        // 디스크 파티션 조회
                        foreach (ManagementObject partition in disk.GetRelated("Win32_DiskPartition"))
                        {
                            partition.Options.Timeout = TimeSpan.FromSeconds(5);

                            // 논리 디스크 조회
                            foreach (ManagementBaseObject logical in partition.GetRelated("Win32_LogicalDisk"))
                            {
                                // Name holds a drive letter with a colon, e.g. "D:"; a backslash
                                // is appended to make a root path like "D:\".
                                string? drivePath = logical.Properties["Name"]?.Value?.ToString();

                                if (drivePath != null)
                                    drives.Add($"{drivePath}\\");
                            }
                        }
                    }
                }
            }
            catch (Exception)
            { }

            // A disk with several partitions adds one root per logical disk found.
            return drives;
        }
    }
}
