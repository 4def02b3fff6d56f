namespace lorrevia.com.DTSCore.Common
{
    /// <summary>
    /// Nothing uses this type. It only makes the namespace exist, because MyArgumentsBase2.cs imports it.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
