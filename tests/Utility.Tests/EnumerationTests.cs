/*
 * Checks that Enumeration lookups find instances stored in static fields of a subclass, in fields
 * whose type is a derived subclass, and in nested static classes. It also checks that these
 * lookups stay separate for each type, and that id comparison differs from equality. Key registers
 * its members by calling CacheTypeMembers in its static constructor. Other has no static
 * constructor, so the tests also cover a type that never makes that call itself.
 */
using System;
using SyveVik.Devices.Utility.Enumerations;

namespace Utility.Tests
{
    /// <summary>
    /// 013 Enumeration lookups, as the ESeries enumerations use them.
    /// </summary>
    public class EnumerationTests
    {
        public class Key : Enumeration
        {
            public static readonly Key Clear = new Key("Clear", "KEY_CLEAR", 1);
            /// <summary>
            /// Magnet is declared on Key but typed as the derived Sensed, so the tests expect both
            /// Key and Key.Sensed lookups to return it.
            /// </summary>
            public static readonly Sensed Magnet = new Sensed("Magnet", "KEY_MAGNET", 7);

            public Key() { }
            public Key(string name, string originalName, int id) : base(name, originalName, id) { }

            public class Sensed : Key
            {
                public Sensed() { }
                public Sensed(string name, string originalName, int id) : base(name, originalName, id) { }
            }

            public static class Group
            {
                /// <summary>
                /// Reset sits in a nested static class, yet FromValue&lt;Key&gt; and
                /// FromName&lt;Key&gt; are expected to find it, so the member scan must reach
                /// nested types.
                /// </summary>
                public static readonly Key Reset = new Key("Reset", "KEY_RESET", 9);
                public static Key ResetAlias => Reset;
            }

            static Key()
            {
                // Static field initializers run before this body, so every field above is already
                // set when the members are cached.
                CacheTypeMembers<Key>(null);
            }
        }

        public class Other : Enumeration
        {
            public static readonly Other Clear = new Other("Clear", "OTHER_CLEAR", 1);

            public Other() { }
            public Other(string name, string originalName, int id) : base(name, originalName, id) { }
        }

        [Fact]
        public void FromValue_FindsDeclaredNestedAndBaseDeclaredMembers()
        {
            Assert.Same(Key.Clear, Enumeration.FromValue<Key>(1));
            Assert.Same(Key.Group.Reset, Enumeration.FromValue<Key>(9));
            Assert.Same(Key.Magnet, Enumeration.FromValue<Key>(7));
            Assert.Same(Key.Magnet, Enumeration.FromValue<Key.Sensed>(7));
            // Other.Clear reuses id 1 from Key.Clear, so a match here shows that lookups are kept
            // apart by type.
            Assert.Same(Other.Clear, Enumeration.FromValue<Other>(1));
            Assert.Same(Key.Group.Reset, Enumeration.FromName<Key>("Reset"));
        }

        [Fact]
        public void UnknownValues_ThrowByIdAndGiveNullByName()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => Enumeration.FromValue<Key>(2));
            // Id 1 exists only as a plain Key, not a Sensed, so narrowing the lookup to Sensed
            // must throw.
            Assert.Throws<ArgumentOutOfRangeException>(() => Enumeration.FromValue<Key.Sensed>(1));
            // An unknown name gives null, while an unknown id throws.
            Assert.Null(Enumeration.FromName<Other>("Reset"));
        }

        [Fact]
        public void IdEquals_ComparesIdsOnly_WhileEqualityIsByInstance()
        {
            // Both ids are 1, so IdEquals holds across two unrelated enumeration types.
            Assert.True(Key.Clear.IdEquals(Other.Clear));
            Assert.False(Key.Clear.IdEquals(null));
            // A fresh instance with identical name, original name and id is still not ==, so
            // equality does not follow the values.
            Assert.False(Key.Clear == new Key("Clear", "KEY_CLEAR", 1));
            Assert.Equal("Clear", Key.Clear.ToString());
        }
    }
}
