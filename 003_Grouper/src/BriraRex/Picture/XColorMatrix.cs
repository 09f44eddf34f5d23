using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace BriraRex.Picture
{
	/// <summary>
	/// A 5x5 colour matrix that colour operations are multiplied into, in the order given (GDI+
	/// convention: a colour is a row vector, so Prepend applies the new operation first).
	/// </summary>
	public class XColorMatrix
	{
		// luminance weights for linear RGB
		private const float kLUM_R = 0.3086f;
		private const float kLUM_G = 0.6094f;
		private const float kLUM_B = 0.0820f;

		private float[,] m = new float[5, 5];

		public XColorMatrix()
		{
			for (int i = 0; i < 5; i++)
			{
				m[i, i] = 1.0f;
			}
		}

		/// <summary>
		/// The matrix as GDI+ takes it.
		/// </summary>
		public ColorMatrix ColorMatrix
		{
			get
			{
				float[][] rows = new float[5][];
				for (int i = 0; i < 5; i++)
				{
					rows[i] = new float[5];
					for (int j = 0; j < 5; j++)
					{
						rows[i][j] = m[i, j];
					}
				}
				return new ColorMatrix(rows);
			}
		}

		/// <summary>
		/// Saturation 0 gives gray, 1 leaves the colours, above 1 makes them stronger.
		/// </summary>
		public void SetSaturation(float saturation, MatrixOrder order)
		{
			float s = saturation;
			float r = (1.0f - s) * kLUM_R;
			float g = (1.0f - s) * kLUM_G;
			float b = (1.0f - s) * kLUM_B;

			float[,] sat = new float[5, 5]
			{
				{ r + s, r,     r,     0, 0 },
				{ g,     g + s, g,     0, 0 },
				{ b,     b,     b + s, 0, 0 },
				{ 0,     0,     0,     1, 0 },
				{ 0,     0,     0,     0, 1 }
			};

			Multiply(sat, order);
		}

		private void Multiply(float[,] op, MatrixOrder order)
		{
			float[,] a = (order == MatrixOrder.Prepend) ? op : m;
			float[,] b = (order == MatrixOrder.Prepend) ? m : op;
			float[,] result = new float[5, 5];

			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 5; j++)
				{
					float sum = 0;
					for (int k = 0; k < 5; k++)
					{
						sum += a[i, k] * b[k, j];
					}
					result[i, j] = sum;
				}
			}
			m = result;
		}
	}
}
