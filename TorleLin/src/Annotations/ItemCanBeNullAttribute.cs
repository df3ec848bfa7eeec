using System;

namespace TorleLin.Annotations
{
    /// <summary>
    /// Indicates that the value of the collection or array item can be <c>null</c> value.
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
    /// [return: ItemCanBeNull]
    /// public object[] GetObjects(Credentials credentials);
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Field |
                    AttributeTargets.Parameter |
                    AttributeTargets.Method |
                    AttributeTargets.Property |
                    AttributeTargets.Delegate)]
    public sealed class ItemCanBeNullAttribute : Attribute
    {
    }
}
