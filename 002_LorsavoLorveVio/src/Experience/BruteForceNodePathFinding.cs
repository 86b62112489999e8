/*
 * Finds routes between integer node ids in a directed graph whose edges carry a time cost. Edges
 * live in one flat list with at most one entry per ordered pair, so every lookup is a linear scan.
 * GetPaths does a depth-first search that lists every path which never repeats a node.
 * GetShortestPath then scores each of those paths by its summed edge times and picks the cheapest
 * one. Test rebuilds the graph and logs the results.
 */
using System;
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.Utils.Extensions;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience
{
	public class BruteForceNodePathFinding : INodePathFinding
	{
		/// <summary>
		/// One directed edge; time is left mutable so SetConnection can update an existing edge in
		/// place instead of adding a duplicate.
		/// </summary>
		private class Connection
		{
			public readonly int idFrom;
			public readonly int idTo;
			public float time;

			public Connection(int idFrom, int idTo, float time)
			{
				this.idFrom = idFrom;
				this.idTo = idTo;
				this.time = time;
			}
		}
		
		private List<Connection> listConnections = new List<Connection>();
		
		public void Clear()
		{
			listConnections.Clear();	
		}

		/// <summary>
		/// Upserts: the lookup keeps each (idFrom, idTo) pair unique, and the reverse direction is
		/// a separate edge.
		/// </summary>
		public void SetConnection(int idFrom, int idTo, float time)
		{
			Connection connection = GetConnection(idFrom, idTo);
			if (connection == null)
			{
				listConnections.Add(new Connection(idFrom, idTo, time));
			}
			else
			{
				connection.time = time;
			}
		}
		
		public float GetConnectionTime(int fromID, int toID)
		{
			Connection connection = GetConnection(fromID, toID);
			if (connection != null)
			{
				return connection.time;
			}

			// -1 marks a missing edge, so callers must not treat it as a real cost.
			return -1;
		}

		public void ClearConnection(int idFrom, int idTo)
		{
			Connection connection = GetConnection(idFrom, idTo);
			if (connection != null)
			{
				listConnections.Remove(connection);
			}
		}
		
		public bool HasConnection(int idFrom, int idTo)
		{
			Connection connection = GetConnection(idFrom, idTo);
			return connection != null;
		}
		
		/// <summary>
		/// Linear search returning the first match, or null; uniqueness comes from SetConnection.
		/// </summary>
		private Connection GetConnection(int idFrom, int idTo)
		{
			foreach (Connection _connection in listConnections)
			{
				if (_connection.idFrom == idFrom && _connection.idTo == idTo)
				{
					return _connection;
				}
			}

			return null;
		}

		private List<int> GetNodesOut(int state)
		{
			List<int> list = new List<int>();
			foreach (Connection _connection in listConnections)
			{
				if (_connection.idFrom == state)
				{
					list.Add(_connection.idTo);
				}
			}
			return list;
		}

		private List<int> GetNodesIn(int state)
		{
			List<int> list = new List<int>();
			foreach (Connection _connection in listConnections)
			{
				if (_connection.idTo == state)
				{
					list.Add(_connection.idFrom);
				}
			}
			return list;
		}

		public List<List<int>> GetPaths(int idFrom, int idTo)
		{
			return GetPaths(idFrom, idTo, new List<int>(), new List<int>());
		}

		/// <summary>
		/// find all paths between two nodes.
		/// </summary>
		private List<List<int>> GetPaths(int idFrom, int idTo, List<int> usedList, List<int> currentList)
		{
			// usedList holds the nodes on the current route except the target; currentList is the
			// route itself, shared across recursion and restored before returning.
			List<List<int>> listFoundPath = new List<List<int>>();

			currentList.Add(idFrom);
			if (idFrom != idTo)
			{
				usedList.Add(idFrom);
			}
			
			// Reaching the target ends this branch, so the target is never expanded and needs no
			// entry in usedList; a call with idFrom == idTo yields the single path [idFrom].
			if (idFrom == idTo) 
			{
				listFoundPath.Add(new List<int>(currentList));
			}
			else
			{
				List<int> nodes = GetNodesOut(idFrom);
				foreach (int toID in nodes)
				{
					if (!usedList.Contains(toID)) // neva use the same node twice in one path.
					{
						listFoundPath.AddRange(GetPaths(toID, idTo, usedList, currentList));
					}
				}
			}
			if (idFrom != idTo)
			{
				// Undo both pushes so sibling branches start from the same route.
				usedList.RemoveAt(usedList.Count - 1);
			}
			currentList.RemoveAt(currentList.Count - 1);
			return listFoundPath;
		}

		/// <summary>
		/// Returns null when no path exists. Single.Epsilon is the smallest positive float, so a
		/// tie means equal times, and a tie goes to the path with fewer nodes.
		/// </summary>
		public List<int> GetShortestPath(int idFrom, int idTo)
		{
			List<List<int>> list = GetPaths(idFrom, idTo);

			if (list.Count > 0)
			{
				int indexFound = 0;
				float bestTime = GetPathTime(list[0]);
				int bestCount = list[0].Count;
				
				for (int index = 1; index < list.Count ; index++)
				{
					float time = GetPathTime(list[index]);
					if (time < bestTime)
					{
						indexFound = index;
						bestTime = time;
						bestCount = list[index].Count;
					}

					// After a strict improvement bestCount already equals this path's count, so
					// this only fires on true ties.
					if (Mathf.Abs(time-bestTime) <= Single.Epsilon && list[index].Count < bestCount) // smaller number of steps
					{
						indexFound = index;
						bestTime = time;
						bestCount = list[index].Count;
					}
				}
				
				return list[indexFound];
			}

			return null;
		}

		private float GetPathTime(List<int> path)
		{
			float time = 0;
			
			// Sums time over each consecutive pair, so a one-node path costs 0.
			for (int index = 0; index < path.Count - 1; index++)
			{
				Connection connection = GetConnection(path[index], path[index + 1]);
				time += connection.time;
			}

			return time;
		}

		public void Test()
		{
			// With edges inserted as 0→1, 1→3, 0→2, 2→3, 0→3, the paths come out as [0,1,3],
			// [0,2,3], [0,3]. All times are 0, so the tie-break picks [0,3]. After the times
			// become 1, the costs are 2, 2 and 1, and [0,3] wins again.
			Clear();
			
			SetConnection(0, 1, 0);
			SetConnection(1, 3, 0);
			
			SetConnection(0, 2, 0);
			SetConnection(2, 3, 0);
			SetConnection(0, 3, 0);

			List<List<int>> listPath = GetPaths(0, 3);
			Debug.Log("Wanted paths 3=" + listPath.Count);

			List<int> path = GetShortestPath(0, 3);
			Debug.Log("Shortest path: items=" + path.Count + " (" + IListExtension.Join(path, ",") + ")");

			SetConnection(0, 1, 1);
			SetConnection(1, 3, 1);
			
			SetConnection(0, 2, 1);
			SetConnection(2, 3, 1);
			SetConnection(0, 3, 1);

			List<int> objPath = GetShortestPath(0, 3);
			Debug.Log("Shortest path: items=" + objPath.Count + " (" + IListExtension.Join(objPath, ",") + ")");
		}
	}
}
