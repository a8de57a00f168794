using System.Web;
using pelnoLio.BLL.Base;
using pelnoLio.Models;

namespace pelnoLio.BLL
{
    public partial class OrderService : BaseBLL
    {

    }
}
