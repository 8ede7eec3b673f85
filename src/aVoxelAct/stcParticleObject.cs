/*
 * One particle's simulation state stored in a struct that also serves as a GPU vertex. setPar
 * seeds position, velocity, color, fade rate, gravity and a random rotation. Each updatePar call
 * advances the particle one step and reports whether it is still visible.
 */
using System.Runtime.InteropServices;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;


using cyviLix;

namespace aVoxelAct {
    /// <summary>
    /// The vertex declaration maps the first 48 bytes as three Vector4 texture coordinates:
    /// position plus scale, color, and rotation axis plus angle. The stride is the whole struct, so
    /// velocity, rotation speed, fade rate and gravity ride along unmapped. This depends on the
    /// sequential field layout matching those offsets.
    /// </summary>
    public struct stcParticleObject : IVertexType {
        public Vector3 m_sPosition_gpu;  // [world_pos]
        public float m_f32Scale_gpu;
        public Vector4 m_sColor_gpu;
        public Vector3 m_sRotateAxis_gpu;  //　回転軸
        public float m_f32Rotation_gpu;  // localのrot
        public Vector3 m_sVelocity;
        public float m_f32RotationSpeed;
        // timeK = minuscolor.a / total time[sec]
        public float m_f32TimeK;
        public float m_f32G;
        // GPU用頂点引っ張り出し宣言
        public static readonly VertexDeclaration VertexDecl = new VertexDeclaration(

            Marshal.SizeOf(typeof(stcParticleObject)),
            new VertexElement(0, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement(4 * 4, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 1),
            new VertexElement(4 * 8, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 2)
        );

        /// <summary>
        /// Zeroing alpha makes the next updatePar return false, since 0 minus 0 is not above zero.
        /// </summary>
        public void resetPar() {
            m_f32TimeK = 0;
            m_sColor_gpu.W = 0;
        }

        public void setPar(
            ref Vector3 rsPosition, ref Vector3 rsVelocity, ref Vector4 rsColor, float f32TimeK, float f32G
        ) {
            // link
            m_sPosition_gpu = rsPosition;
            m_sVelocity = rsVelocity;
            m_sColor_gpu = rsColor;
            m_f32TimeK = f32TimeK;
            m_f32G = f32G;

            // scale
            m_f32Scale_gpu = 1.5f;

            // rotation
            {
                float yaw = cyviLix.clskMath.frand() * MathHelper.TwoPi;
                float pitch = cyviLix.clskMath.frand() * MathHelper.TwoPi;
                // Rotating UnitX by a pure rotation keeps it unit length, giving a random spin
                // axis.
                m_sRotateAxis_gpu = Vector3.Transform(Vector3.UnitX, Matrix.CreateFromYawPitchRoll(yaw, 0, pitch));
                m_f32Rotation_gpu = cyviLix.clskMath.frand() * MathHelper.TwoPi;
                m_f32RotationSpeed = cyviLix.clskMath.frand() * MathHelper.Pi;
            }
        }

        /// <summary>
        /// Simple per-call Euler integration: gravity is added to the Y velocity and the velocity
        /// to the position, with no elapsed-time scaling. The return value is true while alpha
        /// stays above zero.
        /// </summary>
        public bool updatePar() {
            m_sVelocity.Y += m_f32G;  /* gravity */
            m_sPosition_gpu += m_sVelocity;
            m_f32Rotation_gpu = cyviLix.clskMath.NormalizeRotation(m_f32Rotation_gpu + m_f32RotationSpeed);
            m_sColor_gpu.W -= m_f32TimeK;
            return (0 < m_sColor_gpu.W);
        }

        public VertexDeclaration VertexDeclaration {
            get {
                return VertexDecl;
            }
        }
    }
}
