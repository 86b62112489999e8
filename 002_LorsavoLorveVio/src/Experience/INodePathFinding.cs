using System.Collections.Generic;

namespace Lorsavo.LorveVio.Experience
{
	/// <summary>
	/// Finds paths in a graph of nodes joined by directed connections that take a time.
	/// </summary>
	public interface INodePathFinding
	{
		void Clear();

		void SetConnection(int idFrom, int idTo, float time);

		float GetConnectionTime(int fromID, int toID);

		void ClearConnection(int idFrom, int idTo);

		bool HasConnection(int idFrom, int idTo);

		List<List<int>> GetPaths(int idFrom, int idTo);

		List<int> GetShortestPath(int idFrom, int idTo);
	}
}
