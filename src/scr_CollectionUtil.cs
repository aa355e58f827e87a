/*
 * Extension methods that return one uniformly random element of a string, int or float list, plus
 * an int comparer that reverses the default order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class CollectionUtil {
	public static string GetRandom(this IList<string> collection)
	{
		// The int Random.Range excludes its upper bound, so indices run from 0 to Count-1; an
		// empty list makes index 0 out of range.
		return collection[UnityEngine.Random.Range(0, collection.Count)];
	}
	public static int GetRandom(this IList<int> collection)
	{
		return collection[UnityEngine.Random.Range(0, collection.Count)];
	}
	public static float GetRandom(this IList<float> collection)
	{
		return collection[UnityEngine.Random.Range(0, collection.Count)];
	}
}
class DescendedIntComparer : IComparer<int> {
	public int Compare(int x, int y) {
		var c = Comparer<int>.Default.Compare(x,y);
		// Negating the default result sorts in descending order: Compare(3, 5) gives 1, so 5 comes
		// before 3.
		return -c;
	}
}
