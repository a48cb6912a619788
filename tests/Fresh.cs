// Test helper: each test starts as a new process of the game would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Fresh
{
    static readonly List<KeyValuePair<FieldInfo, object>> s_FirstValues = typeof(Config).Assembly.GetTypes()
        .Where(t => !t.IsGenericTypeDefinition)
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        .Where(f => !f.IsLiteral && !f.IsInitOnly)
        .Select(f => new KeyValuePair<FieldInfo, object>(f, f.GetValue(null))).ToList();

    /// <summary>A new process: the stand-in engine reset and every static field of the game back to its first value.</summary>
    public static void Process()
    {
        Host.Reset();
        foreach (var first in s_FirstValues)
        {
            object v = first.Value;
            if (v is Array a) v = a.Clone();
            else if (v is IEnumerable && v.GetType().IsGenericType && !(v is string)) v = Activator.CreateInstance(v.GetType(), v);
            first.Key.SetValue(null, v);
        }
    }
}
