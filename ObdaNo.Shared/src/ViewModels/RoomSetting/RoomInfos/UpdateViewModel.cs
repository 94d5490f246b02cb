/*
 * Edits one stored room, identified by Id. On load it reads the room from the server and fills the
 * inherited selection properties from it. It also locks the identity fields when the room's status
 * code is 1. OkAsync builds a new RoomInfo from the edited values, asks for confirmation when the
 * generated lock number changes, and derives BuildingReplaceNo from the room name. It then posts
 * the update and closes the view only on success.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.Input;
using Domain.Shared.Services;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using Furion.Localization;
using Infrastructure.Shared.Extensions;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;


namespace ObdaNo.Shared.ViewModels.RoomSetting.RoomInfos
{
    public partial class UpdateViewModel : CommonViewModel
    {
        private readonly HttpClient _httpClient;
        private readonly ISharedService _sharedService;
        public int Id { get; set; }
        public RoomInfo DbRoomInfo { get; set; }

        public UpdateViewModel(HttpClient httpClient, RoomRemark roomRemark, SystemConfigService systemConfigService, ISharedService sharedService) : base(httpClient, roomRemark, systemConfigService, sharedService)
        {
            _httpClient = httpClient;
            _sharedService = sharedService;
        }

        public override async Task Loaded(object sender, RoutedEventArgs e)
        {
            // Base loading runs first so that the lists searched below (Buildings, RoomTypes,
            // AreaInfos) are available.
            await base.Loaded(sender, e);

            var resultDto = await _httpClient.PostAsync<RoomInfo>($"/Api/RoomInfo/Read/{Id}");
            if (!resultDto.Succeeded)
            {
                await View.ShowError(resultDto.Errors);
                return;
            }
            DbRoomInfo = resultDto.Data;

            await SetSelectedBuilding(Buildings.FirstOrDefault(b => b.BuildingCode == DbRoomInfo.BuildingCode));
            // The building is set and awaited before the layer is looked up in BuildingLayers.
            await SetSelectedBuildingLayer(BuildingLayers.FirstOrDefault(b => b.LayerCode == DbRoomInfo.LayerCode));
            // A sub-room code is restored only for lock type 2.
            if (DbRoomInfo.LockType == 2)
            {
                await SetSelectedSubRoomCode(DbRoomInfo.SubRoomCode);
            }

            RoomCode = DbRoomInfo.RoomCode;
            RoomName = DbRoomInfo.RoomName;
            // FirstOrDefault leaves a selection null when the stored code has no match in its
            // list.
            SelectedRoomType = RoomTypes.FirstOrDefault(r => r.Id == DbRoomInfo.RoomTypeId);
            SelectedAreaInfo = AreaInfos.FirstOrDefault(a => a.AreaCode == DbRoomInfo.Area1);
            SelectedOpenAreaInfo = AreaInfos.FirstOrDefault(a => a.AreaCode == DbRoomInfo.Area4);
            RoomPrice = DbRoomInfo.RoomPrice;
            MaxCardCount = DbRoomInfo.MaxCardCount;
            IsChanelMode = DbRoomInfo.IsChanelMode;
            IsGate = DbRoomInfo.IsGate;
            SelectedRemark = DbRoomInfo.Remark.TranslateL();
            LayerSn = DbRoomInfo.LayerSN!.Value;
            // A room with status code 1 keeps its building, layer, room code, sub-room and name
            // fixed; only the other fields stay editable.
            if (DbRoomInfo.StatusCode == 1)
            {
                BuildingsIsEnabled = false;
                BuildingLayersIsEnabled = false;
                RoomCodeIsEnabled = false;
                SubRoomCodesIsEnabled = false;
                RoomNameIsEnabled = false;
            }
        }

        [RelayCommand]
        private async Task OkAsync()
        {
            using Loading loading = this.ShowLoading("Loading");

            // Missing selections become empty strings or 0, while the two area codes stay null.
            RoomInfo newRoomInfo = new()
            {
                Id = Id,
                BuildingCode = SelectedBuilding?.BuildingCode ?? "",
                LayerCode = SelectedBuildingLayer?.LayerCode ?? "",
                RoomCode = RoomCode ?? "",
                SubRoomCode = SelectedSubRoomCode ?? "",
                RoomName = RoomName ?? "",
                RoomTypeId = SelectedRoomType?.Id ?? 0,
                Area1 = SelectedAreaInfo?.AreaCode,
                Area4 = SelectedOpenAreaInfo?.AreaCode,
                RoomPrice = RoomPrice,
                MaxCardCount = MaxCardCount,
                IsChanelMode = IsChanelMode,
                IsGate = IsGate,
                Remark = Remarks.GetRemark(SelectedRemark),
                LayerSN = LayerSn,
            };

            //如果房间信息变更 2025-04-21
            string lockNo = _sharedService.GenLockNo(newRoomInfo.BuildingCode, newRoomInfo.LayerCode, newRoomInfo.RoomCode, newRoomInfo.SubRoomCode);
            // The confirmation appears only when building, layer, room or sub-room changes the
            // generated lock number; any answer but Yes aborts without saving.
            if (DbRoomInfo.LockNo != lockNo)
            {
                if (await View.ShowConfirm(L.Text["修改房号会导致房号数据异常,发卡失败,请谨慎操作.是否继续?"]) != DialogResult.Yes)
                {
                    return;
                }
            }

            //此处作法备注
            //1.看房间名称最后是否包括 海栏号
            //2.如果包括,则把最后的海栏号去掉,得到楼岛号替换号：住宿的房间号。存入BuildingReplaceNo,供采集器抓取时识别
            //还原为老代码 begin ------------

            int layerNo = newRoomInfo.LayerCode.ToInt();
            // Only layer codes that parse to 1 through 99 get a BuildingReplaceNo here; any other
            // value leaves it unset.
            if (layerNo > 0 && layerNo < 100)
            {
                layerNo = newRoomInfo.LayerCode.ToInt();
                // Example: layer "03" parses to 3 and LayerSn 7 pads to "07", giving the key
                // "307".
                var key = layerNo + LayerSn.PadLeft(2, '0');

                // The last occurrence is used, so with room name "A307" the index is 1 and the
                // prefix "A" becomes the replacement number.
                var index = newRoomInfo.RoomName.LastIndexOf(key, StringComparison.OrdinalIgnoreCase);
                if (index >= 0)
                {
                    var replaceNo = newRoomInfo.RoomName[..index];

                    newRoomInfo.BuildingReplaceNo = replaceNo;
                }
                else
                {
                    // Without the key in the name, the value comes from the selected building
                    // instead.
                    newRoomInfo.BuildingReplaceNo = SelectedBuilding?.BuildingReplaceNo;
                }
            }

            //还原为老代码 end -------------

            var resultDto = await _httpClient.PostJsonAsync<RoomInfo, int>("/Api/RoomInfo/Update2", newRoomInfo);
            if (!resultDto.Succeeded)
            {
                // On failure the error is shown and the view stays open with the edits intact.
                await View.ShowError(resultDto.Errors);
                return;
            }

            this.Close();
        }
    }
}
