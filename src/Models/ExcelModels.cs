/*
 * Plain row shapes for the .xls exports in ExcelExportHelper, with no mapping attributes.
 * WatchMaster and OrderShare each hold a Details list, which the exporter writes as extra rows
 * under the master row with the master columns left empty. Each of the other classes is one row.
 * Amounts and counts are written as numeric cells. The Time and Date fields of ReportBilling and
 * RecyclingSaleRecord are strings and are written as given, while DateTime fields are formatted by
 * the exporter.
 */
using System;
using System.Collections.Generic;

namespace pelnoLio.Models
{
    /// <summary>
    /// 导出：手表（回收/出售）
    /// </summary>
    public class WatchMaster
    {
        public string WatchCode { get; set; }
        public string WatchName { get; set; }
        public decimal RecoveryAmount { get; set; }
        public decimal SaleAmount { get; set; }
        public string RecoveryOrderNo { get; set; }
        public string SaleOrderNo { get; set; }
        public string OperName { get; set; }
        public string SellOperName { get; set; }
        /// <summary>
        /// A value is written as text in yyyy-MM-dd HH:mm:ss form; null leaves the cell empty.
        /// </summary>
        public DateTime? SubmitTime { get; set; }
        /// <summary>
        /// Must not be null: ExportWatchData enumerates it for every master, so a master with no
        /// details needs an empty list.
        /// </summary>
        public List<WatchDetail> Details { get; set; }
    }

    /// <summary>
    /// 导出：手表收付款明细
    /// </summary>
    public class WatchDetail
    {
        public string Operator { get; set; }
        public string Paychannel { get; set; }
        public string Type { get; set; }
        public string Currency { get; set; }
        public decimal OriginalAmount { get; set; }
        /// <summary>
        /// Formatted like SubmitTime when set; null gives an empty cell.
        /// </summary>
        public DateTime? OperationTime { get; set; }
        public decimal Amount { get; set; }
        public string remark { get; set; }
    }

    /// <summary>
    /// 导出：往来账
    /// </summary>
    public class ReportBilling
    {
        public string OrderMemo { get; set; }
        public string Operator { get; set; }
        public string OrderType { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// Written to the sheet exactly as stored, with no date formatting applied.
        /// </summary>
        public string Time { get; set; }
    }

    /// <summary>
    /// 导出：业绩（回收出售明细）
    /// </summary>
    public class RecyclingSaleRecord
    {
        /// <summary>
        /// A string, so any formatting happens before export.
        /// </summary>
        public string Date { get; set; }
        public string CompanyName { get; set; }
        public string Operator { get; set; }
        public int RecycleQuantity { get; set; }
        public decimal RecycleAmount { get; set; }
        public int SaleQuantity { get; set; }
        public decimal SaleAmount { get; set; }
        public decimal Profit { get; set; }
    }

    /// <summary>
    /// 导出：流动资产/固定资产
    /// </summary>
    public class AssetExcelModel
    {
        public string AssetName { get; set; }
        public string AssetCategory { get; set; }
        public decimal AssetAmt { get; set; }
    }

    /// <summary>
    /// 导出：工单分成
    /// </summary>
    public class OrderShare
    {
        public string OrderNo { get; set; }
        public decimal GrossProfit { get; set; }
        public decimal SalePrice { get; set; }
        public decimal RecoveryPrice { get; set; }
        public decimal OtherFees { get; set; }
        public decimal BargainAmount { get; set; }
        public decimal NetProfit { get; set; }
        public string Operator { get; set; }
        /// <summary>
        /// Must not be null: ExportOrderShareData enumerates it for every master, so a master with
        /// no details needs an empty list.
        /// </summary>
        public List<OrderShareDetail> Details { get; set; }
    }

    /// <summary>
    /// 导出：工单分成明细
    /// </summary>
    public class OrderShareDetail
    {
        public string OrderSharePerson { get; set; }
        public string OrderShareRole { get; set; }
        public decimal OrderShareAmount { get; set; }
        public string OrderShareDescription { get; set; }
    }
}
