/*
 * Base for serializers that store each value as the text of a named child element. Load and Save
 * pass straight to the subclass's DoLoad and DoSave, which read and write through these helpers.
 */
using System;
using System.Xml;
using BAS.Antlr4ExprEval;
using LanneRo.Serialization;

namespace LanneRo.Xml.ObjectSerialization
{
    public abstract class PMObjectSerializerBase : IObjectSerializer
    {
        public abstract Type GetObjectType();

        public object Load(XmlNode node)
        {
            return DoLoad(node);
        }

        public void Save(XmlNode node, object value)
        {
            DoSave(node, value);
        }

        protected abstract object DoLoad(XmlNode node);

        protected abstract void DoLoad(XmlNode node, object value);

        protected abstract void DoSave(XmlNode node, object value);

        protected string LoadString(XmlNode node, string name)
        {
            // A missing child gives null, and when several children share the name the first one
            // is read.
            return node[name]?.InnerText;
        }

        protected void SaveString(XmlNode node, string name, string value)
        {
            XmlElement child = node.OwnerDocument.CreateElement(name);
            // Null is saved as an empty element, so it loads back as an empty string rather than
            // null.
            child.InnerText = value ?? string.Empty;
            node.AppendChild(child);
        }

        protected ExprTree LoadExprTree(XmlNode node, string name)
        {
            string text = LoadString(node, name);
            // Blank or whitespace text loads as null, so an empty expression saved through
            // SaveExprTree comes back as null.
            return string.IsNullOrWhiteSpace(text) ? null : new ExprTree(text);
        }

        protected void SaveExprTree(XmlNode node, string name, ExprTree expr)
        {
            SaveString(node, name, expr?.ToString());
        }
    }
}
