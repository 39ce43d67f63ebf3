/*
 * Finds the program's types by attribute or by name. Only this assembly and the assemblies that
 * reference it are scanned, so no library type ends up in the serialisers' lists. Derived types
 * come before their bases, so the first match for an attribute is the most specialised class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Common
{
	public static class TypeHelper
	{
		public class Pair<T>
		{
			public T Attribute;
			public Type Type;
		}

		public static IEnumerable<Pair<T>> ForEachType<T>(bool inherit) where T : Attribute
		{
			foreach (Type type in ProgramTypes())
			{
				foreach (T attribute in type.GetCustomAttributes(typeof(T), inherit))
				{
					yield return new Pair<T> { Attribute = attribute, Type = type };
				}
			}
		}

		/// <summary>
		/// The first attribute of that type, the object's own before those of its base classes
		/// </summary>
		public static T GetAttribute<T>(object obj) where T : Attribute
		{
			object[] attributes = obj.GetType().GetCustomAttributes(typeof(T), true);
			return attributes.Length == 0 ? null : (T)attributes[0];
		}

		public static Type GetType(string typeName)
		{
			return GetType(typeName, typeof(object));
		}

		/// <summary>
		/// Takes a full or a short type name; returns null when no program type of that name
		/// derives from baseType.
		/// </summary>
		public static Type GetType(string typeName, Type baseType)
		{
			foreach (Type type in ProgramTypes())
			{
				if ((type.FullName == typeName || type.Name == typeName) && baseType.IsAssignableFrom(type))
					return type;
			}
			return null;
		}

		public static T CreateInstance<T>(string className)
		{
			Type type = GetType(className, typeof(T));
			return type == null ? default(T) : (T)Activator.CreateInstance(type);
		}

		static Type[] ProgramTypes()
		{
			Assembly own = typeof(TypeHelper).Assembly;
			string ownName = own.GetName().Name;
			List<Type> types = new List<Type>();
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly == own || (!assembly.IsDynamic && assembly.GetReferencedAssemblies().Any(n => n.Name == ownName)))
				{
					try
					{
						types.AddRange(assembly.GetTypes());
					}
					catch (ReflectionTypeLoadException ex)
					{
						types.AddRange(ex.Types.Where(t => t != null));
					}
				}
			}
			return types.OrderByDescending(Depth).ToArray();
		}

		static int Depth(Type type)
		{
			int depth = 0;
			for (Type t = type.BaseType; t != null; t = t.BaseType)
				depth++;
			return depth;
		}
	}
}
