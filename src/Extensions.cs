/*
 * SortByKey returns a new Dictionary filled in ascending key order by the default comparer,
 * leaving source unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Extensions
{
    public static Dictionary<TKey, TValue> SortByKey<TKey, TValue>(this Dictionary<TKey, TValue> source)
    {
        return source.OrderBy(kvp => kvp.Key).ToDictionary(item => item.Key, item => item.Value);
    }
}
