/*
 * Reads a map asset through the XNA content pipeline and, as a side effect, refills the world
 * editor manager's portal and block lists; the returned object is an empty placeholder. The stream
 * holds an int32 portal count followed by that many 28-byte portals, then an int32 block count
 * followed by that many 24-byte blocks. The read order must match this layout exactly, since the
 * fields carry no tags.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Content;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace aVoxelAct
{
    public class clsMapchipReader_temp
    {
    }
    
    public class mapchip_Readers : ContentTypeReader<clsMapchipReader_temp>
    {
        /// <summary>
        /// Both lists are cleared first, so each load replaces the previous map; a zero or negative
        /// count adds nothing.
        /// </summary>
        protected override clsMapchipReader_temp Read(ContentReader input, clsMapchipReader_temp existingInstance)
        {
            clsWorldEditorMgr _rcMgr = clsWorldEditorMgr.RS();

            _rcMgr.cMapChip_list.Clear();
            _rcMgr.cPortal_list.Clear();
            
            //get count of objects.
			var _u32Num_Portal    = input.ReadInt32();


            Vector3  _f32Pos;   _f32Pos = new Vector3();
            Vector3  _f32AABB; _f32AABB = new Vector3();
            // Each portal is three position floats, three floats into _f32AABB, then two int16
            // values, handed to clsPortal in that order.
            for (int _s32=0; _s32<_u32Num_Portal ;++_s32)
            {
                //position
                _f32Pos.X = input.ReadSingle();
                _f32Pos.Y = input.ReadSingle();
                _f32Pos.Z = input.ReadSingle();
                    
                _f32AABB.X = input.ReadSingle();
                _f32AABB.Y = input.ReadSingle();
                _f32AABB.Z = input.ReadSingle();
                
                var _s16Direct  = input.ReadInt16();
                var _s16Padding = input.ReadInt16();
                
                _rcMgr.cPortal_list.Add(new clsPortal(_s16Direct, ref _f32Pos, ref _f32AABB, _s16Padding));
            }

            //block情報の取得---------------------------------------
            //get count of objects.
			var _u32Num = input.ReadInt32();

            
            Vector3 _sPos_block = new Vector3();
            for (int _s32=0; _s32<_u32Num ;++_s32)
            {
                //position
                _sPos_block.X = input.ReadSingle();
                _sPos_block.Y = input.ReadSingle();
                _sPos_block.Z = input.ReadSingle();
                
                // Each block is three position floats, an int32 block type, a uint32 block
                // state and a float move parameter.
                var _eBlockType = (clsBlockInfo.enmBlockType)input.ReadInt32();
                var _u32BlockState = input.ReadUInt32();
                var _of32MoveParam = input.ReadSingle();
                
                _rcMgr.cMapChip_list.Add(new clsMapChip( 
                    ref _sPos_block, _eBlockType, _u32BlockState, _of32MoveParam)
                 ); 
            }
            
            // Called only after both lists are completely filled.
            _rcMgr.listMapChipsInPortal();
            
            return new clsMapchipReader_temp();
        }
    }
}
