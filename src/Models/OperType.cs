/*
 * Number codes for order operation types, and two pairs of payment type codes; values not listed
 * here have no name in these enums.
 */
namespace pelnoLio.Models
{
    /// <summary>
    /// 工单操作类型：1 回收，4 定价，5 出售，8 预约进店
    /// </summary>
    public enum OperType
    {
        Recovery = 1,
        Pricing = 4,
        Sale = 5,
        StoreAppointment = 8
    }

    public enum PayType1
    {
        PayType11 = 11,
        PayType12 = 12
    }

    public enum PayType2
    {
        PayType13 = 13,
        PayType14 = 14
    }
}
