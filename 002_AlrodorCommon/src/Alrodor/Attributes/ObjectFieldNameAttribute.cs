using System;

namespace Alrodor.Attributes
{
	/// <summary>
	/// This attribute allows you to associate a property with a
	/// field in an object.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ObjectFieldNameAttribute : Attribute
	{
		/// <summary>
		/// A reference to the name of the object field this property is mapped to.
		/// </summary>
		private string msFieldName;

		/// <summary>
		/// Constructa a new instance of ObjectFieldNameAttribute
		/// </summary>
		/// <param name="fieldName">Field name</param>
		public ObjectFieldNameAttribute(string fieldName)
		{
			msFieldName = fieldName;
		}

		/// <summary>
		/// Gets the name of the field this property is mapped to.
		/// </summary>
		public string FieldName
		{
			get { return msFieldName; }
		}
	}
}
