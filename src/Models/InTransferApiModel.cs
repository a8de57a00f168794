/*
 * Order detail request that also carries the payment and image records to save alongside it.
 */
using System.Collections.Generic;

namespace pelnoLio.Models
{
    /// <summary>
    /// 新增转入订单
    /// </summary>
    public class InTransferApiModel : OrderdetailMdoel
    {

        public List<PayModel> payModels { get; set; }
        public List<ImgModel> imgModels { get; set; }

    }
}
