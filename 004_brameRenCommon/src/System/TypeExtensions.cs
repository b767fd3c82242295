using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace System
{
	public static class TypeExtensions
	{
		/// <summary>
		/// Retrieves public properties for type.
		/// In case of interfaces it is handling the case when the subinterFaces exists.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns>Array of <see cref="PropertyInfo"/> all public properties for type.</returns>
		public static PropertyInfo[] GetPublicProperties(this Type type)
		{
			// Type.GetProperties on an interface does not return properties declared on the
			// interfaces it extends, so interfaces walk their whole base-interface graph here.
			if (type.IsInterface)
			{
				var propertyInfos = new List<PropertyInfo>();

				// Interfaces already seen are never queued again, so one reached through several
				// paths is read only once.
				var considered = new List<Type>();
				var queue = new Queue<Type>();
				considered.Add(type);
				queue.Enqueue(type);
				while (queue.Count > 0)
				{
					var subType = queue.Dequeue();
					foreach (var subInterFace in subType.GetInterfaces().Where(x => !considered.Contains(x)))
					{
						considered.Add(subInterFace);
						queue.Enqueue(subInterFace);
					}

					var typeProperties = subType.GetProperties(
						BindingFlags.FlattenHierarchy
						| BindingFlags.Public
						| BindingFlags.Instance);

					var newPropertyInfos = typeProperties
						.Where(x => !propertyInfos.Contains(x));

					// Each newly read interface's properties go to the front, so base interfaces
					// reached later come before the derived interface's own properties.
					propertyInfos.InsertRange(0, newPropertyInfos);
				}

				return propertyInfos.ToArray();
			}

			return type.GetProperties(BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.Instance);
		}
	}
}
