/*
 * Xamarin's linker matches an attribute by the name PreserveAttribute and keeps the members it
 * tags when stripping unreferenced code. AllMembers and Conditional are plain public flags that
 * the linker reads.
 */
using System;
using System.Net.Http;

#pragma warning disable
namespace TorleLin.Data.MyAccount.RefitInternalGenerated
{
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Delegate | AttributeTargets.Enum | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Struct)]
    sealed class PreserveAttribute : System.Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}
#pragma warning restore
