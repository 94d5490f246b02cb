/*
 * Collects elevator card settings (building, up to five floors, areas, expiry, cardholder, three
 * daily time windows), checks them, writes the card through the reader service and saves a record
 * to the server. Loaded checks permission, then fetches config, buildings, areas, employees and a
 * replace number, and finally sets the area cap and time-window editing by reader type. Choosing a
 * building reloads its floors asynchronously; the building and floor restriction flags are chained
 * so clearing one clears the other. MakeCard sets _clientVar.IsMakingCard while it works and
 * always clears it in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using CommunityToolkit.Mvvm.Input;
using Furion;
using Furion.JsonSerialization;
using Furion.Localization;
using Furion.UnifyResult;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Models;
using Application.Contracts.Dtos;
using ObdaNo.Application.Contracts.Dtos.KeyCardReplaceNos;
using ObdaNo.Domain.Model.Dtos.Buildings;
using ObdaNo.Domain.Model.Entities;
using LockSDK.Service;
using Serilog.Events;
using ObdaNo.Domain.Model.Dtos.AreaInfo;
using ObdaNo.Domain.Model.Dtos.BuildingLayers;
using ObdaNo.Domain.Shared;
using MahApps.Metro.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.Services;
using WinWpf.Shared.ViewModels.Base;
using Infrastructure.Shared;
using ObdaNo.Domain.Model.Dtos;
using Z.ExtensionMethods.VB;
using Image = System.Windows.Controls.Image;
using ObdaNo.Shared.Services;
using WinWpf.Shared.Controls;
using CommunityToolkit.Mvvm.ComponentModel;

namespace ObdaNo.Shared.ViewModels.MakeSpecialCard;

/// <summary>
/// 电梯卡
/// </summary>
public partial class ElevatorCardViewModel : global::ObdaNo.Shared.ViewModels.Base.UserControlViewModelBase
{
	#region Fields

	private readonly HttpClient _httpClient;
	private readonly SysPowerServices _sysPowerServices;
	private readonly SystemConfigService _systemConfigService;
	private readonly ReaderService _readerService;
	private readonly CheckRewriterService _checkRewriterService;
	private readonly ObdaNo.Domain.Shared.ClientVar _clientVar;
	/// <summary>
	/// Fetched on the first Loaded and reused afterwards; MakeCard reads its CheckDateValid and
	/// CheckSpecialCardUser switches.
	/// </summary>
	private SystemConfig _systemConfig;
	/// <summary>
	/// Backing fields for the six time-window properties; null means unset, and the getters
	/// substitute defaults.
	/// </summary>
	private TimeOnly? _sTime1;
	private TimeOnly? _eTime1;
	private TimeOnly? _sTime2;
	private TimeOnly? _eTime2;
	private TimeOnly? _sTime3;
	private TimeOnly? _eTime3;

	#endregion

	#region Confstructors

	/// <summary>
	/// Seeds defaults: both restrictions on, expiry two days from now, and a "0/5" counter matching
	/// the five-floor cap. The area counter text is set later in Loaded, once the reader type is
	/// known.
	/// </summary>
	public ElevatorCardViewModel(HttpClient httpClient, SysPowerServices sysPowerServices, SystemConfigService systemConfigService, ReaderService readerService, CheckRewriterService checkRewriterService, ObdaNo.Domain.Shared.ClientVar clientVar)
	{
		_httpClient = httpClient;
		_sysPowerServices = sysPowerServices;
		_systemConfigService = systemConfigService;
		_readerService = readerService;
		_checkRewriterService = checkRewriterService;
		_clientVar = clientVar;
		_limitBuildings = true;
		_buildings = new();
		_limitBuildingLayers = true;
		_buildingLayers = new();
		_selectedBuildingLayerCount = "0/5";
		_areaInfos = new();
		_expirationDate = DateTime.Now.AddDays(2);
		_employees = new();
	}

	#endregion

	#region Properties

	/// <summary>
	/// 楼栋权限
	/// </summary>
	[ObservableProperty] private bool _limitBuildings;

	/// <summary>
	/// 楼栋列表
	/// </summary>
	[ObservableProperty] private ObservableCollection<BuildingDto> _buildings;

	/// <summary>
	/// 选中楼栋
	/// </summary>
	[ObservableProperty] private BuildingDto? _selectedBuilding;

	/// <summary>
	/// Floor restriction follows building restriction, so switching buildings off also unchecks all
	/// floors through OnLimitBuildingLayersChanged. Setting SelectedBuilding to null triggers
	/// ReadBuildingLayer, which empties the floor list; switching on reselects the first building.
	/// </summary>
	partial void OnLimitBuildingsChanged(bool oldValue, bool newValue)
	{
		LimitBuildingLayers = LimitBuildings;
		if(false == LimitBuildings)
		{
			SelectedBuilding = null;
		}
		else
		{
			SelectedBuilding = Buildings.FirstOrDefault();
		}
	}

	/// <summary>
	/// Every building change reloads floors; the handler is async void, so the setter returns
	/// before the load finishes.
	/// </summary>
	async partial void OnSelectedBuildingChanged(BuildingDto? oldValue, BuildingDto? newValue)
	{
		await ReadBuildingLayer();
	}

	/// <summary>
	/// Counter stamped on each ReadBuildingLayer call so that only the newest reply is applied.
	/// Example: select A (request 1), then B (request 2); if A's reply arrives last, 1 != 2 and it
	/// is dropped.
	/// </summary>
	private int _layerRequest;

	/// <summary>
	/// 读取楼层
	/// </summary>
	public async Task ReadBuildingLayer()
	{
		var request = ++_layerRequest;
		// The list and counter are reset before the request, so a building without a code or a
		// failed call leaves no floors.
		BuildingLayers.Clear();
		SelectedBuildingLayerCount = "0/5";

		if(SelectedBuilding?.BuildingCode.IsNotNullOrEmpty() == true)
		{
			// ShowAll is cleared on the building object that is posted as the request body.
			SelectedBuilding.ShowAll = false;
			ResultDto<List<BuildingLayerDto>> res =
				await _httpClient.PostJsonAsync<BuildingDto, List<BuildingLayerDto>>("/Api/BuildingLayer/GetLayerList", SelectedBuilding);
			if (request != _layerRequest) return;
			if(false == res.Succeeded)
			{
				await base.View.ShowError(res.Errors);
				return;
			}

			// By here the stamp still equals _layerRequest, so these floors belong to the building
			// currently selected.
			BuildingLayers.AddRange(res.Data.ToArray());
		}
	}

	/// <summary>
	/// 楼层权限
	/// </summary>
	[ObservableProperty] private bool _limitBuildingLayers;

	/// <summary>
	/// Switching off unchecks every floor and resets the counter; switching on keeps whatever is
	/// checked.
	/// </summary>
	partial void OnLimitBuildingLayersChanged(bool oldValue, bool newValue)
	{
		if(false == newValue)
		{
			BuildingLayers.ForEach(l =>
			{
				l.IsChecked = false;
			});
			SelectedBuildingLayer = null;
			SelectedBuildingLayerCount = "0/5";
		}
	}

	/// <summary>
	/// 楼层列表
	/// </summary>
	[ObservableProperty] private ObservableCollection<BuildingLayerDto> _buildingLayers;

	/// <summary>
	/// 选中楼层
	/// </summary>
	[ObservableProperty] private BuildingLayerDto? _selectedBuildingLayer;

	/// <summary>
	/// 按钮的文本信息
	/// </summary>
	[ObservableProperty] private string _selectedBuildingLayerCount;

	/// <summary>
	/// Enforces the five-floor cap after a row click: if more than five are checked and a row is
	/// selected, that row is unchecked and an error shown. Example: five checked, a sixth clicked
	/// gives 6 &gt; 5, so the sixth is unchecked and the text stays "5/5".
	/// </summary>
	[RelayCommand]
	public async Task BuildingLayersRowClickHandle()
	{
		if(this.BuildingLayers.Count(r => r.IsChecked) > 5 && null != SelectedBuildingLayer)
		{
			SelectedBuildingLayer.IsChecked = false;
			await base.View.ShowError(L.Text["楼层数量最多选5个"]);
		}

		SelectedBuildingLayerCount = $"{this.BuildingLayers.Count(r => r.IsChecked)}/5";
	}

	/// <summary>
	/// 区域列表
	/// </summary>
	[ObservableProperty] private ObservableCollection<AreaInfoDto> _areaInfos;

	/// <summary>
	/// 选中区域
	/// </summary>
	[ObservableProperty] private AreaInfoDto? _selectedAreaInfo;

	/// <summary>
	/// 按钮的文本
	/// </summary>
	[ObservableProperty] private string _selectedAreaInfoCount;

	/// <summary>
	/// 最多选择区域数量
	/// </summary>
	[ObservableProperty] private int _canSelectAreaInfoCount;

	/// <summary>
	/// Same cap logic as floors, but the limit is CanSelectAreaInfoCount, which Loaded sets to 2 or
	/// 8.
	/// </summary>
	[RelayCommand]
	public async Task AreaInfosRowClickHandle()
	{
		if(this.AreaInfos.Count(r => r.IsChecked) > this.CanSelectAreaInfoCount && null != SelectedAreaInfo)
		{
			SelectedAreaInfo.IsChecked = false;
			await base.View.ShowError(L.Text["区域数量最多选{0}个", CanSelectAreaInfoCount]);
		}

		SelectedAreaInfoCount = $"{this.AreaInfos.Count(r => r.IsChecked)}/{this.CanSelectAreaInfoCount}";
	}

	/// <summary>
	/// 有效截止日期
	/// </summary>
	[ObservableProperty] private DateTime _expirationDate;

	/// <summary>
	/// 持卡人列表
	/// </summary>
	[ObservableProperty] private ObservableCollection<Employees> _employees;

	/// <summary>
	/// 选中的持卡人
	/// </summary>
	[ObservableProperty] private Employees? _selectedEmployees;

	/// <summary>
	/// 备注
	/// </summary>
	[ObservableProperty] private string _remark;

	/// <summary>
	/// 是否自动挂失前卡
	/// </summary>
	[ObservableProperty] private bool _replaceLastOne;

	/// <summary>
	/// 自动挂失前卡时的按钮是否可用
	/// </summary>
	[ObservableProperty] private bool _replaceLastOneIsEnabled;

	/// <summary>
	/// Window 1 defaults to 00:00–23:59 (all day); windows 2 and 3 default to 00:00–00:00. Because
	/// no getter returns null, the !.Value uses in MakeCard and the range checks always have
	/// values.
	/// </summary>
	public TimeOnly? STime1
	{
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

	/// <summary>
	/// 时间段2 时是否可用
	/// </summary>
	[ObservableProperty] private bool _sTime2IsEnabled;

	public TimeOnly? ETime2
	{
		get => _eTime2 ?? new TimeOnly(0, 0);
		set => SetProperty(ref _eTime2, value);
	}

	/// <summary>
	/// 时间段2 时是否可用
	/// </summary>
	[ObservableProperty] private bool _eTime2IsEnabled;

	public TimeOnly? STime3
	{
		get => _sTime3 ?? new TimeOnly(0, 0);
		set => SetProperty(ref _sTime3, value);
	}

	/// <summary>
	/// 时间段3 时是否可用
	/// </summary>
	[ObservableProperty] private bool _sTime3IsEnabled;

	public TimeOnly? ETime3
	{
		get => _eTime3 ?? new TimeOnly(0, 0);
		set => SetProperty(ref _eTime3, value);
	}

	/// <summary>
	/// 时间段3 时是否可用
	/// </summary>
	[ObservableProperty] private bool _eTime3IsEnabled;

	/// <summary>
	/// 卡片序列号
	/// </summary>
	[ObservableProperty] private int _replaceNo;

	#endregion

	#region Methods

	/// <summary>
	/// Loads in a fixed order: permission, config, buildings (selecting the first triggers a floor
	/// load), areas, employees, replace number, reader limits. Any failed fetch returns early and
	/// also skips the reader-type setup at the end.
	/// </summary>
	public override async Task Loaded(object sender, EventArgs e)
	{
		if(false == await HasPower(true))
		{
			base.View.ShowNoAccessPage();
			return;
		}
		
		if(_systemConfig.IsNull())
		{
			_systemConfig = await _systemConfigService.GetConfigAsync();
		}

		ResultDto<List<BuildingDto>> resBuilding = await _httpClient.PostAsync<List<BuildingDto>>("/Api/Building/ReadAll");
		if(false == resBuilding.Succeeded)
		{
			await View.ShowError(resBuilding.Errors);
			return;
		}

		Buildings.ClearAll()
				 .AddRange(resBuilding.Data.ToArray());
		SelectedBuilding = Buildings.FirstOrDefault();

		ResultDto<List<AreaInfoDto>> resAreaInfo = await _httpClient.PostAsync<List<AreaInfoDto>>("/Api/AreaInfo/ReadAll");
		if(false == resAreaInfo.Succeeded)
		{
			await View.ShowError(resAreaInfo.Errors);
			return;
		}

		AreaInfos.ClearAll()
				 .AddRange(resAreaInfo.Data.ToArray());

		ResultDto<List<Employees>> resEmployees = await _httpClient.PostAsync<List<Employees>>("/Api/Employees/ReadAll/1");
		if(false == resEmployees.Succeeded)
		{
			await View.ShowError(resEmployees.Errors);
			return;
		}

		Employees.ClearAll()
				 .AddRange(resEmployees.Data.ToArray());

		await GetReplaceNo(ReplaceLastOne);

		// Irs33S readers allow two areas and only time window 1 is editable; every other reader
		// allows eight areas and all three windows.
		if(_clientVar.ReaderType == ReaderType.Irs33S)
		{
			CanSelectAreaInfoCount = 2;
			STime2IsEnabled = false;
			ETime2IsEnabled = false;
			STime3IsEnabled = false;
			ETime3IsEnabled = false;
		}
		else
		{
			CanSelectAreaInfoCount = 8;
			STime2IsEnabled = true;
			ETime2IsEnabled = true;
			STime3IsEnabled = true;
			ETime3IsEnabled = true;
		}
		SelectedAreaInfoCount = $"0/{this.CanSelectAreaInfoCount}";
	}

	/// <summary>
	/// 判断是否有权限
	/// </summary>
	private async Task<bool> HasPower(bool showError = true)
	{
		ResultDto hasAccess = await _sysPowerServices.GetPower(75);
		if(hasAccess.Succeeded)
		{
			return true;
		}
		else
		{
			if(showError)
			{
				await View.ShowError(hasAccess.Errors);
			}

			return false;
		}
	}

	/// <summary>
	/// Checking the auto-report-lost box requires confirmation; any answer but Yes unchecks it.
	/// Either way the replace number is refetched with the final flag, so the shown number matches
	/// the choice.
	/// </summary>
	[RelayCommand]
	public async Task ReplaceLast()
	{
		if(ReplaceLastOne == true)
		{
			DialogResult dr = await View.ShowConfirm(L.Text["勾选自动挂失前卡,会使之前发的所有同类型的卡片失效.\r\n在同类型卡片没有丢失的情况下,不要勾选.\r\n您确定要继续吗?"]);
			if(dr != DialogResult.Yes)
			{
				ReplaceLastOne = false;
			}
		}

		await GetReplaceNo(ReplaceLastOne);
	}

	/// <summary>
	/// 根据设定的(场地代码和卡序列号)获取卡片序列号
	/// </summary>
	/// <param name="isReplaceOld">是否自动挂失前卡</param>
	private async Task<bool> GetReplaceNo(bool isReplaceOld = false)
	{
		ResultDto<byte> res = await _httpClient.PostJsonAsync<GetReplaceNoDto, byte>("/Api/KeyCardReplaceNo/GetReplaceNo",
																					 new GetReplaceNoDto(20, isReplaceOld));
		if(false == res.Succeeded)
		{
			await View.ShowError(res.Errors);
			return false;
		}

		this.ReplaceNo = res.Data;
		return true;
	}

	/// <summary>
	/// 制卡
	/// </summary>
	[RelayCommand]
	public async Task MakeCard()
	{
		try
		{
			if(false == await HasPower(true))
			{
				return;
			}

			if(LimitBuildings && SelectedBuilding == null)
			{
				await View.ShowError(L.Text["请选择一个楼栋"]);
				return;
			}

			if(LimitBuildingLayers)
			{
				if(BuildingLayers.Count(r => r.IsChecked) <= 0)
				{
					await View.ShowError(L.Text["请选择一个楼层"]);
					return;
				}

				if(BuildingLayers.Count(r => r.IsChecked) > 5)
				{
					await View.ShowError(L.Text["选择的楼层数量已超最大值:{0}", 5]);
					return;
				}
			}
			else
			{
				// With floors unrestricted, unchecking them makes selectedBuildingLayers an empty
				// string below.
				BuildingLayers.ForEach(l =>
				{
					l.IsChecked = false;
				});
			}

			if(AreaInfos.Count(r => r.IsChecked) > this.CanSelectAreaInfoCount)
			{
				await View.ShowError(L.Text["选择的区域数量已超最大值:{0}", CanSelectAreaInfoCount]);
				return;
			}

			// Each check runs only when its system config switch is on.
			if(_systemConfig.CheckDateValid == true && false == _readerService.CheckValidDateTime(ExpirationDate))
			{
				await View.ShowError(L.Text["无效的有效期"]);
				return;
			}

			if(_systemConfig.CheckSpecialCardUser == true && null == SelectedEmployees)
			{
				await View.ShowError(L.Text["持卡人不能为空"]);
				return;
			}

			// Equal start and end times pass; only start later than end is rejected.
			if(STime1 > ETime1)
			{
				await View.ShowError(L.Text["时段1时间范围错误"]);
				return;
			}

			if(STime2 > ETime2)
			{
				await View.ShowError(L.Text["时段2时间范围错误"]);
				return;
			}

			if(STime3 > ETime3)
			{
				await View.ShowError(L.Text["时段3时间范围错误"]);
				return;
			}

			DialogResult dr = await View.ShowConfirm(L.Text["是否确定要制作电梯卡?"]);
			if(dr != DialogResult.Yes)
			{
				return;
			}

			using(View.ShowLoading("Loading"))
			{
				// Everything below runs only when PreparedIssue returns true; otherwise the
				// loading indicator closes silently.
				if(await _checkRewriterService.PreparedIssue(View) == true)
				{
					// The replace number is fetched again right before writing, so the card
					// carries the server's current value.
					if(await GetReplaceNo(ReplaceLastOne) == false)
					{
						return;
					}

					// 当标记 制卡中 为 true 时：不进行断线响应操作；
					_clientVar.IsMakingCard = true;

					// The all-buildings and all-floors bits are set exactly when the matching
					// restriction is off.
					byte makeCardFlags = _readerService.GetMakeCardFlagsValue(openDbLock: false,
																			  channelMode: false,
																			  allBuildings: !LimitBuildings,
																			  allLayers: !LimitBuildingLayers);

					// Codes are zero-padded to three digits and joined with dots, e.g. floors "1"
					// and "12" give "001.012"; no checked rows give "".
					var selectedBuildingLayers = string.Join(".", this.BuildingLayers.Where(l => l.IsChecked).Select(l => l.LayerCode.PadLeft(3, '0')));
					var selectedArea = string.Join(".", this.AreaInfos.Where(a => a.IsChecked).Select(a => a.AreaCode.PadLeft(3, '0')));
					// One timestamp serves as both the card's issue time and the record's
					// CheckInDate.
					var appNowTime = DateTime.Now;

					Result<string> cardByteStr;
					// Status 0 means the write failed: Yes retries with identical arguments, any
					// other answer leaves without saving a record.
					while(true)
					{
						// 新流程调用下位机sdk制卡
						cardByteStr = await _readerService.LS_MakeElevatorCard(SelectedBuilding?.BuildingCode.ToInt() ?? 0, // 如果是all 要传0 而不是null
																			   selectedBuildingLayers,
																			   selectedArea,
																			   appNowTime,
																			   ExpirationDate,
																			   STime1!.Value, ETime1!.Value,
																			   STime2!.Value, ETime2!.Value,
																			   STime3!.Value, ETime3!.Value,
																			   makeCardFlags,
																			   ReplaceNo);

						if(cardByteStr.Status == 0)
						{
							dr = await View.ShowConfirm(cardByteStr.Message.TranslateErrorX(), L.Text["制卡失败,是否重试?"]);
							if(dr == System.Windows.Forms.DialogResult.Yes)
							{
								continue;
							}
							else
							{
								return;
							}
						}

						break;
					}

					var cardCode = cardByteStr.Data;

					// Reads the card back; the expiry stored on the card replaces ExpirationDate,
					// so the record's CheckOutDate matches the card.
					Result<Infrastructure.Shared.Models.CARD_INFO> readCardInfoRes = await _readerService.LS_GetCardInformation();
					if(readCardInfoRes.Status == 0)
					{
						await View.ShowError(readCardInfoRes.Message.TranslateErrorX());
						return;
					}

					ExpirationDate = readCardInfoRes.Data.EDateTime.ToDateTime();

					// 整合需要保存的制卡明细数据
					MakeCardRecord makeCardRecord = new MakeCardRecord()
					{
						CardCode = cardCode,
						CardTypeCode = 20,
						CardType = "ELEVATOR_CARD",
						UserID = SelectedEmployees?.EmpID,
						UserName = SelectedEmployees?.EmpName,
						IDCode = SelectedEmployees?.EmpID,
						IDType = "Others",
						Operator = _clientVar.UserId,
						CheckInDate = appNowTime,
						CheckOutDate = ExpirationDate,
						BuildingCode = LimitBuildings ? this.SelectedBuilding?.BuildingCode : "All",
						LayerList = LimitBuildingLayers ? selectedBuildingLayers : "All",
						AreaList = selectedArea,
						TimeSection1 = $"{STime1!.Value.ToString("HH:mm:ss")}-{ETime1!.Value.ToString("HH:mm:ss")}",
						TimeSection2 = $"{STime2!.Value.ToString("HH:mm:ss")}-{ETime2!.Value.ToString("HH:mm:ss")}",
						TimeSection3 = $"{STime3!.Value.ToString("HH:mm:ss")}-{ETime3!.Value.ToString("HH:mm:ss")}",
						ReplaceNo = ReplaceNo.ToByte(),
						Remark = Remark,
					};

					// The record is posted only after the card was written and read back
					// successfully.
					ResultDto<int> res = await _httpClient.PostJsonAsync<MakeCardRecord, int>($"/Api/MakeCardRecord/AddMakeElevatorCardRecord", makeCardRecord);
					if(false == res.Succeeded)
					{
						await View.ShowError(res.Errors);
						return;
					}

					// Unchecking after success means the next card will not report earlier cards
					// as lost unless the box is checked again.
					this.ReplaceLastOne = false;
					await View.ShowInfo(L.Text["制卡成功"]);
				}
			}
		}
		finally
		{
			_clientVar.IsMakingCard = false;
		}
	}

	[RelayCommand]
	public void Toggle()
	{
		// Flips whether the auto-report-lost checkbox can be used.
		ReplaceLastOneIsEnabled = !ReplaceLastOneIsEnabled;
	}

	[RelayCommand]
	public void Close()
	{
		base.View.Close();
	}

	#endregion
}
