using System;

namespace TorleLin.Annotations
{
    /// <example>
    /// <code>
    /// public static void NotNull([InvokerParameterName]string value, string parameterName) {
    /// if (value == null)
    ///   throw new ArgumentNullException(parameterName);
    /// }
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class InvokerParameterNameAttribute : Attribute
    {
    }
}
