namespace ObdaNo.Domain.Model.Dtos.Customers
{
    /// <summary>
    /// Customer identity details: full name, identity document type and document number.
    /// </summary>
    public class Customer
    {
        /// <summary>
        /// 客户姓名  全名
        /// </summary> 
        public string Name { get; set; }

        /// <summary>
        /// 客户证件类型  (护照，身份证，军官证，海员证)
        /// </summary>
        public string IDTypeCode { get; set; }

        /// <summary>
        /// 客户证件号
        /// </summary>
        public string IDCode { get; set; }
    }
}
