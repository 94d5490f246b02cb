/*
 * Declares IDispatch-based COM interop for the Windows Installer automation objects, plus the open
 * and modify mode enums. TypeIdentifier marks the types as embedded, so they match the registered
 * interfaces by GUID. InterfaceType(2) routes each call through IDispatch using the DispId values.
 * A typical sequence opens a Database from an Installer, then opens a View with SQL. It executes
 * the view, fetches or modifies Records, and closes the view. After changing a database opened in
 * transact mode, it calls Commit.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WindowsInstaller
{
    /// <summary>
    /// In transact mode, changes made through views are kept only if Commit is called.
    /// </summary>
    [ComImport]
    [Guid("000C109D-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    [InterfaceType(2)]
    public interface Database
    {
        [DispId(3)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        View OpenView([In][MarshalAs(UnmanagedType.BStr)] string Sql);

        [DispId(4)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void Commit();
    }

    [ComImport]
    [Guid("000C1090-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    [InterfaceType(2)]
    public interface Installer
    {
        /// <summary>
        /// The new record holds Count fields numbered from 1; field 0 is reserved for a format
        /// template.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Record CreateRecord([In] int Count);

        /// <summary>
        /// OpenMode is marshalled as a VARIANT, so it accepts an MsiOpenDatabaseMode value boxed as
        /// object.
        /// </summary>
        [DispId(4)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Database OpenDatabase([In][MarshalAs(UnmanagedType.BStr)] string DatabasePath, [In][MarshalAs(UnmanagedType.Struct)] object OpenMode);

        /// <summary>
        /// Returns a record describing the most recent Windows Installer error on this thread.
        /// </summary>
        [DispId(10)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Record LastErrorRecord();
    }

    /// <summary>
    /// These values match the Windows Installer open modes. Transact buffers changes until Commit,
    /// while Direct writes them immediately. PatchFile is a modifier combined with another mode.
    /// </summary>
    [TypeIdentifier("000c1092-0000-0000-c000-000000000046", "WindowsInstaller.MsiOpenDatabaseMode")]
    public enum MsiOpenDatabaseMode
    {
        msiOpenDatabaseModeReadOnly = 0,
        msiOpenDatabaseModeTransact = 1,
        msiOpenDatabaseModeDirect = 2,
        msiOpenDatabaseModeCreate = 3,
        msiOpenDatabaseModeCreateDirect = 4,
        msiOpenDatabaseModePatchFile = 32,
    }

    [TypeIdentifier("000c1092-0000-0000-c000-000000000046", "WindowsInstaller.MsiViewModify")]
    public enum MsiViewModify
    {
        msiViewModifySeek = -1,
        msiViewModifyRefresh = 0,
        msiViewModifyInsert = 1,
        msiViewModifyUpdate = 2,
        msiViewModifyAssign = 3,
        msiViewModifyReplace = 4,
        msiViewModifyMerge = 5,
        msiViewModifyDelete = 6,
        msiViewModifyInsertTemporary = 7,
        msiViewModifyValidate = 8,
        msiViewModifyValidateNew = 9,
        msiViewModifyValidateField = 10,
        msiViewModifyValidateDelete = 11,
    }

    [ComImport]
    [Guid("000C1093-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    [InterfaceType(2)]
    public interface Record
    {
        /// <summary>
        /// Exposed as the StringData property. Fields are numbered from 1, as in CreateRecord.
        /// </summary>
        [IndexerName("StringData")]
        [DispId(1)]
        string this[[In] int Field]
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [DispId(1)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// The indexed IntegerData COM property is exposed as a getter and setter pair sharing
        /// DispId 2, because C# cannot declare a named indexed property.
        /// </summary>
        [DispId(2)]
        [SpecialName]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int get_IntegerData([In] int Field);

        [DispId(2)]
        [SpecialName]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void set_IntegerData([In] int Field, int p1);

        /// <summary>
        /// DispId 0 makes this the default member of the record.
        /// </summary>
        [DispId(0)]
        int FieldCount
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [DispId(0)]
            get;
        }
    }

    [ComImport]
    [Guid("000C109C-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    [InterfaceType(2)]
    public interface View
    {
        /// <summary>
        /// Parameter record fields fill the SQL "?" markers in order; null is used when the query
        /// has none. Execute must run before Fetch.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void Execute([In][MarshalAs(UnmanagedType.Interface)] Record Params = null);

        /// <summary>
        /// Returns the next row, or null once all rows have been read.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Record Fetch();

        [DispId(3)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void Modify([In] MsiViewModify Mode, [MarshalAs(UnmanagedType.Interface)] Record Record);

        /// <summary>
        /// Releases the result set; the view can then be executed again.
        /// </summary>
        [DispId(4)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void Close();
    }
}
