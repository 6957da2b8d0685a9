/*
 * Places reward icons over a playfield zone. It finds the X/Z bounding box of the zone's SVG
 * polygon and starts from its centre at Y 0. Each following reward is stepped further along a
 * fixed offset.
 */
using System.Collections.Generic;
using Common.Math;
using Common.Utility;
using Life.Model;
using Life.Unity.Model;

namespace CastleLife.View
{
	public sealed class UnityPlayfieldRewardSvgViewComponent
	{
		private readonly string asset;
		private readonly Vector3F offset;

		public UnityPlayfieldRewardSvgViewComponent(string asset, Vector3F offset)
		{
			this.asset = asset;
			this.offset = offset;
		}

		public PlayfieldReward[] DeterminePlayfieldZoneRewardPosition(PlayfieldZoneItem itemDefinition, IList<RewardDefinition.RewardStruct> rewards)
		{
			var poligon = PlayfieldDefinition.A( SvgHelper.ToSvgPathElements( itemDefinition.CastedDefinition.SvgPathData ) );
					
			var maxX = float.MinValue;
			var minX = float.MaxValue;
					
			var maxZ = float.MinValue;
			var minZ = float.MaxValue;
					
			// With no points, the bounds stay at the float extremes and the centre is not a finite
			// value.
			foreach ( var pos in poligon )
			{
				if ( pos.X > maxX )
				{
					maxX = pos.X;
				}
						
				if ( pos.X < minX ) {
					minX = pos.X;
				}
						
				if ( pos.Z > maxZ )
				{
					maxZ = pos.Z;
				}
						
				if ( pos.Z < minZ ) {
					minZ = pos.Z;
				}
			}
					
			// Example: X from 2 to 10 and Z from 4 to 8 give a centre of (6, 0, 6).
			var dialogPosition = new Common.Math.Vector3F(
				minX + MathFunctions.Abs( maxX - minX ) * 0.5f, 
				0.0f,
				minZ + MathFunctions.Abs( maxZ - minZ ) *0.5f
			);
			
			var rewardsDialog = new PlayfieldReward[rewards.Count];
			for ( var i = 0; i < rewards.Count; ++i)
			{
				// Reward i is moved by offset × i. With offset (0, 0, 1.5), reward 1 sits at (6,
				// 0, 7.5). The content reads as the amount followed by the localization tag.
				rewardsDialog [i] = new PlayfieldReward {
						Position = dialogPosition+ offset * i, 
						Asset = asset, 
						Content = string.Format( "{0} {1}", rewards[i].TotalAmount, rewards[i].Definition.LocalizationTag )
					};
			}
			
			return rewardsDialog;
		}
	}
}
