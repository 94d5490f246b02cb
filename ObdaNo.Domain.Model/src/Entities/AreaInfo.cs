/*
 * Area record that pairs an integer AreaCode with a name and a remark.
 */
using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

public class AreaInfo:EntityBase
{
    public int AreaCode { get; set; }

    public string AreaName { get; set; }

    public string Remark { get; set; }

}
