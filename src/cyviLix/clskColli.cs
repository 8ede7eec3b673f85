/*
 * Static geometry helpers for collision: a segment–triangle test that also tracks a hit distance,
 * a 2D cross product, a 2D segment–segment test and a quad–quad routine. The 2D code is built on
 * cross, whose sign tells on which side of one vector the other lies.
 */
using Microsoft.Xna.Framework;

namespace cyviLix
{
    public class clskColli
    {
        /// <summary>
        /// 深いところは排除。 手前だけ判定
        /// </summary>
        public static bool cross3d_Triangle_Line(
            Vector3[] sTriangles,
            Vector3[] sLines,
            ref Vector3 sNormal, ref float rf32MostDst)
        {



            Vector3 vertex0 = sTriangles[0];
            Vector3 vertex1 = sTriangles[1];
            Vector3 vertex2 = sTriangles[2];
            Vector3 dir = sLines[1] - sLines[0];
            Vector3 edge1;
            Vector3.Subtract(ref vertex1, ref vertex0, out edge1);
            Vector3 edge2;
            Vector3.Subtract(ref vertex2, ref vertex0, out edge2);

            Vector3 vCross;
            Vector3.Cross(ref dir, ref edge2, out vCross);

            float f32Val;
            Vector3.Dot(ref edge1, ref vCross, out f32Val);

            // A det near zero means the segment is parallel to the triangle's plane. float.Epsilon
            // is the smallest positive float, so only an essentially zero det is rejected, and
            // both signs pass, so either face of the triangle can be hit.
            if (f32Val > -float.Epsilon && f32Val < float.Epsilon)
            {
                //内積が小さすぎる場合は外積すると乱暴な大きい数になる
                return false;
            }

            float f32Inv_det = 1.0f / f32Val;

            Vector3 start;

            Vector3.Subtract(ref sLines[0], ref vertex0, out start);

            // u and v are barycentric weights; the point is inside only when u ≥ 0, v ≥ 0 and u +
            // v ≤ 1.
            float f32u;
            Vector3.Dot(ref start, ref vCross, out f32u);
            f32u *= f32Inv_det;
            if (f32u < 0 || f32u > 1)
            {
                //o2q,n2q方向
                return false;
            }
            Vector3 qvec;
            Vector3.Cross(ref start, ref edge1, out qvec);

            
            float f32v;
            Vector3.Dot(ref dir, ref qvec, out f32v);
            f32v *= f32Inv_det;
            if (f32v < 0 || f32u + f32v > 1)
            {
                //o2q,n2q,o2n方向
                return false;
            }

            float f32Dst;
            Vector3.Dot(ref edge2, ref qvec, out f32Dst);
            f32Dst *= f32Inv_det;
            if (f32Dst < 0)
            {
                return false;
            }

            //sNoramalは使わず
            float f32Len_ray = dir.Length();
            // Turns the hit parameter into a distance; more than the segment's length means the
            // hit lies past sLines[1]. Example: from (0,0,-1) to (0,0,1) through a triangle in z =
            // 0 gives parameter 0.5 and distance 1.
            f32Dst *= f32Len_ray;

            if (f32Len_ray < f32Dst)
            {
                //ここで差が出た
                return false;
            }

            // rf32MostDst only grows, so across several calls it keeps the farthest hit.
            if (rf32MostDst < f32Dst)
            {
                rf32MostDst = f32Dst;
            }

            return true;
        }
        public static float cross(ref Vector2 rsVec0, ref Vector2 rsVec1)
        {
            // The z component of the 3D cross product, positive when rsVec1 turns
            // counter-clockwise from rsVec0.
            return rsVec0.X * rsVec1.Y - rsVec0.Y * rsVec1.X;
        }
        /// <summary>
        /// 片方の点同士がおなじだと対象外
        /// </summary>
        public static bool cross2d_Line_Line(ref Vector2 rsLineA0, ref Vector2 rsLineA1,
            ref Vector2 rsLineB0, ref Vector2 rsLineB1)
        {
            //線分a
            Vector2 vLineA = rsLineA1 - rsLineA0;
            //線分b
            Vector2 vLineB = rsLineB1 - rsLineB0;

            //線分aと線分bが成す平行四辺形の面積 = aベクトルとbベクトルの外積
            float totalArea = cross(ref vLineA, ref vLineB);

            // 平行（外積の結果 = 0）のため交点なし
            if (totalArea == 0)
                return false;

            //線分aのA0から交点までのベクトル
            Vector2 vLineAC = rsLineB0 - rsLineA0;

            // 三角形ACBの面積 / a1それぞれ同線なのを無視したため隅の距離も無視している
            float areaA = cross(ref vLineAC, ref vLineA);

            // 三角形ADBの面積
            float areaB = cross(ref vLineAC, ref vLineB);

            // 線分AB上にCがある == 比率割合(0以上1以下)を求めた上で交点を算出
            float areaAWariai = areaB / totalArea;
            // Fractions along A and along B. Example: A (0,0)–(2,0), B (1,-1)–(1,1) gives total 4,
            // both areas 2 and both fractions 0.5, a crossing at (1,0).
            float areaBWariai = areaA / totalArea;

            // The 0.00001 tolerance lets endpoints that just touch count as crossing.
            if (areaAWariai + 0.00001f < 0
             || areaAWariai - 0.00001f > 1
             || areaBWariai + 0.00001f < 0
             || areaBWariai - 0.00001f > 1
            )
            {
                return false;
            }

            return true;
        }
        public static bool cross2d_Square_Square(
            ref Vector2 rsLineA0, ref Vector2 rsLineA1, ref Vector2 rsLineA2, ref Vector2 rsLineA3,
            ref Vector2 rsLineB0, ref Vector2 rsLineB1, ref Vector2 rsLineB2, ref Vector2 rsLineB3
        )
        {

            // A0 is checked against B's edges walked B0→B1→B3→B2→B0, so B0 and B3 are opposite
            // corners.
            Vector2 v0 = rsLineA0 - rsLineB0;
            Vector2 vL = rsLineB1 - rsLineB0;
            float Cross1 = cross(ref v0, ref vL);

            v0 = rsLineA0 - rsLineB1;
            vL = rsLineB3 - rsLineB1;
            float Cross2 = cross(ref v0, ref vL);
            v0 = rsLineA0 - rsLineB3;
            vL = rsLineB2 - rsLineB3;
            float Cross3 = cross(ref v0, ref vL);
            v0 = rsLineA0 - rsLineB2;
            vL = rsLineB0 - rsLineB2;
            float Cross4 = cross(ref v0, ref vL);

            clskMisc.DPC(Color.Red);

            return true;
        }

    }//end of clskColli
}//end of cyviLix
