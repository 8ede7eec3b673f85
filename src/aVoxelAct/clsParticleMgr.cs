/*
 * Spawns, advances and draws the game's particle effects through one shared instance. Instanced
 * particles live as structs in a fixed array whose first m_s32ActiveParticleObjects entries are
 * live: add(enmType, ...) builds a burst and passes each particle to addParticleObjects, Update
 * ages them and compacts out the dead ones, and render uploads the live range to a writable vertex
 * buffer and draws one block mesh per particle. A separate pool of 64 clsParticleCore_polygon
 * objects is recycled through a ring search and drawn by render2. The constructor must run before
 * RS is used, and restart empties both pools.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using cyviLix;

namespace aVoxelAct
{
	public class clsParticleMgr : clskLikeTask_GameComponent
	{
		/// <summary>
		/// Selects the burst that add(enmType, ...) builds; TP___MAX only counts the kinds and has
		/// no case there, so passing it spawns nothing.
		/// </summary>
		public enum enmType
		{
			TP___COPY_BROKEN	,
			TP___COPY_GET		,
			TP___SWEAT			,
			TP___BLOOD			,
			TP___JUMP			,
			TP___B_DASH			,
			TP___JET_PACK		,
			TP___BUBBLE			,

			TP___MAX			,

		};
		/// <summary>
		/// Size of the polygon particle pool; it must stay a power of two because the polygon add
		/// wraps its ring index with a mask of MAX_PARTICLES_POLYGON - 1.
		/// </summary>
		public const int MAX_PARTICLES_POLYGON	= 64;

		/// <summary>
		/// Capacity of both the particle struct array and the instance vertex buffer;
		/// addParticleObjects stops accepting particles near this limit.
		/// </summary>
		public const int	MaxGameObjectCount	= 10000;

		/// <summary>
		/// Set by the constructor and returned by RS; creating a second instance would replace it.
		/// </summary>
		private static clsParticleMgr t_cSingletonInstance = null;

		private clskRender3d	m_rcRender3d;
		private Effect			m_rcEffect;
		private clsCamera		m_rcCamera;
		/// <summary>
		/// Ring cursor holding the index of the last polygon particle woken; it starts at -1 so the
		/// first search begins at slot 0.
		/// </summary>
		private int				m_s32Particles_polygon_array = -1;
		private List<clsParticleCore_polygon>	m_cParticleCore_polygon_list	= new List<clsParticleCore_polygon>(MAX_PARTICLES_POLYGON);
		private stcParticleObject[]				m_acParticleObject				= null;
		/// <summary>
		/// Reused on every render: slot 0 holds the block mesh and slot 1 the per-instance particle
		/// data.
		/// </summary>
		private VertexBufferBinding[]			m_vbBindings					= new VertexBufferBinding[2];
		private clsWritableVertexBuffer<stcParticleObject>	m_cDirectMappingInstanceVB;
		/// <summary>
		/// Number of live entries at the front of m_acParticleObject; render uploads and draws
		/// exactly this many.
		/// </summary>
		int			m_s32ActiveParticleObjects;
		
		public int s32ActiveParticleObjects { get { return m_s32ActiveParticleObjects;  } }

		
		/// <summary>
		/// Allocates every pool up front, so adding particles only reuses preallocated slots. It
		/// also registers itself as the singleton that RS returns.
		/// </summary>
		public clsParticleMgr() : base( 99999991 )
		{
			t_cSingletonInstance = this;
			m_rcRender3d		= clskRender3d.RS();
			m_rcEffect			= m_rcSys.cEffect;
			m_rcCamera			= clsCamera.RS();

			int up = ( MAX_PARTICLES_POLYGON );
			for ( int i = 0; i < up; i++ )
			{		
				m_cParticleCore_polygon_list.Add( new clsParticleCore_polygon() );
			}
			m_cDirectMappingInstanceVB			= new clsWritableVertexBuffer<stcParticleObject>( m_rcGraphicsDevice, MaxGameObjectCount );
			
			m_acParticleObject					= new stcParticleObject [ MaxGameObjectCount ];
			m_s32ActiveParticleObjects			= 0;

		}

		public static clsParticleMgr RS()
		{
			// Asserts that the constructor has already run, so RS must not be called before the
			// manager exists.
			clskMisc.SUPER_ASSERT( !( t_cSingletonInstance == null ), 0x12589287 , "not exsit Singleton" );

			return t_cSingletonInstance;
		}


		/// <summary>
		/// Empties both pools: polygon particles go to sleep, every struct slot is reset and the
		/// ring cursor returns to -1.
		/// </summary>
		public void restart()
		{	
			m_s32Particles_polygon_array = -1;
		
			int up = ( MAX_PARTICLES_POLYGON );
			for ( int i = 0; i < up; i++ )		{		m_cParticleCore_polygon_list[i].bWake = false;	}

			up = ( MaxGameObjectCount );
			for ( int i = 0; i < up; i++ )		
			{		
				m_acParticleObject[i].resetPar();
			}
			
			m_s32ActiveParticleObjects			= 0;
	
		}


		/// <summary>
		/// Stores one particle with its lifetime rate scaled by 0.35, so TP___COPY_BROKEN's 0.005
		/// becomes 0.00175. The count grows only while count + 1 stays below MaxGameObjectCount: at
		/// 9998 the particle is stored and the count becomes 9999, and after that every new
		/// particle is dropped silently.
		/// </summary>
		private	void	addParticleObjects
		(
		ref int						rs32AddNo,
		ref Vector3					rsPos,
		ref Vector3					rsVel,
		ref Vector4					rsColor,
		float						f32TimeK,
		float						f32G
		)
		{	
			//	描画上限アリ
			if( m_s32ActiveParticleObjects + 1 < MaxGameObjectCount )
			{
				//	描画し得る上限がまだある
				m_acParticleObject[ m_s32ActiveParticleObjects++ ].setPar( ref rsPos, ref rsVel, ref rsColor, 
																		f32TimeK * 0.35f,
																		f32G );
			}
			
		}
		/// <summary>
		/// Builds one burst of instanced particles at rsPos. Each kind sets its own lifetime rate,
		/// gravity, colour, count and spread, and eDir only biases offsets or velocities. Only the
		/// two block-copy kinds read rcBlocks.
		/// </summary>
		public	void	add( clsParticleMgr.enmType eType,
						ref Vector3	rsPos,
						clsBlocks	rcBlocks,
						clskMisc.enmDir	eDir
						)
		{
			int				s32Add = 0;
			switch( eType )
			{
			case enmType.TP___COPY_BROKEN :
				{
					float f32TimeK = 0.005f;
					float f32G     = -0.0025f;
			
					// Adds a 0.5 push in the direction of eDir; the default branch covers
					// DIR___LEFT and any other direction.
					float	fOfsX = 0.0f;
					float	fOfsY = 0.0f;
					
					switch( eDir )
					{
					case clskMisc.enmDir.DIR___UP		: fOfsY   = +0.50f; break;
					case clskMisc.enmDir.DIR___DOWN		: fOfsY   = -0.50f; break;
					case clskMisc.enmDir.DIR___RIGHT 	: fOfsX   = +0.50f; break;
					default								: fOfsX   = -0.50f; break;
					}
				
					Vector3 vel = new Vector3();
					// Spawns one particle per block, moving outward in proportion to the block's
					// offset. A block at (2, 0, 0) with DIR___UP gets velocity (0.07, 0.5, 0) and
					// starts at rsPos + (2, 0, 0).
					foreach ( clsSetBlock rcSetBlock in rcBlocks.sSetBlockList )
					{
						vel.X = ( rcSetBlock.m_sPos.X * 0.035f ) + fOfsX;
						vel.Y = ( rcSetBlock.m_sPos.Y * 0.035f ) + fOfsY;
						vel.Z = ( rcSetBlock.m_sPos.Z * 0.035f );
						Vector3 sPos = rcSetBlock.m_sPos + rsPos;
						
						addParticleObjects( ref s32Add, ref sPos, ref vel, ref rcSetBlock.m_sColor, f32TimeK,f32G );					
					}

				}
				break;

			case enmType.TP___COPY_GET	:
				{
					float f32TimeK = 0.005f;
					// Uses no gravity and no direction push, so the blocks spread straight outward
					// at 0.03 times their offset.
					float f32G     = -0.000f;
			
			
					Vector3 vel = new Vector3();
					foreach ( clsSetBlock rcSetBlock in rcBlocks.sSetBlockList )
					{
						vel.X = ( rcSetBlock.m_sPos.X * 0.03f );
						vel.Y = ( rcSetBlock.m_sPos.Y * 0.03f );
						vel.Z = ( rcSetBlock.m_sPos.Z * 0.03f );
						Vector3 sPos = rcSetBlock.m_sPos + rsPos;
						
						addParticleObjects( ref s32Add, ref sPos, ref vel, ref rcSetBlock.m_sColor, f32TimeK,f32G );					
					}
				}
				break;

			case enmType.TP___SWEAT	:
				{
					float f32TimeK = 0.005f;
					float f32G     = -0.005f;
			
					Vector4 sColor		= new Vector4( ( 102.0f / 255.0f ),
														( 102.0f / 255.0f ),
														( 255.0f / 255.0f ), 1.0f );
	
					float	f32FallK = 0.0f;
					float	f32XOfs	 = 0.0f;
					
					// DIR___RIGHT shifts the drops 2 toward negative X and pushes them that way by
					// 0.5, DIR___LEFT mirrors this, and other directions add neither.
					if( eDir == clskMisc.enmDir.DIR___RIGHT	)
					{						f32FallK = -0.5f;		f32XOfs = -2.0f;				}
					else if( eDir == clskMisc.enmDir.DIR___LEFT	)
					{						f32FallK =  0.5f;		f32XOfs =  2.0f;				}


					for( int i = 0; i < 20; i++ )
					{
						Vector3 vel = new Vector3( clskMath.frandPM(0.2f),
													clskMath.frand  (0.2f) + 0.1f,
													clskMath.frandPM(0.2f) );
				
						// The random velocity also serves as the starting offset, applied before
						// the drops are raised 6 units and given the directional shift.
						Vector3 pos = rsPos + vel;
						pos.Y += 6f;	
						vel.X += f32FallK;
						pos.X += f32XOfs;
						addParticleObjects( ref s32Add, ref pos, ref vel, ref sColor, f32TimeK,f32G );			
					}

				}
				break;

			case enmType.TP___BLOOD	:
				{
					float f32TimeK = 0.005f;
					float f32G     = -0.005f;
			
					Vector4 sColor		= new Vector4( ( 255.0f / 255.0f ),
														( 0.0f   / 255.0f ),
														( 0.0f  / 255.0f ), 1.0f );

					Vector3 vel		= new Vector3();

					for( int i = 0; i < 7; i++ )
					{
						vel.X = clskMath.frandPM(0.2f);
						vel.Y = clskMath.frand  (0.2f) + 0.2f;
						vel.Z = clskMath.frandPM(0.2f);
				
						// The position is taken before the 0.1 horizontal push, so the push
						// changes only the velocity. Any direction other than DIR___RIGHT pushes
						// toward positive X.
						Vector3 pos = rsPos + vel;
					
						if( eDir == clskMisc.enmDir.DIR___RIGHT	)
						{							vel.X -= 0.1f;					}
						else
						{							vel.X += 0.1f;					}

						addParticleObjects( ref s32Add, ref pos, ref vel, ref sColor, f32TimeK,f32G );			
					}

				}
				break;


			case enmType.TP___JUMP :
				{
					float f32TimeK = 0.01f;
					float f32G     = -0.01f;
			
					Vector4 sColor		= new Vector4( 0.3f,
														0.3f,
														0.3f, 1.0f );

					Vector3 vel		= new Vector3();

					for( int i = 0; i < 30; i++ )
					{
						vel.X = clskMath.frandPM(0.5f);
						// The vertical component is scaled by 0.1, and the dust starts 6 units
						// below rsPos.
						vel.Y = clskMath.frand  (0.5f) * 0.1f;
						vel.Z = clskMath.frandPM(0.5f);
				
						Vector3 pos = rsPos + vel;
						pos.Y -= 6.0f;
						addParticleObjects( ref s32Add, ref pos, ref vel, ref sColor, f32TimeK,f32G );			
					}

				}
				break;

			case enmType.TP___B_DASH :
				{
					float f32TimeK = 0.01f;
					float f32G     = -0.005f;
			
					Vector4 sColor		= new Vector4( ( 255.0f / 255.0f ),
														( 255.0f / 255.0f ),
														( 255.0f / 255.0f ), 1.0f );

					Vector3 vel		= new Vector3();

					for( int i = 0; i < 10; i++ )
					{
						vel.X = clskMath.frandPM(0.3f);
						vel.Y = clskMath.frand  (0.3f) * 0.1f;
						vel.Z = clskMath.frandPM(0.3f);
				
						Vector3 pos = rsPos + vel;
						// Each puff sits 0.1 lower than the one before, so the 10 puffs span 5.0
						// to 5.9 below rsPos.
						pos.Y -= (5.0f + i * 0.1f );

						// DIR___RIGHT pushes 0.6 toward negative X and DIR___LEFT 0.6 toward
						// positive X; other directions add no push.
						if( eDir == clskMisc.enmDir.DIR___RIGHT	)
						{							vel.X -= 0.6f;					}
						else if( eDir == clskMisc.enmDir.DIR___LEFT	)
						{							vel.X += 0.6f;					}

						addParticleObjects( ref s32Add, ref pos, ref vel, ref sColor, f32TimeK,f32G );			
					}

				}
				break;

			case enmType.TP___JET_PACK :
				{
					float f32TimeK = 0.05f;
					float f32G     = -0.025f;
			
					Vector4 sColor		= new Vector4( ( 255.0f / 255.0f ),
														( 0.0f   / 255.0f ),
														( 0.0f  / 255.0f ), 1.0f );
					Vector4 sColor2		= new Vector4( ( 255.0f / 255.0f ),
														( 255.0f / 255.0f ),
														( 0.0f  / 255.0f ), 1.0f );
				

					Vector3 vel		= new Vector3();
					
					for( int i = 0; i < 50; i++ )
					{
						Vector4 sColorAct = sColor;
						// Every fourth particle (i = 0, 4, ..., 48, which is 13 of the 50) takes
						// the second colour.
						if( ( i & 3 ) == 0 )
						{							sColorAct = sColor2;						}

						vel.X = clskMath.frandPM(0.6f);
						vel.Y = clskMath.frand  (0.6f) * -0.1f;
						vel.Z = clskMath.frandPM(0.6f);
				
						Vector3 pos = rsPos + vel;
						// Particles stack from 5.0 to 9.9 below rsPos, 0.1 apart.
						pos.Y -= (5f + i * 0.1f );
						addParticleObjects( ref s32Add, ref pos, ref vel, ref sColorAct, f32TimeK,f32G );			
					}

				}
				break;

			case enmType.TP___BUBBLE :
				{
					float f32TimeK = 0.003f;
					float f32G     = -0.000f;
			
					Vector4 sColor		= new Vector4( 0.5f,
														0.5f,
														( 255.0f / 255.0f ), 1.0f );

					float	f32FallK	= 0.0f;
					float	f32XOfs		= 0.0f;

					// DIR___RIGHT shifts the bubbles 6 toward negative X and DIR___LEFT shifts
					// them 6 toward positive X; other directions leave them centred.
					if( eDir == clskMisc.enmDir.DIR___RIGHT	)
					{							f32XOfs   = -6.0f;				}
					else if( eDir == clskMisc.enmDir.DIR___LEFT	)
					{							f32XOfs   = +6.0f;				}
				
				
					Vector3 vel		= new Vector3();
					for( int i = 0; i < 15; i++ )
					{
						vel.X = clskMath.frandPM(0.05f);
						vel.Y = clskMath.frand  (0.05f) + 0.2f;
						vel.Z = clskMath.frandPM(0.05f);
				
						Vector3 pos = rsPos + vel;
						vel.X += f32FallK;
						pos.X += f32XOfs;
						addParticleObjects( ref s32Add, ref pos, ref vel, ref sColor, f32TimeK,f32G );			
					}


				}
				break;
		
			}
		}

		
		/// <summary>
		/// Forwards to the string overload, passing the number as its decimal text.
		/// </summary>
		public	void	add( clsParticleCore_polygon.enmType eType,
						ref Vector3	rsPos,
						ref Color	rsColor,
						int			s32k
						)
		{	add( eType, ref rsPos, ref rsColor, s32k.ToString() );			}

		/// <summary>
		/// Wakes the first sleeping polygon particle found after the last one used, scanning all 64
		/// slots once. The mask wraps the index, so from cursor 63 the next slot is (63 + 1) &amp;
		/// 63 = 0. If every slot is awake, the request is dropped and the cursor stays unchanged.
		/// </summary>
		public	void	add( clsParticleCore_polygon.enmType eType,
						ref Vector3	rsPos,
						ref Color	rsColor,
						string		rcStr
						)
		{
						int s32Up = ( MAX_PARTICLES_POLYGON );
			int s32No = m_s32Particles_polygon_array;
			for ( int i = 0; i < s32Up; i++ )
			{
				//	取り敢えず回して空いているのを探す
				s32No = ( s32No + 1 ) & ( MAX_PARTICLES_POLYGON - 1);
				if( m_cParticleCore_polygon_list[s32No].bWake == false )
				{
					//	見つけたら作って即戻る
					m_s32Particles_polygon_array = s32No;
					m_cParticleCore_polygon_list[s32No].wakeup( eType, ref rsPos, ref rsColor, rcStr );
					return;
				}
			}

		}

		
		
		/// <summary>
		/// While the game is paused nothing ages, and the polygon particles and the base update are
		/// skipped as well.
		/// </summary>
		public sealed override void	Update( GameTime cGameTimeI )
		{
			//	ポーズ中なら更新しない
			if( clsSeqMgr.RS().isGamePause() )			return;
	
			// i advances only for survivors. A dead particle is swapped with the last live one and
			// the count shrinks, so the swapped-in particle is checked in the same pass, and the
			// order of live particles is not kept.
			for ( int i = 0; i < m_s32ActiveParticleObjects;  )
			{	
				if( m_acParticleObject[ i ].updatePar() )
				{//	生存中
					i++;
				}
				else
				{//	寿命が来たので消す
					stcParticleObject	cTemp =  m_acParticleObject[ i ];
					m_acParticleObject[ i ] =  m_acParticleObject[ --m_s32ActiveParticleObjects ];
					m_acParticleObject[ m_s32ActiveParticleObjects ] = cTemp;
				}
			}

			foreach ( clsParticleCore_polygon rcParticleCore_polygon in m_cParticleCore_polygon_list)
			{
				if ( rcParticleCore_polygon.bWake )
				{
					rcParticleCore_polygon.update();
				}
			}

			base.Update( cGameTimeI );
		}
		

		/// <summary>
		/// Draws all live instanced particles in a single instanced call, switches the effect back
		/// to technique_PNC, then calls render2. With no instanced particles it only calls render2.
		/// </summary>
		public void render()
		{
			if ( m_s32ActiveParticleObjects == 0 )			{ render2(); return; }

			//	ハードウェアーインスタンシングの描画
			
			//	ブロック３Ｄテクニックを起動する
			m_rcEffect.CurrentTechnique			= m_rcEffect.Techniques[ "technique_HardwareInstancing" ];

			//	データをバッファにアップロードして先頭アドレスを取得する
			int	s32Add = m_cDirectMappingInstanceVB.SetData( m_acParticleObject, 0, m_s32ActiveParticleObjects );			
	
			//	マトリックスを添付する
			m_rcEffect.Parameters[ "g_mWorld" ].SetValue( Matrix.Identity );	
		
			m_rcEffect.Parameters[ "g_mWorldViewProjection" ].SetValue( m_rcCamera.m_sViewPersMtx );	

			//	カラーはシェーダーで使うが・・・
			m_rcEffect.Parameters[ "gMaterialColor4" ].SetValue( new Vector4( 1.0f , 1.0f,  1.0f, 1.0f ) );	

		

			//	頂点バッファを添付する
			m_vbBindings[ 0 ] = new VertexBufferBinding( clsGame1.cVb_block_idx, 0 );
			// The offset returned by SetData marks where this frame's data begins in the buffer;
			// frequency 1 advances the instance data once per drawn block.
			m_vbBindings[ 1 ] = new VertexBufferBinding( m_cDirectMappingInstanceVB.VertexBuffer, s32Add, 1 );
			m_rcGraphicsDevice.SetVertexBuffers( m_vbBindings );
		
			//	Indexバッファを添付する
			m_rcGraphicsDevice.Indices						= clsGame1.IndexBuffer_block;

			// Each pass draws m_s32ActiveParticleObjects copies of the block mesh from the shared
			// buffers in clsGame1.
			foreach( EffectPass rcPass in m_rcEffect.CurrentTechnique.Passes )
			{
				rcPass.Apply();
				//	ドロー
				m_rcGraphicsDevice.DrawInstancedPrimitives
				(
					PrimitiveType.TriangleList							,
					0													,
					0													,
					clsGame1.s32VertexNum_block							,
					0													,
					clsGame1.s32PrimitiveNum_block						,
					m_s32ActiveParticleObjects
				);

			}


			//	ブロック３Ｄテクニックにもどす
			m_rcEffect.CurrentTechnique			= m_rcEffect.Techniques[ "technique_PNC" ];

				

			render2();
		}


		/// <summary>
		/// Draws only the awake polygon particles, between calls to clskMisc.GPS(1.5f) and
		/// clskMisc.GPI; render calls it after the instanced draw.
		/// </summary>
		public void render2()
		{
			//	パーティクル素材の描画
			clskMisc.GPS( 1.5f );
			foreach ( clsParticleCore_polygon rcParticleCore_polygon in m_cParticleCore_polygon_list )
			{
				if ( rcParticleCore_polygon.bWake)		
				{
					rcParticleCore_polygon.render();
				}
			}
			clskMisc.GPI();


		}

	}

}
