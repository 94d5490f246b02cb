/*
 * Carries one lock-opening record for a query report: where it happened (building, layer, room,
 * lock), which card and user, the open type as both code and name, and an optional time.
 */
namespace ObdaNo.Domain.Model.Dtos.QueryReports
{
    public class OpenRecordDto
    {
        public int Id { get; set; }

        public string BuildingCode { get; set; }

        public string LayerCode { get; set; }

        public string RoomName { get; set; }

        public string LockNo { get; set; }

        public string CardCode { get; set; }

        public string UserName { get; set; }

        public int OpenTypeCode { get; set; }

        public string OpenTypeName { get; set; }

        public DateTime? OpenTime { get; set; }
    }
}
