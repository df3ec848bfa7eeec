using System;

namespace TorleLin.Annotations
{
    /// <summary>
    /// Describes dependency between method input and output.
    /// </summary>
    public enum AssertionConditionType
    {
        /// <summary>
        /// Indicates that the marked parameter should be evaluated to true.
        /// </summary>
        IS_TRUE = 0,
        /// <summary>
        /// Indicates that the marked parameter should be evaluated to false.
        /// </summary>
        IS_FALSE = 1,
        /// <summary>
        /// Indicates that the marked parameter should be evaluated to null value.
        /// </summary>
        IS_NULL = 2,
        /// <summary>
        /// Indicates that the marked parameter should be evaluated to not null value.
        /// </summary>
        IS_NOT_NULL = 3
    }

    /// <summary>
    /// Specify a type of collection access.
    /// </summary>
    [Flags]
    public enum CollectionAccessType
    {
        /// <summary>
        /// Indicates that <see cref="CollectionAccessType"/> is not applicable.
        /// </summary>
        None = 0,
        /// <summary>
        /// Indicates that the collection is only read; this is the lowest flag bit.
        /// </summary>
        Read = 1,
        /// <summary>
        /// Indicates that the content of the collection is actually modified.
        /// </summary>
        UpdatedContent = ModifyExistingContent | 4,
        /// <summary>
        /// Bit 2 must stay distinct from Read and the 4 bit, since UpdatedContent combines it: 2 |
        /// 4 gives 6.
        /// </summary>
        ModifyExistingContent = 2
    }

    /// <summary>
    /// Specify a how a member of a type should be treated if only it's usage is detected.
    /// </summary>
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Combines Access, Assign and InstantiatedWithFixedConstructorSignature, giving 1 | 2 | 4
        /// = 7; changing any of those three values changes Default.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        /// <summary>
        /// Only entity marked with attribute considered used.
        /// </summary>
        Access = 1,
        /// <summary>
        /// Indicates implicit assignment to a member.
        /// </summary>
        Assign = 2,
        /// <summary>
        /// Indicates implicit instantiation of a type with fixed constructor signature.
        /// That means any unused constructor parameters won't be reported.
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 4,
        /// <summary>
        /// Indicates implicit instantiation of a type.
        /// </summary>
        InstantiatedNoFixedConstructorSignature = 8
    }

    /// <summary>
    /// Specify the details of implicitly used symbol when it is marked
    /// with <see cref="ImplicitUseKindFlags"/> or <see cref="ImplicitUseTargetFlags"/>.
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Default and Itself share the value 1, so both names denote the same flag.
        /// </summary>
        Default = 1,
        /// <summary>
        /// WithMembers is Itself | Members, which is 1 | 2 = 3.
        /// </summary>
        Members = 2,
        /// <summary>
        /// Includes all members inside of a type.
        /// </summary>
        WithMembers = Itself | Members,
        /// <summary>
        /// Applies to the type itself. This is the default value.
        /// </summary>
        Itself = 1
    }
}
