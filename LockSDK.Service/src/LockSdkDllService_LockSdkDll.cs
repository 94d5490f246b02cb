/*
 * Wraps the native lock SDK's reader, encoder, registration and card-making calls as methods that
 * return Result objects. Almost every method follows the same path. It prepares an output holder
 * (a struct, a StringBuilder, a ref local or a byte buffer), runs the blocking native call inside
 * Task.Run, and compares the integer it returns with ERROR_TYPE.OPERATION_SUCCESS. It then builds
 * either Result.Fail, carrying GetErr's text, the raw code and the method name, or Result.Success,
 * carrying the filled holder. DateTime and TimeOnly overloads only format their arguments as text
 * and delegate to the string overloads, and a few synchronous variants call the native function on
 * the caller's thread. The methods read and write no fields, so the only state calls share is
 * whatever the native library keeps between them.
 */
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.LockApi;
using Infrastructure.Shared.Models;
using LockSDK.Api.Apis;
using LockSDK.Api.Models;

using System.Text;

using Z.ExtensionMethods.VB;

using CARD_BASE_INFO = Infrastructure.Shared.Models.CARD_BASE_INFO;
using CARD_INFO = Infrastructure.Shared.Models.CARD_INFO;
using READER_INFO = Infrastructure.Shared.Models.READER_INFO;
using RegisterCodeT = LockSDK.Api.Models.REGISTER_CODE_T;
using LockSdkDllApi = LockSDK.Api.Apis.LockSdkDllApi;

namespace LockSDK.Service
{
    public partial class LockSdkDllService : PubFunsDllService
    {

        /// <summary>
        /// 1.1 选择门锁类型 LS_SelectDoorLockType
        /// </summary>
        /// <param name="lockType"></param>
        /// <returns></returns>
        public async Task<Result<bool>> LS_SelectDoorLockType(LockType lockType)
        {
            // Converts the enum with ToInt and delegates, so both overloads share one success
            // check, one failure path and the same messages.
            return await LS_SelectDoorLockType(lockType.ToInt());
        }
        /// <summary>
        /// 1.1 选择门锁类型 LS_SelectDoorLockType
        /// </summary>
        /// <param name="lockType"></param>
        /// <returns></returns>
        public async Task<Result<bool>> LS_SelectDoorLockType(int lockType)
        {
            // Task.Run moves the blocking native call onto a thread-pool thread so the awaiting
            // caller is not held while the reader works; the lambda just hands back the native
            // status code as an int.
            var result = await Task.Run(() =>
                         LockSdkDllApi.LS_SelectDoorLockType(lockType));
            // Any code other than OPERATION_SUCCESS counts as failure, whatever it means; there is
            // no list of tolerated codes, so every other value reaches the caller as Fail.
            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                // The failure carries GetErr's text for the native name and code, a default
                // payload of false, the raw code so callers can branch on it, and the method name
                // for tracing.
                return Result<bool>.Fail(
                  GetErr("LS_SelectDoorLockType", result),
                  default, result, nameof(LS_SelectDoorLockType));
            }
            else
            {
                return Result<bool>.Success(true, "选择门锁类型成功", method: nameof(LS_SelectDoorLockType));
            }
        }

        /// <summary>
        /// 1.2 打开端口 LSN_OpenPort
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public async Task<Result<READER_INFO?>> LSN_OpenPort(int port = 5)
        {
            // The local is captured by the lambda's closure, so the ref argument inside Task.Run
            // writes into this same variable and the filled reader info is visible here after the
            // await.
            var readerInfo = new READER_INFO();
            var result = await Task.Run(() =>
            {
                // Port defaults to 5 when the caller gives none; the native call fills readerInfo
                // by reference and returns its status code.
                var r = LockSdkDllApi.LSN_OpenPort(port, ref readerInfo);
                return r;
            });

            // Whatever the native call wrote into readerInfo is discarded on failure; the payload
            // becomes default instead.
            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<READER_INFO?>.Fail(
                 GetErr("LSN_OpenPort", result),
                 default, result, nameof(LSN_OpenPort));
            }
            else
            {
                // Returns the struct as the native call left it; because the local was captured,
                // this is the value written inside Task.Run, not the freshly constructed one.
                return Result<READER_INFO?>.Success(readerInfo, "连接发卡器成功", method: nameof(LSN_OpenPort));
            }
        }

        /// <summary>
        /// 1.2.1 打开端口 LSN_OpenPort
        /// </summary>
        /// <param name="port"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public async Task<Result<READER_INFO?>> LSN_OpenPortV2(int port = 5, int version = 100)
        {
            // Same flow as LSN_OpenPort, but the V2 entry point takes version ahead of port, the
            // reverse of this method's parameter order.
            var readerInfo = new READER_INFO();
            var result = await Task.Run(() =>
            {
                // version defaults to 100 and port to 5; swapping the two arguments here would
                // send the port number as the version.
                var r = LockSdkDllApi.LSN_OpenPortV2(version, port, ref readerInfo);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<READER_INFO?>.Fail(
                 GetErr("LSN_OpenPortV2", result),
                 default, result, nameof(LSN_OpenPortV2));
            }
            else
            {
                // Both open-port variants report success with the same message, so callers tell
                // them apart only by the method name in the Result.
                return Result<READER_INFO?>.Success(readerInfo, "连接发卡器成功", method: nameof(LSN_OpenPortV2));
            }
        }

        /// <summary>
        /// 1.3 打开端口 LS_OpenPort
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public async Task<Result<bool>> LS_OpenPort(int port = 5)
        {
            // Unlike LSN_OpenPort, this entry point returns only a status and no reader
            // information, so the Result holds true on success.
            var result = await Task.Run(() =>
            {
                return LockSdkDllApi.LS_OpenPort(port);
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<bool>.Fail(
                 GetErr("LS_OpenPort", result),
                 default, result, nameof(LS_OpenPort));
            }
            else
            {
                return Result<bool>.Success(true, "打开端口成功", method: nameof(LS_OpenPort));
            }
        }

        /// <summary>
        /// 1.4 关闭端口 LS_ClosePort
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public async Task<Result<bool>> LS_ClosePort(int port = 5)
        {
            // Closing uses the port number the caller passes, default 5; whether closing a port
            // that was never opened counts as an error depends only on the native call's return
            // code.
            var result = await Task.Run(() =>
            {
                return LockSdkDllApi.LS_ClosePort(port);
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<bool>.Fail(
                 GetErr("LS_ClosePort", result),
                 default, result, nameof(LS_ClosePort));
            }
            else
            {
                return Result<bool>.Success(true, "关闭端口成功", method: nameof(LS_ClosePort));
            }
        }


        /// <summary>
        /// 1.6 读取发卡器信息 LSN_GetReaderInfo
        /// </summary>
        /// <param name="psw"></param>
        /// <returns></returns>
        public async Task<Result<READER_INFO?>> LSN_GetReaderInfo(uint psw = 39896)
        {
            // psw defaults to the same fixed number used by the other LSN_ methods here that take
            // one, and is passed through unchanged.
            var readerInfo = new READER_INFO();
            var result = await Task.Run(() =>
            {
                // readerInfo is filled through the captured local, exactly as in LSN_OpenPort.
                var r = LockSdkDllApi.LSN_GetReaderInfo(psw, ref readerInfo);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<READER_INFO?>.Fail(
                 GetErr("LSN_GetReaderInfo", result),
                 default, result, nameof(LSN_GetReaderInfo));
            }
            else
            {
                return Result<READER_INFO?>.Success(readerInfo, "读取发卡器信息成功", method: nameof(LSN_GetReaderInfo));
            }
        }

        /// <summary>
        /// 获取厂家信息 LSN_GetFactoryInfo
        /// </summary>
        /// <param name="psw"></param>
        /// <param name="factoryIndex"></param>
        /// <param name="flags"></param>
        /// <returns></returns>
        public async Task<Result<READER_FACTORY_INFO_GROUP?>> LSN_GetFactoryInfo(uint psw = 39896, byte factoryIndex = 0xFF, byte flags = 0)
        {
            // factoryIndex defaults to 0xFF and flags to 0; both are forwarded unchanged, and the
            // native call fills the factory group struct by reference.
            var readerFactoryInfoGroup = new READER_FACTORY_INFO_GROUP();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LSN_GetFactoryInfo(psw, factoryIndex, flags, ref readerFactoryInfoGroup);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                // The failure payload is written as an explicit null rather than default; for this
                // nullable result type the two give the same value.
                return Result<READER_FACTORY_INFO_GROUP?>.Fail(
                        GetErr("LSN_GetFactoryInfo", result), null, result, nameof(LSN_GetFactoryInfo));
            }
            else
            {
                return Result<READER_FACTORY_INFO_GROUP?>.Success(readerFactoryInfoGroup, "获取厂家信息成功", method: nameof(LSN_GetFactoryInfo));
            }
        }

        /// <summary>
        /// 1.7 设置项目码 LSN_SetProjectCode
        /// </summary>
        /// <param name="projectCode"></param>
        /// <param name="psw"></param>
        /// <returns></returns>
        public async Task<Result<bool>> LSN_SetProjectCode(ushort projectCode, uint psw = 39896)
        {
            // The project code travels as a ushort, so only 0 to 65535 can be expressed; which of
            // those the device accepts is decided by the native call.
            var result = await Task.Run(() =>
            {
                return LockSdkDllApi.LSN_SetProjectCode(psw, projectCode);
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<bool>.Fail(
                 GetErr("LSN_SetProjectCode", result),
                 default, result, nameof(LSN_SetProjectCode));
            }
            else
            {
                return Result<bool>.Success(true, "设置项目码成功", method: nameof(LSN_SetProjectCode));
            }
        }

        /// <summary>
        /// 1.8 获取项目码 LSN_GetProjectCode
        /// </summary>
        /// <param name="psw"></param>
        /// <returns></returns>
        public async Task<Result<ushort?>> LSN_GetProjectCode(uint psw = 39896)
        {
            // Starts at 0 so the ref argument has a defined value; the captured local then
            // receives whatever code the native call writes.
            ushort projectCode = 0;
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LSN_GetProjectCode(psw, ref projectCode);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                // On failure the payload is default, which for ushort? is null rather than 0, so a
                // failed read cannot be mistaken for project code 0.
                return Result<ushort?>.Fail(
                 GetErr("LSN_GetProjectCode", result),
                 default, result, nameof(LSN_GetProjectCode));
            }
            else
            {
                return Result<ushort?>.Success(projectCode, "获取项目码成功", method: nameof(LSN_GetProjectCode));
            }
        }

        /// <summary>
        /// 1.9 检查注册信息 LSN_CheckRegister
        /// </summary>
        /// <param name="optFlags"></param>
        /// <param name="psw"></param>
        /// <returns></returns>
        public async Task<Result<READER_REGISTER_INFO>> LSN_CheckRegister(int optFlags = 1, uint psw = 39896)
        {
            // optFlags defaults to 1 and goes last in the native call even though it is this
            // method's first parameter.
            var readerRegisterInfo = new READER_REGISTER_INFO();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LSN_CheckRegister(psw, ref readerRegisterInfo, optFlags);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                // Unlike most failures here, the register info is returned as the payload even on
                // failure, so a caller can inspect whatever the native call left in it together
                // with the error code.
                return Result<READER_REGISTER_INFO>.Fail(
                 GetErr("LSN_CheckRegister", result),
                 readerRegisterInfo, result, nameof(LSN_CheckRegister));
            }
            else
            {
                // Success sets no message, only the data and the method name.
                return Result<READER_REGISTER_INFO>.Success(readerRegisterInfo, method: nameof(LSN_CheckRegister));
            }
        }

        /// <summary>
        /// 1.10 检查注册时间 LS_ChkRegisterInfo
        /// </summary>
        /// <returns></returns>
        public async Task<Result<int>> LS_ChkRegisterInfo()
        {
            // Starts at zero; the native call writes the allowed-days count into it by reference.
            var allowedDays = 0;
            var result = await Task.Run(() =>
            {
                // This call goes to the LockSdkDllApi class in Infrastructure.Shared.LockApi,
                // written out in full, while the using alias at the top makes the bare name
                // LockSdkDllApi mean the LockSDK.Api.Apis class for every other call here.
                var r = Infrastructure.Shared.LockApi.LockSdkDllApi.LS_ChkRegisterInfo(ref allowedDays);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                // The day count is kept in the failure result too, so a caller can read it
                // alongside the error code.
                return Result<int>.Fail(
                 GetErr("LS_ChkRegisterInfo", result),
                 allowedDays, result, nameof(LS_ChkRegisterInfo));
            }
            else
            {
                return Result<int>.Success(allowedDays, method: nameof(LS_ChkRegisterInfo));
            }
        }

        /// <summary>
        /// 1.11 获取发卡器编号 LS_GetReaderSn
        /// </summary>
        /// <returns></returns>
        public async Task<Result<string>> LS_GetReaderSn()
        {
            // The native call writes the reader serial into this builder; its text is read only
            // after a successful status.
            var readerSn = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_GetReaderSn(readerSn);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                // The failure payload is an empty string rather than null, so callers reading Data
                // on failure get text they can use without a null check.
                return Result<string>.Fail(
                 GetErr("LS_GetReaderSn", result),
                 string.Empty, result, nameof(LS_GetReaderSn));
            }
            else
            {
                return Result<string>.Success(readerSn.ToString(), method: nameof(LS_GetReaderSn));
            }
        }

        /// <summary>
        /// 1.12 获取商用设置请求码 LSN_GetShipSettingRequestCode
        /// </summary>
        /// <param name="getShipRequest"></param>
        /// <param name="psw"></param>
        /// <returns></returns>
        public async Task<Result<string>> LSN_GetShipSettingRequestCode(GET_SHIP_REQUEST getShipRequest, uint psw = 39896)
        {
            // A new request-code struct supplies its buf array as the native output buffer; only
            // the array is passed, not the struct.
            var shipSettingRequestCodeT = new SHIP_SETTING_REQUEST_CODE_T();
            var result = await Task.Run(() =>
            {
                // psw comes first, then the caller's request by reference, then the buffer the
                // request code is written into.
                var r = LockSdkDllApi.LSN_GetShipSettingRequestCode(psw, ref getShipRequest, shipSettingRequestCodeT.buf);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LSN_GetShipSettingRequestCode", result),
                 null!, result, nameof(LSN_GetShipSettingRequestCode));
            }
            else
            {
                // The filled buffer is turned into text by ExtendByte.ToHexString with an empty
                // string as the second argument, so the Result carries a hex string rather than
                // the raw bytes.
                return Result<string>.Success(ExtendByte.ToHexString(shipSettingRequestCodeT.buf, ""), method: nameof(LSN_GetShipSettingRequestCode));
            }
        }

        /// <summary>
        /// 1.13 解密请求码 LSN_EncoderAnalysisRequestCode
        /// </summary>
        /// <param name="encryptedRequestCode"></param>
        /// <param name="psw"></param>
        /// <returns></returns>
        public async Task<Result<REQUEST_CODE_T>> LSN_EncoderAnalysisRequestCode(REQUEST_CODE_T encryptedRequestCode, uint psw = 39896)
        {
            // The caller's encrypted code is the input and this plain code is the output; both are
            // passed by reference and only the plain one is returned.
            var plainRequestCode = new REQUEST_CODE_T();
            var result = await Task.Run(() =>
            {
                // The second native argument is a fixed 5 here, not a parameter of this method, so
                // callers cannot change it.
                var r = LockSdkDllApi.LSN_EncoderAnalysisRequestCode(psw, 5, ref encryptedRequestCode, ref plainRequestCode);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<REQUEST_CODE_T>.Fail(
                 GetErr("LSN_EncoderAnalysisRequestCode", result),
                 default, result, nameof(LSN_EncoderAnalysisRequestCode));
            }
            else
            {
                return Result<REQUEST_CODE_T>.Success(plainRequestCode, method: nameof(LSN_EncoderAnalysisRequestCode));
            }
        }

        /// <summary>
        /// 1.14 加密机生成允许发卡记录 LSN_EncoderGetAllowedCntSettingCode
        /// </summary>
        /// <param name="operatorPsw"></param>
        /// <param name="plainSettingCode"></param>
        /// <returns></returns>
        public async Task<Result<ENCRYPT_CNT_SETTING_CODE_T>> LSN_EncoderGetAllowedCntSettingCode(string operatorPsw, ENCRYPT_CNT_SETTING_CODE plainSettingCode, uint psw = 39896)
        {
            // operatorPsw is sent as text alongside the numeric psw; the plain setting code is the
            // input and encryptCntSettingCodeT receives the encrypted result.
            var encryptCntSettingCodeT = new ENCRYPT_CNT_SETTING_CODE_T();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LSN_EncoderGetAllowedCntSettingCode(psw, operatorPsw, ref plainSettingCode, ref encryptCntSettingCodeT);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<ENCRYPT_CNT_SETTING_CODE_T>.Fail(
                 GetErr("LSN_EncoderGetAllowedCntSettingCode", result),
                 default, result, nameof(LSN_EncoderGetAllowedCntSettingCode));
            }
            else
            {
                // Returns the encrypted struct itself, unlike the request-code methods, which
                // return a hex string.
                return Result<ENCRYPT_CNT_SETTING_CODE_T>.Success(encryptCntSettingCodeT, method: nameof(LSN_EncoderGetAllowedCntSettingCode));
            }
        }

        /// <summary>
        /// 1.16 获取出厂预设值水平请求码 LSN_GetRequestCode
        /// </summary>
        /// <param name="getShipRequest"></param>
        /// <param name="psw"></param>
        /// <returns></returns>
        public async Task<Result<string>> LSN_GetRequestCode(GET_REQUEST getShipRequest, uint psw = 39896)
        {
            // Same buffer-and-hex pattern as LSN_GetShipSettingRequestCode, using a REQUEST_CODE_T
            // buffer and the LSN_GetRequestCode entry point.
            var requestCodeT = new REQUEST_CODE_T();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LSN_GetRequestCode(psw, ref getShipRequest, requestCodeT.buf);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LSN_GetRequestCode", result),
                 null!, result, nameof(LSN_GetRequestCode));
            }
            else
            {
                // The request code is returned as hex text built from the buffer the native call
                // filled.
                return Result<string>.Success(ExtendByte.ToHexString(requestCodeT.buf, ""), method: nameof(LSN_GetRequestCode));
            }
        }

        /// <summary>
        /// 1.20 选择厂家信息 LSN_SelectFactoryInfo
        /// </summary>
        /// <param name="factoryIndex"></param>
        /// <param name="factoryName"></param>
        /// <param name="flags"></param>
        /// <param name="psw"></param>
        /// <returns></returns>
        public async Task<Result<bool>> LSN_SelectFactoryInfo(byte factoryIndex = 0, string factoryName = "", byte flags = 0, uint psw = 39896)
        {
            // With no arguments this selects factory index 0 with an empty name and flags 0; all
            // four values go to the native call unchanged.
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LSN_SelectFactoryInfo(psw, factoryIndex, factoryName, flags);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<bool>.Fail(
                 GetErr("LSN_SelectFactoryInfo", result),
                 default, result, nameof(LSN_SelectFactoryInfo));
            }
            else
            {
                return Result<bool>.Success(true, "厂家信息选择成功", method: nameof(LSN_SelectFactoryInfo));
            }
        }

        /// <summary>
        /// 1.21 出厂预设值 LSN_SetSettingCode
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="psw"></param>
        /// <returns></returns>
        public async Task<Result<bool>> LSN_SetSettingCode(byte[] buf, uint psw = 39896)
        {
            var result = await Task.Run(() =>
            {
                // buf is handed over as is with no length check here, so the native call alone
                // decides whether its size and content are acceptable.
                var r = LockSdkDllApi.LSN_SetSettingCode(psw, buf);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<bool>.Fail(
                 GetErr("LSN_SetSettingCode", result),
                 default, result, nameof(LSN_SetSettingCode));
            }
            else
            {
                // The success message ends with a carriage return and line feed, so text appended
                // after it starts on a new line.
                return Result<bool>.Success(true, "出厂预设值 设置成功\r\n", method: nameof(LSN_SetSettingCode));
            }
        }

        /// <summary>
        /// 1.26 蜂鸣提示音 - 无错 LS_BeepOk
        /// </summary>
        /// <returns></returns>
        public async Task LS_BeepOk()
        {
            // No status is read back, so this task says nothing about whether the beep ran; it
            // only completes, or faults if the native call throws.
            await Task.Run(() =>
            {
                LockSdkDllApi.LS_BeepOk();
            });
        }
        /// <summary>
        /// 1.27 蜂鸣提示音 - 有错 LS_BeepFailure
        /// </summary>
        /// <returns></returns>
        public async Task LS_BeepFailure()
        {
            // Mirror of LS_BeepOk for the error tone, with the same lack of any status.
            await Task.Run(() =>
            {
                LockSdkDllApi.LS_BeepFailure();
            });
        }

        /// <summary>
        /// 1.29 读取卡号 LS_ReadRom
        /// </summary>
        /// <returns></returns>
        public async Task<Result<string>> LS_ReadRom()
        {
            // The card number text comes back in this builder and is converted to a string only
            // when the status is success.
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_ReadRom(cardSnr);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                GetErr("LS_ReadRom", result),
                 default, result, nameof(LS_ReadRom));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), "读取卡号成功", method: nameof(LS_ReadRom));
            }
        }

        /// <summary>
        /// Synchronous variant of LS_ReadRom that blocks the calling thread on the native call and
        /// returns the card number, or null on any failure, so the error code is not available to
        /// the caller.
        /// </summary>
        public string? LS_ReadRomX()
        {
            var cardSnr = new StringBuilder();
            var result = LockSdkDllApi.LS_ReadRom(cardSnr);

            if (result == ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return cardSnr.ToString();
            }
            else
            {
                return default;
            }

        }

        /// <summary>
        /// 1.30 读取卡片基本信息 LS_ReadRomEx1
        /// </summary>
        /// <returns></returns>
        public async Task<Result<CARD_BASE_INFO>> LS_ReadRomEx1()
        {
            // The try block makes this the only method here that turns an exception thrown by the
            // native call or its marshalling into a Fail result instead of letting it reach the
            // caller.
            try
            {
                var cardBaseInfo = new CARD_BASE_INFO();
                var result = await Task.Run(() =>
                {
                    var r = LockSdkDllApi.LS_ReadRomEx1(ref cardBaseInfo);
                    return r;
                });

                if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
                {
                    // The card base info is returned even on failure, alongside the native code.
                    return Result<CARD_BASE_INFO>.Fail(
                     GetErr("LS_ReadRomEx1", result),
                     cardBaseInfo, result, nameof(LS_ReadRomEx1));
                }
                else
                {
                    return Result<CARD_BASE_INFO>.Success(cardBaseInfo, method: nameof(LS_ReadRomEx1));
                }
            }
            catch (Exception ex)
            {
                // An exception's message and HResult take the place of GetErr's text and the
                // native code, and the payload is default.
                return Result<CARD_BASE_INFO>.Fail(ex.Message, default!, ex.HResult, nameof(LS_ReadRomEx1));
            }
        }

        /// <summary>
        /// 1.33 读取授权卡 LSN_ReadSystemPas
        /// </summary>
        /// <param name="flags"></param>
        /// <param name="funPsw"></param>
        /// <returns></returns>
        public async Task<Result<ReadAuthorizationCardResponseModel>> LSN_ReadSystemPas(int flags = 0, string funPsw = "1011899778569788")
        {
            // Two builders receive the client password and the card serial; both become properties
            // of ReadAuthorizationCardResponseModel on success.
            var clientPas = new StringBuilder();
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                // funPsw precedes the two output builders, and flags goes last though it is this
                // method's first parameter.
                var r = LockSdkDllApi.LSN_ReadSystemPas(funPsw, clientPas, cardSnr, flags);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<ReadAuthorizationCardResponseModel>.Fail(
                 GetErr("LSN_ReadSystemPas", result),
                default, result, nameof(LSN_ReadSystemPas));
            }
            else
            {
                // The response model is created only after a successful status, so on failure Data
                // is just the default value.
                return Result<ReadAuthorizationCardResponseModel>.Success(
                    new ReadAuthorizationCardResponseModel
                    {
                        ClientPas = clientPas.ToString(),
                        CardNo = cardSnr.ToString(),
                    }, "读取授权卡成功", method: nameof(LSN_ReadSystemPas));
            }
        }

        /// <summary>
        /// 1.34 读取客户端信息 LSN_ReadSystemPasEx
        /// </summary>
        /// <param name="readFlags"></param>
        /// <param name="funPsw"></param>
        /// <returns></returns>
        public async Task<Result<CLIENT_INFO?>> LSN_ReadSystemPasEx(int readFlags = 1, string funPsw = "1011899778569788")
        {
            // The CLIENT_INFO value is filled through the captured local and returned only when
            // the status is success.
            var clientInfo = new CLIENT_INFO();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LSN_ReadSystemPasEx(funPsw, ref clientInfo, readFlags);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<CLIENT_INFO?>.Fail(
                 GetErr("LSN_ReadSystemPasEx", result),
                 default, result, nameof(LSN_ReadSystemPasEx));
            }
            else
            {
                return Result<CLIENT_INFO?>.Success(clientInfo, "读取授权卡成功", method: nameof(LSN_ReadSystemPasEx));
            }
        }

        /// <summary>
        /// 读取客户端信息 LSN_ReadSystemPasEx - 同步执行
        /// </summary>
        /// <param name="readFlags"> 1 带MifarePlus安全层 2 ProX卡</param>
        /// <param name="funPsw"></param>
        /// <returns></returns>
        public Result<CLIENT_INFO?> LSN_ReadSystemPasExSync(int readFlags = 1, string funPsw = "1011899778569788")
        {
            var clientInfo = new CLIENT_INFO();
            // Runs on the calling thread, which stays blocked until the native call returns; the
            // Result matches LSN_ReadSystemPasEx except that GetErr and the method name say Sync.
            var result = LockSdkDllApi.LSN_ReadSystemPasEx(funPsw, ref clientInfo, readFlags);

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<CLIENT_INFO?>.Fail(
                 GetErr("LSN_ReadSystemPasExSync", result),
                 default, result, nameof(LSN_ReadSystemPasExSync));
            }
            else
            {
                return Result<CLIENT_INFO?>.Success(clientInfo, "读取授权卡成功", method: nameof(LSN_ReadSystemPasExSync));
            }
        }

        /// <summary>
        /// 1.37 初始化配置 TPN_Configuration
        /// </summary>
        /// <param name="lockType"></param>
        /// <param name="flags"> 0 厂家 1 非厂家</param>
        /// <returns></returns>
        public async Task<Result<READER_INFO?>> TPN_Configuration(int lockType, int flags = 0)
        {
            // lockType is forwarded as an int and flags, default 0, selects the mode named in the
            // doc comment.
            var readerInfo = new READER_INFO();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.TPN_Configuration(lockType, ref readerInfo, flags);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<READER_INFO?>.Fail(
                 GetErr("TPN_Configuration", result),
                 default, result, nameof(TPN_Configuration));
            }
            else
            {
                return Result<READER_INFO?>.Success(readerInfo, "初始化配置成功", method: nameof(TPN_Configuration));
            }
        }

        /// <summary>
        /// 1.37 初始化配置 TPN_Configuration
        /// </summary>
        /// <param name="lockType"></param>
        /// <param name="flags"> 0 厂家 1 非厂家</param>
        /// <returns></returns>
        public async Task<Result<READER_INFO?>> TPN_Configuration(ReaderType? lockType, int flags = 0)
        {
            // The ReaderType value is converted with ToInt and the int overload does the work, so
            // both overloads share one failure path and message.
            return await TPN_Configuration(lockType.ToInt(), flags);
        }
        /// <summary>
        /// 1.41 加密卡片 LSN_CardInit
        /// </summary>
        /// <param name="psw"></param>
        /// <param name="iFlags"></param>
        /// <param name="initDat"></param>
        /// <returns></returns>
        public async Task<Result<CARD_INIT_RESULT>> LSN_CardInit(CARD_INIT_DAT initDat, int iFlags = 0, uint psw = 39896)
        {
            // initDat is the caller's input, passed by reference, and initResult receives the
            // outcome; psw and iFlags come before both in the native call.
            var initResult = new CARD_INIT_RESULT();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LSN_CardInit(psw, iFlags, ref initDat, ref initResult);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<CARD_INIT_RESULT>.Fail(
                        GetErr("LSN_CardInit", result), default, result, nameof(LSN_CardInit));
            }
            else
            {
                return Result<CARD_INIT_RESULT>.Success(initResult, "加密卡片成功", method: nameof(LSN_CardInit));
            }
        }

        /// <summary>
        /// 1.43 还原卡片 LSN_CardRecovary
        /// </summary>
        /// <param name="psw"></param>
        /// <param name="iFlags"></param>
        /// <param name="recoverytDat"></param>
        /// <returns></returns>
        public async Task<Result<CARD_RECOVERY_RESULT>> LSN_CardRecovary(CARD_RECOVERY_DAT recoverytDat, int iFlags = 0, uint psw = 39896)
        {
            // Mirror of LSN_CardInit: recovery data in, recovery result out, with the same psw and
            // iFlags order.
            var recoveryResult = new CARD_RECOVERY_RESULT();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LSN_CardRecovary(psw, iFlags, ref recoverytDat, ref recoveryResult);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<CARD_RECOVERY_RESULT>.Fail(
                        GetErr("LSN_CardRecovary", result), default, result, nameof(LSN_CardRecovary));
            }
            else
            {
                return Result<CARD_RECOVERY_RESULT>.Success(recoveryResult, "还原卡片成功", method: nameof(LSN_CardRecovary));
            }
        }

        /// <summary>
        /// 1.44 制作授权卡 LSN_MakeClientCard
        /// </summary>
        /// <param name="psw"></param>
        /// <param name="clientInfo"></param>
        /// <param name="registerCodeT"></param>
        /// <param name="operateType"></param>
        /// <returns></returns>
        public async Task<Result> LSN_MakeClientCard(CLIENT_INFO clientInfo, int operateType, RegisterCodeT registerCodeT = default, uint psw = 39896)
        {
            // registerCodeT.dat is passed as the register data, so with the defaulted parameter it
            // comes from a default struct; the last two native arguments are fixed at 0 and an
            // empty string.
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LSN_MakeClientCard(psw, ref clientInfo, registerCodeT.dat, operateType, 0, "");
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                // The non-generic Result carries default data on failure, plus the code and method
                // name.
                return Result.Fail(
                 GetErr("LSN_MakeClientCard", result),
                 default, result, nameof(LSN_MakeClientCard));
            }
            else
            {
                // Success carries null data, so only the message and method name describe the
                // outcome.
                return Result.Success(null, "制作授权卡成功", method: nameof(LSN_MakeClientCard));
            }
        }

        /// <summary>
        /// 1.44 制作授权卡 LSN_MakeClientCard
        /// </summary>
        /// <param name="operateType"></param>
        /// <param name="clientInfo"></param>
        /// <returns></returns>
        public async Task<Result> LSN_MakeClientCard(int operateType, CLIENT_INFO clientInfo)
        {
            // Convenience overload that keeps the caller's CLIENT_INFO and lets registerCodeT and
            // psw take their defaults.
            return await LSN_MakeClientCard(clientInfo, operateType);
        }
        /// <summary>
        /// 1.44 制作授权卡 LSN_MakeClientCard
        /// </summary>
        /// <param name="operateType"></param>
        /// <param name="registerCodeT"></param>
        /// <returns></returns>
        public async Task<Result> LSN_MakeClientCard(int operateType, RegisterCodeT registerCodeT)
        {
            // Convenience overload for register-code calls: a default CLIENT_INFO fills the struct
            // slot, so the client info sent to the native call is the type's default value.
            return await LSN_MakeClientCard(default(CLIENT_INFO), operateType, registerCodeT);
        }

        /// <summary>
        /// 1.45 获取授权卡信息 LSN_GetClientInfo
        /// </summary>
        /// <param name="psw"></param>
        /// <returns></returns>
        public async Task<Result<CLIENT_INFO?>> LSN_GetClientInfo(uint psw = 39896)
        {
            // Filled via the captured local and returned only on success; on failure the payload
            // is default.
            var clientInfo = new CLIENT_INFO();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LSN_GetClientInfo(psw, ref clientInfo);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<CLIENT_INFO?>.Fail(
                        GetErr("LSN_GetClientInfo", result), default, result, nameof(LSN_GetClientInfo));
            }
            else
            {
                return Result<CLIENT_INFO?>.Success(clientInfo, "获取授权卡信息成功", method: nameof(LSN_GetClientInfo));
            }
        }

        /// <summary>
        /// 1.46 读取卡片信息 LS_GetCardInformation
        /// </summary>
        /// <param name="infoPsw"></param>
        /// <returns></returns>
        public async Task<Result<CARD_INFO>> LS_GetCardInformation(int infoPsw = 1720210858)
        {
            // infoPsw defaults to a fixed number; the two zero arguments around it are fixed in
            // this overload.
            var cardInfo = new CARD_INFO();
            var result = await Task.Run(() =>
            {
                // The last argument here is the literal 0, where the LS_GetCardInformationX
                // overload that takes a StringBuilder passes that builder in the same position.
                var r = LockSdkDllApi.LS_GetCardInformation(ref cardInfo, 0, infoPsw, 0);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<CARD_INFO>.Fail(
                 GetErr("LS_GetCardInformation", result),
                 default, result, nameof(LS_GetCardInformation));
            }
            else
            {
                return Result<CARD_INFO>.Success(cardInfo, "读取卡片信息成功", method: nameof(LS_GetCardInformation));
            }
        }

        /// <summary>
        /// Synchronous form that blocks on the native call and returns the filled CARD_INFO, or
        /// null when the status is not success; the code itself is not reported.
        /// </summary>
        public CARD_INFO? LS_GetCardInformationX(int infoPsw = 1720210858)
        {
            var cardInfo = new CARD_INFO();
            var result = LockSdkDllApi.LS_GetCardInformation(ref cardInfo, 0, infoPsw, 0);
            if (result == ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return cardInfo;
            }
            else
            {
                // For CARD_INFO? default is null; the null-forgiving operator only quiets the
                // compiler.
                return default!;
            }
        }

        /// <summary>
        /// 1.46 读取卡片信息 LS_GetCardInformation
        /// </summary>
        /// <param name="infoPsw"></param>
        /// <returns></returns>
        public CARD_INFO? LS_GetCardInformationX(StringBuilder dat, int infoPsw = 1720210858)
        {
            // Same as the other synchronous overload except the caller's builder is the fourth
            // native argument, so any text the native call writes into it is visible to the caller
            // afterwards.
            var cardInfo = new CARD_INFO();
            var result = LockSdkDllApi.LS_GetCardInformation(ref cardInfo, 0, infoPsw, dat);
            if (result == ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return cardInfo;
            }
            else
            {
                return default!;
            }
        }

        /// <summary>
        ///  1.51 获取卡序列号 TP_GetCardSnr
        /// </summary>
        /// <returns></returns>
        public async Task<Result> TP_GetCardSnr()
        {
            // The card serial comes back in this builder; on success it becomes the data of a
            // non-generic Result.
            var sn = new StringBuilder();
            var result = await Task.Run(() =>
            {
                return LockSdkDllApi.TP_GetCardSnr(sn);
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result.Fail(
                 GetErr("TP_GetCardSnr", result),
                 default, result, nameof(TP_GetCardSnr));
            }
            else
            {
                return Result.Success(sn.ToString(), "读取卡号成功", method: nameof(TP_GetCardSnr));
            }
        }

        /// <summary>
        /// 1.57 保存设置码 LSN_SaveSettingCode
        /// </summary>
        /// <returns></returns>
        public async Task<Result> LSN_SaveSettingCode(byte oprateType, COMMON_SETTING_CODE_T commonSettingCodeT, uint psw = 39896)
        {
            // oprateType and the common setting code are sent with psw; the struct is passed by
            // reference but its value afterwards is not returned.
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LSN_SaveSettingCode(psw, oprateType, ref commonSettingCodeT);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result.Fail(
                 GetErr("LSN_SaveSettingCode", result),
                 default, result, nameof(LSN_SaveSettingCode));
            }
            else
            {
                // Success data is an empty string rather than null.
                return Result.Success("", "保存设置码成功", method: nameof(LSN_SaveSettingCode));
            }
        }

        /// <summary>
        /// 1.50 下载房间参数 LS_DownloadRoomData
        /// </summary>
        /// <returns></returns>
        public async Task<Result> LS_DownloadRoomData(ROOM_INFO[] roomInfos)
        {
            // roomInfos.Length is passed as the count, so it always matches the array; a null
            // array throws NullReferenceException inside Task.Run, which surfaces when the task is
            // awaited.
            var result = await Task.Run(() =>
            {

                var r = LockSdkDllApi.LS_DownloadRoomData(roomInfos.Length, roomInfos);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result.Fail(
                 GetErr("LS_DownloadRoomData", result),
                 default, result, nameof(LS_DownloadRoomData));
            }
            else
            {
                return Result.Success("", "下载成功", method: nameof(LS_DownloadRoomData));
            }
        }


        /// <summary>
        /// 获取制卡旗杆标识
        /// </summary>
        /// <param name="openDbLock"></param>
        /// <param name="channelMode"></param>
        /// <param name="checkStartTime"></param>
        /// <param name="useOnceOnly"></param>
        /// <param name="isNewCard"></param>
        /// <param name="allBuildings"></param>
        /// <param name="allLayers"></param>
        /// <param name="checkoutGuestOnly"></param>
        /// <param name="checkoutStaffOnly"></param>
        /// <returns></returns>
        public byte GetMakeCardFlagsValue(bool? openDbLock, bool? channelMode, bool? checkStartTime = null, bool? useOnceOnly = null, bool? isNewCard = null, bool? allBuildings = null, bool? allLayers = null, bool? checkoutGuestOnly = null, bool? checkoutStaffOnly = null)
        {
            //以下取值从左至右
            //[0x01]双向非同步锁制卡
            //[0x02]通道模式制卡(单机)]
            //[0x80]上传卡启/停时间开关状态，测试卡一用户卡有效
            //[0x20]单次有效/层/[遗留应用]老旧配苑授权卡识别方式
            //[0x08]老卡有效更新卡息
            //[0x80]全苑授权
            //[0x40]全楼层授权
            //[0x10]退客授权卡
            //[0x20]“退客”“授权退客”有效
            byte makeCardFlags = 0x00;
            // Each true option adds its bit value and null counts as false through
            // GetValueOrDefault; for example openDbLock and channelMode both true give 0x01 + 0x02
            // = 0x03.
            makeCardFlags += openDbLock.GetValueOrDefault() ? (byte)0x01 : (byte)0x00;
            makeCardFlags += channelMode.GetValueOrDefault() ? (byte)0x02 : (byte)0x00;
            // checkStartTime and allBuildings both map to 0x80, and useOnceOnly and
            // checkoutStaffOnly both map to 0x20, so reading the byte back with CheckStartTime or
            // UseOnceOnly cannot tell which of each pair set the bit.
            makeCardFlags += checkStartTime.GetValueOrDefault() ? (byte)0x80 : (byte)0x00;
            makeCardFlags += useOnceOnly.GetValueOrDefault() ? (byte)0x20 : (byte)0x00;
            // Only an explicit false sets 0x08; true and null both leave it clear, so isNewCard
            // false with everything else null gives 0x08.
            makeCardFlags += isNewCard == false ? (byte)0x08 : (byte)0x00;
            makeCardFlags += allBuildings.GetValueOrDefault() ? (byte)0x80 : (byte)0x00;
            makeCardFlags += allLayers.GetValueOrDefault() ? (byte)0x40 : (byte)0x00;
            makeCardFlags += checkoutGuestOnly.GetValueOrDefault() ? (byte)0x10 : (byte)0x00;
            makeCardFlags += checkoutStaffOnly.GetValueOrDefault() ? (byte)0x20 : (byte)0x00;

            // Example: openDbLock true, isNewCard false and allLayers true, the rest null, give
            // 0x01 + 0x08 + 0x40 = 0x49.
            return makeCardFlags;
        }

        /// <summary>
        /// 是否为 双向非同步 - 闭合制卡
        /// </summary>
        /// <param name="cardFlag"></param>
        /// <returns></returns>
        public bool OpenDbLock(int cardFlag)
        {
            // Tests bit 0x01, the bit GetMakeCardFlagsValue sets for openDbLock; other bits are
            // ignored, so a flag of 0x49 gives true.
            return (cardFlag & 1) == 1;
        }

        /// <summary>
        /// 通道模式
        /// </summary>
        /// <param name="cardFlag"></param>
        /// <returns></returns>
        public bool ChannelMode(int cardFlag)
        {
            // Tests bit 0x02; a flag of 0x49 gives false and 0x03 gives true.
            return (cardFlag & 2) == 2;
        }

        /// <summary>
        /// 是否启用 CardStartTime - 闭合制卡
        /// </summary>
        /// <param name="cardFlag"></param>
        /// <returns></returns>
        public bool CheckStartTime(int cardFlag)
        {
            // Tests 0x80, which GetMakeCardFlagsValue sets for both checkStartTime and
            // allBuildings.
            return (cardFlag & 0x80) == 0x80;
        }

        /// <summary>
        /// 是否为 单次有效 - 此卡有效
        /// </summary>
        /// <param name="cardFlag"></param>
        /// <returns></returns>
        public bool UseOnceOnly(int cardFlag)
        {
            // Tests 0x20, the value shared by useOnceOnly and checkoutStaffOnly in
            // GetMakeCardFlagsValue.
            return (cardFlag & 0x20) == 0x20;
        }

        /// <summary>
        /// 是否为 新卡
        /// </summary>
        /// <param name="cardFlag"></param>
        /// <returns></returns>
        public bool IsNewCard(int cardFlag)
        {
            // True when 0x08 is clear, matching GetMakeCardFlagsValue, which sets 0x08 only for
            // isNewCard false; so 0x49 reads as not new and 0x41 as new.
            return (cardFlag & 0x08) != 0x08;
        }

        /// <summary>
        /// 获取锁设置标识
        /// </summary>
        /// <returns></returns>
        public int GetSettiingFlagsValue(bool? openDblLock, bool? channelMode, bool? forbidTongueAlarm = false, bool? noMusic = false, bool? lockImmediate = false)
        {
            //高字节	低字节
            //0                     0                                                   双向非同步
            //0                     0                                                   闭合制卡
            //0                     0                                                   通道模式制卡(单机)
            //0/1                     0                                                   忽略卡头校验
            //0/1                     0                                                   禁止拜访警示
            //0                     0                                                   无法使用（恢复出厂预设值）
            //0                     0                                                   允许单次开启
            //0                                                   0                       无法使用（恢复出厂预设值）
            //0                                                   0                       无法使用（恢复出厂预设值）
            //0                                                   1                       字符串锁名
            //0                                                   1                       二代锁
            //0                                                   1                       支持制卡时间
            //0                                                   1                       禁止舌锁警示
            //0                                                   1                       显示谢谢光临
            //0                                                   0                       无法使用（恢复出厂预设值）
            //0                                                   1                       禁止正面门铃
            //双向非同步"，用于区分上传数据时，传输普通实时数据还是RTXmn-Pdu
            int makeCardFlags = 0x00;
            // Each true option adds a distinct bit, so the sum equals a bitwise OR; null counts as
            // false, and openDblLock adds 512 (0x200).
            makeCardFlags += openDblLock.GetValueOrDefault() ? 512 : 0;
            // channelMode adds 0x10 here, a different bit from the 0x02 it maps to in the card
            // flag byte.
            makeCardFlags += channelMode.GetValueOrDefault() ? 0x10 : 0;
            // forbidTongueAlarm adds 32 (0x20), noMusic 1024 (0x400) and lockImmediate 256 (0x100)
            // on the next lines.
            makeCardFlags += forbidTongueAlarm.GetValueOrDefault() ? 32 : 00;
            makeCardFlags += noMusic.GetValueOrDefault() ? 1024 : 00;
            makeCardFlags += lockImmediate.GetValueOrDefault() ? 256 : 00;

            // Example: openDblLock and noMusic true, the rest false, give 512 + 1024 = 1536
            // (0x600); all five true give 512 + 16 + 32 + 1024 + 256 = 1840 (0x730).
            return makeCardFlags;
        }


        /// <summary>
        /// 获取 CardEncryptMode
        /// </summary>
        /// <param name="cardInfo"></param>
        /// <returns></returns>
        public bool IsNewEncryptMode(CARD_INFO? cardInfo)
        {
            // A missing card info counts as neither encrypt mode, so both this and
            // IsOldEncryptMode return false for null.
            if (cardInfo == null)
            {
                return false;
            }
            // Only bit 0 of iCardEncryptMode decides; a mode of 3 counts as new and 2 as old.
            return (cardInfo!.Value.iCardEncryptMode & 0b0001) == 0b0001;
        }
        /// <summary>
        /// 判断门锁类型
        /// </summary>
        /// <param name="cardInfo"></param>
        /// <returns></returns>
        public bool IsOldEncryptMode(CARD_INFO? cardInfo)
        {
            if (cardInfo == null)
            {
                return false;
            }
            // Exact complement of IsNewEncryptMode for any non-null input.
            return (cardInfo.Value.iCardEncryptMode & 0b0001) == 0b0000;
        }

        /// <summary>
        /// 判断57卡是否为 11卡回写
        /// </summary>
        /// <param name="cardInfo"></param>
        /// <returns></returns>
        public bool IsWriteBack57Card(CARD_INFO? cardInfo)
        {
            if (cardInfo == null)
            {
                return false;
            }
            // Tests the 0x80000000 bit of iCardEncryptMode independently of bit 0, so a card can
            // be write-back and also report new or old mode.
            return (cardInfo.Value.iCardEncryptMode & 0x80000000) == 0x80000000;
        }

        /// <summary>
        /// 1.59 制安装卡 LS_MakeInstallCard
        /// </summary>
        /// <param name="building"></param>
        /// <param name="floor"></param>
        /// <param name="roomNo"></param>
        /// <param name="roomType"></param>
        /// <param name="iAreaNo1"></param>
        /// <param name="iAreaNo2"></param>
        /// <param name="lockSetting"></param>
        /// <param name="iReplaceNo"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeInstallCard(int building, int floor, string roomNo, int roomType, int iAreaNo1, int iAreaNo2, int lockSetting, int iReplaceNo)
        {
            // The serial of the card just written comes back through this builder.
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                // All eight inputs go straight through after the output builder, in parameter
                // order; none is checked here, so range and format rules are left to the native
                // call.
                var r = LockSdkDllApi.LS_MakeInstallCard(cardSnr, building, floor, roomNo, roomType, iAreaNo1, iAreaNo2, lockSetting, iReplaceNo);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_MakeInstallCard", result),
                 default, result, nameof(LS_MakeInstallCard));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), "制卡成功", method: nameof(LS_MakeInstallCard));
            }
        }

        /// <summary>
        /// 1.61 制备份卡 LS_MakeBackupCard
        /// </summary>
        /// <param name="roomNo"></param>
        /// <param name="sDatetime"></param>
        /// <param name="eDateTime"></param>
        /// <param name="iFlags"></param>
        /// <param name="iReplaceNo"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeBackupCard(
            string roomNo, DateTime sDateTime, DateTime eDateTime, int iFlags, int iReplaceNo)
        {
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                // Both dates are formatted as year-month-day and 24-hour hour:minute:second text
                // before the call; the native order is builder, room, start, end, flags, replace
                // number.
                var r = LockSdkDllApi.LS_MakeBackupCard(cardSnr, roomNo, sDateTime.ToString("yyyy-MM-dd HH:mm:ss"), eDateTime.ToString("yyyy-MM-dd HH:mm:ss"), iFlags, iReplaceNo);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_MakeBackupCard", result),
                 default, result, nameof(LS_MakeBackupCard));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), "制卡成功", method: nameof(LS_MakeBackupCard));
            }
        }

        /// <summary>
        /// 1.62 获取启用模块 LSN_GetEnabledModules
        /// </summary>
        /// <returns></returns>
        public async Task<Result<int>> LSN_GetEnabledModules(uint psw = 39896)
        {
            // Starts at 0; the native call writes the enabled-module mask into it by reference.
            var enabledModules = 0;
            var result = await Task.Run(() =>
            {
                // The two trailing arguments are fixed at 0 and an empty string.
                var r = LockSdkDllApi.LSN_GetEnabledModules(psw, ref enabledModules, 0, string.Empty);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                // Failure returns -1 as data, which has every bit set, so code reading Data
                // without checking Status would see every module bit as 1.
                return Result<int>.Fail(
                 GetErr("LSN_GetEnabledModules", result),
                 -1, result, nameof(LSN_GetEnabledModules));
            }
            else
            {
                return Result<int>.Success(enabledModules, "", method: nameof(LSN_GetEnabledModules));
            }
        }

        /// <summary>
        /// 启用模块 - 是否开启消费
        /// </summary>
        /// <returns></returns>
        public async Task<bool> IsEnableConsume()
        {
            // A Status of 0 makes this return false without reading Data; otherwise bit 0 of the
            // module mask, read through GetBit, decides.
            var res = await LSN_GetEnabledModules();
            if (res.Status == 0)
            {
                return false;
            }
            else
            {
                return res.Data.GetBit(0) == 1;
            }
        }
        /// <summary>
        /// 启用模块 - 是否开启远程发卡
        /// </summary>
        /// <returns></returns>
        public async Task<bool> IsEnableRemoteIssue()
        {
            // Same check as IsEnableConsume but on bit 1 of the mask.
            var res = await LSN_GetEnabledModules();
            if (res.Status == 0)
            {
                return false;
            }
            else
            {
                return res.Data.GetBit(1) == 1;
            }
        }

        /// <summary>
        /// 1.62 获取启用模块 LS_GetEnabledModules
        /// </summary>
        /// <returns></returns>
        public async Task<Result<int>> LS_GetEnabledModules()
        {
            // Same as LSN_GetEnabledModules but through the entry point that takes no psw.
            var enabledModules = 0;
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_GetEnabledModules(ref enabledModules, 0, string.Empty);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                // -1 is again the failure payload, with the same effect on callers that skip the
                // Status check.
                return Result<int>.Fail(
                 GetErr("LS_GetEnabledModules", result),
                 -1, result, nameof(LS_GetEnabledModules));
            }
            else
            {
                return Result<int>.Success(enabledModules, "", method: nameof(LS_GetEnabledModules));
            }
        }

        /// <summary>
        /// 启用模块 - 是否开启消费
        /// </summary>
        /// <returns></returns>
        public async Task<bool> IsEnableConsumeO()
        {
            // Variant of IsEnableConsume that reads the mask through LS_GetEnabledModules instead
            // of the LSN_ version.
            var res = await LS_GetEnabledModules();
            if (res.Status == 0)
            {
                return false;
            }
            else
            {
                return res.Data.GetBit(0) == 1;
            }
        }
        /// <summary>
        /// 启用模块 - 是否开启远程发卡
        /// </summary>
        /// <returns></returns>
        public async Task<bool> IsEnableRemoteIssueO()
        {
            // Bit 1 of the mask from LS_GetEnabledModules, with the same Status 0 shortcut.
            var res = await LS_GetEnabledModules();
            if (res.Status == 0)
            {
                return false;
            }
            else
            {
                return res.Data.GetBit(1) == 1;
            }
        }


        /// <summary>
        /// 1.66 读取加密机信息 LSN_EncoderGetInfo
        /// </summary>
        /// <param name="psw"></param>
        /// <returns></returns>
        public async Task<Result<ENCODER_INFO?>> LSN_EncoderGetInfo(uint psw = 39896)
        {
            var encoderInfo = new ENCODER_INFO();
            var result = await Task.Run(() =>
            {
                // Encoder information is filled through the captured local and returned only on
                // success.
                var r = LockSdkDllApi.LSN_EncoderGetInfo(psw, ref encoderInfo);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<ENCODER_INFO?>.Fail(
                        GetErr("LSN_EncoderGetInfo", result), default, result, nameof(LSN_EncoderGetInfo));
            }
            else
            {
                return Result<ENCODER_INFO?>.Success(encoderInfo, "读取加密机信息成功", method: nameof(LSN_EncoderGetInfo));
            }
        }

        /// <summary>
        /// 1.67 修改操作员密码 LSN_EncoderModifyPsw
        /// </summary>
        /// <param name="oldPsw"></param>
        /// <param name="newPsw"></param>
        /// <param name="psw"></param>
        /// <returns></returns>
        public async Task<Result> LSN_EncoderModifyPsw(string oldPsw, string newPsw, uint psw = 39896)
        {
            // Both passwords are padded with NUL characters to 15 characters, so "1234" becomes
            // "1234" followed by 11 NULs; PadRight never shortens, so a longer password is sent
            // whole.
            oldPsw = oldPsw.PadRight(15, '\0');
            newPsw = newPsw.PadRight(15, '\0');
            var result = await Task.Run(() =>
            {
                // The closure captures the padded strings because the parameters were reassigned
                // before Task.Run.
                var r = LockSdkDllApi.LSN_EncoderModifyPsw(psw, oldPsw, newPsw);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result.Fail(
                 GetErr("LSN_EncoderModifyPsw", result),
                 default, result, nameof(LSN_EncoderModifyPsw));
            }
            else
            {
                return Result.Success(null, "修改操作员密码成功", method: nameof(LSN_EncoderModifyPsw));
            }
        }

        /// <summary>
        /// 1.68 设定本次加密数量 LSN_EncoderSetCurAllowedCnt
        /// </summary>
        /// <param name="oldPsw"></param>
        /// <param name="curAllowedCnt"></param>
        /// <param name="psw"></param>
        /// <returns></returns>
        public async Task<Result> LSN_EncoderSetCurAllowedCnt(string oldPsw, uint curAllowedCnt, uint psw = 39896)
        {
            // Same 15-character NUL padding as LSN_EncoderModifyPsw.
            oldPsw = oldPsw.PadRight(15, '\0');
            var result = await Task.Run(() =>
            {
                // curAllowedCnt is unsigned, so a negative count cannot be expressed.
                var r = LockSdkDllApi.LSN_EncoderSetCurAllowedCnt(psw, oldPsw, curAllowedCnt);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result.Fail(
                 GetErr("LSN_EncoderSetCurAllowedCnt", result),
                 default, result, nameof(LSN_EncoderSetCurAllowedCnt));
            }
            else
            {
                return Result.Success(null, "设定本次加密数量成功", method: nameof(LSN_EncoderSetCurAllowedCnt));
            }
        }


        /// <summary>
        /// 1.69 射频卡加密检查 LSN_CardEncryptCheck
        /// </summary>
        /// <param name="sectorNo"></param>
        /// <param name="chkFlags"></param>
        /// <param name="psw"></param>
        /// <param name="iFlags"></param>
        /// <returns></returns>
        public async Task<Result<(string outFactoryName, CARD_ENCRYPT_TYPE cARD_ENCRYPT_TYPE)>> LSN_CardEncryptCheck(int sectorNo, int chkFlags = 0, int iFlags = 0, uint psw = 39896)
        {
            // Receives the factory name the native call reports for the card.
            var outFactoryName = new StringBuilder();
            // Starts at a fixed cast value that the native call sees as input and overwrites by
            // reference.
            var outEncryptType = (CARD_ENCRYPT_TYPE)1;
            var result = await Task.Run(() =>
            {
                // iFlags is also passed by reference, but any value written back is not part of
                // the returned tuple.
                var r = LockSdkDllApi.LSN_CardEncryptCheck(psw, sectorNo, chkFlags, outFactoryName, ref outEncryptType, ref iFlags);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<(string outFactoryName, CARD_ENCRYPT_TYPE cARD_ENCRYPT_TYPE)>.Fail(
                 GetErr("LSN_CardEncryptCheck", result),
                 default, result, nameof(LSN_CardEncryptCheck));
            }
            else
            {
                // The tuple pairs the factory name text with the encrypt type from the captured
                // local.
                return Result<(string outFactoryName, CARD_ENCRYPT_TYPE cARD_ENCRYPT_TYPE)>.Success((outFactoryName.ToString(), outEncryptType), "检查成功", method: nameof(LSN_CardEncryptCheck));
            }
        }

        /// <summary>
        /// 1.75 制测试卡 LS_MakeTestCard
        /// </summary>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeTestCard()
        {
            // The test card's serial comes back in this builder.
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_MakeTestCard(cardSnr);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_MakeTestCard", result),
                 default, result, nameof(LS_MakeTestCard));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), method: nameof(LS_MakeTestCard));
            }
        }

        /// <summary>
        /// 1.76 制样板房卡 LS_MakeSampleChief
        /// </summary>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeSampleChief()
        {
            // The sample-room chief card's serial comes back in this builder, as for the test
            // card.
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_MakeSampleChief(cardSnr);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_MakeSampleChief", result),
                 default, result, nameof(LS_MakeSampleChief));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), method: nameof(LS_MakeSampleChief));
            }
        }

        /// <summary>
        /// 1.77 带有效日期制测试卡 LS_MakeTestCardEx
        /// </summary>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeTestCardEx(
            string sDateTime, string eDateTime, int flags = 0)
        {
            // There is no DateTime overload here, so callers supply both date strings already
            // formatted as the native call expects.
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_MakeTestCardEx(cardSnr, sDateTime, eDateTime, flags);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_MakeTestCardEx", result),
                 default, result, nameof(LS_MakeTestCardEx));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), method: nameof(LS_MakeTestCardEx));
            }
        }

        /// <summary>
        /// 1.78 获得卡序列号 LSN_GetCardSn
        /// </summary>
        /// <returns></returns>
        public async Task<Result<string>> LSN_GetCardSn()
        {
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LSN_GetCardSn(cardSnr);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LSN_GetCardSn", result),
                 default, result, nameof(LSN_GetCardSn));
            }
            else
            {
                // errorCode is set even on success, unlike most Success results here, so callers
                // can see the success code itself.
                return Result<string>.Success(cardSnr.ToString(), method: nameof(LSN_GetCardSn), errorCode: result);
            }
        }

        /// <summary>
        /// 1.78 获得卡序列号 LSN_GetCardSn
        /// </summary>
        /// <returns></returns>
        public Result<string> LSN_GetCardSnSync()
        {
            // Blocking variant of LSN_GetCardSn on the caller's thread; the Result has the same
            // shape, named Sync in GetErr and the method field.
            var cardSnr = new StringBuilder();
            var result = LockSdkDllApi.LSN_GetCardSn(cardSnr);

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LSN_GetCardSnSync", result),
                 default, result, nameof(LSN_GetCardSnSync));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), method: nameof(LSN_GetCardSnSync), errorCode: result);
            }
        }

        /// <summary>
        /// 2.1 系统初始化 LS_SystemInitialization
        /// </summary>
        /// <param name="authorKey"></param>
        /// <param name="funPsw"></param>
        /// <returns></returns>
        public async Task<Result> LS_SystemInitialization(string authorKey, string funPsw = "1011899778569788")
        {
            // funPsw comes first in the native call though authorKey is this method's first
            // parameter.
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_SystemInitialization(funPsw, authorKey);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result.Fail(
                 GetErr("LS_SystemInitialization", result),
                 default, result, nameof(LS_SystemInitialization));
            }
            else
            {
                // Success echoes the caller's authorKey as data rather than anything produced by
                // the native call.
                return Result.Success(authorKey, method: nameof(LS_SystemInitialization));
            }
        }

        /// <summary>
        /// 2.2 保存注册信息 LS_SaveRegisterCode
        /// </summary>
        /// <param name="regCode"></param>
        /// <returns></returns>
        public async Task<Result> LS_SaveRegisterCode(string regCode)
        {
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_SaveRegisterCode(regCode);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result.Fail(
                 GetErr("LS_SaveRegisterCode", result),
                 default, result, nameof(LS_SaveRegisterCode));
            }
            else
            {
                // Success echoes regCode as data, as LS_SystemInitialization echoes its key.
                return Result.Success(regCode, method: nameof(LS_SaveRegisterCode));
            }
        }

        /// <summary>
        /// 2.3 生成机器码 LS_GenMachineCode
        /// </summary>
        /// <param name="oprType"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_GenMachineCode(int oprType = 0)
        {
            // A capacity of 200 sizes the buffer that the native call may write the machine code
            // into.
            StringBuilder machineCode = new StringBuilder(200);
            var result = await Task.Run(() =>
            {
                // oprType defaults to 0 and follows the output builder.
                var r = LockSdkDllApi.LS_GenMachineCode(machineCode, oprType);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_GenMachineCode", result),
                 default, result, nameof(LS_GenMachineCode));
            }
            else
            {
                return Result<string>.Success(machineCode.ToString(), method: nameof(LS_GenMachineCode));
            }
        }

        /// <summary>
        /// 2.4 生成或检查验证码 LS_VerifyOperate
        /// </summary>
        /// <param name="funPsw"></param>
        /// <returns></returns>
        public async Task<Result<(string randomCode, string verifyCode)>> LS_VerifyOperate(
            string funPsw = "6987981329")
        {
            // Both builders are shared by the two native calls below.
            StringBuilder randomCode = new StringBuilder();
            StringBuilder verifyCode = new StringBuilder();
            var result = await Task.Run(() =>
            {
                // Operation 1 runs first, and if it fails the method returns before operation 2 is
                // attempted.
                var r = LockSdkDllApi.LS_VerifyOperate(1, randomCode, verifyCode, funPsw);
                return r;
            });
            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<(string randomCode, string verifyCode)>.Fail(
                         GetErr("LS_VerifyOperate", result), default,
                         result, nameof(LS_VerifyOperate));
            }

            result = await Task.Run(() =>
            {
                // Operation 2 receives the same builders, so whatever operation 1 wrote into
                // randomCode and verifyCode is its input.
                var r = LockSdkDllApi.LS_VerifyOperate(2, randomCode, verifyCode, funPsw);
                return r;
            });
            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<(string randomCode, string verifyCode)>.Fail(
                         GetErr("LS_VerifyOperate", result), default
                         , result, nameof(LS_VerifyOperate));
            }
            // The returned pair is the builders' text after the second call has finished.
            return Result<(string randomCode, string verifyCode)>.Success((randomCode.ToString(), verifyCode.ToString())
                , method: nameof(LS_VerifyOperate));
        }
        /// <summary>
        /// 2.5 读取授权卡 LS_ReadSystemPas
        /// </summary>
        /// <param name="funPsw"></param>
        /// <returns></returns>
        public async Task<Result<(string authorKey, string cardSnr)>> LS_ReadSystemPas(
            string funPsw = "1011899778569788")
        {
            // The author key and card serial both come back through builders.
            StringBuilder authorKey = new StringBuilder();
            StringBuilder cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_ReadSystemPas(funPsw, authorKey, cardSnr);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<(string authorKey, string cardSnr)>.Fail(
                 GetErr("LS_ReadSystemPas", result),
                 default, result, nameof(LS_ReadSystemPas));
            }
            else
            {
                return Result<(string authorKey, string cardSnr)>.Success((authorKey.ToString(), cardSnr.ToString()),
                    method: nameof(LS_ReadSystemPas));
            }
        }

        /// <summary>
        /// 2.5 读取授权卡 LS_ReadSystemPas - 同步执行
        /// </summary>
        /// <param name="funPsw"></param>
        /// <returns></returns>
        public Result<(string authorKey, string cardSnr)> LS_ReadSystemPasSync(
          string funPsw = "1011899778569788")
        {
            StringBuilder authorKey = new StringBuilder();
            StringBuilder cardSnr = new StringBuilder();
            // Blocks the calling thread on the native call, with the same result shape as
            // LS_ReadSystemPas.
            var result = LockSdkDllApi.LS_ReadSystemPas(funPsw, authorKey, cardSnr);

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<(string authorKey, string cardSnr)>.Fail(
                 GetErr("LS_ReadSystemPasSync", result),
                 default, result, nameof(LS_ReadSystemPasSync));
            }
            else
            {
                return Result<(string authorKey, string cardSnr)>.Success((authorKey.ToString(), cardSnr.ToString()),
                    method: nameof(LS_ReadSystemPasSync));
            }
        }


        /// <summary>
        /// 2.7.1 制客人卡加强版 LS_MakeGuestCard_EX1
        /// </summary>
        /// <param name="roomList"></param>
        /// <param name="areaList"></param>
        /// <param name="elevatorFloorList"></param>
        /// <param name="sDateTime"></param>
        /// <param name="eDateTime"></param>
        /// <param name="flags"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeGuestCard_EX1(string roomList, string areaList, string elevatorFloorList, string sDateTime, string eDateTime, int flags)
        {
            // The room, area and elevator floor lists are passed as text unchanged; their format
            // is whatever the native call accepts.
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_MakeGuestCard_EX1(cardSnr, roomList, areaList, elevatorFloorList, sDateTime, eDateTime, flags);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_MakeGuestCard_EX1", result),
                 default, result, nameof(LS_MakeGuestCard_EX1));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), method: nameof(LS_MakeGuestCard_EX1));
            }
        }

        /// <summary>
        /// 2.7.1 制客人卡加强版 LS_MakeGuestCard_EX1
        /// </summary>
        /// <param name="roomList"></param>
        /// <param name="areaList"></param>
        /// <param name="elevatorFloorList"></param>
        /// <param name="sDateTime"></param>
        /// <param name="eDateTime"></param>
        /// <param name="flags"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeGuestCard_EX1(string roomList, string areaList, string elevatorFloorList, DateTime sDateTime, DateTime eDateTime, int flags)
        {
            // Formats both DateTime values as "yyyy-MM-dd HH:mm:ss", 24-hour, and delegates, so
            // results and errors come from the string overload.
            return await LS_MakeGuestCard_EX1(roomList, areaList, elevatorFloorList, sDateTime.ToString("yyyy-MM-dd HH:mm:ss"), eDateTime.ToString("yyyy-MM-dd HH:mm:ss"), flags);
        }



        /// <summary>
        /// 2.7.3 制客人卡 LS_MakeGuestCard
        /// </summary>
        /// <param name="roomList"></param>
        /// <param name="areaList"></param>
        /// <param name="sDateTime"></param>
        /// <param name="eDateTime"></param>
        /// <param name="flags"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeGuestCard(string roomList, string areaList, string sDateTime, string eDateTime, int flags)
        {
            // Guest card without the elevator floor list; the serial of the written card comes
            // back here.
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_MakeGuestCard(cardSnr, roomList, areaList, sDateTime, eDateTime, flags);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_MakeGuestCard", result),
                 default, result, nameof(LS_MakeGuestCard));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), method: nameof(LS_MakeGuestCard));
            }
        }

        /// <summary>
        /// 2.7.3 制客人卡 LS_MakeGuestCard
        /// </summary>
        /// <param name="roomList"></param>
        /// <param name="areaList"></param>
        /// <param name="sDateTime"></param>
        /// <param name="eDateTime"></param>
        /// <param name="flags"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeGuestCard(string roomList, string areaList, DateTime sDateTime, DateTime eDateTime, int flags)
        {
            // Formats both dates the same way as LS_MakeGuestCard_EX1 and delegates.
            return await LS_MakeGuestCard(roomList, areaList, sDateTime.ToString("yyyy-MM-dd HH:mm:ss"), eDateTime.ToString("yyyy-MM-dd HH:mm:ss"), flags);
        }


        /// <summary>
        /// 2.7.5 退客 - LS_CancelCard
        /// </summary>
        /// <returns></returns>
        public async Task<Result<string>> LS_CancelCard()
        {
            // The serial of the card being cancelled comes back in this builder.
            StringBuilder cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_CancelCard(cardSnr);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_CancelCard", result),
                 default, result, nameof(LS_CancelCard));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), method: nameof(LS_CancelCard));
            }
        }



        /// <summary>
        /// 2.8.1 取授权解锁码 - LS_GetClientFromCard
        /// </summary>
        /// <param name="funPsw"></param>
        /// <param name="iflags"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_GetClientFromCard(string funPsw = "665584566528", int iflags = 0)
        {
            // The unlock code text comes back in this builder; funPsw defaults to a different
            // fixed string from the one used by LS_ReadSystemPas and LS_SystemInitialization.
            var password = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_GetClientFromCard(funPsw, password, iflags);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_GetClientFromCard", result),
                 default, result, nameof(LS_GetClientFromCard));
            }
            else
            {
                return Result<string>.Success(password.ToString(), method: nameof(LS_GetClientFromCard));
            }
        }


        /// <summary>
        /// 2.8.2 授权解锁码写卡 - LS_MakeClientCard
        /// </summary>
        /// <param name="funPsw"></param>
        /// <param name="clientPsw"></param>
        /// <param name="m1ClientCardSector"></param>
        /// <param name="m1LockNewSecotr"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeClientCard(string clientPsw, int m1ClientCardSector, int m1LockNewSecotr, string funPsw = "1011899778569788")
        {
            // clientPsw and the two sector numbers are forwarded as given, and the written card's
            // serial comes back here.
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_MakeClientCard(funPsw, clientPsw, m1ClientCardSector, m1LockNewSecotr, cardSnr);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_MakeClientCard", result),
                 default, result, nameof(LS_MakeClientCard));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), method: nameof(LS_MakeClientCard));
            }
        }


        /// <summary>
        /// 2.9.1 客户端产生客户端授权码 - LS_GenClientCode
        /// </summary>
        /// <param name="iflags"></param>
        /// <param name="funPsw"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_GenClientCode(int iflags = 0, string funPsw = "665584566528")
        {
            // Uses the same default funPsw as LS_GetClientFromCard; the generated code comes back
            // in the builder.
            var password = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_GenClientCode(funPsw, password, iflags);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_GenClientCode", result),
                 default, result, nameof(LS_GenClientCode));
            }
            else
            {
                return Result<string>.Success(password.ToString(), method: nameof(LS_GenClientCode));
            }
        }

        /// <summary>
        /// Checks that a date lies between two fixed bounds, both inclusive; the bounds are parsed
        /// from text on each call, and the upper one is midnight at its start, so any later time on
        /// that day fails.
        /// </summary>
        public bool CheckValidDateTime(DateTime dt)
        {
            return dt >= DateTime.Parse("2000-01-01") && dt <= DateTime.Parse("2080-01-01") && dt.Ticks >= 0;
        }

        /// <summary>
        /// 3.1 制主卡 - LS_MakeChiefCard
        /// </summary>
        /// <param name="sDateTime"></param>
        /// <param name="eDateTime"></param>
        /// <param name="flags"></param>
        /// <param name="iReplaceNo"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeChiefCard(string sDateTime, string eDateTime, int flags, int iReplaceNo)
        {
            // The chief card serial comes back here; dates pass through as text.
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_MakeChiefCard(cardSnr, sDateTime, eDateTime, flags, iReplaceNo);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_MakeChiefCard", result),
                 default, result, nameof(LS_MakeChiefCard));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), method: nameof(LS_MakeChiefCard));
            }
        }


        /// <summary>
        /// 3.1 制主卡 - LS_MakeChiefCard
        /// </summary>
        /// <param name="sDateTime"></param>
        /// <param name="eDateTime"></param>
        /// <param name="flags"></param>
        /// <param name="iReplaceNo"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeChiefCard(DateTime sDateTime, DateTime eDateTime, int flags, int iReplaceNo)
        {
            // Formats both DateTime values and delegates to the string overload.
            return await LS_MakeChiefCard(sDateTime.ToString("yyyy-MM-dd HH:mm:ss"), eDateTime.ToString("yyyy-MM-dd HH:mm:ss"), flags, iReplaceNo);

        }


        /// <summary>
        /// 3.2 制总卡 - LS_MakeEmergentCard
        /// </summary>
        /// <param name="sDateTime"></param>
        /// <param name="eDateTime"></param>
        /// <param name="flags"></param>
        /// <param name="iReplaceNo"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeEmergentCard(string sDateTime, string eDateTime, int flags, int iReplaceNo)
        {
            // Same shape as LS_MakeChiefCard, through the LS_MakeEmergentCard entry point.
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_MakeEmergentCard(cardSnr, sDateTime, eDateTime, flags, iReplaceNo);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_MakeEmergentCard", result),
                 default, result, nameof(LS_MakeEmergentCard));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), method: nameof(LS_MakeEmergentCard));
            }
        }

        /// <summary>
        /// 3.2 制总卡 - LS_MakeEmergentCard
        /// </summary>
        /// <param name="sDateTime"></param>
        /// <param name="eDateTime"></param>
        /// <param name="flags"></param>
        /// <param name="iReplaceNo"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeEmergentCard(DateTime sDateTime, DateTime eDateTime, int flags, int iReplaceNo)
        {
            // Formats both dates and delegates.
            return await LS_MakeEmergentCard(sDateTime.ToString("yyyy-MM-dd HH:mm:ss"), eDateTime.ToString("yyyy-MM-dd HH:mm:ss"), flags, iReplaceNo);

        }

        /// <summary>
        /// 3.3 制楼宇卡 - LS_MakeBuildingCard
        /// </summary>
        /// <param name="buildingList"></param>
        /// <param name="sDateTime"></param>
        /// <param name="eDateTime"></param>
        /// <param name="flags"></param>
        /// <param name="iReplaceNo"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeBuildingCard(string buildingList, string sDateTime, string eDateTime, int flags, int iReplaceNo)
        {
            // buildingList is passed as text unchanged along with the date range, flags and
            // replace number.
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_MakeBuildingCard(cardSnr, buildingList, sDateTime, eDateTime, flags, iReplaceNo);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_MakeBuildingCard", result),
                 default, result, nameof(LS_MakeBuildingCard));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), method: nameof(LS_MakeBuildingCard));
            }
        }


        /// <summary>
        /// 3.3 制楼宇卡 - LS_MakeBuildingCard
        /// </summary>
        /// <param name="buildingList"></param>
        /// <param name="sDateTime"></param>
        /// <param name="eDateTime"></param>
        /// <param name="flags"></param>
        /// <param name="iReplaceNo"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeBuildingCard(string buildingList, DateTime sDateTime, DateTime eDateTime, int flags, int iReplaceNo)
        {
            // Formats both dates and delegates.
            return await LS_MakeBuildingCard(buildingList, sDateTime.ToString("yyyy-MM-dd HH:mm:ss"), eDateTime.ToString("yyyy-MM-dd HH:mm:ss"), flags, iReplaceNo);
        }

        /// <summary>
        /// 3.4 制楼层卡 - LS_MakeFloorCard
        /// </summary>
        /// <param name="building"></param>
        /// <param name="floorList"></param>
        /// <param name="sDateTime"></param>
        /// <param name="eDateTime"></param>
        /// <param name="iFlags"></param>
        /// <param name="iReplaceNo"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeFloorCard(int building, string floorList, string cSTime1, string cETime1, string cSTime2, string cETime2, string cSTime3, string cETime3, string sDateTime, string eDateTime, int iFlags, int iReplaceNo)
        {
            // Three start/end time windows plus a date range all travel as text; building is the
            // only numeric location input.
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_MakeFloorCard(cardSnr,
                           building, floorList, cSTime1, cETime1, cSTime2, cETime2, cSTime3, cETime3, sDateTime, eDateTime, iFlags, iReplaceNo);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_MakeFloorCard", result),
                 default, result, nameof(LS_MakeFloorCard));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), method: nameof(LS_MakeFloorCard));
            }
        }

        /// <summary>
        /// 3.4 制楼层卡 - LS_MakeFloorCard
        /// </summary>
        /// <param name="building"></param>
        /// <param name="floorList"></param>
        /// <param name="sDateTime"></param>
        /// <param name="eDateTime"></param>
        /// <param name="iFlags"></param>
        /// <param name="iReplaceNo"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeFloorCard(int building, string floorList, TimeOnly cSTime1, TimeOnly cETime1, TimeOnly cSTime2, TimeOnly cETime2, TimeOnly cSTime3, TimeOnly cETime3, DateTime sDateTime, DateTime eDateTime, int iFlags, int iReplaceNo)
        {
            // TimeOnly values use "HH:mm:ss", so 14:05 becomes 14:05:00, while the two dates use
            // the full date-time format.
            return await LS_MakeFloorCard(building, floorList, cSTime1.ToString("HH:mm:ss"), cETime1.ToString("HH:mm:ss"), cSTime2.ToString("HH:mm:ss"), cETime2.ToString("HH:mm:ss"), cSTime3.ToString("HH:mm:ss"), cETime3.ToString("HH:mm:ss"), sDateTime.ToString("yyyy-MM-dd HH:mm:ss"), eDateTime.ToString("yyyy-MM-dd HH:mm:ss"), iFlags, iReplaceNo);

        }

        /// <summary>
        /// 3.5.1 制员工卡加强版 - LS_MakeStaffCard
        /// </summary>
        /// <param name="roomList"></param>
        /// <param name="areaList"></param>
        /// <param name="sDateTime"></param>
        /// <param name="eDateTime"></param>
        /// <param name="sTime1"></param>
        /// <param name="eTime1"></param>
        /// <param name="sTime2"></param>
        /// <param name="eTime2"></param>
        /// <param name="sTime3"></param>
        /// <param name="eTime3"></param>
        /// <param name="facultyNo"></param>
        /// <param name="majorNo"></param>
        /// <param name="classNo"></param>
        /// <param name="userName"></param>
        /// <param name="lostCardSn"></param>
        /// <param name="iStaffFlags"></param>
        /// <param name="iReplaceNo"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeStaffCard(string roomList, string areaList, string sDateTime, string eDateTime,
            string sTime1, string eTime1, string sTime2, string eTime2, string sTime3, string eTime3,
            int facultyNo, int majorNo, int classNo, string userName, string lostCardSn, int iStaffFlags, int iReplaceNo)
        {
            // All seventeen inputs pass straight through after the output builder, in the same
            // order as this method's parameters; none is checked here.
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_MakeStaffCard(cardSnr, roomList, areaList, sDateTime, eDateTime,
                    sTime1, eTime1, sTime2, eTime2, sTime3, eTime3,
                    facultyNo, majorNo, classNo, userName, lostCardSn, iStaffFlags, iReplaceNo);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_MakeStaffCard", result),
                 default, result, nameof(LS_MakeStaffCard));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), method: nameof(LS_MakeStaffCard));
            }
        }


        /// <summary>
        /// 3.5.1 制员工卡加强版 - LS_MakeStaffCard
        /// </summary>
        /// <param name="roomList"></param>
        /// <param name="areaList"></param>
        /// <param name="sDateTime"></param>
        /// <param name="eDateTime"></param>
        /// <param name="sTime1"></param>
        /// <param name="eTime1"></param>
        /// <param name="sTime2"></param>
        /// <param name="eTime2"></param>
        /// <param name="sTime3"></param>
        /// <param name="eTime3"></param>
        /// <param name="facultyNo"></param>
        /// <param name="majorNo"></param>
        /// <param name="classNo"></param>
        /// <param name="userName"></param>
        /// <param name="lostCardSn"></param>
        /// <param name="iStaffFlags"></param>
        /// <param name="iReplaceNo"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeStaffCard(string roomList, string areaList, DateTime sDateTime, DateTime eDateTime,
            TimeOnly sTime1, TimeOnly eTime1, TimeOnly sTime2, TimeOnly eTime2, TimeOnly sTime3, TimeOnly eTime3,
            int facultyNo, int majorNo, int classNo, string userName, string lostCardSn, int iStaffFlags, int iReplaceNo)
        {
            // Dates get the full date-time format and the six time values "HH:mm:ss" before
            // delegating.
            return await LS_MakeStaffCard(roomList, areaList, sDateTime.ToString("yyyy-MM-dd HH:mm:ss"), eDateTime.ToString("yyyy-MM-dd HH:mm:ss"),
                    sTime1.ToString("HH:mm:ss"), eTime1.ToString("HH:mm:ss"), sTime2.ToString("HH:mm:ss"), eTime2.ToString("HH:mm:ss"), sTime3.ToString("HH:mm:ss"), eTime3.ToString("HH:mm:ss"),
                    facultyNo, majorNo, classNo, userName, lostCardSn, iStaffFlags, iReplaceNo);
        }

        /// <summary>
        /// 3.6 制梯控卡 - LS_MakeElevatorCard
        /// </summary>
        /// <param name="building"></param>
        /// <param name="floorList"></param>
        /// <param name="areaList"></param>
        /// <param name="sDateTime"></param>
        /// <param name="eDateTime"></param>
        /// <param name="cSTime1"></param>
        /// <param name="cETime1"></param>
        /// <param name="cSTime2"></param>
        /// <param name="cETime2"></param>
        /// <param name="cSTime3"></param>
        /// <param name="cETime3"></param>
        /// <param name="iFlags"></param>
        /// <param name="iReplaceNo"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeElevatorCard(
            int building, string floorList, string areaList, string sDateTime, string eDateTime, string cSTime1,
            string cETime1, string cSTime2, string cETime2, string cSTime3, string cETime3, int iFlags, int iReplaceNo)
        {
            // Building, floor and area lists, date range and three time windows go through in
            // parameter order.
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_MakeElevatorCard(cardSnr,
                    building, floorList, areaList, sDateTime, eDateTime, cSTime1,
                    cETime1, cSTime2, cETime2, cSTime3, cETime3, iFlags, iReplaceNo);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_MakeElevatorCard", result),
                 default, result, nameof(LS_MakeElevatorCard));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), method: nameof(LS_MakeElevatorCard));
            }
        }

        /// <summary>
        /// 3.6 制梯控卡 - LS_MakeElevatorCard
        /// </summary>
        /// <param name="building"></param>
        /// <param name="floorList"></param>
        /// <param name="areaList"></param>
        /// <param name="sDateTime"></param>
        /// <param name="eDateTime"></param>
        /// <param name="cSTime1"></param>
        /// <param name="cETime1"></param>
        /// <param name="cSTime2"></param>
        /// <param name="cETime2"></param>
        /// <param name="cSTime3"></param>
        /// <param name="cETime3"></param>
        /// <param name="iFlags"></param>
        /// <param name="iReplaceNo"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeElevatorCard(
            int building, string floorList, string areaList, DateTime sDateTime, DateTime eDateTime, TimeOnly cSTime1,
            TimeOnly cETime1, TimeOnly cSTime2, TimeOnly cETime2, TimeOnly cSTime3, TimeOnly cETime3, int iFlags, int iReplaceNo)
        {
            // Formats the dates and the six TimeOnly values and delegates.
            return await LS_MakeElevatorCard(building, floorList, areaList, sDateTime.ToString("yyyy-MM-dd HH:mm:ss"), eDateTime.ToString("yyyy-MM-dd HH:mm:ss"),
                cSTime1.ToString("HH:mm:ss"), cETime1.ToString("HH:mm:ss"), cSTime2.ToString("HH:mm:ss"), cETime2.ToString("HH:mm:ss"), cSTime3.ToString("HH:mm:ss"), cETime3.ToString("HH:mm:ss"), iFlags, iReplaceNo);
        }


        /// <summary>
        /// 3.7 制数据卡 - LS_MakeDataCard
        /// </summary>
        /// <param name="iWantLen"></param>
        /// <param name="iReplaceNo"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeDataCard(int iWantLen = 0, int iReplaceNo = 0)
        {
            // iWantLen and iReplaceNo both default to 0.
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_MakeDataCard(cardSnr, iWantLen, iReplaceNo);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_MakeDataCard", result),
                 default, result, nameof(LS_MakeDataCard));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), method: nameof(LS_MakeDataCard));
            }
        }

        /// <summary>
        /// 3.8 制校准卡加强版 - LS_MakeTimeCardEx1
        /// </summary>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeTimeCardEx1(
            string dateTime, int iReplaceNo, string cSummerTimeStart, string cSummerTimeEnd, int iFlag)
        {
            // The date text and the two summer-time strings are passed unchanged.
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_MakeTimeCardEx1(cardSnr, dateTime, iReplaceNo, cSummerTimeStart,
                    cSummerTimeEnd, iFlag);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_MakeTimeCardEx1", result),
                 default, result, nameof(LS_MakeTimeCardEx1));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), method: nameof(LS_MakeTimeCardEx1));
            }
        }

        /// <summary>
        /// 3.8 制校准卡加强版 - LS_MakeTimeCardEx1
        /// </summary>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeTimeCardEx1(
            DateTime dateTime, int iReplaceNo, string cSummerTimeStart, string cSummerTimeEnd, int iFlag)
        {
            // Only the main date is formatted; the summer-time strings pass through as given.
            return await LS_MakeTimeCardEx1(dateTime.ToString("yyyy-MM-dd HH:mm:ss"), iReplaceNo, cSummerTimeStart,
                    cSummerTimeEnd, iFlag);
        }

        /// <summary>
        /// 3.9 制管理卡 - LS_MakeManageCard
        /// </summary>
        /// <param name="iReplaceNo"></param>
        /// <param name="rfu1"></param>
        /// <param name="rfu2"></param>
        /// <param name="rfu3"></param>
        /// <param name="rfu4"></param>
        /// <param name="rfu5"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeManageCard(int iReplaceNo,
            int rfu1 = 0, int rfu2 = 0, int rfu3 = 0, string rfu4 = "", string rfu5 = "")
        {
            // The native call takes rfu1 to rfu5 before iReplaceNo, the reverse of this method's
            // parameter order.
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_MakeManageCard(cardSnr, rfu1, rfu2, rfu3, rfu4, rfu5, iReplaceNo);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_MakeManageCard", result),
                 default, result, nameof(LS_MakeManageCard));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), method: nameof(LS_MakeManageCard));
            }
        }

        /// <summary>
        /// 3.10 制退客卡 - LS_MakeCheckoutCard
        /// </summary>
        /// <param name="building"></param>
        /// <param name="floorList"></param>
        /// <param name="sDateTime"></param>
        /// <param name="eDateTime"></param>
        /// <param name="cStopTime"></param>
        /// <param name="iFlags"></param>
        /// <param name="iReplaceNo"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeCheckoutCard(int building, string floorList, string sDateTime, string eDateTime, string cStopTime, int iFlags, int iReplaceNo)
        {
            // cStopTime travels as text alongside the date range.
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_MakeCheckoutCard(cardSnr, building, floorList,
                    sDateTime, eDateTime, cStopTime, iFlags, iReplaceNo);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_MakeCheckoutCard", result),
                 default, result, nameof(LS_MakeCheckoutCard));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), method: nameof(LS_MakeCheckoutCard));
            }
        }

        /// <summary>
        /// 3.10 制退客卡 - LS_MakeCheckoutCard
        /// </summary>
        /// <param name="building"></param>
        /// <param name="floorList"></param>
        /// <param name="sDateTime"></param>
        /// <param name="eDateTime"></param>
        /// <param name="cStopTime"></param>
        /// <param name="iFlags"></param>
        /// <param name="iReplaceNo"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeCheckoutCard(int building, string floorList, DateTime sDateTime, DateTime eDateTime, DateTime cStopTime, int iFlags, int iReplaceNo)
        {
            // cStopTime gets the same full date-time format as the two range dates.
            return await LS_MakeCheckoutCard(building, floorList, sDateTime.ToString("yyyy-MM-dd HH:mm:ss"),
                    eDateTime.ToString("yyyy-MM-dd HH:mm:ss"), cStopTime.ToString("yyyy-MM-dd HH:mm:ss"), iFlags, iReplaceNo);

        }

        /// <summary>
        /// 3.11 制配置卡加强版 - LS_MakeLockSettingCardEx1
        /// </summary>
        /// <param name="iAreaNo"></param>
        /// <param name="iForbidCardType"></param>
        /// <param name="cForbidDateTime"></param>
        /// <param name="sDateTime"></param>
        /// <param name="eDateTime"></param>
        /// <param name="iRfu"></param>
        /// <param name="cRfu"></param>
        /// <param name="iFlags"></param>
        /// <param name="iReplaceNo"></param>
        /// <param name="cSTime1"></param>
        /// <param name="cETime1"></param>
        /// <param name="cSTime2"></param>
        /// <param name="cETime2"></param>
        /// <param name="cSTime3"></param>
        /// <param name="cETime3"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeLockSettingCardEx1(
            int iAreaNo, int iForbidCardType, string cForbidDateTime, string sDateTime,
            string eDateTime, int iRfu, string cRfu, int iFlags, int iReplaceNo, string cSTime1,
            string cETime1, string cSTime2, string cETime2, string cSTime3, string cETime3)
        {
            // All fifteen inputs go through after the output builder in parameter order.
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_MakeLockSettingCardEx1(cardSnr, iAreaNo, iForbidCardType,
                    cForbidDateTime, sDateTime, eDateTime, iRfu, cRfu, iFlags, iReplaceNo, cSTime1,
                    cETime1, cSTime2, cETime2, cSTime3, cETime3);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_MakeLockSettingCardEx1", result),
                 default, result, nameof(LS_MakeLockSettingCardEx1));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), method: nameof(LS_MakeLockSettingCardEx1));
            }
        }

        /// <summary>
        /// 3.11 制配置卡加强版 - LS_MakeLockSettingCardEx1
        /// </summary>
        /// <param name="iAreaNo"></param>
        /// <param name="iForbidCardType"></param>
        /// <param name="cForbidDateTime"></param>
        /// <param name="sDateTime"></param>
        /// <param name="eDateTime"></param>
        /// <param name="iRfu"></param>
        /// <param name="cRfu"></param>
        /// <param name="iFlags"></param>
        /// <param name="iReplaceNo"></param>
        /// <param name="cSTime1"></param>
        /// <param name="cETime1"></param>
        /// <param name="cSTime2"></param>
        /// <param name="cETime2"></param>
        /// <param name="cSTime3"></param>
        /// <param name="cETime3"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeLockSettingCardEx1(
            int iAreaNo, int iForbidCardType, DateTime cForbidDateTime, DateTime sDateTime,
            DateTime eDateTime, int iRfu, string cRfu, int iFlags, int iReplaceNo, TimeOnly cSTime1,
            TimeOnly cETime1, TimeOnly cSTime2, TimeOnly cETime2, TimeOnly cSTime3, TimeOnly cETime3)
        {
            // Formats the three dates and six time values and delegates.
            return await LS_MakeLockSettingCardEx1(iAreaNo, iForbidCardType,
               cForbidDateTime.ToString("yyyy-MM-dd HH:mm:ss"), sDateTime.ToString("yyyy-MM-dd HH:mm:ss"),
               eDateTime.ToString("yyyy-MM-dd HH:mm:ss"), iRfu, cRfu, iFlags, iReplaceNo, cSTime1.ToString("HH:mm:ss"),
               cETime1.ToString("HH:mm:ss"), cSTime2.ToString("HH:mm:ss"), cETime2.ToString("HH:mm:ss"), cSTime3.ToString("HH:mm:ss"), cETime3.ToString("HH:mm:ss"));

        }

        /// <summary>
        /// 3.12 制配置卡 - LS_MakeLockSettingCard
        /// </summary>
        /// <param name="iAreaNo"></param>
        /// <param name="iForbidCardType"></param>
        /// <param name="cForbidDateTime"></param>
        /// <param name="sDateTime"></param>
        /// <param name="eDateTime"></param>
        /// <param name="iRfu"></param>
        /// <param name="cRfu"></param>
        /// <param name="iFlags"></param>
        /// <param name="iReplaceNo"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeLockSettingCard(
            int iAreaNo, int iForbidCardType, string cForbidDateTime, string sDateTime,
            string eDateTime, int iRfu, string cRfu, int iFlags, int iReplaceNo)
        {
            // Same as the Ex1 form without the three time windows.
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_MakeLockSettingCard(cardSnr, iAreaNo, iForbidCardType,
                    cForbidDateTime, sDateTime, eDateTime, iRfu, cRfu, iFlags, iReplaceNo);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_MakeLockSettingCard", result),
                 default, result, nameof(LS_MakeLockSettingCard));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), method: nameof(LS_MakeLockSettingCard));
            }
        }

        /// <summary>
        /// 3.12 制配置卡 - LS_MakeLockSettingCard
        /// </summary>
        /// <param name="iAreaNo"></param>
        /// <param name="iForbidCardType"></param>
        /// <param name="cForbidDateTime"></param>
        /// <param name="sDateTime"></param>
        /// <param name="eDateTime"></param>
        /// <param name="iRfu"></param>
        /// <param name="cRfu"></param>
        /// <param name="iFlags"></param>
        /// <param name="iReplaceNo"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeLockSettingCard(int iAreaNo, int iForbidCardType, DateTime cForbidDateTime, DateTime sDateTime,
            DateTime eDateTime, int iRfu, string cRfu, int iFlags, int iReplaceNo)
        {
            // Formats the three dates and delegates.
            return await LS_MakeLockSettingCard(iAreaNo, iForbidCardType,
               cForbidDateTime.ToString("yyyy-MM-dd HH:mm:ss"), sDateTime.ToString("yyyy-MM-dd HH:mm:ss"),
               eDateTime.ToString("yyyy-MM-dd HH:mm:ss"), iRfu, cRfu, iFlags, iReplaceNo);
        }


        /// <summary>
        /// 3.13 制入网服务卡 - LS_MakeJoinNetCard
        /// </summary>
        /// <param name="cPara1"></param>
        /// <param name="cPara2"></param>
        /// <param name="iPara3"></param>
        /// <param name="iPara4"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeJoinNetCard(
            string cPara1 = "", string cPara2 = "", int iPara3 = 0, int iPara4 = 0)
        {
            // Every parameter is optional, so a call with no arguments sends two empty strings and
            // two zeros.
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_MakeJoinNetCard(cardSnr, cPara1, cPara2, iPara3, iPara4);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_MakeJoinNetCard", result),
                 default, result, nameof(LS_MakeJoinNetCard));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), method: nameof(LS_MakeJoinNetCard));
            }
        }

        /// <summary>
        /// 3.14 制离网服务卡 - LS_MakeExitNetCard
        /// </summary>
        /// <param name="cPara1"></param>
        /// <param name="cPara2"></param>
        /// <param name="iPara3"></param>
        /// <param name="iPara4"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeExitNetCard(string cPara1 = "", string cPara2 = "", int iPara3 = 0, int iPara4 = 0)
        {
            // Same argument shape and defaults as LS_MakeJoinNetCard.
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_MakeExitNetCard(cardSnr, cPara1, cPara2, iPara3, iPara4);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_MakeExitNetCard", result),
                 default, result, nameof(LS_MakeExitNetCard));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), method: nameof(LS_MakeExitNetCard));
            }
        }

        /// <summary>
        /// 3.15 制挂失卡 - LS_MakeLostCard
        /// </summary>
        /// <param name="lostRom"></param>
        /// <param name="iReplaceNo"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeLostCard(string lostRom, int iReplaceNo = 0)
        {
            // lostRom is passed unchanged and iReplaceNo defaults to 0.
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_MakeLostCard(cardSnr, lostRom, iReplaceNo);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_MakeLostCard", result),
                 default, result, nameof(LS_MakeLostCard));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), method: nameof(LS_MakeLostCard));
            }
        }

        /// <summary>
        /// 3.16 制解挂卡 - LS_MakeUnLostCard
        /// </summary>
        /// <param name="unLostRom"></param>
        /// <param name="iReplaceNo"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeUnLostCard(
            string unLostRom, int iReplaceNo = 0)
        {
            // Same shape as LS_MakeLostCard, through the unlost entry point.
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_MakeUnLostCard(cardSnr, unLostRom, iReplaceNo);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_MakeUnLostCard", result),
                 default, result, nameof(LS_MakeUnLostCard));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), method: nameof(LS_MakeUnLostCard));
            }
        }


        /// <summary>
        /// 3.17 读取数据卡 - LS_ReadDataCard
        /// </summary>
        /// <param name="datFromFile"></param>
        /// <param name="infoPsw"></param>
        /// <param name="dat"></param>
        /// <param name="iWantLen"></param>
        /// <returns></returns>
        public async Task<Result<LOCK_INFO>> LS_ReadDataCard(int datFromFile = 0, int infoPsw = 0, string dat = "", int iWantLen = 0)
        {
            // The data card contents are filled into lockInfo by reference.
            var lockInfo = new LOCK_INFO();
            var result = await Task.Run(() =>
            {
                // dat is wrapped in a new StringBuilder, so anything the native call writes into
                // it is not returned to the caller.
                var r = LockSdkDllApi.LS_ReadDataCard(ref lockInfo, datFromFile, infoPsw, new StringBuilder(dat), iWantLen);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<LOCK_INFO>.Fail(
                 GetErr("LS_ReadDataCard", result),
                 default, result, nameof(LS_ReadDataCard));
            }
            else
            {
                return Result<LOCK_INFO>.Success(lockInfo, method: nameof(LS_ReadDataCard));
            }
        }

        /// <summary>
        /// 3.18 读取一条开门记录 - LS_ReadOneOpenDoorRecord
        /// </summary>
        /// <returns></returns>
        public async Task<Result<OpenDoorRecord>> LS_ReadOneOpenDoorRecord()
        {
            // Five outputs: two ints by reference and three builders, all captured by the closure.
            var building = 0; var lockNo = new StringBuilder(); var openKind = 0; var openTime = new StringBuilder(); var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_ReadOneOpenDoorRecord(ref building,
                    lockNo, ref openKind, openTime, cardSnr);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<OpenDoorRecord>.Fail(
                 GetErr("LS_ReadOneOpenDoorRecord", result),
                 default, result, nameof(LS_ReadOneOpenDoorRecord));
            }
            else
            {
                // The open time text is converted with ToDateTimeOrDefault and falls back to a
                // fixed date when it cannot be parsed, so an unreadable time still yields a
                // successful record.
                return Result<OpenDoorRecord>.Success(new OpenDoorRecord
                {
                    Building = building,
                    LockNo = lockNo.ToString(),
                    OpenKind = openKind,
                    OpenTime = openTime.ToString().ToDateTimeOrDefault("2000-01-01".ToDateTime()),
                    CardSn = cardSnr.ToString()
                }, method: nameof(LS_ReadOneOpenDoorRecord));
            }
        }


        /// <summary>
        /// 3.20 设置分机拜访功能 - LS_HandsimConfig
        /// </summary>
        /// <param name="configMask"></param>
        /// <param name="handsimInfo"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_HandsimConfig(uint configMask, HANDSIM_INFO handsimInfo)
        {
            // configMask and handsimInfo are forwarded, the latter by reference.
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_HandsimConfig(configMask, ref handsimInfo);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_HandsimConfig", result),
                 default, result, nameof(LS_HandsimConfig));
            }
            else
            {
                // Success carries null data.
                return Result<string>.Success(null, method: nameof(LS_HandsimConfig));
            }
        }

        /// <summary>
        /// 1.22 制作工厂卡 LS_MakeFactoryCard
        /// </summary>
        /// <param name="factoryPas"></param>
        /// <param name="funPsw"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeFactoryCard(string factoryPas, string funPsw = "1011899778569788")
        {
            // The factory card serial comes back in this builder.
            StringBuilder cardSnr = new StringBuilder();

            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_MakeFactoryCard(funPsw, factoryPas, cardSnr);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_MakeFactoryCard", result),
                 default, result, nameof(LS_MakeFactoryCard));
            }
            else
            {
                return Result<string>.Success(cardSnr.ToString(), "制作工厂卡成功", method: nameof(LS_MakeFactoryCard));
            }
        }

        /// <summary>
        /// 1.26 获取制作工厂卡请求码 LSN_GetFactoryCardRequestCode
        /// </summary>
        /// <param name="getFactoryCardRequest"></param>
        /// <param name="psw"></param>
        /// <returns></returns>
        public async Task<Result<string>> LSN_GetFactoryCardRequestCode(
            GET_FACTORY_CARD_REQUEST getFactoryCardRequest, uint psw = 39896)
        {
            // Same buffer-and-hex pattern as the other request-code methods, using
            // MAKE_FACTORY_CARD_REQUEST_CODE_T.
            var makeFactoryCardRequestCodeT = new MAKE_FACTORY_CARD_REQUEST_CODE_T();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LSN_GetFactoryCardRequestCode(psw, ref getFactoryCardRequest, makeFactoryCardRequestCodeT.buf);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LSN_GetFactoryCardRequestCode", result),
                 default, result, nameof(LSN_GetFactoryCardRequestCode));
            }
            else
            {
                // The filled buffer becomes the returned hex text.
                return Result<string>.Success(ExtendByte.ToHexString(makeFactoryCardRequestCodeT.buf, ""),
                    method: nameof(LSN_GetFactoryCardRequestCode));
            }
        }

        /// <summary>
        /// 1.32 读取工厂卡 LSN_ReadFactoryCard
        /// </summary>
        /// <param name="psw"></param>
        /// <returns></returns>
        public async Task<Result<(string cardSnr, string oldFactoryName, string newFactoryName)>> LSN_ReadFactoryCard(uint psw = 39896)
        {
            // Three builders receive the card serial and the old and new factory names.
            var cardSnr = new StringBuilder();
            var oldFactoryName = new StringBuilder();
            var newFactoryName = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LSN_ReadFactoryCard(psw, cardSnr, oldFactoryName, newFactoryName);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<(string cardSnr, string oldFactoryName, string newFactoryName)>.Fail(
                        GetErr("LSN_ReadFactoryCard", result), default, result, nameof(LSN_ReadFactoryCard));
            }
            else
            {
                // The tuple keeps the native output order: serial, old name, new name.
                return Result<(string cardSnr, string oldFactoryName, string newFactoryName)>.Success(
                    (cardSnr.ToString(), oldFactoryName.ToString(), newFactoryName.ToString()),
                    "读取工厂卡成功", method: nameof(LSN_ReadFactoryCard));
            }
        }


        /// <summary>
        /// 3.6.2 制参数设置卡 - LS_MakeParaSettingCard
        /// </summary>
        /// <param name="sysPara"></param>
        /// <param name="mask"></param>
        /// <param name="iFlags"></param>
        /// <returns></returns>
        public async Task<Result<string>> LS_MakeParaSettingCard(SYS_PARA_SETTING sysPara, MASK_T mask, int iFlags = 1)
        {
            // sysPara and mask are passed by reference and iFlags defaults to 1.
            var cardSnr = new StringBuilder();
            var result = await Task.Run(() =>
            {
                var r = LockSdkDllApi.LS_MakeParaSettingCard(cardSnr, ref sysPara, ref mask, iFlags);
                return r;
            });

            if (result != ERROR_TYPE.OPERATION_SUCCESS.ToInt())
            {
                return Result<string>.Fail(
                 GetErr("LS_MakeParaSettingCard", result),
                 default, result, nameof(LS_MakeParaSettingCard));
            }
            else
            {
                // Returns the written card's serial with the success message.
                return Result<string>.Success(cardSnr.ToString(), "制作参数设置卡成功", method: nameof(LS_MakeParaSettingCard));
            }
        }

    }
}
