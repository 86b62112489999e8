/*
 * Finds types, methods and fields by reflection across the assemblies loaded in the current
 * AppDomain. The method and field searches scan afresh on each call. ResolveType, SearchTypes and
 * GetAllSubTypesOf share a static FullName-to-type cache that the first of them to run fills from
 * interfaces and Component classes. CallMethodsWithAttribute invokes static methods marked with an
 * attribute.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;

namespace Lorsavo.LorveVio.Core.Utils
{
    /// <summary>
    /// This class houses methods related to getting method details.
    /// </summary>
    public static class ReflectionUtils
    {
        /// <summary>
        /// Gets the methods with a given attribute.
        /// </summary>
        /// <param name="classAttribute">Class attribute.</param>
        /// <param name="methodAttribute">Method attribute.</param>
        /// <param name="returnFirstOnly">If true return only the first method that matches.</param>
        public static List<MethodInfo> GetMethodsWithAttribute(Type classAttribute, Type methodAttribute, bool returnFirstOnly)
        {
            // Stays null when nothing matches, so callers get null rather than an empty list.
            List<MethodInfo> listMethod = null;
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();

            foreach (Assembly asm in assemblies)
            {
                foreach (Type type in asm.GetTypes())
                {
                    // A null classAttribute admits every type; otherwise the attribute must be
                    // declared on the type itself, not inherited.
                    if (classAttribute == null || type.IsDefined(classAttribute, false))
                    {
                        var listMethodType = GetMethodsWithAttributeForType(type, methodAttribute, returnFirstOnly);
                        if (listMethodType != null)
                        {
                            if (returnFirstOnly)
                            {
                                // With returnFirstOnly the first matching type's list holds one
                                // method, so this returns that single method without scanning
                                // further types.
                                return listMethodType.GetRange(0, 1);
                            }
                            else
                            {
                                if (listMethod == null) listMethod = new List<MethodInfo>();

                                listMethod.AddRange(listMethodType);
                            }
                        }
                    }
                }
            }

            return listMethod;
        }

        /// <summary>
        /// Gets all methods with a certain attribute.
        /// </summary>
        /// <returns>The methods with attribute.</returns>
        /// <param name="type">Type.</param>
        /// <param name="methodAttribute">Method attribute.</param>
        /// <param name="returnFirstOnly">If true, returns only the first method that matches the attributes.</param>
        public static List<MethodInfo> GetMethodsWithAttributeForType(Type type, Type methodAttribute, bool returnFirstOnly)
        {
            List<MethodInfo> listMethodsType = null;

            // Only public methods are searched, since GetMethods() with no flags returns public
            // members.
            MethodInfo[] arrayMethods = type.GetMethods();
            foreach (MethodInfo method in arrayMethods)
            {
                if (method.IsDefined(methodAttribute, false))
                {
                    if (listMethodsType == null) listMethodsType = new List<MethodInfo>();
                    listMethodsType.Add(method);

                    if (returnFirstOnly)
                    {
                        break;
                    }
                }
            }
            return listMethodsType;
        }


        /// <summary>
        /// Gets all fields with a certain attribute.
        /// </summary>
        /// <returns>The fields with attribute.</returns>
        /// <param name="objectType">Type.</param>
        /// <param name="isSubTypes">If true, includes fields from base types.</param>
        public static List<FieldInfo> GetFields<TAttribute>(Type objectType, bool isSubTypes) where TAttribute : Attribute
        {
            List<FieldInfo> fieldInfos = new List<FieldInfo>();

            while (objectType != null)
            {
                // With isSubTypes, each level is queried with DeclaredOnly while the loop walks
                // BaseType up to null. Each field is then collected once, at the type that
                // declares it, private fields of base types included. Without isSubTypes the loop
                // runs once on objectType.
                FieldInfo[] fields = objectType.GetFields(
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | (isSubTypes ? BindingFlags.DeclaredOnly : BindingFlags.Default));

                foreach (FieldInfo field in fields)
                {
                    if (field.IsDefined(typeof(TAttribute), true))
                    {
                        fieldInfos.Add(field);
                    }
                }

                if (isSubTypes)
                {
                    objectType = objectType.BaseType;
                }
                else
                {
                    objectType = null;
                }
            }

            return fieldInfos;
        }

		/// <summary>
		/// Maps FullName to type; a later type with the same FullName overwrites an earlier one. It
		/// is filled only while empty, so it reflects the assemblies loaded at its first use.
		/// </summary>
		private static Dictionary<string,Type> listTypesCache = new Dictionary<string,Type>();

		private static void UpdateTypeCache()
		{
			Type componentType = typeof(UnityEngine.Component);

			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach (Assembly assembly in assemblies)
			{
				if (assembly != null)
				{
					foreach (Type type in assembly.GetTypes())
					{
						// Interfaces are stored whether or not they relate to Component.
						if (type.IsInterface)
						{
							listTypesCache[type.FullName] = type;
						}

						//NOTE: only store concrete classes, as we are only interested in GameObject-Components for now.
						if (type.IsClass && componentType.IsAssignableFrom(type))
						{
							listTypesCache[type.FullName] = type;
						}
					}
				}
			}
		}

		public static Type ResolveType(string typeName)
		{
			if (listTypesCache.Count == 0)
			{
				UpdateTypeCache();
			}

			// Needs an exact, case-sensitive FullName match, for example "UnityEngine.Camera"; any
			// other name returns null.
			if (listTypesCache.ContainsKey(typeName))
			{
				return listTypesCache[typeName];
			}

			return null;
		}

		public static IEnumerable<Type> SearchTypes(string searchString)
		{
			// As an iterator, this body runs only when the result is enumerated, and that includes
			// the cache fill.
			if (listTypesCache.Count == 0)
			{
				UpdateTypeCache();
			}

			foreach(Type type in listTypesCache.Values)
			{
				// Lower-casing both sides makes the match case-insensitive, so "cam" finds
				// "UnityEngine.Camera".
				searchString = searchString.ToLower();
				if (type.FullName.ToLower().Contains(searchString))
				{
					yield return type;
				}
			}
		}

		public static void CallMethodsWithAttribute<T>() where T : System.Attribute
		{
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();

			foreach (Assembly asm in assemblies)
			{
				if (asm != null)
				{
					foreach (Type type in asm.GetTypes())
					{
						if (type.IsClass)
						{
							// Static methods of any visibility on classes are considered, and
							// inherited attributes count. Each match is logged and then invoked
							// with no arguments, in assembly and type order.
							MethodInfo[] methods = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);

							foreach (var method in methods)
							{
								var attributes = (T[])method.GetCustomAttributes(typeof(T), true);

								if (attributes.Length > 0)
								{
									Debug.LogWarning("Found method:" + method.Name + " with attribute '" + typeof(T).FullName + "' in type " + type.FullName);
									method.Invoke(null, null);
								}
							}
						}
					}
				}
			}
		}

		public static IEnumerable<Type> GetAllSubTypesOf<T>()
		{
			if (listTypesCache.Count == 0)
			{
				UpdateTypeCache();
			}

			Type searchType = typeof(T);
			foreach (Type type in listTypesCache.Values)
			{
				// IsSubclassOf needs strict class derivation, so T itself is not returned, and
				// only types in the cache can match.
				if (type.IsSubclassOf(searchType))
				{
					yield return type;
				}
			}
		}
	}
}
