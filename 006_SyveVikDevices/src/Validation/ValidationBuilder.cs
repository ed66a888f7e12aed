/*
 * Accumulates pass/fail checks on a source object through chained Validate calls, folding each
 * outcome into Result with a logical AND and recording readable messages. The expression overloads
 * compile the given lambdas, run them on Source and inspect the expression tree to find the member
 * name to report. AddValidationResult or the bool overload builds the messages, and GetResults or
 * GetResultsString reads them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Linq.Expressions;
using System.Reflection;

namespace SyveVik.Devices.Validation
{
    /// <summary>
    /// As a struct, each Validate returns a copy. Result therefore only follows a chain or a
    /// reassignment, while every copy appends to the one shared message list. An instance made with
    /// default has null lists, so only the constructor yields a usable builder.
    /// </summary>
    public struct ValidationBuilder<TSource>
    {
        struct ValidationResult
        {
            public readonly bool Passed;
            public readonly string Prop;
            public readonly string Value;

            public ValidationResult(bool passed, string prop, string value)
            {
                Passed = passed;
                Prop = prop;
                Value = value;
            }
        }

        public bool Result { get; private set; }

        private const string pass = "PASS";
        private const string fail = "FAIL";

        private readonly bool _logOnSuccess;
        private readonly List<ValidationResult> _results;

        private List<string> _resultMessages;

        public TSource Source { get; set; }

        #region Constructors

        public ValidationBuilder(TSource source, bool logOnSuccess = false)
        {
            Source = source;
            _resultMessages = new List<string>();
            _results = new List<ValidationResult>();
            _logOnSuccess = logOnSuccess;
            // Result starts true, so an empty chain passes and any single false outcome keeps it
            // false.
            Result = true;
        }

        #endregion

        #region Helpers

        private void AddValidationResult(ValidationResult result)
        {
            // Example line: "[Validation] Result=False, Port on Settings was 0".
            _resultMessages.Add(string.Format("[Validation] Result={0}, {1} on {2} was {3}", result.Passed, result.Prop, typeof(TSource).Name, result.Value));
        }

        public string GetResultsString()
        {
            return _resultMessages
                .Aggregate(
                    new StringBuilder(),
                    (sb, s) => sb.AppendLine(s),
                    (sb) => sb.ToString());
        }

        public IEnumerable<string> GetResults()
        {
            // Returns a copy, so callers can't change the builder's own list.
            return _resultMessages.ToList();
        }

        #endregion

        #region Validations - Single Member

        public ValidationBuilder<TSource> Validate(Expression<Func<TSource, bool>> predicateExp)
        {
            var value = predicateExp.Compile()(Source);

            // With logging off, a passing check returns early. Result needs no update because AND
            // with true leaves it unchanged.
            if (value == true && !_logOnSuccess)
                return this;

            // if value is false or _logOnSuccess is true, then do below, else just do return
            if (predicateExp.Body is BinaryExpression bExp)
            {
                // The right side is tried first and must read a member directly off the lambda
                // parameter. The left branch runs only when the right side doesn't match.
                if (bExp.Right is UnaryExpression uRightExp && uRightExp.Operand is MemberExpression rOperand && rOperand.Expression is ParameterExpression)
                {
                    if (uRightExp.Operand is MemberExpression uRightOperand)
                    {
                        switch (uRightOperand.Member)
                        {
                            case PropertyInfo prop:
                                AddValidationResult(new ValidationResult(value, prop.Name, prop.GetValue(Source).ToString()));
                                break;
                            case FieldInfo field:
                                AddValidationResult(new ValidationResult(value, field.Name, field.GetValue(Source).ToString()));
                                break;
                        }
                    }
                }
                else if (bExp.Left is UnaryExpression lExp)
                {
                    if (lExp.Operand is MemberExpression uLeftOperand)
                    {
                        switch (uLeftOperand.Member)
                        {
                            case PropertyInfo prop:
                                AddValidationResult(new ValidationResult(value, prop.Name, prop.GetValue(Source).ToString()));
                                break;
                            case FieldInfo field:
                                AddValidationResult(new ValidationResult(value, field.Name, field.GetValue(Source).ToString()));
                                break;
                        }
                    }
                }
            }

            Result &= value;
            return this;
        }

        public ValidationBuilder<TSource> Validate<TTarget>(Expression<Func<TSource, TTarget>> selectorExp, Expression<Func<TTarget, bool>> predicateExp)
        {
            var result = true;

            // Only a selector ending in a member access is evaluated. Any other selector, such as
            // a method call, leaves result true and logs nothing.
            if (selectorExp.Body is MemberExpression memberExp)
            {
                // The selector itself reads the member, however deep it lies below Source.
                TTarget val = selectorExp.Compile()(Source);

                result = predicateExp.Compile()(val);
                // Every outcome is logged here whatever logOnSuccess is. Only the last member is
                // named, so x => x.Config.Port reports Port, and a null value prints as empty.
                AddValidationResult(new ValidationResult(result, memberExp.Member.Name, val?.ToString()));
            }

            Result &= result;
            return this;
        }

        public ValidationBuilder<TSource> Validate<TTarget>(Expression<Func<TSource, TTarget>> selectorExp, Expression<Func<TTarget, bool>> predicateExp, string customValidationMessage)
        {
            var result = true;

            if (selectorExp.Body is MemberExpression memberExp)
            {
                // The selector itself reads the member, however deep it lies below Source.
                TTarget val = selectorExp.Compile()(Source);

                result = predicateExp.Compile()(val);
                // The custom message takes the place of the member's value in the logged text.
                AddValidationResult(new ValidationResult(result, memberExp.Member.Name, customValidationMessage));
            }

            Result &= result;
            return this;
        }

        public ValidationBuilder<TSource> Validate(bool result, string customResultMessage)
        {
            // Logged in its own format without a member name, whatever logOnSuccess is.
            _resultMessages.Add(string.Format("[Validation] Result={0}, {1}, {2}", result, typeof(TSource).Name, customResultMessage));
            Result &= result;
            return this;
        }

        #endregion
    }
}
