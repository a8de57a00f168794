/*
 * Request shape for a new order: one detail record with its payments, plus a list of watches, each
 * a master record carrying its own images and payments.
 */
using System.Collections.Generic;

namespace pelnoLio.Models
{
    public class NewOrderApiModel
    {
        public OrderdetailMdoel orderdetailMdoel { get; set; }
        public List<PayModel> PayModels { get; set; }
        public List<WatchModel> watchesList { get; set; }

    }

    public class WatchModel
    {
        public OrdermasterModel ordermasterModel { get; set; }
        public List<ImgModel> ImgModels { get; set; }
        public List<PayModel> PayModels { get; set; }

    }
}
