/*
 * Runs a dialog that writes client authorization cards through a card reader service, in one of
 * two modes chosen by MakeType: making a new card or reissuing one from an existing card. Both
 * modes read or generate card data, pass it through readerService.PF_SimpleXOR, and write the card
 * while the shared ClientVar.IsMakingCard flag is raised. They then post a record to the server
 * and show a completion dialog. Each mode returns an error string, empty on success, which Loaded
 * and MakeAuthCard show to the user. Other commands read a card's code and sector, and make
 * engineering test cards and sample-lock master cards.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.DependencyInjection;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.Views.SysManagement.AuthorizationCards;
using Furion.Localization;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Models;
using Infrastructure.Shared.Services;
using LockSDK.Service;
using Microsoft.Extensions.DependencyInjection;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows;
using WinWpf.Shared.Extensions;
using static WinWpf.Shared.ViewModels.Base.ViewModelBaseExtend;

namespace ObdaNo.Shared.ViewModels.SysManagement.AuthorizationCards
{
    public partial class MakeAuthCardOldViewModel : ViewModelBase
    {
        private readonly ReaderService readerService;
        private readonly HttpClient httpClient;
        /// <summary>
        /// Shared client state: this class reads the reader type, connection state and current user
        /// from it, and sets IsMakingCard while a card is being written.
        /// </summary>
        private readonly ClientVar clientVar;

        public MakeAuthCardOldViewModel(ReaderService readerService, HttpClient httpClient, ClientVar clientVar)
        {
            this.readerService = readerService;
            this.httpClient = httpClient;
            this.clientVar = clientVar;
        }

        /// <summary>
        /// 制卡类型：1-制备授权卡，2-补办授权卡
        /// </summary>
        public int MakeType { get; set; }

        [ObservableProperty]
        private string viewTitle;

        /// <summary>
        /// MakeType 1 starts making a new card as soon as the view loads and closes the view if
        /// that succeeds; on failure the error is shown and the view stays open. Any other MakeType
        /// value is treated as a reissue and only locks the inputs.
        /// </summary>
        public override async Task Loaded(object sender, RoutedEventArgs e)
        {
            if (MakeType == 1)
            {
                ViewTitle = L.Text["制作新授权卡"];
                CardAreaIsEnabled = true;
                AuthorizeCodeIsEnabled = true;
                IsDemoLockIsEnabled = true;
                //制备授权卡
                string errorMessage = await MakeNewAuthCard();
                if (errorMessage.IsNotNullOrEmpty())
                {
                    await View.ShowError(errorMessage, "Error");
                    return;
                }
                else
                {
                    Close();
                }
            }
            else
            {
                ViewTitle = L.Text["补发授权卡"];
                // A reissued card keeps the data read from the old card, so sector, code and
                // test-card choices are disabled.
                CardAreaIsEnabled = false; //补发授权卡 扇区区域不可以更改
                AuthorizeCodeIsEnabled = false; //补发授权卡 授权码不可能输入
                IsDemoLockIsEnabled = false; //补发授权卡 是否为工程测试卡不可以改变
            }
        }

        [ObservableProperty]
        private int cardArea; // 扇区区域号

        [ObservableProperty]
        private bool cardAreaIsEnabled; // 是否可以修改扇区范围

        [ObservableProperty]
        private int authorizeCode; // 门锁授权码

        private bool authorizeCodeIsEnabled; // 是否可以修改门锁授权码

        /// <summary>
        /// Reports false whenever IsDemoLock is set, whatever was assigned, because a test card
        /// ignores AuthorizeCode in MakeNewAuthCard.
        /// </summary>
        public bool AuthorizeCodeIsEnabled
        {
            get => authorizeCodeIsEnabled && !IsDemoLock;
            set => SetProperty(ref authorizeCodeIsEnabled, value);
        }

        /// <summary>
        /// NotifyPropertyChangedFor makes the view re-read AuthorizeCodeIsEnabled when this
        /// changes; without it the code input would not lock or unlock.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(AuthorizeCodeIsEnabled))]
        private bool isDemoLock; //  是否是工程测试卡

        [ObservableProperty]
        private bool isDemoLockIsEnabled; // 是否可以修改是否是工程测试卡

        /// <summary>
        /// 读取授权卡信息
        /// </summary>
        [RelayCommand]
        public async Task ReadCardInfo()
        {
            //是否正在加载中
            using var loading = this.ShowLoading("Loading");

            var getClientFromCard = await readerService.LS_GetClientFromCard("<card-key>", 0);

            if (getClientFromCard.Status == StatusCodes.Error)
            {
                await View.ShowError(getClientFromCard.Message.TranslateErrorX(), "Error");
                return;
            }

            // The card data arrives as a string and is turned into bytes before being passed to
            // PF_SimpleXOR; the later indexes read positions 2 to 4 of the result.
            var data = getClientFromCard.Data.ToBytes();

            data = await readerService.PF_SimpleXOR(data, 4, 121);

            // Bytes 2 and 3 form a big-endian 16-bit value: for example 0x33 and 0x57 give 51 *
            // 256 + 87 = 13143, which the next check treats as the sample-lock code.
            int applicationCode = (data[2] << 8) + data[3];//授权码 工程测试卡授权码：13143

            int iSector = data[4]; //扇区号

            if (applicationCode == 13143)
            {
                await View.ShowInfo(L.Text["授权码: 样锁授权码"], "Information");
                return;
            }

            // The sector number is shown only for the Card_S50Menusys reader type; other readers
            // show the code alone.
            if (clientVar.ReaderType == ReaderType.Card_S50Menusys)
            {
                await View.ShowInfo(L.Text["授权码: {0},扇区号: {1}", applicationCode, iSector], "Information");
            }
            else
                await View.ShowInfo(L.Text["授权码: {0}", applicationCode], "Information");
        }

        /// <summary>
        /// 制作授权卡
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        public async Task MakeAuthCard()
        {
            string errorMessage;
            // MakeType 2 reissues from the card on the reader; every other value makes a new card.
            if (MakeType == 2) //补发授权卡
            {
                errorMessage = await MakeAuthCardFromOldCard();
            }
            else //制备授权卡
            {
                errorMessage = await MakeNewAuthCard();
            }

            if (errorMessage.IsNotNullOrEmpty())
            {
                await View.ShowError(errorMessage, "Error");
                return;
            }

            // Setting DialogResult reports success to whoever opened this view as a dialog.
            View.DialogResult = true;
        }

        /// <summary>
        /// 从旧卡中制备一张授权卡
        /// </summary>
        public async Task<string> MakeAuthCardFromOldCard()
        {

            //是否正在加载中
            using var loading = this.ShowLoading("Loading");

            //从授权卡中获取用户授权信息
            var getClientFromCard = await readerService.LS_GetClientFromCard("<card-key>", 0);

            if (getClientFromCard.Status == StatusCodes.Error)
            {
                return getClientFromCard.Message.TranslateErrorX();
            }

            // The ROM read result is used only for its message, which is put in front of the write
            // error below.
            var readRom = await readerService.LS_ReadRom();

            // The raw card data string is reused unchanged as the new card's password, and its
            // byte at index 4 is passed as the sector.
            string clientPsw = getClientFromCard.Data;

            byte[] pKey = clientPsw.ToBytes();

            //新制备的授权卡，还原成正式的授权卡
            clientVar.IsMakingCard = true;

            var makeClientCard = await readerService.LS_MakeClientCard(clientPsw, 1, pKey[4], "<client-card-key>");
            if (makeClientCard.Status == StatusCodes.Error)
            {
                clientVar.IsMakingCard = false;
                return (readRom.Message.TranslateErrorX() + makeClientCard.Message.TranslateErrorX());
            }

            clientVar.IsMakingCard = false;

            // A failed record upload is shown by AddMakeClientCardRecord but does not change the
            // empty string returned here.
            await AddMakeClientCardRecord(makeClientCard.Data, "MakeAuthCardFromOldCard");

            // 弹出制卡完毕提示
            Ioc.Default.GetRequiredService<MakeAuthCardOKHintView>().ShowDialog(View);

            return string.Empty;
        }

        /// <summary>
        /// 制备新的授权卡
        /// </summary>
        /// <returns></returns>
        public async Task<string> MakeNewAuthCard()
        {

            //是否正在加载中
            using var loading = this.ShowLoading("Loading");

            // Generates a client code with mode 1; after PF_SimpleXOR its bytes 0 to 3 supply code
            // data and byte 4 the default sector.
            var genClientCode = await readerService.LS_GenClientCode(1, "<card-key>");
            if (genClientCode.Status == StatusCodes.Error)
            {
                return genClientCode.Message.TranslateErrorX();
            }

            byte[] temp = genClientCode.Data.ToBytes();

            temp = await readerService.PF_SimpleXOR(temp, 4, 121);

            char iSector = (char)temp[4];
            // The key is laid out as 4 code bytes, 1 sector byte and 3 zero bytes.
            byte[] key = new byte[8];

            //设置扇区，不为0时就使用新设置的扇区
            if (CardArea > 0)
                iSector = (char)CardArea;

            //先往数组里面添加扇区数据
            if (IsDemoLock)
            {
                // For a test card all four code bytes come from the generated code, so
                // AuthorizeCode is ignored.
                key[0] = temp[0];
                key[1] = temp[1];
                key[2] = temp[2];
                key[3] = temp[3];
            }
            else
            {
                //添加授权码数据
                if (AuthorizeCode > 0)
                {
                    key[0] = temp[0];
                    key[1] = temp[1];
                    // The entered code is split big-endian into bytes 2 and 3: for example 1000
                    // gives 1000 >> 8 = 3 and 1000 & 0xFF = 232.
                    key[2] = (byte)(AuthorizeCode >> 8);
                    key[3] = (byte)(AuthorizeCode & 0xFF);
                }
                else
                {
                    //添加ID号加授权码数据
                    var genClientCodeResult = await readerService.LS_GenClientCode(0, "<card-key>");
                    if (genClientCodeResult.Status == StatusCodes.Error)
                    {
                        return genClientCodeResult.Message.TranslateErrorX();
                    }

                    // The key array is replaced by the mode-0 code's bytes, so that array must
                    // have at least 8 entries for the writes to indexes 4 to 7 below.
                    key = genClientCodeResult.Data.ToBytes();
                    key = await readerService.PF_SimpleXOR(key, 4, 121);
                }
            }


            //添加扇区数据
            key[4] = (byte)iSector;
            // Bytes 5 to 7 are cleared even when the key came from the generated code, so any data
            // there is discarded.
            key[5] = 0;
            key[6] = 0;
            key[7] = 0;

            //加密数据
            key = await readerService.PF_SimpleXOR(key, 4, 121);

            // The processed key is written as a hex string with no separator and becomes the card
            // password.
            string clientPsw = key.ToHexString("");

            var readRom = await readerService.LS_ReadRom();

            clientVar.IsMakingCard = true;

            // The sector passes through char and then byte, so a CardArea above 255 keeps only its
            // low 8 bits: for example 300 becomes 44.
            var makeClientCard = await readerService.LS_MakeClientCard(clientPsw, 1, iSector, "<client-card-key>");
            if (makeClientCard.Status == StatusCodes.Error)
            {

                clientVar.IsMakingCard = false;
                return (readRom.Message.TranslateErrorX() + makeClientCard.Message.TranslateErrorX());
            }

            clientVar.IsMakingCard = false;

            await AddMakeClientCardRecord(makeClientCard.Data, "MakeNewAuthCard");

            // 弹出制卡完毕提示
            Ioc.Default.GetRequiredService<MakeAuthCardOKHintView>().ShowDialog(View);

            return string.Empty;
        }

        /// <summary>
        /// 制作记录
        /// </summary>
        /// <param name="cardCode"></param>
        /// <returns></returns>
        private async Task AddMakeClientCardRecord(string cardCode, string remark)
        {
            // An empty card code from the write skips the server record entirely.
            if (cardCode.IsNullOrEmpty())
                return;

            // The record is always filed as a client card with ReplaceNo 0, for new and reissued
            // cards alike; the remark names which method made it.
            MakeCardRecord record = new MakeCardRecord()
            {
                CardCode = cardCode,
                CardTypeCode = 0, //卡类型码：0-客户授权卡，1-工程测试卡，2-普通物理卡，255/什么都不写-样锁总卡
                CardType = "CLIENT_CARD",
                UserID = clientVar.UserId,
                UserName = clientVar.UserName,
                IDCode = clientVar.UserId,
                IDType = "Others",
                Operator = clientVar.UserId,
                ReplaceNo = 0, //0-制作，1-补制作（新制作），2-补制作（旧制作）
                Remark = remark,
            };

            //调用接口添加
            var result = await httpClient.PostJsonAsync<MakeCardRecord, int>("/Api/MakeCardRecord/AddMakeClientCardRecord", record);
            // A failed post is shown to the user here and not passed back to the caller.
            if (!result.Succeeded)
            {
                await View.ShowError(result.Errors, "Error");
            }
        }

        /// <summary>
        /// 制备工程测试卡
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        public async Task MakeTestCard()
        {
            // A null ReaderConnected counts as not connected because of the != true check.
            if (clientVar.ReaderConnected != true || clientVar.ReaderInfo == null)
            {
                await View.ShowError(L.Text["发卡机未连接"], "Error");
                return;
            }

            // As in the other write paths, the flag is raised for the write and cleared on both
            // the error and success paths.
            clientVar.IsMakingCard = true;

            var result = await readerService.LS_MakeTestCard();
            if (result.Status == StatusCodes.Error)
            {
                clientVar.IsMakingCard = false;
                await View.ShowError(result.Message.TranslateErrorX(), "Error");
                return;
            }

            clientVar.IsMakingCard = false;
            await View.ShowInfo(L.Text["制作工程测试卡成功"], "Information");
        }

        /// <summary>
        /// 制作样锁总卡
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        public async Task MakeSampleChief()
        {
            // Uses the same connection check as MakeTestCard; the two card-making methods differ
            // only in the reader call and the success message.
            if (clientVar.ReaderConnected != true || clientVar.ReaderInfo == null)
            {
                await View.ShowError(L.Text["发卡机未连接"], "Error");
                return;
            }

            clientVar.IsMakingCard = true;

            var result = await readerService.LS_MakeSampleChief();
            if (result.Status == StatusCodes.Error)
            {
                clientVar.IsMakingCard = false;
                await View.ShowError(result.Message.TranslateErrorX(), "Error");
                return;
            }

            clientVar.IsMakingCard = false;
            await View.ShowInfo(L.Text["制作样锁总卡成功"], "Information");
        }

        [RelayCommand]
        public void Close()
        {
            // Used by Loaded after a new card is made and exposed as a command for the view.
            View.Close();
        }
    }
}
