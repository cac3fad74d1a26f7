/*
 * Keeps serializers keyed by the exact type each one reports, so a base or derived type finds no
 * match.
 */
using System;
using System.Collections.Generic;

namespace LanneRo.Serialization
{
    public class SerializerFactory
    {
        protected readonly Dictionary<Type, IObjectSerializer> _serializers = new Dictionary<Type, IObjectSerializer>();

        public void Register(IObjectSerializer serializer)
        {
            // A later serializer for the same type replaces the earlier one.
            _serializers[serializer.GetObjectType()] = serializer;
        }

        public IObjectSerializer GetSerializer(Type type)
        {
            IObjectSerializer serializer;
            // An unregistered type gives null rather than throwing.
            return _serializers.TryGetValue(type, out serializer) ? serializer : null;
        }
    }
}
