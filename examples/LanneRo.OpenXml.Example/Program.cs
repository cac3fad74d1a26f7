/*
 * Loads export column definitions from columns.xml beside the executable, fills a three-row
 * DataTable, and exports it through the template.xlsx beside the executable into the file named by
 * the first argument, then prints that file's full path. Each child of the columns document's root
 * element becomes an ExcelExportColumnInfo through the serializer registered for that type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using LanneRo.OpenXml.ExcelOpers;
using LanneRo.OpenXml.Models;
using LanneRo.Serialization;

namespace LanneRo.OpenXml.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            RegisterSerializers.Register();
            // The factory returns null for a type that was never registered, so Register has to
            // run before this lookup.
            IObjectSerializer serializer = SerializerManipulator.Instance.Context.Factory.GetSerializer(typeof(ExcelExportColumnInfo));

            XmlDocument columnsDoc = new XmlDocument();
            columnsDoc.Load(Path.Combine(AppContext.BaseDirectory, "columns.xml"));
            List<ExcelExportColumnInfo> columnInfos = new List<ExcelExportColumnInfo>();
            foreach (XmlNode node in columnsDoc.DocumentElement.ChildNodes)
            {
                columnInfos.Add((ExcelExportColumnInfo)serializer.Load(node));
            }

            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("Name", typeof(string));
            dataTable.Columns.Add("Qty", typeof(int));
            dataTable.Columns.Add("Price", typeof(decimal));
            dataTable.Columns.Add("Date", typeof(DateTime));
            dataTable.Rows.Add("Apples", 3, 1.5m, new DateTime(2026, 12, 1));
            dataTable.Rows.Add("Pears", 2, 2.25m, new DateTime(2026, 12, 2));
            dataTable.Rows.Add("Plums", 10, 0.4m, new DateTime(2026, 12, 3));

            // Running with no argument throws IndexOutOfRangeException, and a relative name
            // resolves against the current directory.
            string filename = Path.GetFullPath(args[0]);
            ExportTemplateExcelHelper helper = new ExportTemplateExcelHelper
            {
                ExcelTemplatePath = Path.Combine(AppContext.BaseDirectory, "template.xlsx"),
                FormatRowIndex = 1
            };
            helper.Export(dataTable, columnInfos, filename);
            Console.WriteLine(filename);
        }
    }
}
