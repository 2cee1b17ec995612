using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Looks for an order that takes every line once, each line adjacent to the one before, by
/// depth-first search with backtracking from each start line, and logs it.
/// </summary>
public class EulerCycle3
{
	// The order found; empty when there is none.
	public List<int> order = new List<int>();

	private List<List<int>> adjacency;
	private bool[] visited;
	private int lineCount;

	public EulerCycle3(List<List<int>> adjacency, int lineCount)
	{
		this.adjacency = adjacency;
		this.lineCount = lineCount;
		visited = new bool[lineCount];

		bool found = false;
		for (int start = 0; start < lineCount && !found; start++)
		{
			found = Visit(start);
		}

		string log = "**** solve list ****\n";
		if (found)
		{
			log += string.Join(",", order);
		}
		else
		{
			log += "no solve";
		}
		Debug.LogError(log);
	}

	private bool Visit(int line)
	{
		visited[line] = true;
		order.Add(line);

		if (order.Count == lineCount)
		{
			return true;
		}
		foreach (int next in adjacency[line])
		{
			if (!visited[next] && Visit(next))
			{
				return true;
			}
		}

		visited[line] = false;
		order.RemoveAt(order.Count - 1);
		return false;
	}
}
