/*
 * Keeps an edited value apart from a committed one, and recomputes IsValid from all validators
 * when Validate runs; the base class validates only when asked, while ImmediatelyValidatedInput
 * validates on each edit and calls back when validity flips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvario.DeviceInstaller.Core.Base;

namespace Pelvario.DeviceInstaller.UI.Models
{
    /// <summary>
    /// An input with the value being edited (<see cref="DesiredValue"/>) and the value last
    /// confirmed (<see cref="CurrentValue"/>), checked by validators.
    /// </summary>
    public class ValidatedInput<T> : Attachable
    {
        private readonly IValidator<T>[] _validators;
        private T _desiredValue;
        private T _currentValue;
        private bool _isValid;

        public ValidatedInput(T initial, IValidator<T>[] validators)
        {
            // A null array becomes empty, and All over no validators is true, so such an input is
            // always valid.
            _validators = validators ?? new IValidator<T>[0];
            _desiredValue = initial;
            _currentValue = initial;
            // The backing field is set directly, so construction fires no OnIsValidChanged;
            // IsValid starts out matching the initial value.
            _isValid = Check();
        }

        public T DesiredValue
        {
            get => _desiredValue;
            set
            {
                // The hook runs only when SetProperty returns true, so assigning the value already
                // held does not revalidate.
                if (SetProperty(ref _desiredValue, value))
                {
                    OnDesiredValueChanged();
                }
            }
        }

        public T CurrentValue
        {
            get => _currentValue;
            set => SetProperty(ref _currentValue, value);
        }

        public bool IsValid
        {
            get => _isValid;
            private set
            {
                if (SetProperty(ref _isValid, value))
                {
                    OnIsValidChanged();
                }
            }
        }

        /// <summary>
        /// Commits the desired value as the current one.
        /// </summary>
        public void Confirm()
        {
            // IsValid is not checked here; callers decide whether an invalid value may be
            // committed.
            CurrentValue = DesiredValue;
        }

        /// <summary>
        /// Runs the validators again on the desired value.
        /// </summary>
        public void Validate()
        {
            IsValid = Check();
        }

        protected virtual void OnDesiredValueChanged()
        {
        }

        protected virtual void OnIsValidChanged()
        {
        }

        /// <summary>
        /// Stops at the first validator that fails.
        /// </summary>
        private bool Check() => _validators.All(v => v.Validate(_desiredValue));
    }

    /// <summary>
    /// A validated input that re-validates on every edit and reports when validity changes.
    /// </summary>
    public class ImmediatelyValidatedInput<T> : ValidatedInput<T>
    {
        private readonly Action _onIsValidChanged;

        public ImmediatelyValidatedInput(T initial, Action onIsValidChanged, IValidator<T>[] validators)
            : base(initial, validators)
        {
            _onIsValidChanged = onIsValidChanged;
        }

        /// <summary>
        /// With IsNotNullOrEmpty and an initial "", IsValid starts false; typing "a" makes it true
        /// and fires the callback, and typing "ab" keeps it true and fires nothing.
        /// </summary>
        protected override void OnDesiredValueChanged() => Validate();

        protected override void OnIsValidChanged() => _onIsValidChanged?.Invoke();
    }

    public interface IValidator<T>
    {
        bool Validate(T value);
    }

    public class Validator<T> : IValidator<T>
    {
        private readonly Func<T, bool> _rule;

        public Validator(Func<T, bool> rule)
        {
            _rule = rule;
        }

        public bool Validate(T value) => _rule(value);
    }

    public static class Validators
    {
        /// <summary>
        /// Rejects both null and the empty string.
        /// </summary>
        public static IValidator<string> IsNotNullOrEmpty { get; } = new Validator<string>(x => !string.IsNullOrEmpty(x));
    }
}
