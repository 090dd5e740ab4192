/*
 * Attaches one fixed description text to an enum type or enum member. clsFuncoes.GetDescription
 * reads it before it falls back to DescriptionAttribute.
 */
using System;

namespace ZalreRo.Basicos
{
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class EnumDescriptionAttribute : Attribute
    {
        private string description;

        public string Description
        {
            get { return description; }
        }

        public EnumDescriptionAttribute(string description)
        {
            this.description = description;
        }
    }
}
