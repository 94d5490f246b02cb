/*
 * Consume record filters: a nullable type code, user name, card code, room and a date range. It
 * has no QueryModel base.
 */
namespace ObdaNo.Domain.Model.QueryModels.ConsumeServices;

public class ConsumeRecordQueryModel
{
    public byte? TypeCode { get; set; }

    public string UserName { get; set; }

    public string CardCode { get; set; }

    public string RoomName { get; set; }

    public DateTime StartDate { get; set; }

    public DateTime EndDate { get; set; }

}
