using System.Collections.Generic;

namespace Lorsavo.LorveVio.Experience.Curves
{
	/// <summary>
	/// Walks a curve in steps of arc length; Current is valid before the first MoveNext.
	/// </summary>
	public interface ICurveEnumerator<T> : IEnumerator<T> where T : ICurvePoint
	{
		bool HasNext();

		bool MoveNext(float dt);

		ICurveEnumerator<T> GetEnumerator();
	}
}
