///============================================================================
/// カメラ
///============================================================================
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace cyviLix
{
/// <summary>
/// Holds projection matrices built once from the viewport, plus a view matrix that is recomputed on
/// each update as position and target ease toward their destinations.
/// </summary>
public class clskCamera
{
	///========================================================
	/// シングルトン
	///========================================================
	private static clskCamera tSingletonInstance = null;
	public static clskCamera RS()
	{
		clskMisc.SUPER_ASSERT( tSingletonInstance != null, 0x54124587u, "... not exsit Singleton" );
		return tSingletonInstance;
	}

	///========================================================
	/// init
	///========================================================
	public clskCamera( float f32NearI, float f32FarI )
	{
		// The latest instance replaces any earlier one, with no assertion.
		tSingletonInstance = this;
		
		m_f32ClipNear = f32NearI;
		m_f32ClipFar = f32FarI;

		// Both projections use the viewport as it is at this moment. A later viewport or
		// resolution change is not reflected until a new camera is built.
		GraphicsDevice cGraphicsDevice = clskSys.RS().cGraphicsDevice;

		//--- perspective ---
		m_sPerspectiveMtx = Matrix.CreatePerspectiveFieldOfView(
			clskMath.Deg2Rad(45f)/*水平*/,
			cGraphicsDevice.Viewport.AspectRatio,
			m_f32ClipNear, m_f32ClipFar );

		//--- ortho ---
		Rectangle	sRect = cGraphicsDevice.Viewport.Bounds;
		// Passing Bounds.Bottom as bottom and Bounds.Top as top maps y=0 to the top edge.
		// Orthographic coordinates therefore match screen pixels, with y growing downward.
		m_sOrthoMtx = Matrix.CreateOrthographicOffCenter(
			sRect.Left, sRect.Right,
			sRect.Bottom, sRect.Top,	//DOWNにしないと、反転
			m_f32ClipNear, m_f32ClipFar );

		//--- 目標値 ---
		m_sPositionVec_dest.Z = m_f32DefZ;
	}

	///========================================================
	/// update
	///========================================================
	public virtual void update()
	{
		//--- LinearIpo --------------------
		clskMath.LinearIpoVec( ref m_sTargetVec, ref m_sTargetVec, ref m_sTargetVec_dest, m_f32IpoSpeed );
		// The current vectors are both source and output, so each update continues from the last
		// result toward the destination at m_f32IpoSpeed. update must run every frame for the
		// camera to follow.
		clskMath.LinearIpoVec( ref m_sPositionVec, ref m_sPositionVec, ref m_sPositionVec_dest, m_f32IpoSpeed );
		
		//--- view ---
		m_sViewMtx = Matrix.CreateLookAt(
	        m_sPositionVec,	//positionvec,
	        m_sTargetVec,		//cameraTarget,
	        Vector3.Up );
		// The combined view-projection matrices are cached for drawing code and are only as fresh
		// as the last update.
		m_sViewPersMtx = m_sViewMtx * m_sPerspectiveMtx;
		m_sViewOrthoMtx = m_sViewMtx * m_sOrthoMtx;
	}

	///========================================================
	/// プロパティ
	///========================================================
	public Matrix sPerspectiveMtx {
		get {
			return m_sPerspectiveMtx;
		}
	}
	public Matrix sOrthoMtx {
		get {
			return m_sOrthoMtx;
		}
	}
	public Matrix sViewMtx {
		get {
			return m_sViewMtx;
		}
	}
	public Matrix sViewOrthoMtx {
		get {
			return m_sViewOrthoMtx;
		}
	}
	public Vector3 sTargetVec {
		get {
			return m_sTargetVec;
		}
		set {
			m_sTargetVec = value;
		}
	}
	/// <summary>
	/// Setting the current position makes the camera jump, but the next update pulls it back toward
	/// sPositionVec_dest unless that is set too.
	/// </summary>
	public Vector3 sPositionVec {
		get {
			return m_sPositionVec;
		}
		set {
			m_sPositionVec = value;
		}
	}
	/// <summary>
	/// Vector3 is a struct, so changing Y through sPositionVec would only edit a copy. This
	/// property writes the field's Y directly.
	/// </summary>
	public float sPositionVec_Y {
		get {
			return m_sPositionVec.Y;
		}
		set {
			m_sPositionVec.Y = value;
		}
	}
	
	public Vector3 sTargetVec_dest {
		get {
			return m_sTargetVec_dest;
		}
		set {
			m_sTargetVec_dest = value;
		}
	}
	public Vector3 sPositionVec_dest {
		get {
			return m_sPositionVec_dest;
		}
		set {
			m_sPositionVec_dest = value;
		}
	}
	public float sPositionVec_dest_Y {
		get {
			return m_sPositionVec_dest.Y;
		}
		set {
			m_sPositionVec_dest.Y = value;
		}
	}
	public float f32IpoSpeed {
		get {
			return m_f32IpoSpeed;
		}
		set {
			m_f32IpoSpeed = value;
		}
	}
	public float f32ClipNear{
		get {
			return m_f32ClipNear;
		}
	}
	public float f32ClipFar{
		get {
			return m_f32ClipFar;
		}
	}
	public float f32DefZ{
		get {
			return m_f32DefZ;
		}
		set {
			m_f32DefZ = value;
		}
	}

	///========================================================
	/// プライベート変数
	///========================================================
	protected float m_f32ClipNear;
	protected float m_f32ClipFar;
	protected Matrix m_sPerspectiveMtx = Matrix.Identity;
	protected Matrix m_sOrthoMtx = Matrix.Identity;
	protected Matrix m_sViewMtx = Matrix.Identity;
	/// <summary>
	/// Unlike the other matrices, this one is a public field with no property.
	/// </summary>
	public Matrix m_sViewPersMtx = Matrix.Identity;
	protected Matrix m_sViewOrthoMtx = Matrix.Identity;
	protected Vector3 m_sTargetVec = new Vector3(0, 0, 0);
	protected Vector3 m_sPositionVec = new Vector3(0, 0, 500);
	protected Vector3 m_sTargetVec_dest = Vector3.Zero;
	protected Vector3 m_sPositionVec_dest = new Vector3(0, 0, 500);
	/// <summary>
	/// Read only in the constructor, to seed the destination Z. Setting f32DefZ later does not move
	/// the camera.
	/// </summary>
	protected float m_f32DefZ = 500;
	protected float m_f32IpoSpeed = 1;

}
}
