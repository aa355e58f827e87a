// Stand-in for NGUI: BetterList<T>, a growable list that exposes its buffer and size.
using System;
using System.Collections.Generic;

public class BetterList<T>
{
	public T[] buffer;
	public int size;

	public T this[int i]
	{
		// Both accessors throw for an index outside 0 to size - 1 here, unlike NGUI, whose indexer
		// uses the buffer unchecked.
		get { if (i < 0 || i >= size) throw new ArgumentOutOfRangeException("i"); return buffer[i]; }
		set { if (i < 0 || i >= size) throw new ArgumentOutOfRangeException("i"); buffer[i] = value; }
	}

	public void Add(T item)
	{
		if (buffer == null || size == buffer.Length) Array.Resize(ref buffer, size == 0 ? 8 : size * 2);
		buffer[size++] = item;
	}

	public bool Remove(T item)
	{
		int i = IndexOf(item);
		if (i < 0) return false;
		RemoveAt(i);
		return true;
	}

	public void RemoveAt(int index)
	{
		if (index < 0 || index >= size) return;
		size--;
		Array.Copy(buffer, index + 1, buffer, index, size - index);
		buffer[size] = default(T);
	}

	public bool Contains(T item) { return IndexOf(item) >= 0; }

	public int IndexOf(T item)
	{
		EqualityComparer<T> eq = EqualityComparer<T>.Default;
		for (int i = 0; i < size; i++) if (eq.Equals(buffer[i], item)) return i;
		return -1;
	}
}
