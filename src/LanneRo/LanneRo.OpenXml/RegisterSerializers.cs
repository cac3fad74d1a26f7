/*
 * Finds every non-abstract class in this assembly that implements IObjectSerializer and registers
 * one instance of each with the shared serializer factory.
 */
using System.Linq;
using LanneRo.Serialization;
using LanneRo.Xml.ObjectSerialization;

namespace LanneRo.OpenXml
{
    public static class RegisterSerializers
    {
        public static void Register()
        {
            typeof(RegisterSerializers)
                .Assembly
                .GetTypes()
                .Where(t => !t.IsAbstract && t.IsClass && typeof(IObjectSerializer).IsAssignableFrom(t))
                .Select(t => (IObjectSerializer)System.Activator.CreateInstance(t))
                .ToList()
                .ForEach(m => SerializerManipulator.Instance.Context.Factory.Register(m));
        }
    }
}
