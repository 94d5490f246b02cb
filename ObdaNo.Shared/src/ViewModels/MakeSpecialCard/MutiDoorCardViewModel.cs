/*
 * Issues and reads multi-door staff cards: areas, employees and a replace number come from the
 * HTTP API, the operator picks areas and rooms within limits that depend on the reader, and the
 * card is written through the reader service and then logged on the server. Loaded has to run
 * first, because it caches _systemConfig, which MakeCard reads without a null check, and it sets
 * the selection limits through SetOptions. ReadCard fills the form from the card already held in
 * _clientVar. MakeCard checks the input, prepares the rewriter, fetches a fresh replace number,
 * writes the card with retry, reads it back and posts the record, and it clears
 * _clientVar.IsMakingCard in a finally block.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Furion.Localization;
using Infrastructure.Shared.Extensions;
using System.Collections.ObjectModel;
using System.Net.Http;
using ObdaNo.Application.Contracts.Dtos.KeyCardReplaceNos;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Dtos.AreaInfo;
using ObdaNo.Domain.Model.Dtos.RoomInfo;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.ViewModels.Common;
using ObdaNo.Shared.Views.Common;
using ObdaNo.Shared.Views.MakeSpecialCard;
using Infrastructure.Shared.Models;
using LockSDK.Api.Models;
using LockSDK.Service;
using System.Windows;
using System.Windows.Input;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.Services;
using WinWpf.Shared.ViewModels.Base;
using SystemConfig = ObdaNo.Domain.Shared.SystemConfig;
using DialogResult = System.Windows.Forms.DialogResult;

namespace ObdaNo.Shared.ViewModels.MakeSpecialCard;

public partial class MutiDoorCardViewModel : UserControlViewModelBase
{
	private readonly HttpClient _httpClient;
	private readonly SysPowerServices _sysPowerServices;
	private readonly SystemConfigService _systemConfigService;
	private readonly ReaderService _readerService;
	private readonly CheckRewriterService _checkRewriterService;
	private readonly ClientVar _clientVar;
	/// <summary>
	/// Filled once by Loaded and reused after that; MakeCard reads its check flags, so a call
	/// before Loaded has run would find it null.
	/// </summary>
	private SystemConfig? _systemConfig;

	/// <summary>
	/// Backing fields for the three time sections, where null means unset; the property getters
	/// below substitute default times.
	/// </summary>
	private TimeOnly? _sTime1;
	private TimeOnly? _eTime1;
	private TimeOnly? _sTime2;
	private TimeOnly? _eTime2;
	private TimeOnly? _sTime3;
	private TimeOnly? _eTime3;

	public MutiDoorCardViewModel(
		HttpClient httpClient,
		SysPowerServices sysPowerServices,
		SystemConfigService systemConfigService,
		ReaderService readerService,
		CheckRewriterService checkRewriterService,
		ClientVar clientVar
	)
	{
		_httpClient = httpClient;
		_sysPowerServices = sysPowerServices;
		_systemConfigService = systemConfigService;
		_readerService = readerService;
		_checkRewriterService = checkRewriterService;
		_clientVar = clientVar;
		AreaInfos = [];
		SelectedRoomInfos = [];
		// A new card defaults to expiring two days from now and to opening the dead-bolt lock.
		ExpirationDate = DateTime.Now.AddDays(2);
		Employees = [];
		OpenDbLock = true;
	}

	#region 公有属性

	/// <summary>
	/// Each AreaInfoDto's IsChecked is toggled by the grid, and SelectedAreaInfoCount mirrors how
	/// many are checked.
	/// </summary>
	[ObservableProperty] private ObservableCollection<AreaInfoDto> _areaInfos;
	[ObservableProperty] private AreaInfoDto? _selectedAreaInfo;
	[ObservableProperty] private int _selectedAreaInfoCount;
	[ObservableProperty] private int _canSelectAreaInfoCount;

	[RelayCommand]
	public async Task AreaInfosRowClickHandle()
	{
		// Recounts after the click: if the count goes over the limit, the row just clicked is
		// unchecked and the old count is kept, so with the ID reader limit of 2 a third check is
		// undone. If SelectedAreaInfo is null, nothing is unchecked and the count is stored even
		// above the limit.
		int cnt = AreaInfos.Count(r => r.IsChecked);
		if (cnt > CanSelectAreaInfoCount && SelectedAreaInfo != null)
		{
			SelectedAreaInfo.IsChecked = false;
			await View.ShowError(L.Text["区域数量最多选{0}个", CanSelectAreaInfoCount]);
			return;
		}
		SelectedAreaInfoCount = cnt;
	}

	[ObservableProperty] private ObservableCollection<RoomInfosDto> _selectedRoomInfos;
	[ObservableProperty] private int _canSelectRoomInfoCount;
	[ObservableProperty] private string? _roomName;

	[RelayCommand]
	public void RoomName_OnKeyDown(KeyEventArgs e)
	{
		// Enter with a non-blank room name opens the room selector already filtered by that name.
		if (e.Key is Key.Return && RoomName.IsNotNullOrWhiteSpace())
		{
			AddRoom();
		}
	}

	[ObservableProperty] private DateTime _expirationDate;
	[ObservableProperty] private ObservableCollection<Employees> _employees;
	[ObservableProperty] private Employees? _selectedEmployees;
	[ObservableProperty] private string? _remark;
	[ObservableProperty] private bool _chanelMode;
	[ObservableProperty] private bool _chanelModeIsEnabled;
	[ObservableProperty] private bool _openDbLock;

	[ObservableProperty] private bool _replaceLastOne;
	[ObservableProperty] private bool _replaceLastOneIsEnabled;

	public TimeOnly? STime1
	{
		// Unset times read as defaults: section 1 covers 00:00 to 23:59, while sections 2 and 3
		// read 00:00 to 00:00.
		get => _sTime1 ?? new TimeOnly(0, 0);
		set => SetProperty(ref _sTime1, value);
	}

	public TimeOnly? ETime1
	{
		get => _eTime1 ?? new TimeOnly(23, 59);

		set => SetProperty(ref _eTime1, value);
	}

	public TimeOnly? STime2
	{
		get => _sTime2 ?? new TimeOnly(0, 0);

		set => SetProperty(ref _sTime2, value);
	}

	[ObservableProperty] private bool _sTime2IsEnabled;

	public TimeOnly? ETime2
	{
		get => _eTime2 ?? new TimeOnly(0, 0);

		set => SetProperty(ref _eTime2, value);
	}

	[ObservableProperty] private bool _eTime2IsEnabled;

	public TimeOnly? STime3
	{
		get => _sTime3 ?? new TimeOnly(0, 0);

		set => SetProperty(ref _sTime3, value);
	}

	[ObservableProperty] private bool _sTime3IsEnabled;

	public TimeOnly? ETime3
	{
		get => _eTime3 ?? new TimeOnly(0, 0);

		set => SetProperty(ref _eTime3, value);
	}

	[ObservableProperty] private bool _eTime3IsEnabled;

	[ObservableProperty] private int _replaceNo;

	#endregion

	/// <summary>
	/// ID readers allow 1 room and 2 areas and disable sections 2 and 3. Any other reader allows 8
	/// areas, and its room limit comes from the reader's client info: 14 only when both EnableM1
	/// and EnableULA are 1, otherwise 236, including when the call fails or returns no data.
	/// </summary>
	private async Task SetOptions()
	{
		if (_clientVar.ReaderType == ReaderType.IDReader)
		{
			CanSelectRoomInfoCount = 1;
			CanSelectAreaInfoCount = 2;
			STime2IsEnabled = false;
			ETime2IsEnabled = false;
			STime3IsEnabled = false;
			ETime3IsEnabled = false;
		}
		else
		{
			var clientInfoResult = await _readerService.LSN_GetClientInfo(39896u);
			if (clientInfoResult.Status == 1)
			{
				if (clientInfoResult.Data.HasValue)
				{
					var clientInfo = clientInfoResult.Data.Value;
					if (clientInfo is { EnableM1: 1, EnableULA: 1 })
					{
						CanSelectRoomInfoCount = 14;
					}
					else
					{
						CanSelectRoomInfoCount = 236;
					}
				}
				else
				{
					CanSelectRoomInfoCount = 236;
				}
			}
			else
			{
				CanSelectRoomInfoCount = 236;
			}
			CanSelectAreaInfoCount = 8;
			STime2IsEnabled = true;
			ETime2IsEnabled = true;
			STime3IsEnabled = true;
			ETime3IsEnabled = true;
		}
		// Clearing the selected rooms keeps them within the limit that was just set.
		SelectedRoomInfos.Clear();
		SelectedAreaInfoCount = 0;
	}

	#region 公有方法

	/// <summary>
	/// Checks the operator's permission through SysPowerServices, and shows the returned errors
	/// unless showError is false.
	/// </summary>
	private async Task<bool> HasPower(bool showError = true)
	{
		var rtn = await _sysPowerServices.GetPower(38);
		if (rtn.Succeeded)
		{
			return true;
		}
		if (showError)
		{
			await View.ShowError(rtn.Errors);
		}
		return false;
	}

	[RelayCommand]
	public async Task ReplaceLast()
	{
		// Turning the option on asks for confirmation, and any answer except Yes unchecks it again
		// before the replace number is fetched.
		if (ReplaceLastOne)
		{
			var result = await View.ShowConfirm(L.Text["勾选自动挂失前卡,会使之前发的所有同类型的卡片失效.\r\n在同类型卡片没有丢失的情况下,不要勾选.\r\n您确定要继续吗?"]);
			if (result != DialogResult.Yes)
			{
				ReplaceLastOne = false;
			}
		}
		// The number is fetched for the box's final state, so the displayed ReplaceNo always
		// matches the checkbox.
		await GetReplaceNo(ReplaceLastOne);
	}

	private async Task<bool> GetReplaceNo(bool isReplaceOld = false)
	{
		// Sends the card type and the replace flag, and the server returns the byte that is stored
		// in ReplaceNo; a failure shows errors and returns false, which stops MakeCard before any
		// write.
		var rtn = await _httpClient.PostJsonAsync<GetReplaceNoDto, byte>("/Api/KeyCardReplaceNo/GetReplaceNo", new GetReplaceNoDto((byte)MainUIModes.MutiDoorCard, isReplaceOld, null));
		if (!rtn.Succeeded)
		{
			await View.ShowError(rtn.Errors);
			return false;
		}
		ReplaceNo = rtn.Data;
		return true;
	}

	public override async Task Loaded(object? sender, EventArgs e)
	{
		// Steps run in a fixed order, and a failed fetch stops the rest, so SetOptions would not
		// run and the room and area limits would stay at 0.
		if (!await HasPower())
		{
			View.ShowNoAccessPage();
			return;
		}

		if (_systemConfig == null)
		{
			_systemConfig = await _systemConfigService.GetConfigAsync();
		}

		var result = await _httpClient.PostAsync<List<AreaInfoDto>>("/Api/AreaInfo/ReadAll");
		if (!result.Succeeded)
		{
			await View.ShowError(result.Errors);
			return;
		}
		AreaInfos.ClearAll().AddRange(result.Data.ToArray());

		var employeesResult = await _httpClient.PostAsync<List<Employees>>("/Api/Employees/ReadAll/1");
		if (!employeesResult.Succeeded)
		{
			await View.ShowError(employeesResult.Errors);
			return;
		}
		Employees.ClearAll().AddRange(employeesResult.Data.ToArray());

		await GetReplaceNo(ReplaceLastOne);

		await SetOptions();
	}

	/// <summary>
	/// Room list loaded by the first selector dialog, kept here and handed to later dialogs so they
	/// reuse it.
	/// </summary>
	public IEnumerable<RoomInfosDto>? DbRoomInfos { get; set; }

	[RelayCommand]
	public void AddRoom()
	{
		var rsView = Ioc.Default.GetRequiredService<RoomsSelectorView>();
		if (rsView.ViewModel.AS<RoomsSelectorViewModel>() is not { } vm) return;
		if (DbRoomInfos != null)
		{
			vm.DbRoomInfos = DbRoomInfos;
		}
		vm.ShowAllLockTypeRoom = true;
		// The dialog starts from the current selection and is capped at CanSelectRoomInfoCount; on
		// OK its selection replaces ours.
		vm.DefaultSelectedRooms = this.SelectedRoomInfos;
		vm.MaxSelect = this.CanSelectRoomInfoCount;
		vm.SetRoomName(this.RoomName);
		if (rsView.ShowDialog((Window)View.ParentView) == true)
		{
			// The cached list is taken only if this model does not hold one yet.
			if (vm.DbRoomInfos != null && DbRoomInfos == null)
			{
				DbRoomInfos = vm.DbRoomInfos;
			}
			this.SelectedRoomInfos.ClearAll().AddRangeX(vm.SelectedRoomInfos);
		}
	}

	[RelayCommand]
	public async Task DeleteAllRoom()
	{
		// An empty list returns at once, without asking for confirmation.
		if (SelectedRoomInfos.Count == 0)
		{
			return;
		}
		if (await View.ShowConfirm(L.Text["是否确定要删除所有房间?"]) != DialogResult.Yes)
		{
			return;
		}
		SelectedRoomInfos.Clear();
	}

	[RelayCommand]
	public async Task DeleteRoom(string roomName)
	{
		if (await View.ShowConfirm(L.Text["是否确定要删除所选房间?"]) != DialogResult.Yes)
		{
			return;
		}
		// Removes every selected room whose rn matches, so duplicate names go out together.
		SelectedRoomInfos.RemoveWhere(r => r.rn == roomName);
	}

	[RelayCommand]
	public async Task ReadCard()
	{
		using var loader = View.ShowLoading();
		// Uses the card data already read into _clientVar; this method makes no reader call of its
		// own.
		if (_clientVar.CurrCardCode.IsNullOrWhiteSpace() || _clientVar.CurrCardInfo == null)
		{
			await View.ShowError(L.Text["未发现卡片"]);
			return;
		}
		if (_clientVar.CurrCardCode.IsNotNullOrWhiteSpace() && _clientVar.CurrCardTypeCode != (byte)MainUIModes.MutiDoorCard)
		{
			await View.ShowError(L.Text["当前卡片不是多门卡"]);
			return;
		}
		SelectedRoomInfos.Clear();
		if (_clientVar.CurrCardInfo.Value.RoomList.IsNotNullOrWhiteSpace())
		{
			// The card stores space-separated lock numbers, and the server maps them back to room
			// records.
			List<string> lockNos = _clientVar.CurrCardInfo.Value.RoomList.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
			var roomRtn = await _httpClient.PostJsonAsync<List<string>, List<RoomInfo>>("/Api/RoomInfo/ReadByLockNoList", lockNos);
			if (!roomRtn.Succeeded)
			{
				await View.ShowError(roomRtn.Errors);
				return;
			}
			foreach (var item in roomRtn.Data)
			{
				SelectedRoomInfos.Add(item.MapToRoomInfoDto());
			}
		}
		AreaInfos.ForEach(r => r.IsChecked = false);
		if (_clientVar.CurrCardInfo.Value.cAreaList.IsNotNullOrWhiteSpace())
		{
			// Area codes are split on spaces and dots to match the dotted list MakeCard writes,
			// and codes not found in AreaInfos are skipped.
			foreach (var area in _clientVar.CurrCardInfo.Value.cAreaList.Split(new[] { ' ', '.' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList())
			{
				var findArea = AreaInfos.FirstOrDefault(r => r.AreaCode == area.ToInt());
				if (findArea == null) continue;
				findArea.IsChecked = true;
			}
		}
		// Recounts the checked areas so SelectedAreaInfoCount reflects what came from the card.
		await this.AreaInfosRowClickHandle();
		ExpirationDate = DateTime.Now.AddDays(2);
		if (_clientVar.CurrCardInfo.Value.EDateTime.IsNotNullOrWhiteSpace())
		{
			ExpirationDate = this._clientVar.CurrCardInfo.Value.EDateTime.ToDateTime();
		}
		// Resetting to null lets the getter defaults apply when the card leaves a time blank.
		ETime1 = STime1 = null;
		if (_clientVar.CurrCardInfo.Value.StartTime1.IsNotNullOrWhiteSpace())
		{
			STime1 = this._clientVar.CurrCardInfo.Value.StartTime1.ToTimeOnly();
		}
		if (_clientVar.CurrCardInfo.Value.EndTime1.IsNotNullOrWhiteSpace())
		{
			ETime1 = this._clientVar.CurrCardInfo.Value.EndTime1.ToTimeOnly();
		}
		ETime2 = STime2 = null;
		if (_clientVar.CurrCardInfo.Value.StartTime2.IsNotNullOrWhiteSpace())
		{
			this.STime2 = this._clientVar.CurrCardInfo.Value.StartTime2.ToTimeOnly();
		}
		if (_clientVar.CurrCardInfo.Value.EndTime2.IsNotNullOrWhiteSpace())
		{
			this.ETime2 = this._clientVar.CurrCardInfo.Value.EndTime2.ToTimeOnly();
		}
		ETime3 = STime3 = null;
		if (_clientVar.CurrCardInfo.Value.StartTime3.IsNotNullOrWhiteSpace())
		{
			this.STime3 = this._clientVar.CurrCardInfo.Value.StartTime3.ToTimeOnly();
		}
		if (_clientVar.CurrCardInfo.Value.EndTime3.IsNotNullOrWhiteSpace())
		{
			this.ETime3 = this._clientVar.CurrCardInfo.Value.EndTime3.ToTimeOnly();
		}
		SelectedEmployees = null;
		if (_clientVar.CurrCardInfo.Value.UserName.IsNotNullOrWhiteSpace())
		{
			SelectedEmployees = Employees.FirstOrDefault(e => e.EmpID == _clientVar.CurrCardInfo.Value.UserName);
		}
		// Flags of 0 leave both options off, and any other value is decoded by the reader service.
		ChanelMode = OpenDbLock = false;
		if (_clientVar.CurrCardInfo.Value.iCardFlags != 0)
		{
			OpenDbLock = _readerService.OpenDbLock(_clientVar.CurrCardInfo.Value.iCardFlags);
			ChanelMode = _readerService.ChannelMode(_clientVar.CurrCardInfo.Value.iCardFlags);
		}
		ReplaceNo = _clientVar.CurrCardInfo.Value.ReplaceNo;
		await View.ShowInfo(L.Text["读多门卡成功"]);
	}

	/// <summary>
	/// Checks run in order: permission, selection, card series limits, configured limits, date,
	/// holder and time ranges, and only then the confirmation. Every failure shows a message and
	/// returns before the reader is touched.
	/// </summary>
	[RelayCommand]
	public async Task MakeCard()
	{
		try
		{
			if (!await HasPower()) return;

			// 区域/房间
			if (SelectedRoomInfos.Count == 0 && !AreaInfos.Any(r => r.IsChecked))
			{
				await View.ShowError(L.Text["最少需要选择一个房间或区域"]);
				return;
			}

			// 检查选择房间数是否超最大值,若超最大值,弹出提示框
			var resultCardInfo = await _readerService.LS_ReadRomEx1();
			if (resultCardInfo.Status == 1)
			{
				switch ((CardSeries)resultCardInfo.Data.cardSeries)
				{
					case CardSeries.ULTALIGHT:
						if (SelectedRoomInfos.Count > 108)
						{
							string tip = L.Text["选择的房间数量已超最大值:{0}", 108];
							await View.ShowError(tip);
							return;
						}
						break;
					case CardSeries.ULTALIGHTX:
						if (SelectedRoomInfos.Count > 236)
						{
							string tip = L.Text["选择的房间数量已超最大值:{0}", 236];
							await View.ShowError(tip);
							return;
						}
						break;
					case CardSeries.SINGLEDOOR:
						if (SelectedRoomInfos.Count > 16 - 2)
						{
							string tip = L.Text["选择的房间数量已超最大值:{0}", 16 - 2];
							await View.ShowError(tip);
							return;
						}
						break;
				}
			}
			if (SelectedRoomInfos.Count > CanSelectRoomInfoCount)
			{
				string tip = L.Text["选择的房间数量已超最大值:{0}", CanSelectRoomInfoCount];
				await View.ShowError(tip);
				return;
			}
			if (AreaInfos.Count(r => r.IsChecked) > CanSelectAreaInfoCount)
			{
				string tip = L.Text["选择的区域数量已超最大值:{0}", CanSelectAreaInfoCount];
				await View.ShowError(tip);
				return;
			}

			// 失效日期
			if (_systemConfig.CheckDateValid == true)
			{
				if (_readerService.CheckValidDateTime(ExpirationDate) == false)
				{
					await View.ShowError(L.Text["无效的有效期"]);
					return;
				}
			}

			// 持卡人
			if (_systemConfig.CheckSpecialCardUser == true)
			{
				if (SelectedEmployees == null)
				{
					await View.ShowError(L.Text["持卡人不能为空"]);
					return;
				}
			}

			// 时段范围是否大于
			if (this.STime1 > this.ETime1)
			{
				await View.ShowError(L.Text["时段1时间范围错误"]);
				return;
			}
			if (this.STime2 > this.ETime2)
			{
				await View.ShowError(L.Text["时段2时间范围错误"]);
				return;
			}
			if (this.STime3 > this.ETime3)
			{
				await View.ShowError(L.Text["时段3时间范围错误"]);
				return;
			}

			// 是否确定要制作多门卡？
			var result = await View.ShowConfirm(L.Text["是否确定要制作多门卡?"]);
			if (result != DialogResult.Yes)
			{
				return;
			}

			// The loading indicator stays until the method exits, covering the retries.
			using var loader = View.ShowLoading();

			// 准备发卡
			if (!await _checkRewriterService.PreparedIssue(this.View)) return;

			//替换前卡
			if (!await this.GetReplaceNo(ReplaceLastOne)) return;

			// Marks a write in progress on the shared client state; the finally block clears it on
			// every exit.
			_clientVar.IsMakingCard = true;

			// 扇区数据
			byte iCardFlags = _readerService.GetMakeCardFlagsValue(
				OpenDbLock,
				ChanelMode,
				false,
				false,
				true);

			// Checked areas are padded to three digits and joined by dots, so codes 1 and 12 give
			// "001.012". Lock numbers are joined by spaces, the same separators ReadCard splits
			// on.
			string areaNoList = AreaInfos.Where(b => b.IsChecked).Select(b => b.AreaCode.PadLeft(3, '0')).StringJoin(".");
			string lockNoList = SelectedRoomInfos.Select(r => r.ln).StringJoin(" ");
			// Captured once so that every retry and the saved record share one check-in time.
			DateTime checkInDateBak = DateTime.Now;

			//制卡
			while (true)
			{
				// The getters always substitute a default, so each Value here is set.
				var makeCardResult = await _readerService.LS_MakeStaffCard(
					lockNoList,
					areaNoList,
					checkInDateBak,
					ExpirationDate,
					STime1!.Value,
					ETime1!.Value,
					STime2!.Value,
					ETime2!.Value,
					STime3!.Value,
					ETime3!.Value,
					facultyNo: 0,
					majorNo: 0,
					classNo: 0,
					userName: SelectedEmployees?.EmpID ?? "",
					lostCardSn: "",
					iCardFlags,
					ReplaceNo);
				if (makeCardResult.Status == 0)
				{
					var result2 = await View.ShowConfirm(makeCardResult.Message.
						TranslateErrorX(), L.Text["制卡失败,是否重试?"]);
					if (result2 == DialogResult.Yes)
					{
						continue;
					}
					return;
				}
				string currCardCode = makeCardResult.Data;
				// Reads the card back so that the record holds the expiration as the card actually
				// stored it.
				var cardInfoResult = await _readerService.LS_GetCardInformation(infoPsw: 0x668855AA);
				if (cardInfoResult.Status == 0)
				{
					await View.ShowError(cardInfoResult.Message.TranslateErrorX());
					return;
				}

				//制卡成功后,更新时间范围
				ExpirationDate = cardInfoResult.Data.EDateTime.ToDateTime();

				MakeCardRecord model = new()
				{
					CardCode = currCardCode,
					CardTypeCode = (byte)MainUIModes.MutiDoorCard,
					CardType = "STAFF_CARD",
					UserID = SelectedEmployees?.EmpID,
					UserName = SelectedEmployees?.EmpName,
					IDCode = SelectedEmployees?.EmpID,
					IDType = "Others",
					Operator = _clientVar.UserId,
					ChanelMode = ChanelMode,
					CanOpenDBLock = OpenDbLock,
					ReplaceNo = (byte)ReplaceNo,
					CheckInDate = checkInDateBak,
					CheckOutDate = ExpirationDate,

					RoomName = SelectedRoomInfos.Select(r => r.rn).StringJoin(","),
					LockNoList = lockNoList,
					AreaList = areaNoList,
					LostCardCode = "",
					TimeSection1 = $"{STime1.Value.ToString("HH:mm:ss")}-{ETime1.Value.ToString("HH:mm:ss")}",
					TimeSection2 = $"{STime2.Value.ToString("HH:mm:ss")}-{ETime2.Value.ToString("HH:mm:ss")}",
					TimeSection3 = $"{STime3.Value.ToString("HH:mm:ss")}-{ETime3.Value.ToString("HH:mm:ss")}",
					Remark = Remark,
				};
				// The record is posted only after the card has been written and read back.
				var rtn = await _httpClient.PostJsonAsync<MakeCardRecord, int>("/Api/MakeCardRecord/AddMakeEmpCardRecord", model);
				if (!rtn.Succeeded)
				{
					await View.ShowError(rtn.Errors);
					return;
				}

				// Resetting the option means the next card does not invalidate earlier cards again
				// unless it is checked anew.
				ReplaceLastOne = false;
				await View.ShowInfo(L.Text["制卡成功"]);
				break;
			}
		}
		finally
		{
			// Runs on every exit, including the early returns that happen before the flag was set.
			_clientVar.IsMakingCard = false;
		}
	}
	#endregion

	[RelayCommand]
	public void Toggle()
	{
		// Flips the channel-mode and replace-last options between enabled and disabled together.
		ChanelModeIsEnabled = !ChanelModeIsEnabled;
		ReplaceLastOneIsEnabled = !ReplaceLastOneIsEnabled;
	}

	[RelayCommand]
	public void Close()
	{
		this.View.Close();
	}
}
