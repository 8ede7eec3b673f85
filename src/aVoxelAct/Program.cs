/*
 * Entry point: gets the game singleton through clsGame1.RS and runs it.
 */
namespace aVoxelAct
{
	static class Program
	{
		static void Main( string[] args )
		{
			clsGame1.RS().Components.Add(new Microsoft.Xna.Framework.Input.VirtualPad(clsGame1.RS()));
			clsGame1.RS().Run();
		}
	}
}
