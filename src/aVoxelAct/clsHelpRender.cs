/*
 * Draws the fixed help text at a given position as a drawable component, choosing Japanese or
 * English lines from the system language. Each Draw rebuilds the line array and writes the lines
 * with clskMisc.GP, two rows apart. In the full game the last line, the trial-version notice, is
 * dropped and the text starts three rows lower.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using cyviLix;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
namespace aVoxelAct
{
	/// <summary>
	/// ヘルプ画面の描画
	/// </summary>
	public	class			clsHelpRender			: clskLikeTask_DrawableGameComponent
	{
		/// <summary>
		/// Starting text position; it is copied into the locals that clskMisc.GP uses on each Draw.
		/// </summary>
		private	int				m_s32x;
		private	int				m_s32y;

		public	clsHelpRender( int s32x, int s32y ) : base( 2000000001, 2000000001 )
		{
			m_s32x=s32x;
			m_s32y=s32y;
		}

		public sealed override void Update( GameTime cGameTimeI )
		{
			base.Update( cGameTimeI );
		}

		public sealed override void Draw( GameTime cGameTimeI )
		{
			int x = m_s32x;
			int y = m_s32y;
			int	e = 2;

			int	t				= 0 	;
			
			// Outside trial mode, t = 1 leaves out the last line and the text starts 3 rows lower.
			// Starting at y = 10, the full-game Japanese text begins at row 14 and its 14 lines
			// run to row 40.
			if( !Guide.IsTrialMode	)
			{	y += 3;
				t = 1;
			}

			clskMisc.GPC(	1.0f, 1.0f, 1.0f );

				
			if( m_rcSys.eLanguage == clskSys.enmLanguage.LN___JAPANESE )
			{	y++;
				string [] cComment = new string []
				{
					"---- ヘルプ ----"				,
					""									,
					"スタートカラ ゴールマデ スベテツナガッテイル シームレスワールド デス。"	,
					"テキニアタルト ヤラレマス。 イチブ フムト ノレタリ タオセルテキガ イマス。",
					"トゲトゲ ブロックモ アタルト ヤラレマス。" ,

					"ハタハ チェックポイント デス。"						,
					"サインイン シテイレバ ハタヲトッタトキニ オートセーブ シマス。"	,
					"アカイタカラバコハ カギガ ヒツヨウデス。"				,
					"タカラバコカラ イロイロナ スキルヲ ニュウシュデキマス。"	,
					"ソノウチ イチゲキシデハ ナクナルノデ ゴアンシンヲ。"			,
				
					"オカネハ 1000エンタメルト 1UP シマス。"			,
					"LT + RT ヲ ドウジニオスト カメラガリセット デキマス。",
					"サマザマナ オードーアクションヲ オタノシミクダサイ！"			,
					""									,
					"*オタメシバンハ ツヅキカラ アソベマセン。"			,


				};
				
				// The trial notice must stay the last entry, because Length - t removes only the
				// final line.
				for( int i = 0; i < cComment.Length - t; i++ )
				{					clskMisc.GP( x, y, cComment[ i ] );	y += e;				}				
			}
			else
			{
				// The English text has no y++, so it starts one row higher than the Japanese text.
				string [] cComment = new string []
				{
					"---- help ----"							,
					"All that leads from start to goal, and seamless world.",
					"If the player hits the enemy, die.",
					" Some enemies can take the ride or kill.",
					"Die if player hit a block with a spine.",

					"Flag is check point."					,
					"If you signed in gamer tag, auto-save.",
					" when you took the flag.",
					"The red chests, key is required."		,
					"You can get a variety of skills from the chests.",
				
					"If you have HP skill,",
					" it becomes difficult to die, a worry.",
					"When you got 1000 money to 1UP."		,
					"When you press the LT & RT, reset the camera.",
					"Please enjoy a variety of nostalgia action!"		,
					"*Trial version can not play saved game.",


				};
				
				for( int i = 0; i < cComment.Length - t; i++ )
				{					clskMisc.GP( x, y, cComment[ i ] );	y += e;				}
			}

			base.Draw( cGameTimeI );
		}
	}
}
