using System;

namespace TorleLin.Annotations
{
    /// <summary>
    /// Indicates that the value of the collection or array item is not null.
    /// Can be applied to symbols of:<br/>
    /// Parameter
    /// Field
    /// Property
    /// Delegate
    /// Method
    /// Return value
    /// </summary>
    /// <example>
    /// <code>
    /// [return: ItemNotNull]
    /// public Session[] GetSessions(Credentials credentials);
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Method |
                    AttributeTargets.Parameter |
                    AttributeTargets.Property |
                    AttributeTargets.Delegate |
                    AttributeTargets.Field)]
    public sealed class ItemNotNullAttribute : Attribute
    {
    }
}
