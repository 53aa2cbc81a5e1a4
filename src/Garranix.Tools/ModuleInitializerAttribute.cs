namespace System.Runtime.CompilerServices
{
    // C# 9 starts a [ModuleInitializer]; net48 lacks the attribute.
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
