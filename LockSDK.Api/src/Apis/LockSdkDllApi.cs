/*
 * Declares static entry points into the native LockSDK.dll so the rest of the program can drive a
 * card reader and lock system. The calls cover choosing the lock type, opening and closing ports,
 * querying reader, factory, project and registration data, making and reading many card kinds, and
 * exchanging encoded request and setting codes. Every import names the relative path
 * Dlls\LockSDK.dll, and all but the two beep functions state StdCall explicitly. The class holds
 * no mutable state: results come back as int return values or through ref structures, byte arrays
 * and StringBuilder buffers that the native side fills. The PSW and FUNPSW constants match the
 * uint psw and string funPsw parameter types used throughout.
 */
using System.Runtime.InteropServices;
using System.Text;
using Infrastructure.Shared.LockApi;
using Infrastructure.Shared.Models;
// ReSharper disable StringLiteralTypo
// ReSharper disable CommentTypo
// ReSharper disable UnregisterdNotResolved
// ReSharper disable InconsistentNaming

namespace LockSDK.Api.Apis
{
    /// <summary>
    /// LockSDK.dll api库类
    /// </summary>
    public class LockSdkDllApi : Infrastructure.Shared.LockApi.LockSdkDllApi
    {
        /// <summary>
        /// 读写器出厂密码
        /// </summary>
        public const uint PSW = 0;
        /// <summary>
        /// 系统功能密码
        /// </summary>
        public const string FUNPSW = "FUNCTION_PASSWORD";

        /// <summary>
        /// ConfigIni(全路径）
        /// </summary>
        public static string ConfigIni = string.Concat(AppContext.BaseDirectory, "\\Dlls\\config.ini");

        
        //SDK供应商提供的方法
        #region Provivders Dll供应商提供的方法
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_SelectDoorLockType(int lockType);
        /// <summary>
        /// READER_INFO is passed by ref, so the native code gets a pointer to the caller's struct
        /// and writes reader details into it. The managed struct layout must match the native
        /// definition, or fields read back shifted.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_OpenPort(int port, ref READER_INFO readerInfo);
        /// <summary>
        /// Adds a leading version argument ahead of the same port and READER_INFO pair; each
        /// variant binds to its own export through its method name.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_OpenPortV2(int version, int port, ref READER_INFO readerInfo);
        /// <summary>
        /// Takes only a port number and returns an int, with no struct to fill, unlike the LSN_
        /// open calls above.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_OpenPort(int port);
        /// <summary>
        /// Takes a port number like LS_OpenPort; the int result is handed straight back to the
        /// caller without interpretation here.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_ClosePort(int port);
        /// <summary>
        /// psw is an unsigned 32-bit value, the same type as the PSW constant (0) above; reader
        /// data is written into the ref struct.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_GetReaderInfo(uint psw, ref READER_INFO readerInfo);
        /// <summary>
        /// factoryIndex and flags are single bytes, so only 0 to 255 can be passed; the
        /// READER_FACTORY_INFO_GROUP receives the result by reference.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_GetFactoryInfo(uint psw, byte factoryIndex, byte flags,
            ref Models.READER_FACTORY_INFO_GROUP factoryInfo);
        /// <summary>
        /// projectCode is a ref ushort, so the DLL writes a 16-bit value (0 to 65535) back into the
        /// caller's variable.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_GetProjectCode(uint psw, ref ushort projectCode);
        /// <summary>
        /// Passed by value as ushort, so a code held in an int must be cast by the caller before
        /// this call compiles, e.g. (ushort)1200.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_SetProjectCode(uint psw, ushort projectCode);
        /// <summary>
        /// Two overloads bind to the single LSN_CheckRegister export, because DllImport takes the
        /// method name as the entry point when EntryPoint is not set. This one pushes only psw and
        /// the struct.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_CheckRegister(uint psw, ref Models.READER_REGISTER_INFO registerInfo);
        /// <summary>
        /// Adds optFlags as a third argument to the same export; the native function receives
        /// optFlags only when this overload is chosen.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_CheckRegister(uint psw, ref Models.READER_REGISTER_INFO registerInfo,
            int optFlags);
        //查询厂商编码
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_SelectFactoryInfo(uint psw, byte factoryIndex);
        //修改厂家编码
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_SelectFactoryInfo(uint psw, byte factoryIndex, string factoryName, byte flags);
        //写入设置编码
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_SetSettingCode(uint psw, byte[] settingCode);
        //以正确/错误的方式发出声音
        [DllImport(@"Dlls\LockSDK.dll")]
        public static extern void LS_BeepOk();
        /// <summary>
        /// Like LS_BeepOk, declared without CallingConvention, so the default Winapi convention
        /// applies, which is StdCall on Windows. It takes no arguments and returns void, so there
        /// is no status to check.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll")]
        public static extern void LS_BeepFailure();
        //读卡ID
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_ReadRom(StringBuilder cardSnr);
        /// <summary>
        /// Fills a CARD_BASE_INFO struct through ref, whereas LS_ReadRom above returns the serial
        /// as text in a StringBuilder whose capacity the caller must allocate first.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_ReadRomEx1(ref CARD_BASE_INFO cardBaseInfo);
        /// <summary>
        /// clientPas and cardSnr are output buffers: the marshaller passes native buffers sized
        /// from each StringBuilder's capacity and copies the text back, so each needs enough
        /// capacity for what the DLL writes. funPsw is marshalled as ANSI, the DllImport default.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_ReadSystemPas(string funPsw, StringBuilder clientPas, StringBuilder cardSnr,
            int flags);
        /// <summary>
        /// Takes funPsw like LSN_ReadSystemPas, but returns data in a CLIENT_INFO struct passed by
        /// ref instead of text buffers; readFlags is forwarded unchanged.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_ReadSystemPasEx(string funPsw, ref Models.CLIENT_INFO clientInfo, int readFlags);
        /// <param name="flags">
        /// 0:启动自动枚举门锁（用于提示取消读卡）
        /// </param>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int TPN_Configuration(int lockType, ref READER_INFO readerInfo, int flags);
        //写卡类库-begin
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_CardInit(uint psw, int iFlags, ref Models.CARD_INIT_DAT initDat, ref Models.CARD_INIT_RESULT initResult);
        /// <summary>
        /// Like LSN_CardInit, it takes an input struct and a separate result struct, both by ref,
        /// so the DLL reads from one and writes into the other; iFlags is forwarded as given.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_CardRecovary(uint psw, int iFlags, ref Models.CARD_RECOVERY_DAT recoverytDat, ref Models.CARD_RECOVERY_RESULT recoveryResult);
        /// <summary>
        /// registerCode is a byte array passed as a pointer to its first element, so the DLL sees
        /// no length and the array must be at least as long as the native code reads. operateType,
        /// iRfu2 and cRfuf1 are forwarded unchanged.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_MakeClientCard(uint psw, ref Models.CLIENT_INFO clientInfo, byte[] registerCode,int operateType, int iRfu2, string cRfuf1);
        /// <summary>
        /// This overload passes dat as an int. The next overload passes a StringBuilder instead, so
        /// the same export receives either an integer or a pointer to a writable buffer as its
        /// fourth argument.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_GetCardInformation(ref CARD_INFO cardInfo,int datFromFile, int infoPsw, int dat);
        /// <summary>
        /// Use this form when card data should be copied back as text; the StringBuilder's capacity
        /// sets the buffer size handed to native code.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_GetCardInformation(ref CARD_INFO cardInfo,int datFromFile, int infoPsw,StringBuilder dat);
        //写卡类库-end
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_SetClientInfo(uint psw, ref Models.CLIENT_INFO clientInfo);
        /// <summary>
        /// Counterpart of LSN_SetClientInfo with the same CLIENT_INFO type; passing it by ref lets
        /// the DLL fill it.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_GetClientInfo(uint psw, ref Models.CLIENT_INFO clientInfo);
        /// <summary>
        /// Returns a card serial through a caller-allocated StringBuilder, the same pattern as
        /// LS_ReadRom and LSN_GetCardSn.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int TP_GetCardSnr(StringBuilder cardSnr);
        //请求开锁设置编码
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_GetShipSettingRequestCode(uint psw, ref Models.GET_SHIP_REQUEST reqInfo,
            byte[] requestCode);
        //编码器解析请求码
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_EncoderAnalysisRequestCode(uint psw, int operateType,
            ref Models.REQUEST_CODE_T encryptedRequestCode, ref Models.REQUEST_CODE_T plainRequestCode);
        //加密设置码－带上限码修改权限&&修改当前数量限制
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int LSN_EncoderGetAllowedCntSettingCode(uint psw, string operatorPsw,
            ref Models.ENCRYPT_CNT_SETTING_CODE plainSettingCode,
            ref Models.ENCRYPT_CNT_SETTING_CODE_T encryptCntSettingCodeT);
        //读写器操作请求原始数据
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_GetRequestCode(uint psw, ref Models.GET_REQUEST reqInfo, byte[] requestCode);
        //读写器设置操作保存加密过后的原始op数据
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_SaveSettingCode(uint psw, byte oprateType,
            ref Models.COMMON_SETTING_CODE_T commonSettingCodeT);
        //写Log到log目录下功能函数。为SDK开发调试使用	
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void LSN_LogOut1(string prefix, string msg, string int1Name, uint int1Val, string int2Name,
            uint int2Val, string suffix);
        /// <summary>
        /// Shorter form of LSN_LogOut1 without the two named integer values. Both return void, so a
        /// logging failure is invisible to the caller.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void LSN_LogOut2(string prefix, string msg, string suffix);
        //本地开锁用
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_DownloadRoomData(int roomCnt, Models.ROOM_INFO[] roomInfos);
        //制作标准卡-Start
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_MakeInstallCard(StringBuilder cardSnr, int building, int floor, string roomNo,
            int roomType, int areaNo1, int areaNo2, int lockSetting, int replaceNo);
        /// <summary>
        /// sDateTime and eDateTime are plain strings, so their format is not checked on the managed
        /// side; whatever text the caller builds reaches the DLL unchanged.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_MakeBackupCard(StringBuilder cardSnr, string roomNo, string sDateTime,
            string eDateTime, int iFlags, int iReplaceNo);
        /// <summary>
        /// readerSn is an output buffer, and its capacity must cover the serial the DLL writes.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_GetReaderSn(StringBuilder readerSn);
        /// <summary>
        /// enabledModules is a ref int that the DLL overwrites; iRFU1 and cRFU1 are forwarded
        /// untouched.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_GetEnabledModules(uint psw, ref int enabledModules, int iRFU1, string cRFU1);
        /// <summary>
        /// Same parameter list as LSN_GetEnabledModules minus the leading psw.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_GetEnabledModules(ref int enabledModules, int iRFU1, string cRFU1);
        //读写器信息查询
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_EncoderGetInfo(uint psw, ref Models.ENCODER_INFO encoderInfoT);
        //编码器修改密码
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_EncoderModifyPsw(uint psw, string oldPsw, string newPsw);
        //编码器修改当前允许使用次数
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_EncoderSetCurAllowedCnt(uint psw, string oldPsw, uint curAllowedCnt);
        //加密卡检测
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_CardEncryptCheck(uint psw, int sectorNo, int chkFlags, StringBuilder outFactoryName, ref Models.CARD_ENCRYPT_TYPE outEncryptType, ref int iFlags);
        /// <summary>
        /// This form only fills the serial buffer, while LS_MakeTestCardEx below also takes start
        /// and end date strings and flags.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_MakeTestCard(StringBuilder cardSnr);
        /// <summary>
        /// Extends LS_MakeTestCard with validity date strings and iFlags. None of them is validated
        /// before the call.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_MakeTestCardEx(StringBuilder cardSnr,string sDateTime,
            string eDateTime, int iFlags);
        /// <summary>
        /// The serial output buffer is the only argument.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_MakeSampleChief(StringBuilder cardSnr);
        /// <summary>
        /// Reads the serial into the caller's StringBuilder, as TP_GetCardSnr and LS_ReadRom do
        /// through their own exports.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_GetCardSn(StringBuilder cardSnr);
        /// <summary>
        /// 系统初始化
        /// </summary>
        /// <param name="funPsw">功能密码</param>
        /// <param name="Password">原来的写卡密码</param>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_SystemInitialization(string funPsw, string Password);
        /// <summary>
        /// 锁厂商提供的注册接口，返回值不为0都属于错误值；(保存授权文件)
        /// 这块注册是直接放到根目录所以无需传地址
        /// </summary>
        /// <param name="regCode">授权文件</param>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_SaveRegisterCode(string regCode);
        /// <summary>
        /// machineCode receives text from the DLL into a caller-sized buffer; oprType is forwarded
        /// as an int.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_GenMachineCode(StringBuilder machineCode, int oprType);
        //功能验证权限函数
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_VerifyOperate(int mode, StringBuilder randomCode, StringBuilder verifyCode, string funPsw);
        /// <summary>
        /// Password and cardSnr are both output buffers; funPsw goes in as an ANSI string, which
        /// matches the type of FUNPSW.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_ReadSystemPas(string funPsw, StringBuilder Password, StringBuilder cardSnr);
        /// <summary>
        /// 制作来宾卡
        /// </summary>
        /// <param name="cardSnr">卡号</param>
        /// <param name="RoomList">楼栋号对应的房间编号 </param>
        /// <param name="AreaList"> 该房间允许开的区域号</param>
        /// <param name="ElevatorFloorList">电梯楼层列表</param>
        /// <param name="SDateTime">SDateTime  启用日期 年月日</param>
        /// <param name="EDateTime">EDateTime  终止日期 年月日</param>
        /// <param name="iFlags">
        /// 	0x01	Mifare1 卡支持
        /// 	0x02    ICM1卡支持
        /// 	0x04	CPU卡支持
        /// 	0x08    ICM1卡（8K）支持
        /// 	0x10	Mifare0卡支持
        /// </param>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_MakeGuestCard_EX1(StringBuilder cardSnr, string RoomList, string AreaList,
            string ElevatorFloorList, string SDateTime, string EDateTime, int iFlags);
        /// <summary>
        /// Same as LS_MakeGuestCard_EX1 without ElevatorFloorList; RoomList and AreaList stay
        /// strings, so the caller builds any list text. The iFlags values documented for the _EX1
        /// form are separate bits; for example, 0x01 | 0x04 gives 0x05 with both bits set.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_MakeGuestCard(StringBuilder cardSnr, string RoomList, string AreaList,
            string SDateTime, string EDateTime, int iFlags);
        /// <summary>
        /// Only the card serial buffer is passed; there is no password or flag argument.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_CancelCard(StringBuilder cardSnr);
        /// <summary>
        /// 获取客户卡密码
        /// </summary>
        /// <param name="iflags">
        /// 0x01    Mifare1 卡支持
        /// 0x02    ICM1卡支持
        /// 0x04    CPU卡支持
        /// 0x08    ICM1卡（8K）支持
        /// 0x10    Mifare0卡支持
        /// </param>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_GetClientFromCard(string funPsw, StringBuilder password, int iflags);
        /// <summary>
        /// funPsw and clientPsw are ANSI strings, the two sector numbers are plain ints, and the
        /// serial comes back in cardSnr.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_MakeClientCard(string funPsw, string clientPsw, int M1ClientCardSector,
            int M1LockNewSecotr, StringBuilder cardSnr);

        /// <summary>
        /// Password is an output buffer filled by the DLL; iflags is an int forwarded as given,
        /// like the card-type bits documented for LS_GetClientFromCard.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll",CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_GenClientCode(string funPsw, StringBuilder Password, int iflags);

        /// <summary>
        /// This card maker and many below share one argument pattern: serial output buffer first,
        /// then start and end date strings, iFlags, and iReplaceNo forwarded as an int.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_MakeChiefCard(StringBuilder cardSnr, string SDateTime, string EDateTime, int iFlags,
            int iReplaceNo);
        /// <summary>
        /// Same argument shape as LS_MakeChiefCard.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_MakeEmergentCard(StringBuilder cardSnr, string SDateTime, string EDateTime,
            int iFlags, int iReplaceNo);
        /// <summary>
        /// BuildingList is a string, so multiple buildings reach the DLL as text composed by the
        /// caller.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_MakeBuildingCard(StringBuilder cardSnr, string BuildingList, string SDateTime,
            string EDateTime, int iFlags, int iReplaceNo);
        /// <summary>
        /// Besides the overall date range, three time windows are passed as start and end string
        /// pairs, cSTime1 to cETime3; each string is forwarded as given.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_MakeFloorCard(StringBuilder cardSnr, int Building, string FloorList, string cSTime1,
            string cETime1, string cSTime2, string cETime2, string cSTime3, string cETime3, string SDateTime,
            string EDateTime, int iFlags, int iReplaceNo);
        /// <summary>
        /// Eighteen parameters are marshalled by position, so their order must match the native
        /// signature exactly. Swapping two strings such as STime1 and ETime1 would still compile
        /// and silently send the wrong values.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_MakeStaffCard(StringBuilder cardSnr, string RoomList, string AreaList,
            string SDateTime, string EDateTime, string STime1, string ETime1, string STime2, string ETime2,
            string STime3, string ETime3, int FacultyNo, int MajorNo, int ClassNo, string UserName, string LostCardSn,
            int iStaffFlags, int iReplaceNo);
        /// <summary>
        /// Combines a building number, floor list and area list with three time windows. Like
        /// LS_MakeStaffCard, every argument is purely positional.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_MakeElevatorCard(StringBuilder cardSnr, int Building, string FloorList,
            string AreaList, string SDateTime, string EDateTime, string cSTime1, string cETime1, string cSTime2,
            string cETime2, string cSTime3, string cETime3, int iFlags, int iReplaceNo);
        /// <summary>
        /// iWantLen is an int length forwarded to the DLL; LS_ReadDataCard also takes an iWantLen
        /// when reading a data card back.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_MakeDataCard(StringBuilder cardSnr, int iWantLen, int iReplaceNo);
        /// <summary>
        /// The time and the summer time start and end are strings forwarded unchanged, followed by
        /// the iFlag int.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_MakeTimeCardEx1(StringBuilder cardSnr, string DateTime, int iReplaceNo,
            string cSummerTimeStart, string cSummerTimeEnd, int iFlag);
        /// <summary>
        /// The RFU arguments are forwarded unchanged; only cardSnr and iReplaceNo carry named
        /// meaning in this signature.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_MakeManageCard(StringBuilder cardSnr, int RFU1, int RFU2, int RFU3, string RFU4,
            string RFU5, int iReplaceNo);
        /// <summary>
        /// cStopTime is one more string after the date range; Building is an int and FloorList is
        /// text.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_MakeCheckoutCard(StringBuilder cardSnr, int Building, string FloorList,
            string SDateTime, string EDateTime, string cStopTime, int iFlags, int iReplaceNo);
        /// <summary>
        /// iForbidCardType and cForbidDateTime are forwarded alongside the usual date range, flags
        /// and replace number.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_MakeLockSettingCard(StringBuilder cardSnr, int iAreaNo, int iForbidCardType,
            string cForbidDateTime, string SDateTime, string EDateTime, int iRFU, string cRFU, int iFlags,
            int iReplaceNo);
        /// <summary>
        /// Extends LS_MakeLockSettingCard by appending three start and end time string pairs after
        /// iReplaceNo, keeping the first ten parameters in the same order.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_MakeLockSettingCardEx1(StringBuilder cardSnr, int iAreaNo, int iForbidCardType,
            string cForbidDateTime, string SDateTime, string EDateTime, int iRFU, string cRFU, int iFlags,
            int iReplaceNo, string cSTime1, string cETime1, string cSTime2, string cETime2, string cSTime3,
            string cETime3);
        /// <summary>
        /// LS_MakeJoinNetCard and LS_MakeExitNetCard share one signature of two strings and two
        /// ints; only the export name differs.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_MakeJoinNetCard(StringBuilder cardSnr, string cPara1, string cPara2, int iPara3,
            int iPara4);
        /// <summary>
        /// Same parameter list as LS_MakeJoinNetCard.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_MakeExitNetCard(StringBuilder cardSnr, string cPara1, string cPara2, int iPara3,
            int iPara4);
        // 制作挂失卡
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_MakeLostCard(StringBuilder cardSnr, string LostRom, int iReplaceNo);
        // 制作解除挂失卡
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_MakeUnLostCard(StringBuilder cardSnr, string UnLostRom, int iReplaceNo);
        // 读通用数据卡
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_ReadDataCard(ref Models.LOCK_INFO lockInfo, int datFromFile, int infoPsw,
            StringBuilder dat, int iWantLen);
        // 读开门记录
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_ReadOneOpenDoorRecord(ref int Building, StringBuilder Room, ref int Kind,
            StringBuilder OpenTime, StringBuilder cardSnr);
        /// <summary>
        /// 远程配置接口
        /// </summary>
        /// <param name="configMask">
        /// 配置掩码,表示配置或刷写哪些参数;
        /// 高32BIT为配置，低32BIT为刷写;
        /// 目前需要 “刷写”看模式是否正确。切换模式必须将参数“配置”正确，然后刷写才有效
        /// </param>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_HandsimConfig(uint configMask,ref Models.HANDSIM_INFO handsimInfo);

        /// <summary>
        /// 厂家卡，注册使用的
        /// 拿来测试写卡命令使用的
        /// </summary>
        /// <param name="funPsw">功能密码</param>
        /// <param name="userPas">用户密码	未用</param>
        /// <param name="cardSnr">输出卡号</param>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_MakeFactoryCard(string funPsw, string userPas, StringBuilder cardSnr);
        //制作厂家卡的请求码
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_GetFactoryCardRequestCode(uint psw, ref Models.GET_FACTORY_CARD_REQUEST reqInfo,
            byte[] requestCode);
        /// <summary>
        /// All three StringBuilder arguments are output buffers, the serial and two factory names,
        /// and each capacity must fit the text the DLL writes.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LSN_ReadFactoryCard(uint psw, StringBuilder cardSnr, StringBuilder oldFactoryName,
            StringBuilder newFactoryName);

        /// <summary>
        /// sysPara and mask are passed by ref, so their managed layouts decide which bytes the DLL
        /// reads; iFlags is forwarded as given.
        /// </summary>
        [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LS_MakeParaSettingCard(StringBuilder cardSnr, ref Models.SYS_PARA_SETTING sysPara,
            ref Models.MASK_T mask, int iFlags);
        #endregion
       
    }
}
