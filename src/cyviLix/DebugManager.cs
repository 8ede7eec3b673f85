/*
 * Holds debug drawing resources and registers itself as a game service under its own type, so
 * other code can fetch it from Game.Services. Because it is created disabled and invisible, XNA
 * skips its Update and Draw; only LoadContent does work.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace cyviLix
{
    /// <summary>
    /// デバッグ描画用のリソース（スプライト、白テクスチャ、フォント）を保持するコンポーネント。
    /// </summary>
    public class DebugManager : Microsoft.Xna.Framework.DrawableGameComponent
    {
        // Game参照
        private Microsoft.Xna.Framework.Game	m_cGame;
        
        // Sprite
        public Microsoft.Xna.Framework.Content.ContentManager Content{ get; private set; }
        public Microsoft.Xna.Framework.Graphics.SpriteBatch SpriteBatch{ get; private set; }
        
        // Texture
        public Microsoft.Xna.Framework.Graphics.Texture2D WhiteTexture{ get; private set; }
        
        // Font
        public Microsoft.Xna.Framework.Graphics.SpriteFont DebugFont{ get; private set; }
        
        // コンストラクタ
        public DebugManager( Microsoft.Xna.Framework.Game game ) : base( game )
        {
            m_cGame = game;
            // GameServiceContainer rejects a second registration of the same type, so only one
            // instance can exist per game.
            game.Services.AddService( typeof( DebugManager ) , this );
            
            // 非アクティブにすると、フレーク呼ばなくなる
            Enabled = false;
            
            // 非表示にすると、ドロー呼ばなくなる
            Visible = false;
        }
        
        /// <summary>
        /// Runs once the graphics device exists. The font is taken from clskMisc.tcFont_DP rather
        /// than loaded, so DebugFont holds whatever that field contains at this moment.
        /// </summary>
        protected override void LoadContent()
        {
            // Splite
            SpriteBatch = new Microsoft.Xna.Framework.Graphics.SpriteBatch( GraphicsDevice );
            
            // Font
            DebugFont = cyviLix.clskMisc.tcFont_DP;
            
            // Texture
            WhiteTexture = new Microsoft.Xna.Framework.Graphics.Texture2D( GraphicsDevice , 1 , 1 );
            // Fills the 1×1 texture with one white pixel.
            WhiteTexture.SetData( new Microsoft.Xna.Framework.Color[]{ Microsoft.Xna.Framework.Color.White } );
            
            // 親
            base.LoadContent();
        }
    }
}
