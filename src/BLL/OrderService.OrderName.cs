/*
 * Builds a display name for an order by picking a fixed prefix from the operation type, then
 * adding the watch brand, type, optional code and optional year, and finally the branch name in
 * brackets. The single method keeps no state and calls nothing else in the class.
 */
using System.Net.Http.Headers;
using System.Net.Http;
using System.Web;
using System.Dynamic;
using pelnoLio.BLL.Base;

namespace pelnoLio.BLL
{
    public partial class OrderService : BaseBLL
    {
        #region 获取订单类型名称
        public string GetOrderName(int opertype, string watchesbrand, string watchestype, string watchesyear, string watchescode, string branchname)
        {
            // Stays empty when opertype matches no case below, so an unknown type returns an empty
            // name, not an error.
            string Name = "";
            // A blank code is dropped; otherwise it is wrapped in full-width parentheses, e.g.
            // "A1" becomes "（A1）".
            watchescode = string.IsNullOrWhiteSpace(watchescode) ? "" : "（" + watchescode + "）";
            // A blank year is dropped; otherwise it gets a suffix, e.g. "2020" becomes "2020年".
            watchesyear = string.IsNullOrWhiteSpace(watchesyear) ? "" : watchesyear + "年";
            switch (opertype)
            {
                case 1:
                    Name = "回收付款 " + watchesbrand + watchestype + watchescode + watchesyear + " 【" + branchname + "】";
                    break;
                case 2:
                    Name = "回收收款 " + watchesbrand + watchestype + watchescode + watchesyear + " 【" + branchname + "】";
                    break;
                case 3:
                    Name = "出售付款 " + watchesbrand + watchestype + watchescode + watchesyear + " 【" + branchname + "】";
                    break;
                case 4:
                    Name = "出售收款 " + watchesbrand + watchestype + watchescode + watchesyear + " 【" + branchname + "】";
                    break;
                case 9:
                    Name = "退款付款 " + watchesbrand + watchestype + watchescode + watchesyear + " 【" + branchname + "】";
                    break;
                case 5:
                    Name = "退款收款 " + watchesbrand + watchestype + watchescode + watchesyear + " 【" + branchname + "】";
                    break;
                case 11:
                    // Cases 11 and 12 put 向 before the bracketed branch, unlike the other cases.
                    Name = "补款付款 " + watchesbrand + watchestype + watchescode + watchesyear + " 向【" + branchname + "】";
                    break;
                case 12:
                    Name = "付款收款 " + watchesbrand + watchestype + watchescode + watchesyear + " 向【" + branchname + "】";
                    break;
            }

            // A null brand, type or branch name concatenates as empty text, so the result is never
            // null.
            return Name;
        }
        #endregion
    }
}
