/*
 * Tags one enum field with one Type, as MachineType links EM to EntranceMachine.
 */
using System;

namespace Domain.Enums
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class MachineTypeAttribute : Attribute
    {
        public Type Type { get; }

        public MachineTypeAttribute(Type type)
        {
            Type = type;
        }
    }
}
