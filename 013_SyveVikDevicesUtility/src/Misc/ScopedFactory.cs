/*
 * Resolves T inside a fresh dependency-injection scope on each CreateScoped call and hands it back
 * in a disposable wrapper. Disposing the wrapper ends that scope, which disposes the disposable
 * services the scope created.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace SyveVik.Devices.Utility.Misc
{
    public class ScopedFactory<T>
    {
        private readonly IServiceProvider _rootProvider;

        public IDisposable<T> CreateScoped()
        {
            var scope = _rootProvider.CreateScope();

            return new ScopedElement(scope);
        }

        public ScopedFactory(IServiceProvider rootProvider)
        {
            _rootProvider = rootProvider;
        }

        private class ScopedElement : IDisposable<T>
        {
            private readonly IServiceScope _scope;
            private bool _isDisposed = false;

            public T Value { get; }

            public ScopedElement(IServiceScope scope)
            {
                _scope = scope;
                // For an unregistered reference type T, Value is null.
                Value = (T)_scope.ServiceProvider.GetService(typeof(T));
            }

            public void Dispose()
            {
                if (_isDisposed)
                    return;

                // Set before disposing so that repeated Dispose calls return early.
                _isDisposed = true;

                _scope.Dispose();
            }
        }
    }
}
