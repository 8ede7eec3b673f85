/*
 * Static helpers for angles, interpolation and random numbers shared across the game, plus
 * precomputed π multiples. The angle helpers turn a vector into a whole-degree heading, and the
 * Euler interpolators blend two angles the short way around the circle. A single shared Random
 * instance backs every rand and frand call.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace cyviLix
{
	public class clskMath
	{
		/// <summary>
		/// Takes the game but keeps nothing; every member is static.
		/// </summary>
		public clskMath( Game cGameI )
		{
		}

		public static float Deg2Rad( float f32I ){ return MathHelper.ToRadians( f32I ); }
		public static float Rad2Deg( float f32I ){ return MathHelper.ToDegrees( f32I ); }

		//２次元ベクトルでまわげんどを計算する
		public static float Vec2Rad( ref Vector2 rsPos )
		{
		
			// Converts the already rounded degree value, so the result moves in 1° steps.
			return MathHelper.ToRadians( Vec2Deg( ref rsPos ) );
		}

		//２次元ベクトルでまわげんどを計算する
		public static float Vec2Deg( ref Vector2 rsPos )
		{
			double f32Rad;

			{
				// A zero vector makes the division below 0/0, giving NaN instead of an angle.
				double f32Hyp = Math.Sqrt( rsPos.X * rsPos.X + rsPos.Y * rsPos.Y );

				f32Rad = 	Math.Acos( rsPos.X / f32Hyp );
				f32Rad = f32Rad / MathHelper.Pi * 180;
				//<<何故か計算がおかしかったので強引に修正
				if( rsPos.Y < 0 ){
					// acos alone only gives 0..180; mirroring for negative Y covers the full
					// circle, e.g. (0,-1) gives 90 then 270.
					f32Rad = 360-f32Rad;
				}

			}

			int s32Deg;

			{
				// Rounds half up to an integer degree; values just under 360 round to 360.
				s32Deg = (int)Math.Floor( f32Rad );
				f32Rad -= s32Deg;
				if( 0.5 <= f32Rad ) ++ s32Deg;
			}

			return ( s32Deg );
		}

		public static float Vec3Rad_XY( ref Vector3 rsPos )
		{
			return MathHelper.ToRadians( Vec3Deg_XY( ref rsPos ) );
		}
		/// <summary>
		/// Same heading calculation as Vec2Deg using only X and Y, ignoring Z.
		/// </summary>
		public static float Vec3Deg_XY( ref Vector3 rsPos )
		{
			double f32Rad;

			{
				double f32Hyp = Math.Sqrt( rsPos.X * rsPos.X + rsPos.Y * rsPos.Y );

				f32Rad = 	Math.Acos( rsPos.X / f32Hyp );
				f32Rad = f32Rad / MathHelper.Pi * 180;
				//<<何故か計算がおかしかったので強引に修正
				if( rsPos.Y < 0 ){
					f32Rad = 360-f32Rad;
				}
				
			}

			int s32Deg;

			{
				s32Deg = (int)Math.Floor( f32Rad );
				f32Rad -= s32Deg;
				if( 0.5 <= f32Rad ) ++ s32Deg;
			}

			return ( s32Deg );
		}

		//	線形補間
		public static float LinearIpo( float f32StartI, float f32EndI, float f32tI )
		{
			return ( ( f32StartI ) * ( 1.0f - ( f32tI ) ) + ( f32EndI ) * ( f32tI ) );
		}

		public static float LinearIpoEulerDeg( float f32StartI, float f32EndI, float f32tI )
		{
			//	一応正規化・・
			float f32StartI_bak = f32StartI;
			// One 360 step only, so inputs must lie within -360..720; the upper check reads the
			// backup so a raised negative value is not lowered again.
			if( f32StartI < 0.0f ){
			f32StartI += 360.0f;
			}
			if( 360.0f < f32StartI_bak ){
			f32StartI -= 360.0f;
			}

			float f32EndI_bak = f32EndI;
			if( f32EndI < 0.0f ){
			f32EndI += 360.0f;
			}
			if( 360.0f < f32EndI_bak ){
			f32EndI -= 360.0f;
			}

			//	現在値から次の値に変更する時の差分を取得する
			float f32Value = f32StartI - f32EndI;

			//	所、差分が 180度を超えているかどうか判別する
			if( f32Value > 180 ){
				f32StartI -= 360.0f;
			}else if( f32Value < -180 ){
				f32EndI -= 360.0f;
			}

			//	線形補間で補間値を求める
			float f32DestI = f32EndI * f32tI + f32StartI * ( 1.0f - f32tI );

			//	補間値が負にならないように修正する
			if( f32DestI < 0 ) f32DestI += 360.0f;

			return f32DestI;
		}
		/// <summary>
		/// Same as LinearIpoEulerDeg after converting both inputs to degrees, with the result
		/// converted back to radians.
		/// </summary>
		public static float LinearIpoEulerRad( float f32StartI, float f32EndI, float f32tI )
		{
			//	一応正規化・・
			f32StartI = Rad2Deg( f32StartI );
			f32EndI = Rad2Deg( f32EndI );

			float f32StartI_bak = f32StartI;
			if( f32StartI < 0.0f ){
			f32StartI += 360.0f;
			}
			if( 360.0f < f32StartI_bak ){
			f32StartI -= 360.0f;
			}

			float f32EndI_bak = f32EndI;
			if( f32EndI < 0.0f ){
			f32EndI += 360.0f;
			}
			if( 360.0f < f32EndI_bak ){
			f32EndI -= 360.0f;
			}

			//	現在値から次の値に変更する時の差分を取得する
			float f32Value = f32StartI - f32EndI;

			//	所、差分が 180度を超えているかどうか判別する
			if( f32Value > 180 ){
				f32StartI -= 360.0f;
			}else if( f32Value < -180 ){
				f32EndI -= 360.0f;
			}

			//	線形補間で補間値を求める
			float f32DestI = f32EndI * f32tI + f32StartI * ( 1.0f - f32tI );

			//	補間値が負にならないように修正する
			if( f32DestI < 0 ) f32DestI += 360.0f;

			return MathHelper.ToRadians( f32DestI );
		}

		public static void LinearIpoVec(	ref Vector3 osDestVec3I,
											ref Vector3 rsStartVec3I,
											ref Vector3 rsEndVec3I,
											float f32tI )
		{
			osDestVec3I.X = LinearIpo( rsStartVec3I.X, rsEndVec3I.X, f32tI );
			osDestVec3I.Y = LinearIpo( rsStartVec3I.Y, rsEndVec3I.Y, f32tI );
			osDestVec3I.Z = LinearIpo( rsStartVec3I.Z, rsEndVec3I.Z, f32tI );
		}

		public static void LinearIpoColor3(		ref Color osDestI,
												ref Color rsStartI,
												ref Color rsEndI,
												float f32tI )
		{
			// The byte cast drops fractions; t within 0..1 keeps results within 0..255, and alpha
			// is left unchanged.
			osDestI.R = (byte)LinearIpo( rsStartI.R, rsEndI.R, f32tI );
			osDestI.G = (byte)LinearIpo( rsStartI.G, rsEndI.G, f32tI );
			osDestI.B = (byte)LinearIpo( rsStartI.B, rsEndI.B, f32tI );
		}
		public static void LinearIpoColor4(		ref Color osDestI,
												ref Color rsStartI,
												ref Color rsEndI,
												float f32tI )
		{
			osDestI.R = (byte)LinearIpo( rsStartI.R, rsEndI.R, f32tI );
			osDestI.G = (byte)LinearIpo( rsStartI.G, rsEndI.G, f32tI );
			osDestI.B = (byte)LinearIpo( rsStartI.B, rsEndI.B, f32tI );
			osDestI.A = (byte)LinearIpo( rsStartI.A, rsEndI.A, f32tI );
		}

		//	角度調整
		public static float NormalizeRotation( float value )
		{
			while( value < 0 ){
				value += MathHelper.TwoPi;
			}
			while( value > MathHelper.TwoPi ){
				value -= MathHelper.TwoPi;
			}
			return value;
		}

		/// <summary>
		/// One generator shared by every caller, so all random calls draw from the same sequence.
		/// </summary>
		static private Random m_cRandom = new System.Random();
		static public int rand(){ return m_cRandom.Next(); }
		static public int rand( int s32MaxI ){ return m_cRandom.Next( s32MaxI ); }
		/// <summary>
		/// Next excludes the upper bound, so the result is in min..max-1.
		/// </summary>
		static public int rand( int s32MinI, int s32MaxI ){ return m_cRandom.Next( s32MinI, s32MaxI ); }
		//マイナス絶対値から絶対値までを返す
		static public int randPM( int s32MaxI ){ return ( m_cRandom.Next() % ( (s32MaxI<<1) +1 ) ) - s32MaxI; }

		static public float frand(){ return (float)m_cRandom.NextDouble(); }
		static public float frand( float f32MaxI ){ return frand() * f32MaxI; }
		static public float frand( float f32MinI, float f32MaxI ){ return frand() * ( f32MaxI - f32MinI ) + f32MinI; }
		/// <summary>
		/// Range is from -(max+0.0001) up to just under max-0.0001.
		/// </summary>
		static public float frandPM( float f32MaxI ){ return frand() * ( f32MaxI * 2 ) - ( f32MaxI+0.0001f ); }

		static public Vector3 m_sZeroVec3 = new Vector3(0,0,0);
		static public Vector2 m_sZeroVec2 = new Vector2(0,0);

		public static float PI = (float)(1.0 * Math.PI);
		public static float PI_DIV2 = (float)(0.5 * Math.PI);
		public static float PI_DIV4 = (float)(0.25 * Math.PI);
		public static float PI_DIV8 = (float)(0.125 * Math.PI);
		public static float PI_2 = (float)(2.0 * Math.PI);
		public static float PI_4 = (float)(4.0 * Math.PI);
		public static float PI_8 = (float)(8.0 * Math.PI);
		/// <summary>
		/// The DIV-suffixed constants are reciprocals scaled by the leading number, e.g. PI_2DIV is
		/// 2/π.
		/// </summary>
		public static float PI_1DIV = (float)(1.0 / Math.PI);
		public static float PI_2DIV = (float)(2.0 / Math.PI);
		public static float PI_4DIV = (float)(4.0 / Math.PI);
		public static float PI_8DIV = (float)(8.0 / Math.PI);
		public static float rad_0 = 0.0f;
		public static float rad_90 = (float)(0.5 * Math.PI);
		public static float rad_180 = (float)(1.0 * Math.PI);
		public static float rad_270 = (float)(1.5 * Math.PI);
	};
}
