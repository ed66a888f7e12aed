using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace SyveVik.Devices.Utility.Enumerations
{
    /// <summary>
    /// Base of the class-based enumerations: each value is a static member of the enumeration type
    /// (or of a type nested in it) with a name, the name of the original constant and a numeric id.
    /// Values are compared by reference: lookups hand back the static instances. Ids need not be
    /// unique across a type (class codes are per interface); <see cref="IdEquals"/> compares the
    /// ids alone.
    /// </summary>
    [DataContract]
    public class Enumeration
    {
        private static readonly ConcurrentDictionary<Type, Enumeration[]> _typeMembers =
            new ConcurrentDictionary<Type, Enumeration[]>();

        /// <summary>
        /// The numeric code of the value.
        /// </summary>
        [DataMember]
        public int Id { get; private set; }

        /// <summary>
        /// The name of the value.
        /// </summary>
        [DataMember]
        public string Name { get; private set; }

        /// <summary>
        /// The name of the constant the value stands for, e.g. "INTERFACE_GNSS".
        /// </summary>
        public string OriginalName { get; private set; }

        /// <summary>
        /// Creates a new instance of <see cref="Enumeration"/>
        /// </summary>
        public Enumeration()
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="Enumeration"/>
        /// </summary>
        public Enumeration(string name, string originalName, int id)
        {
            Name = name;
            OriginalName = originalName;
            Id = id;
        }

        /// <summary>
        /// True when <paramref name="other"/> has the same id, whatever its type and name.
        /// </summary>
        public bool IdEquals(Enumeration other) => other is not null && other.Id == Id;

        /// <summary>
        /// Gets the value of <typeparamref name="T"/> with the given id. Throws
        /// <see cref="ArgumentOutOfRangeException"/> when <typeparamref name="T"/> has none; when
        /// several share the id, the first declared is returned.
        /// </summary>
        public static T FromValue<T>(int id) where T : Enumeration, new()
        {
            foreach (var member in GetTypeMembers(typeof(T)))
            {
                if (member.Id == id && member is T value)
                    return value;
            }

            throw new ArgumentOutOfRangeException(nameof(id), id, $"{typeof(T).Name} has no value with id {id}");
        }

        /// <summary>
        /// Gets the value of <typeparamref name="T"/> with the given name, or null when there is none.
        /// </summary>
        public static T FromName<T>(string name) where T : Enumeration, new()
        {
            foreach (var member in GetTypeMembers(typeof(T)))
            {
                if (member.Name == name && member is T value)
                    return value;
            }

            return null;
        }

        /// <summary>
        /// Caches the values of <typeparamref name="T"/>: its public static fields and properties
        /// of type <typeparamref name="T"/>, its base types' and those of its nested types, followed
        /// by <paramref name="additionalMembers"/> when given. Called from the enumeration's static
        /// constructor, once every static field has its value.
        /// </summary>
        protected static void CacheTypeMembers<T>(IEnumerable<T> additionalMembers) where T : Enumeration
        {
            IEnumerable<Enumeration> members = ReadTypeMembers(typeof(T), typeof(T));

            if (additionalMembers != null)
                members = members.Concat(additionalMembers);

            _typeMembers[typeof(T)] = members.Where(m => m != null).Distinct(ReferenceComparer.Instance).ToArray();
        }

        private static Enumeration[] GetTypeMembers(Type type)
        {
            if (_typeMembers.TryGetValue(type, out var members))
                return members;

            // Gives the type's static constructor the chance to cache its own members first.
            RuntimeHelpers.RunClassConstructor(type.TypeHandle);

            return _typeMembers.GetOrAdd(type,
                t => ReadTypeMembers(t, t).Where(m => m != null).Distinct(ReferenceComparer.Instance).ToArray());
        }

        private static IEnumerable<Enumeration> ReadTypeMembers(Type type, Type memberType)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;

            foreach (var field in type.GetFields(flags))
                if (memberType.IsAssignableFrom(field.FieldType))
                    yield return (Enumeration)field.GetValue(null);

            foreach (var property in type.GetProperties(flags))
                if (memberType.IsAssignableFrom(property.PropertyType) && property.GetIndexParameters().Length == 0)
                    yield return (Enumeration)property.GetValue(null);

            foreach (var nested in type.GetNestedTypes(BindingFlags.Public))
                foreach (var member in ReadTypeMembers(nested, memberType))
                    yield return member;
        }

        /// <inheritdoc />
        public override string ToString() => Name;

        private sealed class ReferenceComparer : IEqualityComparer<Enumeration>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();

            public bool Equals(Enumeration x, Enumeration y) => ReferenceEquals(x, y);

            public int GetHashCode(Enumeration obj) => RuntimeHelpers.GetHashCode(obj);
        }
    }
}
