namespace BriraRex.Picture
{
	/// <summary>
	/// A simple CIELab class for color matching purposes.
	/// </summary>
	public class CIELab
	{
		public double L;
		public double a;
		public double b;
        
		/// <summary>
		/// This only copies the three components; no conversion or range checks.
		/// </summary>
		public CIELab (double CIE_L, double CIE_a, double CIE_b) 
		{
			L = CIE_L;
			a = CIE_a;
			b = CIE_b;
		}
	}
}
