/*
 * Maps each int key to a list of values, creating the list on the first add.
 */
using System.Collections.Generic;

internal class MultiValueMap<TValue> : Dictionary<int, List<TValue>>
{
	public void AddItem(int Index, TValue Instance)
	{
		if (!ContainsKey(Index))
		{
			List<TValue> list = new List<TValue>();
			list.Add(Instance);
			Add(Index, list);
		}
		else
		{
			base[Index].Add(Instance);
		}
	}

	/// <summary>
	/// Removes one matching value and leaves an emptied list in place. A missing key calls
	/// AssertHelper.Assert(false) instead.
	/// </summary>
	public void RemoveItem(int Index, TValue Instance)
	{
		if (!ContainsKey(Index))
		{
			AssertHelper.Assert(false);
		}
		else
		{
			base[Index].Remove(Instance);
		}
	}

	public void Move(int from, int to, TValue value)
	{
		RemoveItem(from, value);
		AddItem(to, value);
	}
}
