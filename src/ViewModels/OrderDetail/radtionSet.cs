/*
 * A nested enum that names two operation type codes, 9 and 13.
 */
namespace pelnoLio.ViewModels.OrderDetail
{
    public class radtionSet
    {
        public enum 操作类型
        {
            退款 = 9,
            拒绝退款 = 13
        }
    }
}
