using System;
using System.Reflection;
using System.Xml.Linq;

namespace BralaNex
{
	/// <summary>
	/// The IPropertyContainer members shared by the engine's objects: a property read by name and an
	/// XML dump of the simple properties.
	/// </summary>
	internal static class PropertyContainer
	{
		internal static String GetStringProperty(object owner, String propertyName)
		{
			PropertyInfo property = owner.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
			if (property == null || property.GetIndexParameters().Length > 0)
			{
				return null;
			}
			object value = property.GetValue(owner, null);
			return value == null ? null : value.ToString();
		}

		internal static String ToXml(object owner)
		{
			XElement element = new XElement(owner.GetType().Name);
			foreach (PropertyInfo property in owner.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				Type type = property.PropertyType;
				if (property.GetIndexParameters().Length == 0 && (type.IsPrimitive || type.IsEnum || type == typeof(String) || type == typeof(DateTime)))
				{
					object value = property.GetValue(owner, null);
					if (value != null)
					{
						element.Add(new XElement(property.Name, value));
					}
				}
			}
			return element.ToString();
		}

		/// <summary>
		/// True for the name of the object's class, a base class or an interface it implements.
		/// </summary>
		internal static bool IsType(object owner, String type)
		{
			for (Type t = owner.GetType(); t != null; t = t.BaseType)
			{
				if (t.Name == type)
				{
					return true;
				}
			}
			return owner.GetType().GetInterface(type) != null;
		}
	}
}
