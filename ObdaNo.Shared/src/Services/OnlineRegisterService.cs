/*
 * Drives online registration in a background loop that polls the local API and a cloud service,
 * and writes issued codes to the connected reader. RunLoopTask starts the loop and KillLoopTask
 * stops it. Each pass runs the card-reader step and then the authorization-card step. Each step
 * keeps a current SystemRegister record. While that record is unfinished, the step asks the cloud
 * for its state. A terminal state (2, 0/3 or 4) saves the result through
 * /Api/SystemRegister/UpdateX and marks the record finished. The next pass then looks up a new
 * record, but only while the matching HasNew flag is true.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.Messaging;
using ObdaNo.Application.Contracts.Dtos.SystemRegister;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Messages;
using Furion;
using Furion.DependencyInjection;
using Furion.Extensions;
using Furion.Localization;
using Furion.UnifyResult;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.MessageBoxs;
using LockSDK.Api.Models;
using LockSDK.Service;
using Serilog;
using System.Net.Http;
using System.Text.Json;
using WinWpf.Shared.Extensions;

namespace ObdaNo.Shared.Services;

    /// <summary>
    /// 在线注册服务
    /// </summary>
    public class OnlineRegisterService : ISingleton, IPrivateDependency
    {
        /// <summary>
        /// The fixed delays inside the two steps set the loop's pace. The state fields on this
        /// singleton are shared between the loop and any caller of the public properties.
        /// </summary>
        public OnlineRegisterService(ReaderService readerService,
            HttpClient httpClient,
            ClientVar clientVar,
            ObdanoCloudServices obdanoCloudServices)
        {
            _readerService = readerService;
            _httpClient = httpClient;
            _clientVar = clientVar;
            _obdanoCloudServices = obdanoCloudServices;
            HasNewRegCardReaderRecord = true;//首次加载后,必须先检查一遍有否新记录
            HasNewMakeAuthCardRecord = true;
        }

        private readonly ReaderService _readerService;
        private readonly HttpClient _httpClient;
        private readonly ClientVar _clientVar;
        private readonly ObdanoCloudServices _obdanoCloudServices;
        /// <summary>
        /// LoopTask reads this flag only at the top of each pass. A kill therefore waits for the
        /// current pass to finish, which can include delays of up to 9 seconds in each step.
        /// </summary>
        private bool _killLoopTask;
        /// <summary>
        /// This holds the running loop, or null when none is running. LoopTask sets it back to null
        /// itself as it exits, and KillLoopTask waits for exactly that.
        /// </summary>
        private Task? _loopTask;


        /// <summary>
        /// StartNew with an async delegate returns Task&lt;Task&gt;. Awaiting it yields the inner
        /// loop task once LoopTask reaches its first await. LongRunning gives the start of the loop
        /// its own thread. A second call while a loop exists does nothing.
        /// </summary>
        public async Task RunLoopTask()
        {
            if (_loopTask == null)
            {
                _loopTask = await Task.Factory.StartNew(LoopTask, TaskCreationOptions.LongRunning);
            }
        }

        /// <summary>
        /// This polls every 300 ms until LoopTask clears _loopTask. It does not cancel the delays
        /// already in progress.
        /// </summary>
        public async Task KillLoopTask()
        {
            _killLoopTask = true;
            while (true)
            {
                if (_loopTask == null) break;
                await Task.Delay(300);
            }
        }


        /// <summary>
        /// Each pass checks the language, runs the reader-registration step and then the auth-card
        /// step. The steps do their own waiting, so a step that returns without a delay adds none.
        /// </summary>
        private async Task LoopTask()
        {
            while (true)
            {
                try
                {
                    if (_killLoopTask)
                    {
                        _loopTask = null;
                        break;
                    }

                    _clientVar.CheckLanguageIsChange();

                    //发卡器在线注册
                    await GetOnlineRegCardReaderRegisterCodeTask();

                    //授权制作在线注册
                    await GetOnlineMakeAuthCardRegisterCodeTask();
                }
                catch (Exception exception)
                {
                    // An exception is logged and shown to the user, and then the loop goes
                    // straight into its next pass.
                    Log.Error(exception.ToString());
                    MessageBoxNativeX.ShowError(exception.Message);
                }
            }// ReSharper disable once FunctionNeverReturns
        }


        /// <summary>
        /// 发卡器在线注册码获取任务
        /// </summary>
        public bool HasNewRegCardReaderRecord { get; set; }

        // ReSharper disable once InconsistentNaming
        public SystemRegister? LastRegCardReaderRecord { get; set; }

        /// <summary>
        /// One polling step for card-reader registration. If no record is current, or the current
        /// one is finished, the step fetches an unregistered record of type 0 for the connected
        /// reader's serial. It then asks the cloud for that record's state and acts on it. Every
        /// exit path ends in a 3 or 9 second delay, except a state outside 0 to 4.
        /// </summary>
        private async ValueTask GetOnlineRegCardReaderRegisterCodeTask()
        {
            // Without a connected reader and its info there is no serial to look up and nothing to
            // write to, so the step only waits 3 seconds.
            if (!(_clientVar.ReaderConnected == true && _clientVar.ReaderInfo != null))
            {
                await Task.Delay(3000);
                return;
            }

            //如果当前体系对象不存在或已经标识为完成
            if (LastRegCardReaderRecord is null or { RegisterIsFinish: true })
            {
                //未发现新的注册EL5K
                if (!HasNewRegCardReaderRecord)
                {
                    await Task.Delay(3000);
                    return;
                }

                //查询当前发卡器未注册任务,如果发现存在,更新 ,如果没有,休眠3秒
                var dto = new GetUnRegisterDto(_clientVar.ReaderInfo?.readerSn.ToHexString()!, 0);// RegisterType [0=发卡器;1=授权卡制作器]
                // This lookup runs only while HasNewRegCardReaderRecord is true. The constructor
                // sets it true, so the first pass always checks.
                var result = await _httpClient.PostJsonAsync<GetUnRegisterDto, SystemRegister>("/Api/SystemRegister/GetUnRegister",
                    dto);
                // When no record is found, the flag is cleared. Later passes then skip the lookup
                // and just wait, until something sets the flag true again.
                if (result is not { Succeeded: true, Data: not null })
                {
                    HasNewRegCardReaderRecord = false;
                    await Task.Delay(3000);
                    return;
                }

                // The fetched record stays current across passes until a terminal state sets
                // RegisterIsFinish.
                LastRegCardReaderRecord = result.Data;
            }

            // The cloud is asked about the same PrimaryId on every pass while the record is
            // unfinished.
            var registerResult = await _obdanoCloudServices.GetRegiterCode(LastRegCardReaderRecord.PrimaryId);
            if (registerResult is not {Succeeded: true, Data: not null } || registerResult.Data.data.IsNull())
            {
                // The message prefers the service's Errors, then the cloud's reason, and only then
                // the localized default. It is shown for 10 seconds, and the step waits 9 seconds
                // before polling again.
                var onlineRegLog = registerResult.Errors ?? registerResult.Data?.reason ??
                                   L.Text["查询注册状态异常"];

                MessageBoxNativeX.ShowInformation(onlineRegLog, null, 10000);
                await Task.Delay(9000);
                return;
            }

            // Any registerState outside 0 to 4 changes nothing and returns at once, so the record
            // is polled again on the next pass.
            switch (registerResult.Data.data.registerState)
            {
                //审核已打开
                case 1:
                    //如果数据库未标识为1  更新数据库
                    if (LastRegCardReaderRecord.RegisterState != 1)
                    {
                        // The record is saved only when the state first becomes 1. Repeated polls
                        // while review is open cost only the 9 second wait.
                        LastRegCardReaderRecord.RegisterState = 1;
                        LastRegCardReaderRecord.RegisterIsFinish = false;
                        await _httpClient.PostJsonAsync("/Api/SystemRegister/UpdateX", LastRegCardReaderRecord);
                    }
                    await Task.Delay(9000);
                    return;
                case 2:
                    // The issued code is turned into bytes and written to the reader as a setting
                    // code, using the record's RegisterType.
                    var bytesI = new COMMON_SETTING_CODE_T(registerResult.Data.data.registerCode.ToBytes());
                    var r = await _readerService.LSN_SaveSettingCode((byte)LastRegCardReaderRecord.RegisterType!,
                        bytesI, 39896);
                    string onlineRegLog;
                    // A Status of 0 from the reader counts as failure and stores RegitserResult 2.
                    // Any other status counts as success and stores 1.
                    if (r.Status == 0)
                    {
                        LastRegCardReaderRecord.RegitserResult = 2;
                        onlineRegLog = L.Text["注册发卡器失败,请重新申请注册"] +
                                  $"({r.Message.TranslateErrorX()})";

                    }
                    else
                    {
                        LastRegCardReaderRecord.RegitserResult = 1;
                        onlineRegLog = L.Text["注册发卡器成功"];
                        // On success, listeners are told before the company name is updated.
                        // ReaderChangeMessage follows afterwards so the reader view reloads.
                        WeakReferenceMessenger.Default.Send(RegReaderSuccessMessage.Default);

                        #region 更新酒店名称

                        if (registerResult.Data.data.hotelName.IsNotNullOrEmpty())
                        {
                            // The hotel name from the cloud overwrites the System/CompanyName
                            // variable, but only when it is non-empty.
                            var companyInfo = new SysVarDefine
                            {
                                GroupID = "System",
                                VarName = "CompanyName",
                                VarValue = registerResult.Data.data.hotelName,
                                Remark = "register update"
                            };
                            
                            await _httpClient.PostJsonAsync<SysVarDefine, int>("/Api/SysVarDefine/UpdateX", companyInfo);
                        }

                        #endregion

                        //通知,刷新当前发卡器信息
                        WeakReferenceMessenger.Default.Send(ReaderChangeMessage.Default);
                    }

                    // The outcome is uploaded to the cloud before the local record is saved. A
                    // failed reader write is still reported and finalized, so the user must apply
                    // again.
                    await _obdanoCloudServices.UploadRegiterResult(LastRegCardReaderRecord.PrimaryId,
                        LastRegCardReaderRecord.RegitserResult.Value);

                    // Marking the record finished with state 2, even after a failed write, keeps
                    // this code from being written again. The next pass goes back to the lookup.
                    LastRegCardReaderRecord.RegisterState = 2;
                    LastRegCardReaderRecord.RegisterIsFinish = true;
                    LastRegCardReaderRecord.RegisterCode = registerResult.Data.data.registerCode;

                    await _httpClient.PostJsonAsync("/Api/SystemRegister/UpdateX", LastRegCardReaderRecord);
                    MessageBoxNativeX.ShowInformation(onlineRegLog, null, 10000);

                    //再等3秒  再次检查
                    await Task.Delay(3000);
                    return;
                //取消 + 无状态
                case 0:
                // States 0 and 3 are both treated as a cancelled application. The record is closed
                // as state 3, whichever of the two arrived.
                case 3:
                    var cancelRegLog = L.Text["注册申请已被取消,请重新申请注册"];

                    LastRegCardReaderRecord.RegisterState = 3;
                    LastRegCardReaderRecord.RegisterIsFinish = true;
                    await _httpClient.PostJsonAsync("/Api/SystemRegister/UpdateX", LastRegCardReaderRecord);

                    MessageBoxNativeX.ShowInformation(cancelRegLog, null, 10000);

                    //再等3秒  再次检查
                    await Task.Delay(3000);
                    return;
                // A code that is already used closes the record as state 4. The user has to apply
                // again.
                case 4:
                    //已经使用,需要重申
                    var usedRegLog = L.Text["注册码已被使用,请重新申请注册"];
                    LastRegCardReaderRecord.RegisterState = 4;
                    LastRegCardReaderRecord.RegisterIsFinish = true;
                    await _httpClient.PostJsonAsync("/Api/SystemRegister/UpdateX", LastRegCardReaderRecord);

                    MessageBoxNativeX.ShowInformation(usedRegLog, null, 10000);
                    //再等3秒  再次检查
                    await Task.Delay(3000);
                    // break has the same effect as return here, because nothing follows the
                    // switch.
                    break;
            }
        }

        /// <summary>
        /// This gates the whole auth-card step. While it is false, that step returns at once
        /// without a delay.
        /// </summary>
        public bool MakeAuthCardNewViewIsOpen { get; set; }

        //授权卡制作
        public bool HasNewMakeAuthCardRecord { get; set; }
        // ReSharper disable once InconsistentNaming
        public SystemRegister? LastMakeAuthCardRecord { get; set; }

        /// <summary>
        /// Mirrors the reader step for authorization-card making. The differences are three. The
        /// lookup tries type 1 and then type 2. State 2 makes a client card instead of saving a
        /// setting code. A successful make is also recorded as a card record.
        /// </summary>
        private async ValueTask GetOnlineMakeAuthCardRegisterCodeTask()
        {
            if (!MakeAuthCardNewViewIsOpen) return;

            if (!(_clientVar.ReaderConnected == true && _clientVar.ReaderInfo != null))
            {
                await Task.Delay(3000);
                return;
            }

            //如果当前体系对象不存在或已经标识为完成
            if (LastMakeAuthCardRecord is null or { RegisterIsFinish: true })
            {
                //未发现新的注册EL5K
                if (!HasNewMakeAuthCardRecord)
                {
                    await Task.Delay(3000);
                    return;
                }

                //查询当前发卡器授权卡制作器未注册任务,如果发现存在,更新 ,如果没有,休眠3秒
                var dto = new GetUnRegisterDto(_clientVar.ReaderInfo?.readerSn.ToHexString()!, 1);
                var result = await _httpClient.PostJsonAsync<GetUnRegisterDto, SystemRegister>("/Api/SystemRegister/GetUnRegister",
                    dto);
                if (result is not { Succeeded: true, Data: not null })
                {
                    //如果授权卡制作器未能检索到
                    dto = new GetUnRegisterDto(_clientVar.ReaderInfo?.readerSn.ToHexString()!, 2);
                    result = await _httpClient.PostJsonAsync<GetUnRegisterDto, SystemRegister>("/Api/SystemRegister/GetUnRegister",
                        dto);
                    if (result is not { Succeeded: true, Data: not null })
                    {
                        HasNewMakeAuthCardRecord = false;
                        await Task.Delay(3000);
                        return;
                    }
                }
                // The fetched record's own RegisterType, whether 1 or 2, is later passed to the
                // card-making call.
                LastMakeAuthCardRecord = result.Data;
            }

            var registerResult = await _obdanoCloudServices.GetRegiterCode(LastMakeAuthCardRecord.PrimaryId);
            if (registerResult is not { Succeeded: true, Data: not null } || registerResult.Data.data.IsNull())
            {
                var onlineRegLog = registerResult.Errors ?? registerResult.Data?.reason ??
                                   L.Text["查询注册状态异常"];

                MessageBoxNativeX.ShowInformation(onlineRegLog, null, 10000);
                await Task.Delay(9000);
                return;
            }

            switch (registerResult.Data.data.registerState)
            {
                //审核已打开
                case 1:
                    //如果数据库未标识为1  更新数据库
                    if (LastMakeAuthCardRecord.RegisterState != 1)
                    {
                        LastMakeAuthCardRecord.RegisterState = 1;
                        LastMakeAuthCardRecord.RegisterIsFinish = false;
                        await _httpClient.PostJsonAsync("/Api/SystemRegister/UpdateX", LastMakeAuthCardRecord);
                    }

                    await Task.Delay(9000);
                    return;
                case 2:
                    // The ROM is read before the card is made, and its Data is later used as the
                    // card code of the stored card record.
                    var rom = await _readerService.LS_ReadRom();

                    var bytesI = new REGISTER_CODE_T(registerResult.Data.data.registerCode.ToBytes());
                    // Status 0 means failure here too, giving RegitserResult 2. Anything else
                    // gives 1.
                    var r = await _readerService.LSN_MakeClientCard(LastMakeAuthCardRecord.RegisterType!.Value,
                        bytesI);
                    string onlineRegLog;
                    if (r.Status == 0)
                    {
                        LastMakeAuthCardRecord.RegitserResult = 2;
                        onlineRegLog = L.Text["制作授权卡失败,请重新申请制作"] +
                                       $"({r.Message.TranslateErrorX()})";
                    }
                    else
                    {
                        LastMakeAuthCardRecord.RegitserResult = 1;
                        onlineRegLog = L.Text["制作授权卡成功"];
                        WeakReferenceMessenger.Default.Send(MakeAuthCardSuccessMessage.Default);


                        #region 更新酒店名称

                        if (registerResult.Data.data.hotelName.IsNotNullOrEmpty())
                        {
                            var companyInfo = new SysVarDefine
                            {
                                GroupID = "System",
                                VarName = "CompanyName",
                                VarValue = registerResult.Data.data.hotelName,
                                Remark = "MakeClientCard update"
                            };
                            await _httpClient.PostJsonAsync<SysVarDefine, int>("/Api/SysVarDefine/UpdateX", companyInfo);
                        }

                        #endregion

                        // 更新授权卡
                        await AddMakeClientCardRecord(rom.Data!, "OnlineRegister");
                    }

                    await _obdanoCloudServices.UploadRegiterResult(LastMakeAuthCardRecord.PrimaryId,
                        LastMakeAuthCardRecord.RegitserResult.Value);

                    // As in the reader step, the record is finalized as state 2 whether or not the
                    // card was made, so the issued code is used only once.
                    LastMakeAuthCardRecord.RegisterState = 2;
                    LastMakeAuthCardRecord.RegisterIsFinish = true;
                    LastMakeAuthCardRecord.RegisterCode = registerResult.Data.data.registerCode;

                    await _httpClient.PostJsonAsync("/Api/SystemRegister/UpdateX", LastMakeAuthCardRecord);
                    MessageBoxNativeX.ShowInformation(onlineRegLog, null, 10000);

                    //再等3秒  再次检查
                    await Task.Delay(3000);
                    return;

                //取消 + 无状态
                case 0:
                case 3:
                    var cancelRegLog = L.Text["制作申请已被取消,请重新申请制作"];

                    LastMakeAuthCardRecord.RegisterState = 3;
                    LastMakeAuthCardRecord.RegisterIsFinish = true;
                    await _httpClient.PostJsonAsync("/Api/SystemRegister/UpdateX", LastMakeAuthCardRecord);

                    MessageBoxNativeX.ShowInformation(cancelRegLog, null, 10000);

                    //再等3秒  再次检查
                    await Task.Delay(3000);
                    return;
                case 4:
                    //已经使用,需要重申
                    var usedRegLog = L.Text["注册码已被使用,请重新申请制作"];
                    LastMakeAuthCardRecord.RegisterState = 4;
                    LastMakeAuthCardRecord.RegisterIsFinish = true;
                    await _httpClient.PostJsonAsync("/Api/SystemRegister/UpdateX", LastMakeAuthCardRecord);

                    MessageBoxNativeX.ShowInformation(usedRegLog, null, 10000);
                    //再等3秒  再次检查
                    await Task.Delay(3000);
                    break;
            }
        }

        /// <summary>
        /// This posts a CLIENT_CARD record for cardCode. An empty card code posts nothing. The
        /// current user's id fills UserID, IDCode and Operator. CardTypeCode and ReplaceNo are
        /// fixed at 0, and IDType is fixed at "Others".
        /// </summary>
        public async Task AddMakeClientCardRecord(string cardCode,string remark)
        {
            if (cardCode.IsNullOrEmpty())
                return;

            MakeCardRecord makecardRecord = new()
            {
                // ReSharper disable once StringLiteralTypo
                CardCode=cardCode,
                // ReSharper disable once StringLiteralTypo
                CardTypeCode=0,
                // ReSharper disable once StringLiteralTypo
                CardType= "CLIENT_CARD",
                UserID= _clientVar.UserId!,
                UserName= _clientVar.UserName!,
                IDCode= _clientVar.UserId!,
                // ReSharper disable once StringLiteralTypo
                IDType= "Others",
                Operator= _clientVar.UserId!,
                // ReSharper disable once StringLiteralTypo
                ReplaceNo=0,
                Remark = remark
            };

            // The int result of the post is ignored, so the caller cannot see whether the record
            // was stored.
            await _httpClient.PostJsonAsync<MakeCardRecord, int>("/Api/MakeCardRecord/AddMakeClientCardRecord", makecardRecord);
        }

}
