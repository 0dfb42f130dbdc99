using System;
using System.ComponentModel;
using System.Reflection;

namespace Alrodor.Common
{
	/// <summary>
	/// Sets the DefaultValue in an InitializeComponents declaration
	/// </summary>
	public class DateModeConvertor : EnumConverter
	{
		public DateModeConvertor():base(typeof(DateMode)) {}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			string text = "";
			DateMode orderType = (DateMode)value;

			switch(orderType)
			{
				case DateMode.Today:
					text = "Today";
					break;
				case DateMode.ThisWeek:
					text = "This week";
					break;
				case DateMode.LastWeek:
					text = "Last week";
					break;
				case DateMode.ThisMonth:
					text = "This month";
					break;
				case DateMode.LastMonth:
					text = "Last month";
					break;
				default:
					text = "All";
					break;
			}


			if (destinationType == typeof(string))
				return text;
			if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
			{
				ConstructorInfo ci = value.GetType().GetConstructor(new Type[] {typeof(string[])});
				return new System.ComponentModel.Design.Serialization.InstanceDescriptor(ci, new object[] {text});
			}
		
			return base.ConvertTo (context, culture, value, destinationType);
		}
			

		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			if (value is string)
			{
				switch((string)value)
				{
					case "Today": 
						return DateMode.Today;
					case "This week": 
						return DateMode.ThisWeek;
					case "Last week": 
						return DateMode.LastWeek;
					case "This month": 
						return DateMode.ThisMonth;
					case "Last month": 
						return DateMode.LastMonth;
					default: 
						return DateMode.All;
				}
			}
		
			return base.ConvertFrom (context, culture, value);
		}
	}

	/// <summary>
	/// Maps a string to an enum value
	/// <seealso cref="DateMode"></seealso>
	/// <seealso cref="DateModeConvertor"></seealso>
	/// </summary>
	public sealed class EnumTextValueAttribute : Attribute
	{
		private readonly 
			string _enumTextValue;
		
		// get-only ensures immutability
		public string Text
		{
			get { return _enumTextValue; }
		}
		
		public EnumTextValueAttribute(string text)
			: base()
		{
			_enumTextValue = text;
		}


		/// <summary>
		/// given an enum value, this function will
		/// look it up using reflection and attempt to retrieve an EnumTextValue attribute.
		/// If the attribute is not defined, the enum's toString() method will be returned instead.
		/// </summary>
		public static string GetEnumTextValue(Enum e)
		{
			// assume that toString will work
			string result = e.ToString();

			// look up e using reflection
			Type type = e.GetType();
			
			MemberInfo[] members = type.GetMember(e.ToString());
			
			// find the right member with a EnumTextValue attribute
			if ((members != null) && (members.Length == 1))
			{
				object[] attributes = members[0].GetCustomAttributes(typeof(EnumTextValueAttribute), false);

				if (attributes.Length == 1)
					result =  ((EnumTextValueAttribute)attributes[0]).Text;
			}

			return result;
		}

		/// <summary>
		/// Gets the enum value which has the given text.
		/// Example: object orderTypeDueDate = EnumTextValueAttribute.GetEnumValue( "Due Date", typeof(OrderType));
		/// </summary>
		public static object GetEnumValue(string text, Type enumType)
		{
			MemberInfo[] members = enumType.GetMembers();

			foreach (MemberInfo m in members)
			{
				object[] attribs = m.GetCustomAttributes(typeof(EnumTextValueAttribute), false);
				if (attribs.Length == 1 &&((EnumTextValueAttribute)attribs[0]).Text == text)
					return Enum.Parse(enumType, m.Name);
			}
			throw new ArgumentOutOfRangeException("text", text, "The text passed does not correspond to an attributed enum value");
		}

	}
}
