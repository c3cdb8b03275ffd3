using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace DevComponents.WPF.Controls;

/// <summary>
/// Reflection-based depth-first search over every public enumerable property of each item.
/// </summary>
public class TreeDataTraversalHelper
{
    public T FindItemInTree<T>(IEnumerable root, Predicate<T> itemMatch, ref Stack path)
    {
        foreach (var item in root)
        {
            if (item is T asT)
            {
                if (itemMatch(asT))
                {
                    // The path is filled from the match upwards, so the root-level item ends up on
                    // top of the stack.
                    path.Push(asT);
                    return asT;
                }
            }

            foreach (var prop in item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (prop.PropertyType.IsEnumerable() != true) continue;
                // Strings and other enumerable values are searched too. Cyclic object graphs are
                // not guarded against.
                if (prop.GetValue(item, null) is not IEnumerable subRoot) continue;
                var depth = path.Count;
                var foundItem = this.FindItemInTree(subRoot, itemMatch, ref path);
                // Only a match pushes onto the path, so an unchanged path means not found; a null
                // test would never fail for value types.
                if (path.Count == depth) continue;
                path.Push(item);
                return foundItem;
            }
        }
        return default;
    }
}
