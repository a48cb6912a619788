/*
 * Reflection helpers that find the classes deriving from a given type across all loaded
 * assemblies, and one such class by its short name.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
 


public static class TC   // TC = Type Collection
{


    /// <summary>
    /// IsSubclassOf excludes the base type itself from the result.
    /// </summary>
    public static Type[] GetAllSubTypes(Type aBaseClass)
    {
        var result = new List<Type>();
        var assemblies = AppDomain.CurrentDomain.GetAssemblies();
        foreach (var assembly in assemblies)
        {
            var types = assembly.GetTypes();
            foreach (var type in types)
                if (type.IsSubclassOf(aBaseClass))
                    result.Add(type);
        }
        return result.ToArray();
    }

    /// <summary>
    /// Rescans every assembly on each call; the first subclass whose simple name matches wins, and
    /// null is returned if none does.
    /// </summary>
    public static Type GetType(Type t, String typeName)
    {
        var types = TC.GetAllSubTypes(t);

        for (int i = 0; i < types.Length; i++)
        {
            if (types[i].Name == typeName)
                return types[i];
        }
        return null;
    }

}
