/*
 * Holds the application's settings as change-notifying properties on top of the Config base class.
 * Almost every setting pairs a nullable private field with a public property. The getter
 * substitutes a built-in default while the field is null, and the setter writes through the base
 * class's SetProperty, so an unset value and a chosen one stay distinct and defaults are never
 * stored in the field. Some defaults, and some forced values, depend on AppRunMode at the moment
 * of reading. Branding text falls back from this object to SetupConfig.Instance and then to a
 * localized string.
 */
using System.ComponentModel;
using System.Drawing;
using Microsoft.Extensions.Hosting;
using Infrastructure.Shared.Configs;
using Infrastructure.Shared.JsonConverters;
using System.Text.Json.Serialization;
using SR = Furion.Localization.L;

namespace ObdaNo.Domain.Shared;



/// <summary>
/// Rule kept by nearly every property below: assigning null to the property clears the backing
/// field, so the next read returns the default again rather than null. Setters do no range or
/// format checks; any value the type allows is stored as given.
/// </summary>
public class SystemConfig : Config {

	/// <summary>
	/// A compile-time constant, not a setting. Its only use here is the name comparison in
	/// System_CanCuxConsumeType, so changing settings never changes that comparison.
	/// </summary>
	private const string ProductName = "obdaNo";

	/// <summary>
	/// Raises PropertyChanged for any property name without touching a value. Properties with no
	/// setter, such as System_AbortOldGuestCard, and properties whose result depends on AppRunMode
	/// can change without their own setter running. This lets callers announce such a change by
	/// name.
	/// </summary>
	public void NotifyPropertyChanged(string propertyName) {
		OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
	}

	/// <summary>
	/// Marked JsonIgnore, so System.Text.Json neither writes nor reads it. After deserialization it
	/// keeps its default of false until code sets it.
	/// </summary>
	[JsonIgnore]
	public bool IsInitiated { get; set; }

	/// <summary>
	/// Sets the remote server list to a single entry. System.Text.Json runs this parameterless
	/// constructor before it assigns the properties found in the JSON.
	/// </summary>
	public SystemConfig()
		=> RemoteServerIpList = ["files.vendor.example"];


	private string? _System_SoftWareName;

	/// <summary>
	/// 系统名称
	/// </summary>
	public string? System_SoftWareName {
		// The custom name takes priority, and the stored field shows only when CuxSoftWareName
		// comes back null or empty. Example: with _CuxSoftWareName set to "" and this field set to
		// "Front Desk", the getter returns "Front Desk". With _CuxSoftWareName null, the chain in
		// CuxSoftWareName supplies the name instead.
		get => string.IsNullOrEmpty(CuxSoftWareName) ? _System_SoftWareName : CuxSoftWareName;
		set => SetProperty(ref _System_SoftWareName, value);
	}

	private string? _System_CompanyName;

	/// <summary>
	/// 公司名称
	/// </summary>
	public string? System_CompanyName {
		// The priority here is the reverse of System_SoftWareName. This object's own value wins,
		// and CuxCopyRight is used only when the field is null or empty.
		get => string.IsNullOrEmpty(_System_CompanyName) ? CuxCopyRight : _System_CompanyName;
		set => SetProperty(ref _System_CompanyName, value);
	}

	private bool? _DB_AutoBackupDB;
	/// <summary>
	/// Defaults when unset: automatic backup on, run time 04:00, file count 10, and the fixed
	/// folder on the next line.
	/// </summary>
	public bool? DB_AutoBackupDB { get => _DB_AutoBackupDB ?? true; set => SetProperty(ref _DB_AutoBackupDB, value); }
	private TimeOnly? _DB_AutoBackupTime;
	public TimeOnly? DB_AutoBackupTime { get => _DB_AutoBackupTime ?? TimeOnly.FromTimeSpan(TimeSpan.FromHours(4)); set => SetProperty(ref _DB_AutoBackupTime, value); }
	private int? _DB_BackupFileCount;
	public int? DB_BackupFileCount { get => _DB_BackupFileCount ?? 10; set => SetProperty(ref _DB_BackupFileCount, value); }
	private string? _DB_BackupFileFoder;
	/// <summary>
	/// The default folder is an absolute Windows path. Nothing here checks that it exists.
	/// </summary>
	public string? DB_BackupFileFoder { get => _DB_BackupFileFoder ?? @"D:\BACKUP\obdaNoDB"; set => SetProperty(ref _DB_BackupFileFoder, value); }
	private string? _DB_LastBackupfile;
	/// <summary>
	/// Unlike most settings, DB_LastBackupfile and DB_LastBackupTime have no fallback and read as
	/// null until a value is assigned.
	/// </summary>
	public string? DB_LastBackupfile { get => _DB_LastBackupfile; set => SetProperty(ref _DB_LastBackupfile, value); }
	private DateTime? _DB_LastBackupTime;
	public DateTime? DB_LastBackupTime { get => _DB_LastBackupTime; set => SetProperty(ref _DB_LastBackupTime, value); }
	private bool? _DB_ShowBakDlgOnClose;
	public bool? DB_ShowBakDlgOnClose { get => _DB_ShowBakDlgOnClose ?? false; set => SetProperty(ref _DB_ShowBakDlgOnClose, value); }
	/// <summary>
	/// LocalIp and LocalPort also have no fallback. Code that reads them has to handle null until
	/// they are set.
	/// </summary>
	private string? _LocalIp;

	/// <summary>
	/// 服务器本机IP（下发给客户端）
	/// </summary>
	public string? LocalIp { get => _LocalIp; set => SetProperty(ref _LocalIp, value); }

	private int? _LocalPort;

	/// <summary>
	/// 服务器端口（下发给客户端）
	/// </summary>
	public int? LocalPort { get => _LocalPort; set => SetProperty(ref _LocalPort, value); }

	private int? _HSJCloud_RefreshDelay;
	/// <summary>
	/// Defaults to 5 when unset. The unit is not defined in this class.
	/// </summary>
	public int? HSJCloud_RefreshDelay { get => _HSJCloud_RefreshDelay ?? 5; set => SetProperty(ref _HSJCloud_RefreshDelay, value); }
	private int? _RoomStatus_CheckinedRoomColor;
	/// <summary>
	/// Each room-status color is stored as a packed 32-bit ARGB int, and the default comes from
	/// Color.FromArgb(r, g, b).ToArgb() with alpha 255. Example: (0, 128, 0) packs to 0xFF008000,
	/// which as a signed int is -16744448. Because of the alpha byte, every default color is a
	/// negative number.
	/// </summary>
	public int? RoomStatus_CheckinedRoomColor { get => _RoomStatus_CheckinedRoomColor ?? Color.FromArgb(8, 88, 198).ToArgb(); set => SetProperty(ref _RoomStatus_CheckinedRoomColor, value); }
	private int? _RoomStatus_EmptyRoomColor;
	public int? RoomStatus_EmptyRoomColor { get => _RoomStatus_EmptyRoomColor ?? Color.FromArgb(0, 128, 0).ToArgb(); set => SetProperty(ref _RoomStatus_EmptyRoomColor, value); }
	private int? _RoomStatus_DirtyRoomColor;
	public int? RoomStatus_DirtyRoomColor { get => _RoomStatus_DirtyRoomColor ?? Color.FromArgb(148, 148, 148).ToArgb(); set => SetProperty(ref _RoomStatus_DirtyRoomColor, value); }
	private int? _RoomStatus_RepairingRoomColor;
	public int? RoomStatus_RepairingRoomColor { get => _RoomStatus_RepairingRoomColor ?? Color.FromArgb(18, 18, 18).ToArgb(); set => SetProperty(ref _RoomStatus_RepairingRoomColor, value); }
	private int? _RoomStatus_ReservedRoomColor;
	public int? RoomStatus_ReservedRoomColor { get => _RoomStatus_ReservedRoomColor ?? Color.FromArgb(233, 159, 0).ToArgb(); set => SetProperty(ref _RoomStatus_ReservedRoomColor, value); }
	private int? _RoomStatus_RefreshDelay;
	/// <summary>
	/// Defaults to 3 when unset. Its unit is likewise not defined here.
	/// </summary>
	public int? RoomStatus_RefreshDelay { get => _RoomStatus_RefreshDelay ?? 3; set => SetProperty(ref _RoomStatus_RefreshDelay, value); }
	private string? _RoomStatus_UpdateBy;
	public string? RoomStatus_UpdateBy { get => _RoomStatus_UpdateBy; set => SetProperty(ref _RoomStatus_UpdateBy, value); }
	private bool? _EnableBuildingPowerOnGuestCard;
	public bool? EnableBuildingPowerOnGuestCard { get => _EnableBuildingPowerOnGuestCard ?? true; set => SetProperty(ref _EnableBuildingPowerOnGuestCard, value); }

	/// <summary>
	/// Computed with no setter or backing field. It is true only while System_IssueCardMode equals
	/// 0. With the mode unset, the mode reads as 1, so this is false.
	/// </summary>
	public bool? System_AbortOldGuestCard => System_IssueCardMode == 0;
	private int? _System_IssueCardMode;
	public int? System_IssueCardMode { get => _System_IssueCardMode ?? 1; set => SetProperty(ref _System_IssueCardMode, value); }
	private string? _System_AuthorKey;
	public string? System_AuthorKey { get => _System_AuthorKey; set => SetProperty(ref _System_AuthorKey, value); }
	private string? _System_AuthorKey4;
	public string? System_AuthorKey4 { get => _System_AuthorKey4; set => SetProperty(ref _System_AuthorKey4, value); }
	private string? _System_AuthorKey5;
	public string? System_AuthorKey5 { get => _System_AuthorKey5; set => SetProperty(ref _System_AuthorKey5, value); }
	private int? _System_AutoRoomCodeLen;
	public int? System_AutoRoomCodeLen { get => _System_AutoRoomCodeLen ?? 3; set => SetProperty(ref _System_AutoRoomCodeLen, value); }
	private bool? _System_AutoSwichCheckIn;
	public bool? System_AutoSwichCheckIn { get => _System_AutoSwichCheckIn ?? true; set => SetProperty(ref _System_AutoSwichCheckIn, value); }
	private int? _System_AutoSwichCheckInTime;
	public int? System_AutoSwichCheckInTime { get => _System_AutoSwichCheckInTime ?? 60; set => SetProperty(ref _System_AutoSwichCheckInTime, value); }
	private int? _System_BuildingCodeLen;
	public int? System_BuildingCodeLen { get => _System_BuildingCodeLen ?? 3; set => SetProperty(ref _System_BuildingCodeLen, value); }
	private string? _CuxSoftWareName;
	/// <summary>
	/// Resolution order: this object's field, then SetupConfig.Instance.CuxSoftWareName, then the
	/// localized text for the given key. An empty string in the field is not null, so it stops the
	/// chain and is returned as is.
	/// </summary>
	public string? CuxSoftWareName { get => _CuxSoftWareName ?? SetupConfig.Instance.CuxSoftWareName ?? SR.Text["eLock门锁管理系统"]; set => SetProperty(ref _CuxSoftWareName, value); }
	private string? _CuxCopyRight;
	/// <summary>
	/// Follows the same three-step fallback as CuxSoftWareName. System_CompanyName also falls back
	/// to it.
	/// </summary>
	public string? CuxCopyRight { get => _CuxCopyRight ?? SetupConfig.Instance.CuxCopyRight ?? SR.Text["obdaNo Co., Ltd"]; set => SetProperty(ref _CuxCopyRight, value); }
	private string? _CuxContact1;
	public string? CuxContact1 { get => _CuxContact1 ?? SetupConfig.Instance.CuxContact1 ?? SR.Text[""]; set => SetProperty(ref _CuxContact1, value); }
	private string? _CuxContact2;
	public string? CuxContact2 { get => _CuxContact2 ?? SetupConfig.Instance.CuxContact2 ?? SR.Text[""]; set => SetProperty(ref _CuxContact2, value); }
	private string? _CuxContact3;
	public string? CuxContact3 { get => _CuxContact3 ?? SetupConfig.Instance.CuxContact3 ?? SR.Text[""]; set => SetProperty(ref _CuxContact3, value); }
	private string? _CuxContact4;
	public string? CuxContact4 { get => _CuxContact4 ?? SetupConfig.Instance.CuxContact4 ?? SR.Text[""]; set => SetProperty(ref _CuxContact4, value); }
	private AppRunMode? _AppRunMode;
	/// <summary>
	/// When unset, this returns default(AppRunMode), the enum member with value zero. Several
	/// getters below branch on this value at every read.
	/// </summary>
	public AppRunMode? AppRunMode { get => _AppRunMode ?? default(ObdaNo.Domain.Shared.AppRunMode); set => SetProperty(ref _AppRunMode, value); }
	private bool? _CheckDateValid;
	public bool? CheckDateValid { get => _CheckDateValid ?? false; set => SetProperty(ref _CheckDateValid, value); }
	private string? _HelpFileExName;
	public string? HelpFileExName { get => _HelpFileExName; set => SetProperty(ref _HelpFileExName, value); }
	private bool? _System_CanCheckInNoCard;

	public bool? System_CanCheckInNoCard {
		// School mode forces false whatever is stored. In other modes the stored value is used,
		// and false when unset.
		get => AppRunMode == ObdaNo.Domain.Shared.AppRunMode.School ? false : _System_CanCheckInNoCard ?? false;
		set => SetProperty(ref _System_CanCheckInNoCard, value);
	}
	private bool? _System_CanCuxConsumeType;

	public bool? System_CanCuxConsumeType {
		// Returns true when ProductName matches either name, ignoring case. Otherwise it returns
		// the stored value, and true when unset.
		get => ProductName.Equals("TGLock", StringComparison.OrdinalIgnoreCase) || ProductName.Equals("STKLock", StringComparison.OrdinalIgnoreCase)
			? true : _System_CanCuxConsumeType ?? true;
		set => SetProperty(ref _System_CanCuxConsumeType, value);
	}
	private bool? _System_CanLostGuestCard;
	public bool? System_CanLostGuestCard { get => _System_CanLostGuestCard ?? false; set => SetProperty(ref _System_CanLostGuestCard, value); }
	private bool? _System_CanMakeMutiDoorCard;
	public bool? System_CanMakeMutiDoorCard { get => _System_CanMakeMutiDoorCard ?? true; set => SetProperty(ref _System_CanMakeMutiDoorCard, value); }
	private string? _System_DBVersion;
	public string? System_DBVersion { get => _System_DBVersion ?? "5.0.15"; set => SetProperty(ref _System_DBVersion, value); }
	private int? _System_DefCalcPriceType;
	public int? System_DefCalcPriceType { get => _System_DefCalcPriceType ?? 1; set => SetProperty(ref _System_DefCalcPriceType, value); }
	private TimeOnly? _System_DefOutTime;
	/// <summary>
	/// Default check-out time is 12:00 plus 5 minutes, which is 12:05.
	/// </summary>
	public TimeOnly? System_DefOutTime { get => _System_DefOutTime ?? TimeOnly.FromTimeSpan(TimeSpan.FromHours(12) + TimeSpan.FromMinutes(5)); set => SetProperty(ref _System_DefOutTime, value); }
	private int? _System_DelayTimeToEmpty;

	public int? System_DelayTimeToEmpty {
		// A stored value wins. When unset, the default is 0 for Hotel or Apartment mode and 30 for
		// every other mode. Switching modes therefore changes the unset default without any setter
		// call.
		get => _System_DelayTimeToEmpty ??
			(AppRunMode is ObdaNo.Domain.Shared.AppRunMode.Hotel or ObdaNo.Domain.Shared.AppRunMode.Apartment ? 0 : 30);
		set => SetProperty(ref _System_DelayTimeToEmpty, value);
	}
	private bool? _System_EarlyWarningLongRenting;
	public bool? System_EarlyWarningLongRenting { get => _System_EarlyWarningLongRenting ?? true; set => SetProperty(ref _System_EarlyWarningLongRenting, value); }
	private int? _System_EarlyWarningLongRentingDays;
	public int? System_EarlyWarningLongRentingDays { get => _System_EarlyWarningLongRentingDays ?? 15; set => SetProperty(ref _System_EarlyWarningLongRentingDays, value); }
	private bool? _System_EnableAutoCheckOut;
	public bool? System_EnableAutoCheckOut { get => _System_EnableAutoCheckOut ?? false; set => SetProperty(ref _System_EnableAutoCheckOut, value); }
	private bool? _System_EnableNetLock;
	public bool? System_EnableNetLock { get => _System_EnableNetLock ?? true; set => SetProperty(ref _System_EnableNetLock, value); }
	private bool? _System_EnablePMSOrder;
	public bool? System_EnablePMSOrder { get => _System_EnablePMSOrder ?? false; set => SetProperty(ref _System_EnablePMSOrder, value); }
	private bool? _System_EnableUserModifyCheckInTime;
	public bool? System_EnableUserModifyCheckInTime { get => _System_EnableUserModifyCheckInTime ?? false; set => SetProperty(ref _System_EnableUserModifyCheckInTime, value); }
	private bool? _System_GuestCardCanOpenDBLock;
	public bool? System_GuestCardCanOpenDBLock { get => _System_GuestCardCanOpenDBLock ?? false; set => SetProperty(ref _System_GuestCardCanOpenDBLock, value); }
	private bool? _System_GuestCardOpenExtRooms;
	public bool? System_GuestCardOpenExtRooms { get => _System_GuestCardOpenExtRooms ?? true; set => SetProperty(ref _System_GuestCardOpenExtRooms, value); }
	private string? _System_HandSimPswd;
	public string? System_HandSimPswd { get => _System_HandSimPswd; set => SetProperty(ref _System_HandSimPswd, value); }
	private TimeOnly? _System_IDDateSepTime;
	/// <summary>
	/// Defaults to 06:00 when unset.
	/// </summary>
	public TimeOnly? System_IDDateSepTime { get => _System_IDDateSepTime ?? TimeOnly.FromTimeSpan(TimeSpan.FromHours(6)); set => SetProperty(ref _System_IDDateSepTime, value); }
	private string? _System_IssueBakCard;
	/// <summary>
	/// Returns the fixed string on the right when unset. Nothing here validates the stored text.
	/// </summary>
	public string? System_IssueBakCard { get => _System_IssueBakCard ?? "dl"; set => SetProperty(ref _System_IssueBakCard, value); }
	private int? _System_LayerCodeLen;
	public int? System_LayerCodeLen { get => _System_LayerCodeLen ?? 3; set => SetProperty(ref _System_LayerCodeLen, value); }
	private int? _System_LoginWorkStationCount;
	/// <summary>
	/// Defaults to 0 when unset.
	/// </summary>
	public int? System_LoginWorkStationCount { get => _System_LoginWorkStationCount ?? 0; set => SetProperty(ref _System_LoginWorkStationCount, value); }
	private int? _System_DefStayDay;

	public int? System_DefStayDay {
		// A stored value wins. When unset, the default is 365 in Hotel or Apartment mode and 1
		// otherwise. Example: with the field null and AppRunMode set to Hotel, the getter returns
		// 365; after switching to another mode it returns 1.
		get => _System_DefStayDay ??
			(AppRunMode is ObdaNo.Domain.Shared.AppRunMode.Hotel or ObdaNo.Domain.Shared.AppRunMode.Apartment ? 365 : 1);
		set => SetProperty(ref _System_DefStayDay, value);
	}
	private int? _System_MaxStayDay;
	/// <summary>
	/// Defaults to the number on the right when unset. The setter places no bound on it, and no
	/// check against System_DefStayDay happens here.
	/// </summary>
	public int? System_MaxStayDay { get => _System_MaxStayDay ?? 47622; set => SetProperty(ref _System_MaxStayDay, value); }
	private int? _System_DefStayHour;
	/// <summary>
	/// Unset defaults: 2 for the default stay hours and 24 for the maximum. Neither setter bounds
	/// the value.
	/// </summary>
	public int? System_DefStayHour { get => _System_DefStayHour ?? 2; set => SetProperty(ref _System_DefStayHour, value); }
	private int? _System_MaxStayHour;
	public int? System_MaxStayHour { get => _System_MaxStayHour ?? 24; set => SetProperty(ref _System_MaxStayHour, value); }
	private TimeOnly? _System_NoonNightRoomStart;
	/// <summary>
	/// Unset defaults for the noon/night window are a start of 02:00, an end of 06:00, and a
	/// check-out at 18:00. No ordering between the three is enforced here.
	/// </summary>
	public TimeOnly? System_NoonNightRoomStart { get => _System_NoonNightRoomStart ?? TimeOnly.FromTimeSpan(TimeSpan.FromHours(2)); set => SetProperty(ref _System_NoonNightRoomStart, value); }
	private TimeOnly? _System_NoonNightRoomEnd;
	public TimeOnly? System_NoonNightRoomEnd { get => _System_NoonNightRoomEnd ?? TimeOnly.FromTimeSpan(TimeSpan.FromHours(6)); set => SetProperty(ref _System_NoonNightRoomEnd, value); }
	private TimeOnly? _System_NoonNighCheckOut;
	public TimeOnly? System_NoonNighCheckOut { get => _System_NoonNighCheckOut ?? TimeOnly.FromTimeSpan(TimeSpan.FromHours(18)); set => SetProperty(ref _System_NoonNighCheckOut, value); }
	private bool? _System_ReIssueAbortOld;
	public bool? System_ReIssueAbortOld { get => _System_ReIssueAbortOld ?? true; set => SetProperty(ref _System_ReIssueAbortOld, value); }
	private int? _System_RoomCodeLen;
	/// <summary>
	/// Unset code lengths across this class: room 5, sub-room 1, building 3, layer 3, auto room
	/// code 3. The setters accept any int.
	/// </summary>
	public int? System_RoomCodeLen { get => _System_RoomCodeLen ?? 5; set => SetProperty(ref _System_RoomCodeLen, value); }
	private bool? _System_ShowReplaceNo;

	public bool? System_ShowReplaceNo {
		// Hotel or Apartment mode forces true. Other modes use the stored value, which is also
		// true when unset. So this reads false only when false is stored and the mode is neither
		// of those two.
		get => AppRunMode is
			ObdaNo.Domain.Shared.AppRunMode.Hotel or ObdaNo.Domain.Shared.AppRunMode.Apartment ? true : _System_ShowReplaceNo ?? true;
		set => SetProperty(ref _System_ShowReplaceNo, value);
	}
	private int? _System_SubRoomCodeLen;
	public int? System_SubRoomCodeLen { get => _System_SubRoomCodeLen ?? 1; set => SetProperty(ref _System_SubRoomCodeLen, value); }
	private bool? _System_UseArea;

	public bool? System_UseArea {
		// Same rule as System_ShowReplaceNo: forced true in Hotel or Apartment mode, otherwise the
		// stored value, defaulting to true.
		get => AppRunMode is
			ObdaNo.Domain.Shared.AppRunMode.Hotel or ObdaNo.Domain.Shared.AppRunMode.Apartment ? true : _System_UseArea ?? true;
		set => SetProperty(ref _System_UseArea, value);
	}
	private bool? _System_UseElevator;

	public bool? System_UseElevator {
		// Hotel or Apartment mode forces false. Other modes use the stored value, and true when
		// unset.
		get => AppRunMode is
			ObdaNo.Domain.Shared.AppRunMode.Hotel or ObdaNo.Domain.Shared.AppRunMode.Apartment ? false : _System_UseElevator ?? true;
		set => SetProperty(ref _System_UseElevator, value);
	}
	private int? _System_WorkStationCount;
	public int? System_WorkStationCount { get => _System_WorkStationCount ?? 5; set => SetProperty(ref _System_WorkStationCount, value); }

	private string? _FactoryPassword;
	/// <summary>
	/// EncryptPasswordConverter handles this value whenever System.Text.Json reads or writes it.
	/// The in-memory string and the JSON form are therefore not the same text.
	/// </summary>
	[JsonConverter(typeof(EncryptPasswordConverter))]
	public string? FactoryPassword { get => _FactoryPassword ?? "<factory-password>"; set => SetProperty(ref _FactoryPassword, value); }
	private bool? _Use8ReplaceBuildingCode;
	public bool? Use8ReplaceBuildingCode { get => _Use8ReplaceBuildingCode ?? false; set => SetProperty(ref _Use8ReplaceBuildingCode, value); }
	private bool? _EnableBakGuestCard;
	public bool? EnableBakGuestCard { get => _EnableBakGuestCard ?? true; set => SetProperty(ref _EnableBakGuestCard, value); }
	private bool? _EnableNecCard;
	public bool? EnableNecCard { get => _EnableNecCard ?? true; set => SetProperty(ref _EnableNecCard, value); }
	private bool? _UseIDTypeTable;
	public bool? UseIDTypeTable { get => _UseIDTypeTable ?? true; set => SetProperty(ref _UseIDTypeTable, value); }
	private bool? _UseFloorTable;
	public bool? UseFloorTable { get => _UseFloorTable ?? false; set => SetProperty(ref _UseFloorTable, value); }
	private bool? _EnableMutiLan;
	public bool? EnableMutiLan { get => _EnableMutiLan ?? true; set => SetProperty(ref _EnableMutiLan, value); }
	private bool? _EnableQryOughtToOut;
	public bool? EnableQryOughtToOut { get => _EnableQryOughtToOut ?? true; set => SetProperty(ref _EnableQryOughtToOut, value); }
	private bool? _EnableQryOutWithoutCard;
	public bool? EnableQryOutWithoutCard { get => _EnableQryOutWithoutCard ?? true; set => SetProperty(ref _EnableQryOutWithoutCard, value); }
	private bool? _EnableQryOperatorReport;
	public bool? EnableQryOperatorReport { get => _EnableQryOperatorReport ?? true; set => SetProperty(ref _EnableQryOperatorReport, value); }
	private bool? _EnableLog;
	public bool? EnableLog { get => _EnableLog ?? true; set => SetProperty(ref _EnableLog, value); }
	private bool? _CheckSpecialCardUser;
	public bool? CheckSpecialCardUser { get => _CheckSpecialCardUser ?? true; set => SetProperty(ref _CheckSpecialCardUser, value); }
	private bool? _HasCardUserInfo;

	public bool? HasCardUserInfo {
		// The getter reads only AppRunMode and returns true for Hotel or Apartment, false for any
		// other mode.
		get => AppRunMode is ObdaNo.Domain.Shared.AppRunMode.Hotel or ObdaNo.Domain.Shared.AppRunMode.Apartment;
		set => SetProperty(ref _HasCardUserInfo, value);
	}
	private bool? _System_CanAutoOverwriteGuestCard;
	public bool? System_CanAutoOverwriteGuestCard { get => _System_CanAutoOverwriteGuestCard ?? false; set => SetProperty(ref _System_CanAutoOverwriteGuestCard, value); }
	private int? _IssueGuestCardMaxDays;
	/// <summary>
	/// Defaults to 9999 when unset.
	/// </summary>
	public int? IssueGuestCardMaxDays { get => _IssueGuestCardMaxDays ?? 9999; set => SetProperty(ref _IssueGuestCardMaxDays, value); }
	private int? _TimeOutLimit;
	/// <summary>
	/// Defaults to 5 when unset. The unit is not defined here.
	/// </summary>
	public int? TimeOutLimit { get => _TimeOutLimit ?? 5; set => SetProperty(ref _TimeOutLimit, value); }
	private int? _System_DefaultGuestCardCountOneRoom;
	public int? System_DefaultGuestCardCountOneRoom { get => _System_DefaultGuestCardCountOneRoom ?? 1; set => SetProperty(ref _System_DefaultGuestCardCountOneRoom, value); }
	private bool? _MustUseReader;
	public bool? MustUseReader { get => _MustUseReader ?? false; set => SetProperty(ref _MustUseReader, value); }
	/// <summary>
	/// Unlike the others, this property is a non-nullable int with a nullable backing field. Reads
	/// never yield null, and an unset field reads as 5.
	/// </summary>
	public int DeviceCommPort { get => _deviceCommPort ?? 5; set => SetProperty(ref _deviceCommPort, value); }
	private int? _deviceCommPort;

	private bool? _UseRoomLock;
	public bool? UseRoomLock { get => _UseRoomLock ?? false; set => SetProperty(ref _UseRoomLock, value); }
	private bool? _UseLoginHelp;
	public bool? UseLoginHelp { get => _UseLoginHelp ?? true; set => SetProperty(ref _UseLoginHelp, value); }
	private int? _ReturnARoomCardMode;
	/// <summary>
	/// Defaults to 1 when unset. The meaning of each mode number is not defined in this class.
	/// </summary>
	public int? ReturnARoomCardMode { get => _ReturnARoomCardMode ?? 1; set => SetProperty(ref _ReturnARoomCardMode, value); }

	private int? _UpdateTimerScale;
	/// <summary>
	/// Defaults to 10 when unset.
	/// </summary>
	public int? UpdateTimerScale { get => _UpdateTimerScale ?? 10; set => SetProperty(ref _UpdateTimerScale, value); }
	private string? _ObdanoCloudServer;
	public string? ObdanoCloudServer { get => _ObdanoCloudServer ?? "https://cloud.vendor.example"; set => SetProperty(ref _ObdanoCloudServer, value); }
	private bool? _System_EnableExtendLayerCard;
	public bool? System_EnableExtendLayerCard { get => _System_EnableExtendLayerCard ?? false; set => SetProperty(ref _System_EnableExtendLayerCard, value); }

	private bool? _System_SetSummerTime;
	/// <summary>
	/// Summer time is off by default. The start and end settings below are kept as pipe-separated
	/// strings that nothing here parses or checks.
	/// </summary>
	public bool? System_SetSummerTime { get => _System_SetSummerTime ?? false; set => SetProperty(ref _System_SetSummerTime, value); }
	private string? _System_SummerTimeStart;
	public string? System_SummerTimeStart { get => _System_SummerTimeStart ?? "04|57|02|01"; set => SetProperty(ref _System_SummerTimeStart, value); }
	private string? _System_SummerTimeEnd;
	public string? System_SummerTimeEnd { get => _System_SummerTimeEnd ?? @"10|24|02|01"; set => SetProperty(ref _System_SummerTimeEnd, value); }
	private int? _System_UpdateSource;
	/// <summary>
	/// Unset defaults: update source 0 and reader type 5. Each is a plain int whose allowed values
	/// are not constrained here.
	/// </summary>
	public int? System_UpdateSource { get => _System_UpdateSource ?? 0; set => SetProperty(ref _System_UpdateSource, value); }
	private int? _System_ReaderType;
	public int? System_ReaderType { get => _System_ReaderType ?? 5; set => SetProperty(ref _System_ReaderType, value); }
	private string? _System_CompanyId;
	/// <summary>
	/// Returns an empty string instead of null when unset, so callers never get null from this
	/// property.
	/// </summary>
	public string? System_CompanyId { get => _System_CompanyId ?? ""; set => SetProperty(ref _System_CompanyId, value); }
}
