/*
 * Turns a payment type number into its Chinese display name.
 */
namespace pelnoLio.Utils
{
    public static class ConvertHelp
    {
        /// <summary>
        /// 支付类型名称：1、银联  2、支付宝   3、线下  4、微信  5、对公账户  6、进账  7、红单 8 出账
        /// </summary>
        public static string PayTypeConvert(int paytype)
        {
            switch (paytype)
            {
                case 1: return "银联";
                case 2: return "支付宝";
                case 3: return "线下";
                case 4: return "微信";
                case 5: return "对公账户";
                case 6: return "进账";
                case 7: return "红单";
                case 8: return "出账";
                // An unknown code does not fail: 9, for example, comes back as the text "9".
                default: return paytype.ToString();
            }
        }
    }
}
