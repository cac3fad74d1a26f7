/*
 * Converts one type's objects to and from XML nodes, and GetObjectType names that type.
 */
using System;
using System.Xml;

namespace LanneRo.Serialization
{
    public interface IObjectSerializer
    {
        Type GetObjectType();
        object Load(XmlNode node);
        void Save(XmlNode node, object value);
    }
}
