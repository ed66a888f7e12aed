/*
 * Tests three helpers. ScopedFactory is expected to open a separate DI scope on each CreateScoped
 * call, and that scope's service is disposed along with it. ValueRandomizer is sampled to see that
 * it produces both signs. Unsubscribe and SubscriptionToken together remove an observer from a
 * shared list and from a token map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using SyveVik.Devices.Util;
using SyveVik.Devices.Utility.Misc;

namespace Utility.Tests
{
    /// <summary>
    /// 006/013 helper rules: scoped factory, random decimals, unsubscription.
    /// </summary>
    public class HelperTests
    {
        private sealed class Session : IDisposable
        {
            public bool Disposed { get; private set; }
            public void Dispose() => Disposed = true;
        }

        [Fact]
        public void ScopedFactory_GivesOneInstancePerScopeAndDisposesItWithTheScope()
        {
            // Session is registered as scoped, so two separate scopes must resolve two different
            // instances.
            var provider = new ServiceCollection().AddScoped<Session>().BuildServiceProvider();
            var factory = new ScopedFactory<Session>(provider);

            var first = factory.CreateScoped();
            var second = factory.CreateScoped();
            Assert.NotSame(first.Value, second.Value);

            first.Dispose();
            // Disposing twice must not throw, and disposing one scope must leave the other scope's
            // Session untouched.
            first.Dispose();
            Assert.True(first.Value.Disposed);
            Assert.False(second.Value.Disposed);
        }

        [Fact]
        public void RandomDecimal_CoversBothSigns()
        {
            var signs = new HashSet<int>();
            // 200 draws make both signs likely; a zero draw adds 0 to the set, which the
            // assertions ignore.
            for (int i = 0; i < 200; i++)
            {
                decimal d = 0;
                SyveVik.Devices.Utility.Helpers.ValueRandomizer.SetRandomValue(ref d);
                signs.Add(Math.Sign(d));
            }

            Assert.Contains(-1, signs);
            Assert.Contains(1, signs);
        }

        private sealed class Observer : IObserver<int>
        {
            public void OnCompleted() { }
            public void OnError(Exception error) { }
            public void OnNext(int value) { }
        }

        [Fact]
        public void Unsubscribe_RemovesARegisteredObserverAndIgnoresOthers()
        {
            var registered = new Observer();
            var observers = new List<IObserver<int>> { registered };
            // Only the registered observer has a map entry, and its Unsubscribe shares the same
            // observers list.
            var unsubscribers = new Dictionary<IObserver<int>, Unsubscribe<int>>
            {
                [registered] = new Unsubscribe<int>(observers, registered),
            };

            // A token for an observer missing from the map, and an Unsubscribe for an observer
            // missing from the list, must both leave the collections as they are.
            new SubscriptionToken<int>(new Observer(), unsubscribers).Dispose();
            new Unsubscribe<int>(observers, new Observer()).Dispose();
            Assert.Single(observers);

            // The registered observer's token must remove it from the list and also drop its own
            // map entry.
            new SubscriptionToken<int>(registered, unsubscribers).Dispose();
            Assert.Empty(observers);
            Assert.Empty(unsubscribers);
        }
    }
}
