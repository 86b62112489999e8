namespace Lorsavo.LorveVio.Experience.Curves
{
	/// <summary>
	/// Evaluates a curve segment given by its points at a 0 to 1 parameter, and measures its length.
	/// </summary>
	public interface IInterpolator<T> where T : ICurvePoint
	{
		T Interpolate(T[] points, float t);

		float Length(T[] points);
	}
}
