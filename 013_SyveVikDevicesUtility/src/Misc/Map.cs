/*
 * Builds a new TTarget from a TSource by copying values into target properties through reflection.
 * The constructor creates the empty target. Each Populate call sets one property and returns the
 * same map, so calls can be chained before reading Target.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace SyveVik.Devices.Utility.Misc
{
    public class Map<TSource, TTarget> where TTarget : class, new()
    {
        public TSource Source { get; set; }
        public TTarget Target { get; set; }

        public Map(TSource source) 
        {
            Source = source;
            Target = new TTarget();
        }

        public Map<TSource, TTarget> Populate(string targetPropertyName, string sourcePropertyName)
        {
            PropertyInfo targetPI = typeof(TTarget).GetProperty(targetPropertyName);
            PropertyInfo sourcePI = typeof(TSource).GetProperty(sourcePropertyName);

            // A target name that doesn't resolve is skipped, and a missing source name writes null
            // into the target property.
            targetPI?.SetValue(Target, sourcePI?.GetValue(Source));

            return this;
        }

        public Map<TSource, TTarget> Populate<T>(string targetPropertyName, Func<TSource, T> sourceValue)
        {
            PropertyInfo targetPI = typeof(TTarget).GetProperty(targetPropertyName);

            targetPI?.SetValue(Target, sourceValue(Source));

            return this;
        }

        public Map<TSource, TTarget> Populate<T>(Expression<Func<TTarget, T>> targetPropertyExpression, Func<TSource, T> sourceValue)
        {
            // Only a lambda whose body directly reads a property, such as t => t.Name, sets
            // anything; other bodies are ignored.
            MemberExpression memberExp = targetPropertyExpression.Body as MemberExpression;

            if (memberExp is not null)
            {
                PropertyInfo targetPI = memberExp.Member as PropertyInfo;
                if (targetPI is not null)
                {
                    targetPI.SetValue(Target, sourceValue(Source));
                }
            }

            return this;
        }
    }
}
