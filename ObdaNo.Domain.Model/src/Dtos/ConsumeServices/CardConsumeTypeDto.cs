using CommunityToolkit.Mvvm.ComponentModel;
using ObdaNo.Domain.Model.Entities;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ObdaNo.Domain.Model.Dtos.ConsumeServices
{
    /// <summary>
    /// 消费类型模型
    /// </summary>
    [ObservableObject]
    public partial class CardConsumeTypeDto : CardConsumeType
    {
        /// <summary>
        /// 是否选中
        /// </summary>
        [JsonIgnore]
        [ObservableProperty]
        public partial bool IsChecked { get; set; }
    }
}
