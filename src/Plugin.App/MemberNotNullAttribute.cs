namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// Замена атрибута .NET Core, которого требует код ReactiveUI.SourceGenerators на net48
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = true)]
    internal sealed class MemberNotNullAttribute : Attribute
    {
        public MemberNotNullAttribute(params string[] members) { }
    }
}
