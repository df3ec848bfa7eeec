using System;

namespace TorleLin.Annotations
{
    /// <summary>
    /// Indicates that marked element should be localized or not.
    /// </summary>
    /// <example><code>
    /// [LocalizationRequiredAttribute(true)]
    /// public class Foo {
    ///   private string str = "my string"; // Warning: Localizable string
    /// }
    /// </code></example>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class LocalizationRequiredAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the LocalizationRequiredAttribute class with Required set to true.
        /// </summary>
        public LocalizationRequiredAttribute() : this(true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the LocalizationRequiredAttribute class.
        /// </summary>
        /// <param name="required">true if a element should be localized; otherwise, false.</param>
        public LocalizationRequiredAttribute(bool required)
        {
            // Required is set once here; the parameterless constructor passes true.
            Required = required;
        }

        public bool Required { get; private set; }
    }

    /// <summary>
    /// Marker with no members; it changes nothing at runtime and matters only to tools that read
    /// it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Struct)]
    public sealed class CannotApplyEqualityOperatorAttribute : Attribute
    {
    }

    /// <summary>
    /// When applied to a collection of attributes,
    /// indicates that in scope of declaring type all of the members require specific base type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    [BaseTypeRequired(typeof(Attribute))]
    public sealed class BaseTypeRequiredAttribute : Attribute
    {
        /// <summary>
        /// Carries its own attribute naming Attribute, so the types it marks are meant to derive
        /// from Attribute. baseType is stored as given; NotNull only documents the expectation.
        /// </summary>
        public BaseTypeRequiredAttribute([NotNull] Type baseType)
        {
            BaseType = baseType;
        }

        [NotNull]
        public Type BaseType { get; private set; }
    }

    /// <summary>
    /// Parameter marker with no members and no runtime effect.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class InstantHandleAttribute : Attribute
    {
    }

    /// <summary>
    /// Method marker with no members and no runtime effect.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PureAttribute : Attribute
    {
    }

    /// <summary>
    /// Indicates that method is just a template for code. It should be turned into some real code when used.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class SourceTemplateAttribute : Attribute
    {
    }
}
