/*
 * Property-only marker attribute, at most one per property and inherited by overriding properties;
 * it has no behaviour of its own.
 */
using System;

namespace Domain
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class StringTrimFlagAttribute : Attribute
    {
    }
}
