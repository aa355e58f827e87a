using System.Collections.Generic;
using UnityEngine;

namespace LoF
{
	public static class scr_WorkManager
	{
		/// <summary>
		/// Draws an index with a chance proportional to its ticket count: {1, 3} gives index 1
		/// three times out of four. With no ticket at all, every index is equally likely.
		/// </summary>
		public static int WeightedProbability(int[] tickets)
		{
			int total = 0;
			for (int i = 0; i < tickets.Length; i++)
				total += Mathf.Max(0, tickets[i]);

			if (total <= 0)
				return Random.Range(0, tickets.Length);

			int draw = Random.Range(0, total);
			for (int i = 0; i < tickets.Length; i++)
			{
				draw -= Mathf.Max(0, tickets[i]);
				if (draw < 0)
					return i;
			}
			return tickets.Length - 1;
		}

		/// <summary>
		/// Draws a row of a table, each row's ticket count being the value in the given column.
		/// </summary>
		public static int WeightedProbability(List<int[]> table, int ticketColumn)
		{
			int[] tickets = new int[table.Count];
			for (int i = 0; i < table.Count; i++)
				tickets[i] = table[i][ticketColumn];
			return WeightedProbability(tickets);
		}
	}
}
