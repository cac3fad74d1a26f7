/*
 * Round-trips an ExcelExportColumnInfo through the registered serializer and checks that the
 * expression text and the column index come back unchanged.
 */
using System.Xml;
using LanneRo.OpenXml.Models;
using LanneRo.Serialization;
using Xunit;

namespace LanneRo.OpenXml.Tests
{
    public class ExcelExportColumnInfoSerializerTests
    {
        [Fact]
        public void RegisteredSerializer_SavesAndLoadsColumnInfo()
        {
            // Registration comes first because GetSerializer gives null for unregistered types.
            RegisterSerializers.Register();
            IObjectSerializer serializer = SerializerManipulator.Instance.Context.Factory.GetSerializer(typeof(ExcelExportColumnInfo));
            var doc = new XmlDocument();

            XmlElement node = doc.CreateElement("Column");
            serializer.Save(node, new ExcelExportColumnInfo("Qty * Price", 3));
            var loaded = (ExcelExportColumnInfo)serializer.Load(node);
            Assert.Equal("Qty * Price", loaded.Expr.ToString());
            Assert.Equal(3, loaded.ExcelColumnIndex);

            // An empty expression is written as an empty element, and LoadExprTree turns that
            // blank text into a null Expr.
            XmlElement blankNode = doc.CreateElement("Column");
            serializer.Save(blankNode, new ExcelExportColumnInfo(string.Empty, 1));
            Assert.Null(((ExcelExportColumnInfo)serializer.Load(blankNode)).Expr);
        }
    }
}
