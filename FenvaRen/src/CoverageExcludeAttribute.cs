using System;


/// <summary>
/// Attribute class for marking code as not to be instrumented.
/// </summary>
[AttributeUsage(AttributeTargets.All)]
class CoverageExcludeAttribute : Attribute
{
}
