using System;

namespace Lorlemex.Signature.Export;

/// <summary>
/// Gives the handler for a type, e.g. the row filter of a record attribute, by creating an
/// instance of it.
/// </summary>
public class ObjectResolver
{
    public static ObjectResolver Current { get; } = new();

    public T Resolve<T>() => Activator.CreateInstance<T>();
}
