/*
 * Builds an .xls workbook in memory and returns its bytes. Each public export passes Export a
 * sheet name, a header row and a callback. Export writes the headers as row 0, lets the callback
 * append data rows through AddRow, and then serializes the workbook. AddRow appends each new row
 * after the rows already written and fills cells from column 0. A detail row therefore moves its
 * values right by passing a null for each master column.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using pelnoLio.Models;

namespace pelnoLio.Utils
{
    /// <summary>
    /// Excel(.xls) 导出：表头一行，每条数据一行，明细行跟在主行下
    /// </summary>
    public class ExcelExportHelper
    {
        /// <summary>
        /// The helper holds no state, and each export builds its own workbook, so one shared
        /// instance serves all calls.
        /// </summary>
        public static readonly ExcelExportHelper Instance = new ExcelExportHelper();

        private ExcelExportHelper() { }

        public byte[] ExportWatchData(List<WatchMaster> list)
        {
            return Export("手表数据", new[] { "型号", "名称", "回收金额", "出售金额", "回收单号", "出售单号", "回收人", "出售人", "提交时间", "操作人", "支付渠道", "类型", "币种", "原币金额", "操作时间", "金额", "备注" }, sheet =>
            {
                foreach (var m in list)
                {
                    AddRow(sheet, m.WatchCode, m.WatchName, m.RecoveryAmount, m.SaleAmount, m.RecoveryOrderNo, m.SaleOrderNo, m.OperName, m.SellOperName, m.SubmitTime);
                    // Nine nulls fill columns 0 to 8, so d.Operator lands in column 9, under the
                    // 操作人 header.
                    foreach (var d in m.Details)
                        AddRow(sheet, null, null, null, null, null, null, null, null, null, d.Operator, d.Paychannel, d.Type, d.Currency, d.OriginalAmount, d.OperationTime, d.Amount, d.remark);
                }
            });
        }

        public byte[] ExportReportBillingData(List<ReportBilling> list)
        {
            return Export("往来账", new[] { "摘要", "操作人", "类型", "金额", "时间" }, sheet =>
                list.ForEach(m => AddRow(sheet, m.OrderMemo, m.Operator, m.OrderType, m.Amount, m.Time)));
        }

        public byte[] ExportRecyclingSaleRecordData(List<RecyclingSaleRecord> list)
        {
            return Export("业绩报表", new[] { "日期", "公司名称", "操作人", "回收数量", "回收金额", "出售数量", "出售金额", "利润" }, sheet =>
                list.ForEach(m => AddRow(sheet, m.Date, m.CompanyName, m.Operator, m.RecycleQuantity, m.RecycleAmount, m.SaleQuantity, m.SaleAmount, m.Profit)));
        }

        public byte[] ExportAssetData(List<AssetExcelModel> list)
        {
            return Export("资产", new[] { "名称", "种类", "金额" }, sheet =>
                list.ForEach(m => AddRow(sheet, m.AssetName, m.AssetCategory, m.AssetAmt)));
        }

        public byte[] ExportOrderShareData(List<OrderShare> list)
        {
            return Export("工单分成", new[] { "单号", "毛利", "出售价", "回收价", "其他费用", "议价金额", "净利", "操作人", "分成人", "分成角色", "分成金额", "说明" }, sheet =>
            {
                foreach (var m in list)
                {
                    AddRow(sheet, m.OrderNo, m.GrossProfit, m.SalePrice, m.RecoveryPrice, m.OtherFees, m.BargainAmount, m.NetProfit, m.Operator);
                    // Eight nulls fill columns 0 to 7, so the share person lands in column 8,
                    // under the 分成人 header.
                    foreach (var d in m.Details)
                        AddRow(sheet, null, null, null, null, null, null, null, null, d.OrderSharePerson, d.OrderShareRole, d.OrderShareAmount, d.OrderShareDescription);
                }
            });
        }

        private byte[] Export(string sheetName, string[] headers, Action<ISheet> fill)
        {
            var workbook = new HSSFWorkbook();
            var sheet = workbook.CreateSheet(sheetName);
            // The header must go in first, because AddRow places each row by the current row
            // count.
            AddRow(sheet, headers);
            fill(sheet);
            using (var stream = new MemoryStream())
            {
                workbook.Write(stream);
                // The bytes are copied out before the using block disposes the stream.
                return stream.ToArray();
            }
        }

        private void AddRow(ISheet sheet, params object[] values)
        {
            // Rows are created with no gaps, so the count of existing rows is the next free index:
            // after the header alone it is 1.
            var row = sheet.CreateRow(sheet.PhysicalNumberOfRows);
            for (int i = 0; i < values.Length; i++)
            {
                // A cell is created even for a null value, so the row's cells stay aligned with
                // the headers.
                var cell = row.CreateCell(i);
                // int and decimal both become numeric cells through double, which Excel uses for
                // numbers; a DateTime? that holds a value boxes as DateTime and is caught by the
                // next test.
                if (values[i] is decimal || values[i] is int)
                    cell.SetCellValue(Convert.ToDouble(values[i]));
                else if (values[i] is DateTime time)
                    cell.SetCellValue(time.ToString("yyyy-MM-dd HH:mm:ss"));
                else if (values[i] != null)
                    cell.SetCellValue(values[i].ToString());
            }
        }
    }
}
