/*
 * Runs the checkout-without-card flow inside one transaction. The transaction is committed after
 * the inner routine returns, whatever result it reports. An exception is logged and turned into a
 * failed result, and the transaction is not committed.
 */
using Application.Contracts.Dtos;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using Serilog;
using System;
using System.Threading.Tasks;

namespace ObdaNo.Application;

public partial class MakeCardRecordServices
{
    /// <summary>
    ///     无卡退房处理清空配置SQL后未及时处理未能提交给服务器了会造成异常数据
    /// </summary>
    public async Task<ResultDto<bool>> CheckOutBillRoomWithOutCard(BillRoomDto billRoomDto)
    {
        using var tran = UnitOfWorkManage.BeginTran();
        try
        {
            var result = await CheckOutBillRoomWithOutCardInternal(billRoomDto);
            tran.CommitTran(true);
            return result;
        }
        catch (Exception ex)
        {
            Log.Error(ex.ToString());
            return Fail<bool>(ex.Message);
        }
    }
}
