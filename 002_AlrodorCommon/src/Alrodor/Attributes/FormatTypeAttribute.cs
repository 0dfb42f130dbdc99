using System;
using Alrodor.Common;

namespace Alrodor.Attributes
{
    /// <summary>
    /// Attaches a format type to an object field
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class FormatTypeAttribute : Attribute
    {
        /// <summary>
        /// A reference to the object field format type
        /// </summary>
        private FormatTypes mFormatType;

        /// <summary>
        /// Constructa a new instance of FormatTypeAttribute
        /// </summary>
        /// <param name="formatType">Format type</param>
        public FormatTypeAttribute(FormatTypes formatType)
        {
            mFormatType = formatType;
        }

        /// <summary>
        /// Gets the object field format type
        /// </summary>
        public FormatTypes FormatType
        {
            get { return mFormatType; }
        }
    }
}
