namespace Lorsavo.LorveVio.Experience.Curves
{
	/// <summary>
	/// An anchor of a curve with the inner points before (Previous) and after (Next) it.
	/// </summary>
	public interface IControlPoint<T> where T : ICurvePoint
	{
		T Current { get; }

		T[] Previous { get; }

		T[] Next { get; }
	}
}
