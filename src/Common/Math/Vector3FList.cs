using System;

namespace Common.Math
{
	/// <summary>
	/// 三次元ベクトルリスト
	/// 
	/// オフラインでのコードリスト作成を考慮し、二次元リスト作成も行うようにしたほうがいいかもしれません。
	/// </summary>
	public class Vector3FList
	{
		/// <summary>
		/// The vector list.
		/// </summary>
		Vector3F[] vectorList;

		/// <summary>
		/// The length.
		/// </summary>
		float length;
		float[] distances;

		/// <summary>
		/// Initializes a new instance of the <see cref="Common.Math.Vector3FList"/> class.
		/// </summary>
		/// <param name='vectorList'>
		/// Vector list.
		/// </param>
		public Vector3FList( Vector3F[] vectorList )
		{
			VectorList = vectorList;
			Length = 0.0f;
			// Needs at least one point; one point gives an empty segment table.
			distances = new float[vectorList.Length - 1];
			for( int i = 0; i < vectorList.Length - 1; i++ )
			{
				float distance = DistanceMethods3D.Distance( vectorList[i], vectorList[i + 1] );
				Length += distance;
				distances[i] = distance;
			}
		}

		/// <summary>
		/// Gets the list of waypoints.
		/// </summary>
		/// <value> The list of waypoints
		/// </value>
		public Vector3F[] VectorList
		{
			get
			{
				return vectorList;
			}
			private set
			{
				vectorList = value;
			}
		}

		/// <summary>
		/// Gets the length.
		/// </summary>
		/// <value> The length.
		/// </value>
		public float Length
		{
			get
			{
				return length;
			}
			private set
			{
				length = value;
			}
		}

		/// <summary>
		/// 从头开始等比例获取坐标
		/// Gets the pos.
		/// </summary>
		/// <returns>
		/// The pos.
		/// </returns>
		/// <param name='per'>
		/// 1 以内正数
		/// </param>
		public Vector3F CalcLinerPos( float per )
		{
			// Clamped to 0..1, e.g. 1.5 acts as 1.
			float p = System.Math.Min( System.Math.Max( per, 0f ), 1f );
			var length = p * Length;

			float toCalc = 0;

			for( int i = 0; i < distances.Length; i++ )
			{
				// Finds the segment holding the distance, e.g. segments 2 and 3 with p 0.5 of 5
				// gives 2.5, so segment 1 at 0.5/3 of its way.
				if( length < toCalc + distances[i] )
				{
					// Interpolate between i and i + 1

					Vector3F w1 = VectorList[i];
					Vector3F w2 = VectorList[i + 1];

					float remainder = ( length - toCalc ) / distances[i];

					return w1 + ( w2 - w1 ) * remainder;
				}

				toCalc += distances[i];
			}

			// Reached at p = 1 or when all segments are zero length.
			return VectorList[VectorList.Length - 1];
		}

		/// <summary>
		/// Gets the direction.
		/// </summary>
		/// <returns>The direction.</returns>
		/// <param name="per"> 1 以内正数</param>
		public Vector3F CalcLinerDirection( float per )
		{
			float p = System.Math.Min( System.Math.Max( per, 0f ), 1f );
			var length = p * Length;

			float toCalc = 0;

			for( int i = 0; i < distances.Length; i++ )
			{
				if( length < toCalc + distances[i] )
				{

					// Interpolate between i and i + 1
					Vector3F w1 = VectorList[i];
					Vector3F w2 = VectorList[i + 1];
					// Unnormalized segment vector.
					return w2 - w1;
				}

				toCalc += distances[i];
			}

			// Needs at least two points here.
			return VectorList[VectorList.Length - 1] - VectorList[VectorList.Length - 2];
		}

	}
}
