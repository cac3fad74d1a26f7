/*
 * Holds a single serializer registry, created with the context and never replaced.
 */
namespace LanneRo.Serialization
{
    public class SerializerContext
    {
        public SerializerFactory Factory { get; } = new SerializerFactory();
    }
}
