/*
 * Process-wide singleton, so every caller shares one context and sees all registrations.
 */
namespace LanneRo.Serialization
{
    public class SerializerManipulator
    {
        public static SerializerManipulator Instance { get; } = new SerializerManipulator();

        public SerializerContext Context { get; } = new SerializerContext();
    }
}
