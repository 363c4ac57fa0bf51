/*
 * Plain holder for a box's current width, height and alpha, plus icon width and alpha.
 */
namespace HelperClasses
{
	public class BoxDimensions
	{
		public float currentWidth;
		public float currentHeight;
		public float currentAlpha;
		public float iconWidth;
		public float iconAlpha;
		
		public BoxDimensions ()
		{
		}
	}
}
