/*
 * Serializable class wrapping a single array of int indexes.
 */
using System;

[Serializable]
public class ArrayIndexes {
    public int[] indexes;
}
