/*
 * Reads and writes ExcelExportColumnInfo objects as XML. The expression is stored under the "Expr"
 * entry and the column index as a string under "ExcelColumnIndex". Loading creates a new instance
 * through the parameterless constructor and then fills both properties from the node using the
 * base class helpers.
 */
using LanneRo.OpenXml.Models;
using LanneRo.Serialization;
using LanneRo.Xml.ObjectSerialization;
using System;
using System.Xml;

namespace LanneRo.OpenXml.Serialization
{
    public class ExcelExportColumnInfoSerializer : PMObjectSerializerBase
    {
        protected const string NODE_EXPR = "Expr";
        protected const string NODE_EXCEL_COLUMN_INDEX = "ExcelColumnIndex";

        public override Type GetObjectType()
        {
            return typeof(ExcelExportColumnInfo);
        }
        
        protected override object DoLoad(XmlNode node)
        {
            var value = new ExcelExportColumnInfo();
            DoLoad(node, value);
            return value;
        }

        protected override void DoLoad(XmlNode node, object value)
        {
            ExcelExportColumnInfo objValue = (ExcelExportColumnInfo)value;

            objValue.Expr = base.LoadExprTree(node, NODE_EXPR);
            // The index is stored as text, so it goes through ObjectSerializerConvert in both
            // directions.
            objValue.ExcelColumnIndex = ObjectSerializerConvert.ToInt(LoadString(node, NODE_EXCEL_COLUMN_INDEX));
        }

        protected override void DoSave(XmlNode node, object value)
        {
            ExcelExportColumnInfo objValue = (ExcelExportColumnInfo)value;

            base.SaveExprTree(node, NODE_EXPR, objValue.Expr);
            base.SaveString(node, NODE_EXCEL_COLUMN_INDEX, ObjectSerializerConvert.ToString(objValue.ExcelColumnIndex));
        }
    }
}
