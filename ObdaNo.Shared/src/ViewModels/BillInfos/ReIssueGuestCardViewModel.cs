/*
 * Drives a dialog for reissuing a guest card on one bill: on load it fetches the bill's rooms,
 * keeps only some statuses and preselects a room. Each change of the selected room clears the
 * guest list and refills it from that room's card-making records. The config lookup and room
 * request happen in Loaded, which needs BillNo set beforehand. Ok stamps the chosen room with a
 * check-in time and the card count, then ends the dialog with a true result; Close ends it without
 * one.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Dtos.Customers;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using Furion.Localization;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Windows;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.BillInfos
{
    public partial class ReIssueGuestCardViewModel : ViewModelBase
    {
        private readonly HttpClient _httpClient;
        private readonly SystemConfigService _systemConfigService;
        private readonly ClientVar _clientVar;

        public ReIssueGuestCardViewModel(HttpClient httpClient, SystemConfigService systemConfigService, ClientVar clientVar)
        {
            _httpClient = httpClient;
            _systemConfigService = systemConfigService;
            _clientVar = clientVar;
            _billRooms = [];
            _customers = [];
            // The card count starts at 1 so the dialog opens with a usable value before the user
            // edits it.
            _reIssueCardCount = 1;
        }

        /// <summary>
        /// Goes into the GetBillRooms request path, so it has to be assigned before Loaded runs.
        /// </summary>
        public string BillNo { get; set; }
        /// <summary>
        /// Compared by RoomName only, so the preselected room can come from a different list
        /// instance.
        /// </summary>
        public BillRoomDto DefaultSelectedBillRoom { get; set; }
        [ObservableProperty]
        private ObservableCollection<BillRoomDto> _billRooms;
        [ObservableProperty]
        private BillRoomDto _selectedBillRoom;
        [ObservableProperty]
        private ObservableCollection<Customer> _customers;
        [ObservableProperty]
        private string _guestName;
        [ObservableProperty]
        private int _reIssueCardCount;
        [ObservableProperty]
        private bool _consumeOrderIsEnabled;
        [ObservableProperty]
        private bool _consumeOrderIsChecked;
        [ObservableProperty]
        private bool _reIssueAbortOldCardIsEnabled;
        [ObservableProperty]
        private bool _reIssueAbortOldCard;

        public SystemConfig SystemConfig { get; set; }
        public override async Task Loaded(object sender, RoutedEventArgs e)
        {
            SystemConfig = await _systemConfigService.GetConfigAsync();
            var res = await _httpClient.PostAsync<List<BillRoomDto>>($"/Api/BillRooms/GetBillRooms/{BillNo}");
            // On failure the room list and the consume and abort flags are left as they were.
            if (!res.Succeeded)
            {
                await View.ShowError(res.Errors);
                return;
            }
            BillRooms.ClearAll();
            foreach (var room in res.Data)
            {
                // Keeps rooms whose Status is 1 or less, or exactly 3; for statuses 0, 1, 2, 3, 4
                // only 0, 1 and 3 are added.
                if (room.Status is <= 1 or 3)
                    BillRooms.Add(room);
            }
            // Falls back to the first kept room when there is no default or no name match, and to
            // null when none were kept; setting it fires OnSelectedBillRoomChanged.
            SelectedBillRoom = BillRooms.FirstOrDefault(b => b.RoomName == DefaultSelectedBillRoom?.RoomName) ?? BillRooms.FirstOrDefault();
            // A null EnableConsume counts as false, and the checkbox starts in the same state as
            // its enabled flag.
            ConsumeOrderIsEnabled = _clientVar.EnableConsume.GetValueOrDefault();
            ConsumeOrderIsChecked = ConsumeOrderIsEnabled;
            ReIssueAbortOldCard = SystemConfig.System_ReIssueAbortOld.GetValueOrDefault();
        }

        [RelayCommand]
        public async Task Ok()
        {
            if (SelectedBillRoom is null)
            {
                await View.ShowError(L.Text["请选择房间"]);
                return;
            }
            // A status-3 room keeps its current InDate; every other room is stamped with the
            // current time.
            if (SelectedBillRoom.Status == 3)
            {
                SelectedBillRoom.InDate = SelectedBillRoom.InDate;
            }
            else
            {
                SelectedBillRoom.InDate = DateTime.Now;
            }
            // The room object itself carries the chosen count and time out of the dialog.
            SelectedBillRoom.MakeCardCount = ReIssueCardCount;
            ((Window)View).DialogResult = true;
        }

        [RelayCommand]
        public void Close()
        {
            ((Window)View).Close();
        }

        /// <summary>
        /// Being async void, any exception is caught here and shown rather than rethrown to the
        /// caller.
        /// </summary>
        async partial void OnSelectedBillRoomChanged(BillRoomDto oldValue, BillRoomDto newValue)
        {
            try
            {
                // Cleared first, so a null selection or a failed request leaves an empty guest
                // list.
                Customers.Clear();
                if (SelectedBillRoom is null)
                {
                    return;
                }
                var summaryList = await _httpClient.PostJsonAsync<BillRoomDto, List<MakeCardRecord>>("/Api/MakeCardRecord/GetBillRoomMakeCardRecord", SelectedBillRoom);
                if (!summaryList.Succeeded)
                {
                    await View.ShowError(summaryList.Errors);
                    return;
                }
                // When Data is null the list stays empty but GuestName keeps its previous value.
                if (summaryList.Data.IsNotNull())
                {
                    var rangeData = summaryList.Data.Select(m => new Customer
                    {
                        Name = m.UserName,
                        IDCode = m.IDCode,
                        IDTypeCode = m.IDType
                    }).ToArray();
                    Customers.AddRange(rangeData);
                    // Defaults to the first record's name, or null when no records came back.
                    GuestName = Customers.FirstOrDefault()?.Name;
                }
            }
            catch (Exception ex)
            {
                await View.ShowError(ex.Message);
            }
        }
    }
}
