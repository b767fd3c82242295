// Stand-in for the code-annotation attributes the engine framework's code uses (P1.ResharperAnnotations; not served).
using System;

namespace P1.ResharperAnnotations
{
    /// <summary>
    /// Marks a member, parameter or return value that is never null.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class NotNullAttribute : Attribute
    {
    }
}
