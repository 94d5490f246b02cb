namespace ObdaNo.Application.Contracts
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using global::Application.Contracts;
    using global::Application.Contracts.Dtos;
    using Application.Contracts.Dtos.KeyCardReplaceNos;
    using Application.Contracts.Dtos.MakeCardRecord;
    using global::Domain.Model;
    using ObdaNo.Domain.Model.Dtos;
    using ObdaNo.Domain.Model.Dtos.BillInfos;
    using ObdaNo.Domain.Model.Dtos.QueryReports;
    using ObdaNo.Domain.Model.Entities;
    using ObdaNo.Domain.Model.Models.QueryReports;
    using Furion.DependencyInjection;
    using Furion.DynamicApiController;

    public interface IMakeCardRecordServices : IBaseServices<MakeCardRecord>, ITransient, IPrivateDependency,
        IDynamicApiController
    {
        /// <summary>
        /// 同步数据的url
        /// </summary>
        public const string SyncDataUrl = "/Api/MakeCardRecord/SyncData";

        /// <summary>
        /// 获取发卡记录的Url
        /// </summary>
        public const string GetMakeCardRecordUrl = "/Api/MakeCardRecord/GetMakeCardRecord";




        /// <summary>
        /// 新增订房单制卡记录的Url
        /// </summary>
        public const string IssueGuestCardUrl = "/Api/MakeCardRecord/IssueGuestCard";


        /// <summary>
        /// 新增订房单制卡记录的Url(无发房卡权限)
        /// </summary>
        public const string NoIssueGuestCardUrl = "/Api/MakeCardRecord/NoIssueGuestCard";


        /// <summary>
        /// 订房单转结制卡记录的Url
        /// </summary>
        public const string CheckOutBillRoomWithOutCardUrl = "/Api/MakeCardRecord/CheckOutBillRoomWithOutCard";


        /// <summary>
        /// 获取客人制卡记录的Url
        /// </summary>
        public const string GetBillMakeCardRecordUrl = "/Api/MakeCardRecord/GetBillMakeCardRecord";

        /// <summary>
        /// 获取客人房间制卡记录的Url
        /// </summary>
        public const string GetBillRoomMakeCardRecordUrl = "/Api/MakeCardRecord/GetBillRoomMakeCardRecord";



        /// <summary>
        /// 新增备用卡制卡记录的Url
        /// </summary>
        public const string AddMakeBackupCardUrl = "/Api/MakeCardRecord/AddMakeBackupCard";

        /// <summary>
        /// 新增安装卡制卡记录的Url
        /// </summary>
        public const string AddMakeInstallCardUrl = "/Api/MakeCardRecord/AddMakeInstallCard";

        /// <summary>
        /// 新增客人卡制卡记录的Url
        /// </summary>
        public const string AddMakeClientCardRecordUrl = "/Api/MakeCardRecord/AddMakeClientCardRecord";

        /// <summary>
        /// 新增总卡制卡记录的Url
        /// </summary>
        public const string AddMakeMasterCardRecordUrl = "/Api/MakeCardRecord/AddMakeMasterCardRecord";

        /// <summary>
        /// 新增应急卡制卡记录的Url
        /// </summary>
        public const string AddMakeEmergencyCardRecordUrl = "/Api/MakeCardRecord/AddMakeEmergencyCardRecord";

       
        /// <summary>
        /// 新增楼栋卡制卡记录的Url
        /// </summary>
        public const string AddMakeBuildingCardRecordUrl = "/Api/MakeCardRecord/AddMakeBuildingCardRecord";

        /// <summary>
        /// 新增楼层卡制卡记录的Url
        /// </summary>
        public const string AddMakeLayerCardRecordUrl = "/Api/MakeCardRecord/AddMakeLayerCardRecord";

        /// <summary>
        /// 新增员工卡制卡记录的Url
        /// </summary>
        public const string AddMakeEmpCardRecordUrl = "/Api/MakeCardRecord/AddMakeEmpCardRecord";

        /// <summary>
        /// 新增电梯卡制卡记录的Url
        /// </summary>
        public const string AddMakeElevatorCardRecordUrl = "/Api/MakeCardRecord/AddMakeElevatorCardRecord";


        /// <summary>
        /// 新增数据卡制卡记录的Url
        /// </summary>
        public const string AddMakeDataCardRecordUrl = "/Api/MakeCardRecord/AddMakeDataCardRecord";

        /// <summary>
        /// 新增调时卡制卡记录的Url
        /// </summary>
        public const string AddMakeAdustTimeCardRecordUrl = "/Api/MakeCardRecord/AddMakeAdustTimeCardRecord";


        /// <summary>
        /// 新增管理卡制卡记录的Url
        /// </summary>
        public const string AddMakeManageCardRecordUrl = "/Api/MakeCardRecord/AddMakeManageCardRecord";

        /// <summary>
        /// 新增退房卡制卡记录的Url
        /// </summary>
        public const string AddMakeCheckoutCardRecordUrl = "/Api/MakeCardRecord/AddMakeCheckoutCardRecord";

        /// <summary>
        /// 新增锁具参数卡制卡记录的Url
        /// </summary>
        public const string AddMakeLockSettingCardRecordUrl = "/Api/MakeCardRecord/AddMakeLockSettingCardRecord";


        /// <summary>
        /// 新增区域卡制卡记录的Url
        /// </summary>
        public const string AddMakeAreaSettingCardRecordUrl = "/Api/MakeCardRecord/AddMakeAreaSettingCardRecord";


        /// <summary>
        /// 新增区域卡制卡记录的Url
        /// </summary>
        public const string AddMakeClearAreaSettingCardRecordUrl = "/Api/MakeCardRecord/AddMakeClearAreaSettingCardRecord";


        /// <summary>
        /// 新增进线卡制卡记录的Url
        /// </summary>
        public const string AddMakeInNetCardRecordUrl = "/Api/MakeCardRecord/AddMakeInNetCardRecord";


        /// <summary>
        /// 新增出线卡制卡记录的Url
        /// </summary>
        public const string AddMakeExitNetCardRecordUrl = "/Api/MakeCardRecord/AddMakeExitNetCardRecord";


        /// <summary>
        /// 新增挂失卡制卡记录的Url
        /// </summary>
        public const string AddMakeLostCardRecordUrl = "/Api/MakeCardRecord/AddMakeLostCardRecord";


        /// <summary>
        /// 新增解挂卡制卡记录的Url
        /// </summary>
        public const string AddMakeUnLostCardRecordUrl = "/Api/MakeCardRecord/AddMakeUnLostCardRecord";


        /// <summary>
        /// 退卡的Url
        /// </summary>
        public const string ReturnCardUrl = "/Api/MakeCardRecord/ReturnCard";




        /// <summary>
        /// 获取IC卡卡号替换值的Url
        /// </summary>
        [System.Obsolete("Obsolete")]
        public const string GetReplaceNoUrl = "/Api/MakeCardRecord/GetReplaceNo";


        /// <summary>
        /// 获取开锁人的Url
        /// </summary>
        public const string GetOpenLockUserUrl = "/Api/MakeCardRecord/GetOpenLockUser";



        /// <summary>
        ///     同步状态表
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<PageModel<MakeCardRecord>>> SyncData(int pageIndex, int pageSize);



        /// <summary>
        /// 获取发卡记录
        /// </summary>
        /// <param name="queryDto"></param>
        /// <returns></returns>
        Task<ResultDto<PagerDto<MakeCardRecord>>> GetMakeCardRecord(QueryDto<MakeCardRecordQueryModel> queryDto);


        /// <summary>
        /// 新增订房单制卡记录
        /// </summary>
        /// <param name="issueGuestCardDto"></param>
        /// <returns></returns>
        Task<ResultDto<IssueGuestCardReturnDto>> IssueGuestCard(IssueGuestCardDto issueGuestCardDto);



        /// <summary>
        /// 新增订房单制卡记录(无发房卡权限)
        /// </summary>
        /// <param name="noIssueGuestCardDto"></param>
        /// <returns></returns>
        Task<ResultDto<NoIssueGuestCardReturnDto>> NoIssueGuestCard(NoIssueGuestCardDto noIssueGuestCardDto);


        /// <summary>
        /// 订房单转结制卡记录
        /// </summary>
        /// <param name="billRoomDto"></param>
        /// <returns></returns>
        Task<ResultDto<bool>> CheckOutBillRoomWithOutCard(BillRoomDto billRoomDto);


        /// <summary>
        /// 自动转结客人房间
        /// </summary>
        /// <returns></returns>
        Task AutoCheckOutBillRoomWithOutCard();


        /// <summary>
        /// 获取客人制卡记录
        /// </summary>
        /// <returns></returns>
        Task<List<MakeCardRecord>> GetBillMakeCardRecord(string billNo);


        /// <summary>
        /// 获取房间制卡记录
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<List<MakeCardRecord>>> GetBillRoomMakeCardRecord(BillRoomDto billRoomDto);





        /// <summary>
        /// 新增备用发卡记录
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<int>> AddMakeBackupCard(MakeCardRecord makeCardRecord);
        /// <summary>
        /// 新增安装卡发卡记录
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<int>> AddMakeInstallCard(MakeCardRecord makeCardRecord);

        /// <summary>
        /// 新增客人卡发卡记录
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<int>> AddMakeClientCardRecord(MakeCardRecord makeCardRecord);

        /// <summary>
        /// 新增总卡发卡记录
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<int>> AddMakeMasterCardRecord(MakeCardRecord makeCardRecord);

        /// <summary>
        /// 新增应急卡发卡记录
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<int>> AddMakeEmergencyCardRecord(MakeCardRecord makeCardRecord);

        /// <summary>
        /// 新增楼栋卡发卡记录
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<int>> AddMakeBuildingCardRecord(MakeCardRecord makeCardRecord);

        /// <summary>
        /// 新增楼层卡发卡记录
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<int>> AddMakeLayerCardRecord(MakeCardRecord makeCardRecord);


        /// <summary>
        /// 新增员工卡发卡记录
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<int>> AddMakeEmpCardRecord(MakeCardRecord makeCardRecord);


        /// <summary>
        /// 新增电梯卡发卡记录
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<int>> AddMakeElevatorCardRecord(MakeCardRecord makeCardRecord);


        /// <summary>
        /// 新增数据卡发卡记录
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<int>> AddMakeDataCardRecord(MakeCardRecord makeCardRecord);

        /// <summary>
        /// 新增调时卡发卡记录
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<int>> AddMakeAdustTimeCardRecord(MakeCardRecord makeCardRecord);


        /// <summary>
        /// 新增管理卡发卡记录
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<int>> AddMakeManageCardRecord(MakeCardRecord makeCardRecord);

        /// <summary>
        /// 新增退房卡发卡记录
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<int>> AddMakeCheckoutCardRecord(MakeCardRecord makeCardRecord);

        /// <summary>
        /// 新增锁具参数卡发卡记录
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<int>> AddMakeLockSettingCardRecord(MakeCardRecord makeCardRecord);


        /// <summary>
        /// 新增区域卡发卡记录
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<int>> AddMakeAreaSettingCardRecord(MakeCardRecord makeCardRecord);


        /// <summary>
        /// 新增区域卡发卡记录
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<int>> AddMakeClearAreaSettingCardRecord(MakeCardRecord makeCardRecord);


        /// <summary>
        /// 新增进线卡发卡记录
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<int>> AddMakeInNetCardRecord(MakeCardRecord makeCardRecord);


        /// <summary>
        /// 新增出线卡发卡记录
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<int>> AddMakeExitNetCardRecord(MakeCardRecord makeCardRecord);

        /// <summary>
        /// 新增挂失卡发卡记录
        /// </summary>
        /// <param name="makeCardRecord"></param>
        /// <returns></returns>
        Task<ResultDto<int>> AddMakeLostCardRecord(MakeCardRecord makeCardRecord);


        /// <summary>
        /// 新增解挂卡发卡记录
        /// </summary>
        /// <param name="makeCardRecord"></param>
        /// <returns></returns>
        Task<ResultDto<int>> AddMakeUnLostCardRecord(MakeCardRecord makeCardRecord);




        /// <summary>
        /// 退卡
        /// </summary>
        /// <param name="returnCardDto"></param>
        /// <returns></returns>
        Task<ResultDto<int>> ReturnCard(ReturnCardDto returnCardDto);



        /// <summary>
        /// 获取IC卡卡号替换值
        /// </summary>
        /// <param name="getReplaceNoDto"></param>
        /// <returns></returns>
        [System.Obsolete("Obsolete")]
        Task<ResultDto<byte>> GetReplaceNo(GetReplaceNoDto getReplaceNoDto);



        /// <summary>
        /// 更新还卡时间
        /// </summary>
        /// <param name="autoCode"></param>
        /// <returns></returns>
        Task<bool> UpdateReturnCardDate(int? autoCode);

        /// <summary>
        /// 获取开锁人
        /// </summary>
        /// <param name="openRecordDtos"></param>
        /// <returns></returns>
        Task<ResultDto<List<OpenRecordDto>>> GetOpenLockUser(List<OpenRecordDto> openRecordDtos);
    }
}
